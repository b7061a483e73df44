using System;
using System.Windows;
using System.ComponentModel;
using System.Windows.Controls;
using SafePLC.Common.Gui.Interactions;
using SafePLC.LibrarySlaveDeviceEditor.View;
using SafePlc.Common.Localization.Extensions;

namespace SafePLC.LibrarySlaveDeviceEditor.Dialog
{
    /// <summary>
    /// Library editor view.
    /// </summary>
    public partial class LibrarySlaveDeviceEditorView : UserControl, IDialogControl
    {
        /// <summary>
        /// Called when dialog is canceled.
        /// </summary>
        public event Action Canceled = () => { };

        /// <summary>
        /// Called when dialog is completed.
        /// </summary>
        public event Action Completed = () => { };

        /// <summary>
        /// Creates a new instance of the <seealso cref="LibrarySlaveDeviceEditorView"/> class.
        /// </summary>
        public LibrarySlaveDeviceEditorView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Dialog closing event handler.
        /// </summary>
        /// <param name="sender">Notification event source.</param>
        /// <param name="e">Notification event arguments.</param>
        public void DialogClosingHandler(object sender, CancelEventArgs e)
        {
            // Setting Cancel keeps the window open. Closing goes ahead only when there are no
            // unsaved edits or the user agrees to discard them.
            e.Cancel = !ShouldCancelChanges();
        }

        /// <summary>
        /// Gets or sets an object for user interaction with the application.
        /// </summary>
        public IInteractionHandler InteractionHandler { get; set; }

        /// <summary>
        /// OK button click event handler.
        /// </summary>
        /// <param name="sender">Notification event source.</param>
        /// <param name="e">Notification event arguments.</param>
        private void OKButton_OnClick(object sender, RoutedEventArgs e)
        {
            // Completed and Canceled start with empty handlers, so raising them without
            // subscribers cannot throw.
            Completed();
        }

        /// <summary>
        /// Cancel button click event handler.
        /// </summary>
        /// <param name="sender">Notification event source.</param>
        /// <param name="e">Notification event arguments.</param>
        private void CancelButton_OnClick(object sender, RoutedEventArgs e)
        {
            Canceled();
        }

        /// <summary>
        /// Checks library for unsaved changes.
        /// </summary>
        /// <returns> True if there are no unsaved changes or the user agreed to discard them. </returns>
        private bool ShouldCancelChanges()
        {
            // If DataContext is not the editor view model, the close is never blocked and no
            // question is asked.
            if (this.DataContext is LibrarySlaveDeviceEditorViewModel viewModel && viewModel.HasUnsavedChanges)
            {
                // InteractionHandler must be set before the dialog closes with unsaved edits;
                // otherwise this line throws NullReferenceException.
                return InteractionHandler.ShowEnquiry(
                    SafePlc.Common.Localization.Resources.IDS_Slave_Device_Editor.L(),
                    SafePlc.Common.Localization.Resources.IDS_Are_you_sure_you_want_to_discard_all_the_changes.L());
            }

            return true;
        }
    }
}
