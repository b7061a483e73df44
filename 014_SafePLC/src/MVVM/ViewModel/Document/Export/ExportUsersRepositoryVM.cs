/*
 * Keeps a view-model list of export users in step with the model list and mirrors each user as one
 * data-grid column whose header is bound to that user's name. AddNewUser and RemoveUser change
 * both lists. The CollectionChanged handler then adds, moves or drops the matching columns. When a
 * user is removed, the handler also deactivates that user in the export table rows and strips the
 * user's identifier from the semicolon-separated active-user strings of export elements. During
 * undo or redo, only that string cleanup runs.
 */
using System;
using System.Linq;
using SafePLC.Core.Utilities;
using System.Windows.Controls;
using SafePLC.Core.UndoFw;
using SafePLC.MVVM.Model.Document.Export;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows.Data;
using SafePLC.Core.Export;
using SafePLC.MVVM.Model;
using SafePLC.MVVM.Model.Library.Export;
using SafePLC.MVVM.ViewModel;

namespace SafePLC.MVVM.ViewModel.Document.Export
{
    internal class ExportUsersRepositoryVM : ViewModelUndo
    {
        public ExportUsersRepositoryM ModelAsExportUsersRepositoryM { get; private set; } 

        public UndoObservableCollection<ExportUserVM> UsersVM { get; private set; }

        public UndoObservableCollection<DataGridExportUserColumn> UsersColumnsCollection { get; private set;}

        public ExportUsersRepositoryVM(ExportUsersRepositoryM model)
        {
            ModelAsExportUsersRepositoryM = model;
            UsersVM = new UndoObservableCollection<ExportUserVM>(true, false);
            UsersColumnsCollection = new UndoObservableCollection<DataGridExportUserColumn>(false, false);

            // Subscribing before the initial fill means every user already in the model also gets
            // a column, through the Add branch.
            UsersVM.CollectionChanged += UsersOnCollectionChanged;

            ModelAsExportUsersRepositoryM.UsersM.Select(userM => new ExportUserVM(userM)).ForEach(UsersVM.Add);
        }

        public void RefreshUsersVM()
        {
        }


        public void AddNewUser()
        {
            var userM = new ExportUserM();
            ModelAsExportUsersRepositoryM.UsersM.Add(userM);
            UsersVM.Add(new ExportUserVM(userM));
        }

        public void RemoveUser(ExportUserVM userVM)
        {
            if (userVM == null)
            {
                return;
            }

            // Each list is checked and changed on its own, so a user present in only one list is
            // still removed from that one.
            if (ModelAsExportUsersRepositoryM.UsersM.Contains(userVM.Model))
            {
                ModelAsExportUsersRepositoryM.UsersM.Remove(userVM.Model);
            }
            if (UsersVM.Contains(userVM))
            {
                UsersVM.Remove(userVM);
            }
        }

        private void UsersOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs args)
        {
            // Undo or redo restores the lists itself, so the column bookkeeping is skipped and
            // only the stored active-user strings are brought back in line with the users now
            // present.
            if (UndoRoot.Current.IsUndoingOrRedoing)
            {
                SyncActiveUsersStrings(UsersVM.Select(u => u.Guid));
                return;
            }

            if (args.Action == NotifyCollectionChangedAction.Reset)
            {
                // A reset drops every column. The columns are rebuilt only from the items the
                // event carries, so a reset with no new items leaves the grid with no user
                // columns.
                UsersColumnsCollection.ToList().ForEach(c => UsersColumnsCollection.Remove(c));  
                if (args.NewItems != null)
                {
                    args.NewItems.OfType<ExportUserVM>().ForEach(AddColumnToUsersColumnsCollection);  
                }
                return;
            }

            if (args.Action == NotifyCollectionChangedAction.Add)
            {
                args.NewItems.OfType<ExportUserVM>().ForEach(AddColumnToUsersColumnsCollection);  
            }
            else if (args.Action == NotifyCollectionChangedAction.Move)
            {
                // This relies on column i always belonging to user i: moving the user at index 0
                // to index 2 moves column 0 to index 2.
                UsersColumnsCollection.Move(args.OldStartingIndex, args.NewStartingIndex);
            }
            else if (args.Action == NotifyCollectionChangedAction.Remove)
            {
                foreach (ExportUserVM userVM in args.OldItems)
                {
                    // Columns are matched to the removed user by identifier, not by position.
                    var columns = UsersColumnsCollection.Where(col => col.UserGuid == userVM.Guid).ToList();

                    columns.ToList().ForEach(col => UsersColumnsCollection.Remove(col));

                    SafePlcApi.Current.ExportVM.TableRowsVM.ForEach(r => r.DeactivateUser(userVM.Guid));

                    // UsersVM no longer holds the removed user at this point, so its identifier
                    // counts as stale in the sync.
                    SyncActiveUsersStrings(UsersVM.Select(u => u.Guid));

                }
            }
            else if (args.Action == NotifyCollectionChangedAction.Replace)
            {
                SafePlcApi.Current.SimpleDialogProvider.ShowError("Replace in DataGrid is not supported!", true);
            }
        }

        /// <summary>
        /// Walks every export element under each real master device and rewrites its active-users
        /// properties so that only identifiers in currentUsers remain. For "A;B;C" with current
        /// users A and C, "B;" is removed, giving "A;C". For "A;B" with B stale, "B;" is not found,
        /// so "B" alone is removed, giving "A;".
        /// </summary>
        private void SyncActiveUsersStrings(IEnumerable<string> currentUsers)
        {
            foreach (var logicalDeviceVM in MainVM.Singleton.DocVM.LogicalTreeVM.RealMasterDevicesVM)
            {
                var exportElementSplitedProperties = logicalDeviceVM.ExportTreeVM.GetAllDescendantsAs<ExportElementVM>()
                    .Select(element => new { ElementVM = element, Properties = element.GetActiveUsersDynProperties() });

                foreach (var k in exportElementSplitedProperties)
                {
                    foreach (var property in k.Properties)
                    {
                        var pName = property.Id;

                        var val = k.ElementVM[pName] as string;
                        // Properties that are not strings, or that are null or empty, are left as
                        // they are.
                        if (string.IsNullOrEmpty(val))
                        {
                            continue;
                        }
                        

                        // Empty pieces from trailing semicolons are ignored. The split runs once,
                        // so reassigning val inside the loop does not change which entries are
                        // visited.
                        foreach (var user in val.Split(';').Where(u => u.Length > 0).Where(u => !currentUsers.Contains(u)))
                        {
                            if (val.Contains(user + ";"))
                            {
                                val = val.Replace(user + ";", "");
                                k.ElementVM[pName] = val;
                            }
                            else if (val.Contains(user))
                            {
                                val = val.Replace(user, "");
                                k.ElementVM[pName] = val;
                            }
                        }
                    }
                }
            }
        }             

        /// <summary>
        /// The cell template is built from the user's identifier. The header is bound to the user's
        /// Name, so a rename shows up in the header without rebuilding the column.
        /// </summary>
        private void AddColumnToUsersColumnsCollection(ExportUserVM userVM)
        {
            if (userVM == null)
            {
                return;
            }

            var newColumn = new DataGridExportUserColumn
            {
                CellTemplate = Utils.GetDataGridColumnTemplate(userVM.Guid),
                UserGuid = userVM.Guid
            };

            Binding userBinding = new Binding("Name")
            {
                Source = userVM
            };
            BindingOperations.SetBinding(newColumn, DataGridColumn.HeaderProperty, userBinding);
            newColumn.Width = 50;

            UsersColumnsCollection.Add(newColumn);
        }
    }
}
