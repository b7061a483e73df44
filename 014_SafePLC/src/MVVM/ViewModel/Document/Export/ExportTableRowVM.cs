/*
 * Presents one row of an element's export table: the property ids of its name, value, minimum,
 * maximum, unit and description cells, plus the row's active users. The active users are held as a
 * semicolon-terminated list of user id strings in the element's dynamic property named by the
 * row's active-users cell. That property is reached through a new PropertyWrapper on each access.
 * The checkbox commands read the user id from the checkbox Tag and add or remove it through
 * ActiveUsersString, which records an undo command for each change.
 */
using System.Windows;
using System.Windows.Controls;
using GalaSoft.MvvmLight.Command;
using SafePLC.Core;
using SafePLC.Core.UndoFw;
using SafePLC.MVVM.Model.Library.Export;
using SafePLC.MVVM.ViewModel.Document.Base;

namespace SafePLC.MVVM.ViewModel.Document.Export
{
    internal class ExportTableRowVM : ViewModelUndo
    {
        private readonly System.Dynamic.DynamicObject _wrapper; // can be ElementObjectVm, PropertyGridWrapper, internally wrapping an ElementObjectVM, this is usually user-generated ExportElement
        private readonly ExportTableRow _row;

        public RelayCommand<RoutedEventArgs> UserActivatedCommand { get; private set; }
        public RelayCommand<RoutedEventArgs> UserDeactivatedCommand { get; private set; }

        public System.Dynamic.DynamicObject Wrapper
        {
            get
            {
                return _wrapper;
            }
        }

        /// <summary>
        /// The row is hidden only when the wrapper wraps an ElementObjectVM whose model has the
        /// value-cell property and that property reports not visible. In every other case the row
        /// is visible.
        /// </summary>
        public bool IsVisible
        {
            get
            {
                var wrapper = Wrapper as PropertyGridWrapper;
                var vm = wrapper == null ? null : wrapper.Instance as ElementObjectVM;
                if (vm != null)
                {
                    var property = vm.ModelAsElementObjectM.Property(ValueCellPropertyId);
                    if (property != null)
                        return property.Visible();
                }

                return true;
            }
        }

        #region ActiveUsers

        public string ActiveUsersString
        {
            get
            {
                // ActiveUsersWrapper is null when the element lacks the active-users property, and
                // the row then has no active users.
                var activeUsers = ActiveUsersWrapper;
                return activeUsers == null ? string.Empty : (string)activeUsers.Value;
            }
            set
            {
                var activeUsers = ActiveUsersWrapper;
                // Without the active-users property the set is ignored and no undo command is
                // recorded.
                if (activeUsers == null)
                    return;
                // Each set opens its own undo command, so one checkbox click is one undo step.
                // IsActive is raised as well because it is derived from this string.
                Undo.NewUndoCommand("IDS_Undo_Change_Export_User_Rights");
                Undo.OnChangingProperty(this, "ActiveUsersString", activeUsers.Value, value, true);
                activeUsers.Value = value;
                RaisePropertyChanged("ActiveUsersString");
                RaisePropertyChanged("IsActive");
            }
        }
        public bool IsActive { get { return !string.IsNullOrEmpty(ActiveUsersString); } }

        private PropertyWrapper ActiveUsersWrapper { get { return GetWrapperForCell(_row.ActiveUsersCell); } }
        #endregion

        public string NameCellPropertyId { get { return _row.NameCell.PropertyId; } }
        public string ValueCellPropertyId { get { return _row.ValueCell.PropertyId; } }
        public string MinimumCellPropertyId { get { return _row.MinimumCell.PropertyId; } }
        public string MaximumCellPropertyId { get { return _row.MaximumCell.PropertyId; } }
        public string UnitCellPropertyId { get { return _row.UnitCell.PropertyId; } }
        public string DescriptionCellPropertyId { get { return _row.DescriptionCell.PropertyId; } }

        public ExportTableRowVM(PropertyGridWrapper wrapper, ExportTableRow row)
        {
            _wrapper = wrapper;
            _row = row;
            UserActivatedCommand = new RelayCommand<RoutedEventArgs>(UserActivatedExecute);
            UserDeactivatedCommand = new RelayCommand<RoutedEventArgs>(UserDeactivatedExecute);
        }

        private void UserActivatedExecute(RoutedEventArgs par)
        {
            // A source that is not a checkbox, or a Tag that is not a string, is ignored.
            var checkBox = par.Source as CheckBox;
            var userGuid = checkBox != null ? checkBox.Tag as string : null;
            if (userGuid != null)
                ActivateUser(userGuid);
        }

        private void UserDeactivatedExecute(RoutedEventArgs par)
        {
            var checkBox = par.Source as CheckBox;
            var userGuid = checkBox != null ? checkBox.Tag as string : null;
            if (userGuid != null)
                DeactivateUser(userGuid);
        }

        /// <summary>
        /// Uses a substring check and appends the id with a trailing semicolon. For example,
        /// activating "A" on an empty string gives "A;", and then "B" gives "A;B;".
        /// </summary>
        public void ActivateUser(string userGuid)
        {
            if (!ActiveUsersString.Contains(userGuid))
                ActiveUsersString += userGuid + ";";
        }

        /// <summary>
        /// Removes the id together with its semicolon when present, otherwise the bare id. For
        /// example, deactivating "A" in "A;B;" leaves "B;".
        /// </summary>
        public void DeactivateUser(string userGuid)
        {
            if (ActiveUsersString.Contains(userGuid + ";"))
                ActiveUsersString = ActiveUsersString.Replace(userGuid + ";", "");
            else if (ActiveUsersString.Contains(userGuid))
                ActiveUsersString = ActiveUsersString.Replace(userGuid, "");
        }

        /// <summary>
        /// Notifies listeners directly through PropertyChangedHandler instead of going through
        /// RaisePropertyChanged.
        /// </summary>
        public void RaisePropertyChangedLight(string propertyName)
        {
            var handler = PropertyChangedHandler;
            if (handler != null)
                handler(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Builds a new wrapper on every call. It returns null unless the row wraps a
        /// PropertyGridWrapper around an ElementObjectVM that has the cell's dynamic property.
        /// </summary>
        private PropertyWrapper GetWrapperForCell(ExportTableCell cell)
        {
            var wrapper = _wrapper as PropertyGridWrapper;
            if (wrapper != null)
            {
                var elementObjectVm = wrapper.Instance as ElementObjectVM;
                // make sure that we have the property available
                if (elementObjectVm != null && elementObjectVm.HasDynamicProperty(cell.PropertyId))
                    return new PropertyWrapper(elementObjectVm, cell.PropertyId);
            }

            return null;
        }
    }
}
