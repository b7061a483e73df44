using System;
using System.IO;

namespace LORRITORMergeTool
{
    /// <summary>
    /// By default output goes only to the console.
    /// </summary>
    public static class Logger
	{
		// if true then all events are written to the console
		static bool writeConsole = true;

		// if true then all events are written to a text file log
		static bool writeTextLog = false;

		// configure where the logger should save the log file on disk
		static string path = "LORRITORMergeTool-Log.txt";

		// error event that logs based on the setting above
		public static void Error(Object message)
        {
			addTimestamp("Error: " + message);
		}

		// debug event that logs based on the setting above
		public static void Debug(Object message)
		{
			addTimestamp("Debug: " + message);
		}

		// information output
		public static void Info(Object message, bool withTime = true)
		{
			if (withTime) {
				addTimestamp("Info: " + message);
			} else {
				// Without a timestamp the message always goes to the console, whatever
				// writeConsole says.
				Console.WriteLine(message);
			}
		}

		// format the log with a timestamp
		private static void addTimestamp(string message)
		{		
			DateTime myDateTime = DateTime.Now;

			if (writeConsole) {			
				Console.WriteLine("["+ string.Format("{0:r}", myDateTime) +"] " + message);
			}

			if(writeTextLog) {
				// The path is relative to the working directory; an existing log is appended to.
				using (StreamWriter sw = File.Exists(path) ? File.AppendText(path) : File.CreateText(path))
				{
					sw.WriteLine("["+ string.Format("{0:r}", myDateTime) +"] " + message);
				}
			}
		}
	}
}
