/*
 * Helpers for Windows-style paths: testing whether a path is fully qualified, walking up to a
 * path's topmost folder, and building a relative path through Uri.
 */
using System;
using System.IO;

namespace SafePLC.Common.Extensions
{
    public static class PathExtensions
    {
        /// <summary>
        /// UNC roots like "\\server\share" and drive roots like "C:\" count as fully qualified;
        /// "C:" (from "C:temp") and a lone "\" do not.
        /// </summary>
        public static bool IsFullyQualified(this string path)
        {
            string pathRoot = Path.GetPathRoot(path);
            return pathRoot.StartsWith(@"\\") || (pathRoot.EndsWith(@"\") && pathRoot != @"\");
        }

        /// <summary>
        /// Walks up until GetDirectoryName gives null or empty, keeping the last non-empty value:
        /// "C:\a\b.txt" ends at "C:\", and relative "a\b" ends at "a".
        /// </summary>
        public static string GetRootFolder(this string path)
        {
            while (true)
            {
                string temp = Path.GetDirectoryName(path);

                if (String.IsNullOrEmpty(temp))
                    break;

                path = temp;
            }

            return path;
        }

        /// <summary>
        /// Both paths must be absolute for the Uri constructor. From needs a trailing separator to
        /// count as a folder, or its last segment is treated as a file. If the schemes differ, to
        /// comes back unchanged.
        /// </summary>
        public static string GetRelativePath(string from, string to)
        {
            if (string.IsNullOrEmpty(from))
                throw new ArgumentNullException("from");
            if (string.IsNullOrEmpty(to))
                throw new ArgumentNullException("to");

            Uri fromUri = new Uri(from);
            Uri toUri = new Uri(to);

            if (fromUri.Scheme != toUri.Scheme)
            {
                return to;
            }

            string relativePath = Uri.UnescapeDataString(fromUri.MakeRelativeUri(toUri).ToString());

            if (toUri.Scheme.Equals("file", StringComparison.InvariantCultureIgnoreCase))
            {
                relativePath = relativePath.Replace(Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar);
            }

            return relativePath;
        }
    }
}
