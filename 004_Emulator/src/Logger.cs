/*
 * Static logger that prefixes each message with its level and a timestamp in the RFC1123 ("r")
 * format. It writes to the console, and it can also append to a text file. Both outputs are
 * switched by the fixed flags below, so file logging stays off unless writeTextLog is changed.
 */
using System;
using System.IO;

namespace Emulator
{
    public static class Logger
    {

        private static Boolean writeConsole = true;
        private static Boolean writeTextLog = false;
        private static string path = "Log.txt";

        public static void Error(object message)
        {
            addTimestamp("Error: " + message);
        }

        public static void Debug(object message)
        {
            addTimestamp("Debug: " + message);
        }

        public static void Info(object message, Boolean withTime = true)
        {
            if (withTime)
            {
                addTimestamp("Info: " + message);
            }
            else
            {
                // An untimed Info message is written as is, with no prefix or timestamp, and it
                // ignores both the writeConsole and writeTextLog flags.
                Console.WriteLine(message);
            }
        }

        private static void addTimestamp(string message)
        {
            // The time is read once, so the console line and the file line carry the same
            // timestamp.
            DateTime now = DateTime.Now;
            if (writeConsole)
            {
                Console.WriteLine("[" + String.Format("{0:r}", now) + "] " + message);
            }

            if (writeTextLog)
            {
                // A missing file is created and an existing one is appended to; both branches
                // write the identical line, and each call opens and closes the file.
                if (!File.Exists(path))
                {
                    // Create a file to write to.
                    using (StreamWriter sw = File.CreateText(path))
                    {
                        sw.WriteLine("[" + String.Format("{0:r}", now) + "] " + message);
                    }
                }
                else
                {
                    // This text is always added, making the file longer over time 
                    // if it is not deleted. 
                    using (StreamWriter sw = File.AppendText(path))
                    {
                        sw.WriteLine("[" + String.Format("{0:r}", now) + "] " + message);
                    }
                }
            }
        }

    }
}
