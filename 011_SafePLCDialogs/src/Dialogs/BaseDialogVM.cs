using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using SafePLCBase.Core.RelayCommands;
using SafePLCDialogs.Core.Enums;
using SafePLCDialogs.Interfaces;

namespace SafePLCDialogs.Dialogs
{
    /// <summary>
    /// Base of the dialog view models: takes the window handed in as "Window", fills it with the
    /// content of GetContent and shows it modal, with this view model as DataContext. The OK and
    /// Cancel commands are bound by the "PropertyDialogStyle" template; OK validates, lets the
    /// dialog write its values and closes with true.
    /// </summary>
    public abstract class BaseDialogVM : INotifyPropertyChanged, IDialogVM
    {
        private DialogButtons _buttonsMode = DialogButtons.OkCancel;

        protected BaseDialogVM()
        {
            OkCommand = new SafePlcRelayCommand(OkExecute);
            CancelCommand = new SafePlcRelayCommand(() => CloseWindow(false));
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public IDictionary<string, object> ProvidedData { get; private set; }

        public Window Window { get; private set; }

        public ICommand OkCommand { get; private set; }

        public ICommand CancelCommand { get; private set; }

        public virtual DialogButtons ButtonsMode
        {
            get { return _buttonsMode; }
            protected set { SetProperty(ref _buttonsMode, value); }
        }

        public virtual string OkBtnText
        {
            get { return "OK"; }
        }

        public bool? OpenDialog(IDictionary<string, object> providedData)
        {
            if (!BeforeOpen(providedData))
            {
                return false;
            }

            // Set last, so the bindings read the values BeforeOpen has prepared.
            Window.DataContext = this;
            return Window.ShowDialog();
        }

        /// <summary>
        /// Creates the content of the dialog; it must not be null.
        /// </summary>
        protected abstract ContentControl GetContent();

        /// <summary>
        /// Keeps the data and prepares the window; false when no window was handed in.
        /// </summary>
        protected virtual bool BeforeOpen(IDictionary<string, object> providedData)
        {
            ProvidedData = providedData;
            Window = providedData != null && providedData.ContainsKey("Window") ? providedData["Window"] as Window : null;
            if (Window == null)
            {
                return false;
            }

            Window.Content = GetContent();
            return true;
        }

        protected virtual bool Validate()
        {
            return true;
        }

        protected virtual void OnOk()
        {
        }

        protected void CloseWindow(bool? result)
        {
            Window.DialogResult = result;
            Window.Close();
        }

        protected bool SetProperty<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
            {
                return false;
            }

            field = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            return true;
        }

        private void OkExecute()
        {
            if (!Validate())
            {
                return;
            }

            OnOk();
            CloseWindow(true);
        }
    }
}
