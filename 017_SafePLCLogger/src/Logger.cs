/*
 * Static logger that prefixes each message with a severity tag and a timestamp. It writes the line
 * to the console and, when the text-log switch is on, appends the same line to a file. The plain
 * methods stamp the time with the "r" (RFC 1123) pattern, precise to the second. The MS variants
 * use a 12-hour month/day/year pattern with milliseconds and AM/PM. With the defaults shown, only
 * console output happens.
 */
using System;
using System.IO;

namespace SafePLCLogger
{
    public static class Logger
    {
        private static bool writeConsole = true;

        /// <summary>
        /// Off by default, so addTimestamp and addTimestampMS skip the file branch and path is
        /// never opened.
        /// </summary>
        private static bool writeTextLog = false;

        /// <summary>
        /// Relative path, resolved against the process's current directory when the file is opened.
        /// </summary>
        private static string path = "Log.txt";

        public static void Error(object message)
        {
            addTimestamp("Error: " + message);
        }

        public static void Debug(object message)
        {
            addTimestamp("Debug: " + message);
        }

        /// <summary>
        /// With withTime false the message goes to the console as is, without the Info tag, the
        /// timestamp or a copy in the file.
        /// </summary>
        public static void Info(object message, bool withTime = true)
        {
            if (withTime)
            {
                addTimestamp("Info: " + message);
            }
            else
            {
                System.Console.WriteLine(message);
            }
        }

        private static void addTimestamp(string message)
        {
            DateTime CurTime = DateTime.Now;


            if (writeConsole) System.Console.WriteLine("[" + System.String.Format("{0:r}", CurTime) + "] " + message);
            if (writeTextLog) using (StreamWriter sw = File.Exists(path) ? File.AppendText(path) : File.CreateText(path))
                {
                    sw.WriteLine("[" + System.String.Format("{0:r}", CurTime) + "] " + message);
                }
        }

        public static void ErrorMS(object message)
        {
            addTimestampMS("Error: " + message);
        }

        public static void DebugMS(object message)
        {
            addTimestampMS("Debug: " + message);
        }

        public static void InfoMS(object message, bool withTime = true)
        {
            if (withTime)
            {
                addTimestampMS("Info: " + message);
            }
            else
            {
                System.Console.WriteLine(message);
            }
        }

        private static void addTimestampMS(string message)
        {
            DateTime CurTime = DateTime.Now;


            if (writeConsole)
                System.Console.WriteLine("[" + CurTime.ToString("MM/dd/yyyy hh:mm:ss.fff tt") + "] " + message);
            if (writeTextLog)
                using (StreamWriter sw = File.Exists(path) ? File.AppendText(path) : File.CreateText(path))
                {
                    sw.WriteLine("[" + CurTime.ToString("MM/dd/yyyy hh:mm:ss.fff tt") + "] " + message);
                }
        }
    }
}
