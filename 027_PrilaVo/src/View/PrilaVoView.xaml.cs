/*
 * Dialog control linking PrilaVoViewModel's import events to the dialog host. It subscribes to
 * whichever PrilaVoViewModel becomes its DataContext and shows a wait cursor while an import runs.
 * It then raises Completed when the import finishes and Canceled when the cancel button is
 * clicked.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using PrilaVo.View.ViewModels;
using SafePLC.Common.Gui.Interactions;

namespace PrilaVo.View
{
    public partial class PrilaVoView : UserControl, IDialogControl
    {
        /// <summary>
        /// Both events start with an empty handler, so they can be raised without a null check.
        /// </summary>
        public event Action Canceled = () => { };
        public event Action Completed = () => { };

        public PrilaVoView()
        {
            InitializeComponent();

            DataContextChanged += PrilaVoView_OnDataContextChanged;
        }

        /// <summary>
        /// The handler is empty, so closing the dialog is never cancelled here.
        /// </summary>
        public void DialogClosingHandler(object sender, CancelEventArgs e)
        {
        }

        private void PrilaVoView_OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Handlers are detached from the old view model so its later imports no longer drive
            // this view's cursor or Completed event.
            if (e.OldValue is PrilaVoViewModel oldValue)
            {
                oldValue.ImportStarted -= ViewModel_OnImportStarted;
                oldValue.ImportCompleted -= ViewModel_OnImportCompleted;
            }

            if (e.NewValue is PrilaVoViewModel newValue)
            {
                newValue.ImportStarted += ViewModel_OnImportStarted;
                newValue.ImportCompleted += ViewModel_OnImportCompleted;
            }
        }

        private static void ViewModel_OnImportStarted()
        {
            Mouse.OverrideCursor = Cursors.Wait;
            Mouse.UpdateCursor();
        }

        private void ViewModel_OnImportCompleted()
        {
            // Setting the override to null brings back the normal cursor before the host is told
            // that the import is done.
            Mouse.OverrideCursor = null;
            Mouse.UpdateCursor();

            Completed();
        }

        private void CancelButton_OnClick(object sender, RoutedEventArgs e)
        {
            Canceled();
        }
    }
}
