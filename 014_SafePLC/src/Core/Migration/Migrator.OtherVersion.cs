/*
 * Migrates a document view model and everything below it by calling Migrate on each object.
 * Afterwards it raises the dispatcher's dirty event for every LogicalDeviceVM and one forced
 * update, inside a DisablePropertyObserverFilter scope. Steps and any exception go to a log that
 * is shown in an error dialog when the run fails. The method returns the outcome.
 */
using GalaSoft.MvvmLight.Messaging;
using SafePLC.Core.Observers;
using SafePLC.Core.Utilities;
using SafePLC.MVVM.ViewModel.Document;
using System;
using System.Linq;
using System.Text;

namespace SafePLC.Core.Migration
{
    class Migrator
    {
        /// <summary>
        /// Never cleared, so a second call on the same instance also shows the earlier run's lines
        /// in its dialog.
        /// </summary>
        private readonly StringBuilder _log = new StringBuilder();

        public bool MigrateDocumentByLibrary(DocumentVM docVM)
        {
            WriteLineToLog("Migration started...");

            // All direct and indirect descendants and the docVM itself
            var allObjectVMs = docVM.CollectAllDirectAndIndirectDescendants();

            // Index 0 makes the document's own Migrate run before any descendant's.
            allObjectVMs.Insert(0, docVM);

            WriteLineToLog("All ObjectVMs collected, Count = " + allObjectVMs.Count);

            bool success = true;
            try
            {
                // List.ForEach stops at the first exception, so later objects are not migrated and
                // neither update event is raised; Migrate calls that already ran are not undone.
                allObjectVMs.ForEach(o => o.Migrate());

                using (new DisablePropertyObserverFilter())
                {
                    allObjectVMs.OfType<LogicalDeviceVM>().ForEach(d => VisualUpdateDispatcher.Singleton.RaiseEvent(d, VisualUpdateDispatcher.EventDirty));

                    // Force update
                    VisualUpdateDispatcher.Singleton.RaiseEvent(null, VisualUpdateDispatcher.EventForceUpdate);
                }
            }
            catch (Exception ex)
            {
                WriteLineToLog("Exception throwed!: " + ex.Message + ", " + ex.StackTrace);
                success = false;
            }
            finally
            {
                WriteLineToLog("Migration finished.");
            }

            if (!success)
            {
                SafePlcApi.Current.SimpleDialogProvider.ShowError("Migration failed: " + Environment.NewLine + _log, true);
            }

            return success;
        }

        private void WriteLineToLog(string line)
        {
            _log.AppendLine(line);
        }
    }
}
