/*
 * Provides process-kind flags and a lookup of the TOC output files that belong to a project.
 * IsGuiApplication tells a WPF GUI process apart from one hosted by the CompilerApp marker.
 * GetTocFilesPaths lists .toc files in the project's directory whose names fit the project name
 * under IsTocFile's underscore rule.
 */
using System.IO;
using System.Linq;
using System.Windows;

namespace SafePLC.Providers
{
    public static class ProviderHelper
    {
        /// <summary>
        /// This is false when no WPF Application exists, or when the current one is a CompilerApp.
        /// </summary>
        public static bool IsGuiApplication => Application.Current != null && !(Application.Current is CompilerApp);

        public static bool IsPmtApplication { get; set; }

        public static string[] GetTocFilesPaths(this string projectFilePath)
            => Directory.GetFiles(Path.GetDirectoryName(projectFilePath), "*.toc", SearchOption.TopDirectoryOnly)
                .Where(f => f.IsTocFile(projectFilePath))
                .ToArray();

        /// <summary>
        /// Compares underscore-separated name segments, case-sensitively. With the same segment
        /// count the names must be identical. With exactly two extra segments, the last one must
        /// parse as an int and the leading segments must equal the project's. Example: for project
        /// Demo_A, Demo_A.toc and Demo_A_cpu_1.toc match, while Demo_A_1.toc (one extra segment)
        /// and Demo_B_cpu_1.toc do not.
        /// </summary>
        private static bool IsTocFile(this string path, string projectFilePath)
        {
            var fileName = Path.GetFileNameWithoutExtension(path);
            var projectName = Path.GetFileNameWithoutExtension(projectFilePath);

            var strs1 = fileName.Split('_');
            var strs2 = projectName.Split('_');

            var s = strs1.Length - strs2.Length;
            if (s == 0)
                return strs1.SequenceEqual(strs2);

            return (s == 2
                && int.TryParse(strs1.Last(), out var _)
                && strs1.Take(strs2.Length).SequenceEqual(strs2));
        }
    }

    /// <summary>
    /// An empty Application subclass that marks the process as hosted by the TOC compiler rather
    /// than the GUI.
    /// </summary>
    public class CompilerApp : Application { }
}
