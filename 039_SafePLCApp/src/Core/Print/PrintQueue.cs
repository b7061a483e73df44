/*
 * Print queue that refreshes itself before reporting its name or offline state, so callers see the
 * current server state.
 */
using System.Printing;

namespace SafePLCApp.Core.Print
{
    class PrintQueue : System.Printing.PrintQueue
    {
        private System.Printing.PrintQueue printQueue;

        public PrintQueue(PrintServer printServer, string printQueueName)
            : base(printServer, printQueueName)
        {
            printQueue = this;
        }

        /// <summary>
        /// These members hide the base ones, so the refresh only happens when they are accessed
        /// through a reference of this type.
        /// </summary>
        public string Name
        {
            get
            {
                printQueue.Refresh();
                return printQueue.Name;
            }
        }

        public bool IsOffline
        {
            get
            {
                printQueue.Refresh();
                return printQueue.IsOffline;
            }
        }

        public PrintCapabilities GetPrintCapabilities()
        {
            return printQueue.GetPrintCapabilities();
        }
    }
}
