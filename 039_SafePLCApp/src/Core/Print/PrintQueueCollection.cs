/*
 * Copy of a system print queue collection whose enumerators refresh every queue before handing
 * them out, so each enumeration reports current queue state.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Printing;

namespace SafePLCApp.Core.Print
{
    class PrintQueueCollection : System.Printing.PrintQueueCollection
    {
        private List<System.Printing.PrintQueue> printQueueCollection;

        /// <summary>
        /// Each queue is kept in a private list for later refreshes and also added to the base
        /// collection, which the enumerators return.
        /// </summary>
        public PrintQueueCollection(System.Printing.PrintQueueCollection _printQueueCollection)
        {
            printQueueCollection = new List<System.Printing.PrintQueue>();

            var list = _printQueueCollection.ToList();
            foreach (System.Printing.PrintQueue printQueue in list)
            {
                printQueueCollection.Add(printQueue);

                printQueue.Refresh();

                Add(printQueue);
            }
        }

        /// <summary>
        /// Both enumerators refresh every stored queue first, so each enumeration costs one refresh
        /// per queue.
        /// </summary>
        public override IEnumerator<System.Printing.PrintQueue> GetEnumerator()
        {
            foreach (System.Printing.PrintQueue printQueue in printQueueCollection)
            {
                printQueue.Refresh();
            }
            return base.GetEnumerator();
        }

        public override IEnumerator GetNonGenericEnumerator()
        {
            foreach (System.Printing.PrintQueue printQueue in printQueueCollection)
            {
                printQueue.Refresh();
            }
            return base.GetNonGenericEnumerator();
        }
    }
}
