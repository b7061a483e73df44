/*
 * Logging contract for info, errors and warnings, with retrievable and clearable warnings.
 */
using System.Collections.Generic;

namespace DranoVex.Common.TocParser.Service
{
    public interface ITestLogger
    {
        void LogInfo(string message);

        void LogError(string message);

        void LogWarning(string message);

        void ClearWarnings();
        List<string> GetWarnings();
    }

}
