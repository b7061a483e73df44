/*
 * Serializable holder for file-logging options, whose nullable limits and interval may stay unset;
 * GetEncoding maps the encoding name to a .NET encoding.
 */
using System;
using Serilog;

namespace SafePLC.Common.Model
{
    [Serializable]
    public class LoggerSettings
    {
        public long? FileSizeLimitBytes { get; set; }

        public string OutputTemplate { get; set; }

        public bool RollOnFileSizeLimit { get; set; }

        public int? RetainedFileCountLimit { get; set; }

        public string Encoding { get; set; }

        public RollingInterval? RollingInterval { get; set; }
        
        public System.Text.Encoding GetEncoding()
        {
            // Matching ignores case. Null, empty or unknown names, such as UTF-8 written with a
            // dash, fall back to UTF-8.
            switch (Encoding?.ToUpper())
            {
                case "UTF8":
                    return System.Text.Encoding.UTF8;
                case "UNICODE":
                    return System.Text.Encoding.Unicode;
                case "ASCII":
                    return System.Text.Encoding.ASCII;
                default:
                    return System.Text.Encoding.UTF8;
            }
        }
    }
}
