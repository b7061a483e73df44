/*
 * Abstract base for tree view scheme view models that tracks the scheme name, the selected sheet
 * and the interface mode, and relays Messenger messages as plain .NET events. The constructor
 * copies its initial state from the scheme parameters and then registers for interface mode and
 * scheme change messages. After that, the message handlers keep the export mode flag current and
 * raise SchemeChangedToTreeView or TreeViewSchemeDeleted.
 */
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;

using SafePLC.Core;
using SafePLC.MVVM.Messages;
using SafePLC.MVVM.Model;
using SafePLC.MVVM.Model.TreeViewScheme;
using SafePLC.MVVM.ViewModel.Document;
using SafePLC.MVVM.ViewModel.Document.Base;
namespace SafePLC.MVVM.ViewModel.TreeViewScheme
{
    abstract class TreeViewSchemeVM : SchemeVM, ITreeViewScheme, ITreeViewSchemePublic, INotifyPropertyChanged
    {
        private string _schemeName;

        private bool _isInterfaceMode;

        //for others implementation
        protected readonly ITreeViewSchemeParameters _schemeParameters;

        private SheetVM _selectedItem;
        public abstract SheetVM AddObjectsToSheet(ITreeViewPropertyHolder parentPropertyHolder, IEnumerable<ElementObjectVM> sourceVM, TreeViewBrowserSelectionStrategy treeViewBrowserSelectionStrategy, bool isInExportMode = false);

        public event PropertyChangedEventHandler PropertyChanged;
        public event Action<IEnumerable<ITreeViewPropertiesSheet>> SheetsChangedEvent;
        public event Action<bool> SchemeChangedToTreeView;
        public event Action TreeViewSchemeDeleted;

        /// <summary>
        /// This returns the last value received from InterfaceModeChangedMessage, which starts out
        /// as the parameters' value, while IsInterfaceMode always reads the parameters directly.
        /// </summary>
        public bool IsExportMode { get { return _isInterfaceMode; } }
        public bool IsInterfaceMode { get { return _schemeParameters.IsInterfaceMode; } }

        public string SchemeName {
            get { return _schemeName; }
            set {
                _schemeName = value;
                NotifyPropertyChanged();
            }
        }

        public override SheetVM SelectedItem {
            get { return _selectedItem; }
            set {
                // Assigning the current sheet again returns early, so no selection message or
                // property notification is sent.
                if ( _selectedItem == value )
                    return;

                _selectedItem = value;

                // A null value fails the type test, so clearing the selection sends no
                // TreeViewSheetSelectionChangedMessage.
                if ( value is ITreeViewSheet )
                    Messenger.Default.Send( new TreeViewSheetSelectionChangedMessage( value as ITreeViewSheet, string.Empty ) );

                NotifyPropertyChanged( nameof( SelectedItem ) );

                // Any exception thrown by an IsVisible listener is swallowed, so the new selection
                // stays in place.
                try {
                    NotifyPropertyChanged( nameof( IsVisible ) );
                } catch ( Exception ) {
                    //ignored
                }
            }
        }
        public TreeViewSchemeVM( SchemeM scheme, ITreeViewSchemeParameters schemeParameters, Dictionary<ICloneableObj, IObjectVM> modelToViewModelMap ) : base( scheme, modelToViewModelMap ) {
            _schemeParameters = schemeParameters;
            SchemeName = _schemeParameters.Name;
            _isInterfaceMode = _schemeParameters.IsInterfaceMode;

            // The handler only stores the flag and raises no PropertyChanged, so bindings to
            // IsExportMode are not refreshed.
            Messenger.Default.Register<InterfaceModeChangedMessage>( this, message => {
                _isInterfaceMode = message.IsInterfaceMode;
            } );
            Messenger.Default.Register<SchemeChangedMessage>( this, message => {
                // Identifiers other than these two are ignored.
                switch ( message.Identifier ) {
                    case "ClosedProject": {
                        OnDeletedSchemeChangedEvent();
                        break;
                    }
                    case "SchemeChanged": {
                        // The argument is true only for a tree view scheme; a null Content gives
                        // false.
                        OnSchemeChangedEvent( message.Content?.SchemeType == SchemeTypeM.TreeViewScheme );
                        break;
                    }
                }
            } );
        }

        protected void OnSheetsChangedEvent() {
            // OfType is lazy, so the sheets are filtered only when a handler enumerates the
            // sequence.
            SheetsChangedEvent?.Invoke( SheetsVM.OfType<ITreeViewPropertiesSheet>() );
        }

        private void OnSchemeChangedEvent( bool flag ) {
            SchemeChangedToTreeView?.Invoke( flag );
        }
        private void OnDeletedSchemeChangedEvent() {
            TreeViewSchemeDeleted?.Invoke( );
        }

        /// <summary>
        /// CallerMemberName fills in the calling member's name, so the SchemeName setter reports
        /// "SchemeName" without passing it.
        /// </summary>
        protected virtual void NotifyPropertyChanged( [CallerMemberName] string propertyName = null ) {
            PropertyChanged?.Invoke( this, new PropertyChangedEventArgs( propertyName ) );
        }
    }
}
