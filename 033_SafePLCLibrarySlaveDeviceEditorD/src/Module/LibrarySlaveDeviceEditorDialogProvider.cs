using System;
using System.Windows.Input;
using Prism.Ioc;
using SafePLC.Common.Gui.Commands;
using SafePLC.Common.Gui.Helpers;
using SafePLC.Common.Gui.Interactions;
using SafePLC.Common.Gui.Interactions.Ribbon;
using SafePLC.Common.ServiceFactory;
using SafePLC.LibraryProvider;
using SafePLC.LibrarySlaveDeviceEditor.View;
using SafePlc.Common.Localization.Extensions;

namespace SafePLC.LibrarySlaveDeviceEditor.Dialog.Module
{
    /// <summary>
    /// Provides/registers the dependencies of the <seealso cref="LibrarySlaveDeviceEditorDialogModule"/>.
    /// </summary>
    internal class LibrarySlaveDeviceEditorDialogProvider
        {
        /// <summary>
        /// Interaction handler for editor interaction.
        /// </summary>
        private readonly IInteractionHandler _interactionHandler;

        /// <summary>
        /// View model with data.
        /// </summary>
        private readonly LibrarySlaveDeviceEditorViewModel _viewModel;

        /// <summary>
        /// Library provider.
        /// </summary>
        private readonly ILibraryProvider _libraryProvider;

        /// <summary>
        /// Creates a new instance of the <seealso cref="LibrarySlaveDeviceEditorDialogProvider"/> class.
        /// </summary>
        /// <param name="interactionHandler">Interaction handler for editor interaction.</param>
        /// <param name="viewModel">View model with data.</param>
        /// <param name="libraryProvider">Library provider.</param>
        public LibrarySlaveDeviceEditorDialogProvider(IInteractionHandler interactionHandler, LibrarySlaveDeviceEditorViewModel viewModel, ILibraryProvider libraryProvider)
        {
            _interactionHandler = interactionHandler;
            _viewModel = viewModel;
            _libraryProvider = libraryProvider;
        }

        /// <summary>
        /// Registers the open <seealso cref="LibrarySlaveDeviceEditorView"/> command in the application menu.
        /// </summary>
        /// <param name="containerRegistry">Context registry that provides all context providers and is managing the <seealso cref="LibrarySlaveDeviceEditorDialogProvider"/> instance collection.</param>
        public static void RegisterOpenDialogCommand(IContainerRegistry containerRegistry)
        {
            // The registry is cast to IServiceFactory to resolve services during registration;
            // this cast throws InvalidCastException if the container does not implement that
            // interface.
            var serviceFactory = (IServiceFactory)containerRegistry;

            var ribbonManager = serviceFactory.GetService<IRibbonManager>();
            // Index orders the entry among the other application menu commands. Title holds the
            // resource itself, while the dialog title calls L() on it.
            var descriptor = new GuiCommandDescriptor
            {
                Index = 10,
                Title = SafePlc.Common.Localization.Resources.IDS_Slave_Device_Editor,
                Command = ProvideOpenDialogCommand(serviceFactory),
                IconKey = @"scheme-16x16.png",
                LargeIconKey = @"scheme-32x32.png",
            };

            ribbonManager.RegisterGuiCommandInApplicationMenu(descriptor);
        }

        /// <summary>
        /// Provides the open <seealso cref="LibrarySlaveDeviceEditorView"/> command.
        /// </summary>
        /// <param name="serviceFactory">Service factory to create editor instance.</param>
        /// <returns>Command that opens the editor dialog.</returns>
        private static ICommand ProvideOpenDialogCommand(IServiceFactory serviceFactory)
        {
            return new DelegateCommand(() =>
            {
                LibrarySlaveDeviceEditorDialogProvider source;

                using (new OverrideCursor(Cursors.Wait))
                {
                    // A fresh provider, and with it a view model, is created on every click, so
                    // each opening of the dialog starts from the current library. The wait cursor
                    // covers only this creation, not the time the dialog is open.
                    source = serviceFactory.CreateInstance<LibrarySlaveDeviceEditorDialogProvider>();
                }

                // The dialog is opened outside the cursor scope so the wait cursor is gone while
                // the user works in the modal window.
                source.OpenLibrarySlaveDeviceEditor();
            });
        }

        /// <summary>
        /// Opens the <seealso cref="LibrarySlaveDeviceEditorView"/>.
        /// </summary>
        private void OpenLibrarySlaveDeviceEditor()
        {
            var descriptor = new DialogWindowDescriptor
            {
                Title = SafePlc.Common.Localization.Resources.IDS_Slave_Device_Editor.L(),
                DefaultHeight = 800,
                DefaultWidth = 1000
            };

            var content = new LibrarySlaveDeviceEditorView
            {
                DataContext = _viewModel,
                InteractionHandler = _interactionHandler
            };

            // Only a confirmed dialog with pending edits is saved and announced. Confirming
            // without edits falls through to the else branch, which cancels and reloads just like
            // a cancel.
            if (_interactionHandler.ShowDialog(descriptor, content) && _libraryProvider.HasUnsavedChanges)
            {
                using (new OverrideCursor(Cursors.Wait))
                {
                    // Save comes before RaiseLibraryChanged so listeners reading the library see
                    // the stored state, not the pending one.
                    _libraryProvider.SaveLibrary();
                    _libraryProvider.RaiseLibraryChanged();
                }
            }
            else
            {
                // Pending changes are dropped before the reload so the reload starts from the
                // stored library rather than the edited one.
                _libraryProvider.CancelLibraryPendingChanges();
                _libraryProvider.ReloadLibrary();
            }
        }
    }
}
