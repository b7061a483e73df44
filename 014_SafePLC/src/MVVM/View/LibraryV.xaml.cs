/*
 * Code-behind for a library tree that is shown only while its SchemeType equals ActiveSchemeType.
 * A change to either dependency property leads to UpdateVisibility. When the two match,
 * UpdateVisibility collapses nothing and tells the shared library view model
 * (MainVM.Singleton.DocVM.Library) that this scheme's library has just been shown. Mouse handlers
 * pass selection and double clicks to that same view model, and start drags for objects that are
 * not folders.
 */
using System.Windows.Controls;
using System.Windows;
using System.Windows.Input;
using SafePLC.Core.Utilities.DragAndDrop;
using SafePLC.MVVM.Model;
using SafePLC.MVVM.ViewModel;
using SafePLC.MVVM.ViewModel.Library;

namespace SafePLC.MVVM.View
{
    /// <summary>
    /// Interaction logic for LibraryV.xaml
    /// </summary>
    public partial class LibraryV
    {
        /// <summary>
        /// Both properties default to NotDefined. The change callbacks do not run for default
        /// values, so a view whose properties are never set keeps its default Visible state.
        /// </summary>
        public static readonly DependencyProperty SchemeTypeProperty = DependencyProperty.Register("SchemeType", typeof(SchemeTypeM), typeof(LibraryV), new PropertyMetadata(SchemeTypeM.NotDefined, SchemeTypeChanged));
        public static readonly DependencyProperty ActiveSchemeTypeProperty = DependencyProperty.Register("ActiveSchemeType", typeof(SchemeTypeM), typeof(LibraryV), new PropertyMetadata(SchemeTypeM.NotDefined, ActiveSchemeTypeChanged));

        private static void SchemeTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The cast holds because the property is registered with LibraryV as its owner type.
            LibraryV library = (LibraryV) d;
            library.UpdateVisibility();
        }

        public SchemeTypeM SchemeType
        {
            get { return (SchemeTypeM)GetValue(SchemeTypeProperty); }
            set { SetValue(SchemeTypeProperty, value); }
        }

        public SchemeTypeM ActiveSchemeType
        {
            get { return (SchemeTypeM)GetValue(ActiveSchemeTypeProperty); }
            set { SetValue(ActiveSchemeTypeProperty, value); }
        }

        private static void ActiveSchemeTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var library = (LibraryV)d;
            library.UpdateVisibility();
        }

        public LibraryV()
        {
            InitializeComponent();
        }

        private void UpdateVisibility()
        {
            // A change callback fires only when the value really changes, so if the two types
            // match after a change, they did not match before it. The notification therefore fires
            // only on the switch into the visible state. For example, with SchemeType A, changing
            // ActiveSchemeType from B to A shows the view and notifies the library once.
            Visibility = ActiveSchemeType == SchemeType ? Visibility.Visible : Visibility.Collapsed;
            if (ActiveSchemeType == SchemeType)
            {
                //visibility changed and the library for this scheme type is visible now
                MainVM.Singleton.DocVM.Library.OnLibraryForSchemeIsJustShowed(SchemeType);
            }
        }

        private void TreeViewItem_LeftMouseDown(object sender, 
            MouseButtonEventArgs e)
        {
            LibraryObjectVM objVm = ((TreeViewItem) sender).DataContext as LibraryObjectVM;

            // Only an item that is already selected is passed on; a mouse-down on an unselected
            // item sends nothing.
            if (objVm != null && objVm.IsSelected)
            {
                MainVM.Singleton.DocVM.Library.OnLibraryObjectSelectionChanged(objVm);
            }
        }

        /// <summary>
        /// Dragging a library object (not a folder) drops it where it is let go on a sheet.
        /// </summary>
        private void TreeViewItem_MouseMove(object sender, MouseEventArgs e)
        {
            LibraryObjectVM objVm = ((TreeViewItem)sender).DataContext as LibraryObjectVM;
            // Folders and other data contexts give the helper null instead of the object.
            TreeDragDropHelper.DragOnMouseMove(sender, e, objVm != null && !objVm.IsFolder ? objVm : null);
        }

        /// <summary>
        /// A double click chooses the library object for drop by click on a sheet.
        /// </summary>
        private void TreeViewItem_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            LibraryObjectVM objVm = ((TreeViewItem)sender).DataContext as LibraryObjectVM;
            if (objVm != null)
            {
                MainVM.Singleton.DocVM.Library.OnLibraryObjectDoubleClick(objVm);
                // The event is marked handled only after a library object has been passed on;
                // other data contexts leave it unhandled.
                e.Handled = true;
            }
        }
    }
}
