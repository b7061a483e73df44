/*
 * Declares a tree-view scheme that extends the public scheme contract and raises property-change
 * notifications. It adds three events: sheets changed, which carries the new sheets; a switch to
 * tree view, which carries a flag; and deletion. It also exposes a settable name and selected
 * sheet, the sheet view models and read-only mode flags.
 */
using SafePLC.Core;
using SafePLC.MVVM.Model.TreeViewScheme;
using SafePLC.MVVM.ViewModel.Document;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace SafePLC.MVVM.ViewModel.TreeViewScheme
{
    internal interface ITreeViewScheme : ITreeViewSchemePublic, INotifyPropertyChanged
    {
        event Action<IEnumerable<ITreeViewPropertiesSheet>> SheetsChangedEvent;
        event Action<bool> SchemeChangedToTreeView;
        event Action TreeViewSchemeDeleted;

        string SchemeName { get; set; }
        string BrowserName { get; }
        IEnumerable<SheetVM> SheetsVM { get; }
        SheetVM SelectedItem { get; set; }
        bool IsExportMode { get; }
        bool IsInterfaceMode { get; }
    }
}
