using System.Collections.Generic;
using System.Linq;
using SafePLC.Core;
using SafePLC.MVVM.Model;

namespace SafePLC.MVVM.ViewModel.Library
{
    /// <summary>
    /// A library folder shown as one item with a combo box: its children are the choices, and the
    /// chosen one (the folder's default item at first) is what the user works with.
    /// </summary>
    internal class LibraryComboFolderVM : LibraryObjectVM
    {
        private LibraryObjectVM _currentItem;

        public LibraryComboFolderVM(LibraryComboFolder libraryObject, LibraryObjectVM parent)
            : base(libraryObject, parent)
        {
        }

        private LibraryComboFolder ComboFolder
        {
            get { return (LibraryComboFolder)LibObject; }
        }

        /// <summary>The choices are shown in the combo, not as sub-items of the tree.</summary>
        public override IEnumerable<LibraryObjectVM> ChildrenForView
        {
            get { return Enumerable.Empty<LibraryObjectVM>(); }
        }

        /// <summary>Name of the library object's property that names a choice in the combo.</summary>
        public string ItemNameProperty
        {
            get { return ComboFolder.ItemNameProperty; }
        }

        public string ComboTitle
        {
            get { return LocalizationMgr.GetString(ComboFolder.DisplayName); }
        }

        /// <summary>The chosen item; the folder's default item (else the first) until one is chosen.</summary>
        public LibraryObjectVM CurrentItem
        {
            get
            {
                return _currentItem
                    ?? Children.FirstOrDefault(c => c.LibObject != null && c.LibObject.Id == ComboFolder.DefaultItemId)
                    ?? Children.FirstOrDefault();
            }
            set
            {
                _currentItem = value;
                RaisePropertyChanged("CurrentItem");
            }
        }
    }
}
