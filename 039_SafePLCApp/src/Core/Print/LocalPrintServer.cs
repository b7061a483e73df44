/*
 * Reads the local print queues and wraps them in the application's refreshing queue collection.
 */
using SafePLC;
using SafePLCLogger;
using System;
using System.Printing;

namespace SafePLCApp.Core.Print
{
    class LocalPrintServer
    {
        /// <summary>
        /// On any error the message is logged, the user is told the print queue is unavailable, and
        /// null is returned, so callers must check for null.
        /// </summary>
        public PrintQueueCollection GetPrintQueues(EnumeratedPrintQueueTypes[] enumerationFlag)
        {
            try
            {
                var localPrintServer = new System.Printing.LocalPrintServer();
                localPrintServer.Refresh();
                return new PrintQueueCollection(localPrintServer.GetPrintQueues(enumerationFlag));
            }
            catch (Exception e)
            {
                Logger.Error("in GetPrintQueues:\n" + e.Message);
                SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox(@"Print queue is not available.");
            }
            return null;
        }
    }
}
