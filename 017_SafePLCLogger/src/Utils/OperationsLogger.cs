/*
 * File-only logger shared through one lazily created instance. It writes to Log.txt in a
 * branding/appName subfolder under the machine-wide application data folder. Instance builds the
 * path, creates the folder and the file, and grants Everyone read and write on a newly created
 * file. Every write then opens the file through getStreamWriter, appends a single timestamped line
 * and disposes the writer, so no handle is held between calls. getStreamWriter recreates the file
 * with the same rights if it has gone missing, and tries once more after a short pause when
 * opening fails.
 */
using System;
using System.IO;

namespace SafePLCLogger.Utils
{
    public class OperationsLogger
    {
        private string path;
        private System.IO.StreamWriter steam;

        private static OperationsLogger _logger;
        /// <summary>
        /// Only the first call uses branding and appName; later calls return the existing instance
        /// whatever is passed.
        /// </summary>
        public static OperationsLogger Instance(string branding, string appName)
        {
            if (_logger == null)
            {
                _logger = new OperationsLogger();
                
                // For example, branding "B" and appName "A" give
                // CommonApplicationData\B\A\Log.txt.
                _logger.path = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData), branding, appName, "Log.txt");

                // Folder path where logs will be stored
                string LogDir = System.IO.Path.GetDirectoryName(_logger.path);
                if (!Directory.Exists(LogDir))
                {
                    var dir = Directory.CreateDirectory(LogDir);
                }

                if (!System.IO.File.Exists(_logger.path))
                {
                    System.IO.File.Create(_logger.path).Close();


                    // Grants Everyone read and write, but not delete or a change of the rights, so
                    // processes under other accounts can append to the shared file.
                    System.Security.AccessControl.FileSecurity fileSecurity = System.IO.File.GetAccessControl(_logger.path);
                    fileSecurity.AddAccessRule(new System.Security.AccessControl.FileSystemAccessRule("everyone", System.Security.AccessControl.FileSystemRights.Read | System.Security.AccessControl.FileSystemRights.Write, System.Security.AccessControl.AccessControlType.Allow));
                    System.IO.File.SetAccessControl(_logger.path, fileSecurity);
                }
            }
            return _logger;
        }

        public void Error(object message)
        {
            addTimestamp("Error: " + message);
        }

        public void Debug(object message)
        {
            addTimestamp("Debug: " + message);
        }

        /// <summary>
        /// withTime false writes to the console only; nothing reaches the log file.
        /// </summary>
        public void Info(object message, bool withTime = true)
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

        private void addTimestamp(string message)
        {
            DateTime CurTime = DateTime.Now;

            // The writer is opened for each message, so the line is flushed to the file when it is
            // closed here.
            using (StreamWriter sw = this.getStreamWriter())
            {
                sw.WriteLine("[" + System.String.Format("{0:r}", CurTime) + "] " + message);
                sw.Close();
            }
        }

        public void ErrorMS(object message)
        {
            this.addTimestampMS("Error: " + message);
        }

        public void DebugMS(object message)
        {
            this.addTimestampMS("Debug: " + message);
        }

        public void InfoMS(object message, bool withTime = true)
        {
            if (withTime)
            {
                this.addTimestampMS("Info: " + message);
            }
            else
            {
                System.Console.WriteLine(message);
            }
        }

        private void addTimestampMS(string message)
        {
            DateTime CurTime = DateTime.Now;
            using (StreamWriter sw = this.getStreamWriter())
            {
                sw.WriteLine("[" + CurTime.ToString("MM/dd/yyyy hh:mm:ss.fff tt") + "] " + message);
                sw.Close();
            }
        }

        /// <summary>
        /// Returns an append-mode writer that the caller must dispose. Any exception raised by the
        /// existence check, the creation, the rights change or the open is handled once below.
        /// </summary>
        private StreamWriter getStreamWriter()
        {
            try
            {
                if (!System.IO.File.Exists(path))
                {
                    System.IO.File.Create(path).Close();

                    System.Security.AccessControl.FileSecurity fileSecurity = System.IO.File.GetAccessControl(path);
                    fileSecurity.AddAccessRule(new System.Security.AccessControl.FileSystemAccessRule("everyone", System.Security.AccessControl.FileSystemRights.Read | System.Security.AccessControl.FileSystemRights.Write, System.Security.AccessControl.AccessControlType.Allow));
                    System.IO.File.SetAccessControl(path, fileSecurity);
                }
                

                return System.IO.File.AppendText(path);
            }
            catch (Exception)
            {
                // Pauses 200 ms before one retry of the create-and-grant step and the open; an
                // exception here is not caught and reaches the logging call.
                System.Threading.Thread.Sleep(200);
                if (!System.IO.File.Exists(path))
                {
                    // Here the rights are set while the new file's stream is still open; the
                    // stream is closed on leaving the using block, before AppendText opens the
                    // file again.
                    using (var file = System.IO.File.Create(path))
                    {
                        System.Security.AccessControl.FileSecurity fileSecurity = System.IO.File.GetAccessControl(path);
                        fileSecurity.AddAccessRule(new System.Security.AccessControl.FileSystemAccessRule("everyone", System.Security.AccessControl.FileSystemRights.Read | System.Security.AccessControl.FileSystemRights.Write, System.Security.AccessControl.AccessControlType.Allow));
                        System.IO.File.SetAccessControl(path, fileSecurity);
                    }
                }
                

                return System.IO.File.AppendText(path);
            }
        }
        
    }
}
