/*
 * Migrates a whole document tree. Migrate is called first on the document and then on each
 * collected descendant. Every logical device then gets the dispatcher's dirty event, followed by
 * one forced update, all inside a DisablePropertyObserverFilter scope. The step log appears in an
 * error dialog only when something threw, and the bool result reports success.
 */
using SafePLC.Core.Observers;
using SafePLC.MVVM.ViewModel.Document;
using System;
using System.Linq;
using System.Text;
using System.Collections.Generic;
using SafePLC.Core.Utilities;

namespace SafePLC.Core.Migration
{
    class Migrator
    {
        private readonly StringBuilder _log = new StringBuilder();


        public bool MigrateDocumentByLibrary(DocumentVM docVM)
        {
            WriteLineToLog("Migration started...");
            
            // A null document is logged and reported as false without the error dialog, and
            // nothing else is touched.
            if (docVM == null)
            {
                WriteLineToLog("Migration failed DocumentVM is null");
                return false;
            }

            List<ObjectVM> allChildren = docVM.CollectAllDirectAndIndirectDescendants(null);
            allChildren.Insert(0, docVM);

            WriteLineToLog("All ObjectVMs collected, Count = " + allChildren.Count);


            bool result = true;
            try
            {
                // The first exception ends this loop, which skips the remaining objects and both
                // update calls; nothing here rolls back objects that were already migrated.
                allChildren.ForEach(o => o.Migrate());

                // The using block disposes the filter even when a RaiseEvent call throws, before
                // the catch below runs.
                using (new DisablePropertyObserverFilter())
                {
                    allChildren
                        .OfType<LogicalDeviceVM>()
                        .ForEach(d => VisualUpdateDispatcher.Singleton.RaiseEvent(d, VisualUpdateDispatcher.EventDirty));
                    VisualUpdateDispatcher.Singleton.RaiseEvent(null, VisualUpdateDispatcher.EventForceUpdate);
                }
            }
            catch (Exception e)
            {
                // The message and the stack trace both go into the log, so the dialog shows where
                // the failure came from.
                WriteLineToLog($"Exception throwed!: {e.Message}, {e.StackTrace}");
                result = false;
            }
            finally
            {
                WriteLineToLog("Migration finished.");
            }

            if (!result)
            {
                SafePlcApi.Current.SimpleDialogProvider.ShowError("Migration failed: " + Environment.NewLine + _log, true);
            }

            return result;
        }

        private void WriteLineToLog(string line)
        {
            _log.AppendLine(line);
        }
    }
}
