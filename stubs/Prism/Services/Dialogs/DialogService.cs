// Stand-in for Prism (Prism.Services.Dialogs): the dialog service shows a view registered by name in
// a modal window, and its view model closes it with a result.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using Prism.Ioc;
using Prism.Regions;

namespace Prism.Services.Dialogs
{
    public enum ButtonResult
    {
        None = 0,
        OK = 1,
        Cancel = 2
    }

    public interface IDialogParameters
    {
        T GetValue<T>(string key);
    }

    public class DialogParameters : IDialogParameters
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public void Add(string key, object value) => _values[key] = value;

        public T GetValue<T>(string key) => _values.TryGetValue(key, out var value) ? (T)value : default;
    }

    public interface IDialogResult
    {
        ButtonResult Result { get; }
    }

    public class DialogResult : IDialogResult
    {
        public DialogResult(ButtonResult result = ButtonResult.None)
        {
            Result = result;
        }

        public ButtonResult Result { get; }
    }

    /// <summary>The view model of a dialog.</summary>
    public interface IDialogAware
    {
        string Title { get; }

        event Action<IDialogResult> RequestClose;

        bool CanCloseDialog();

        void OnDialogClosed();

        void OnDialogOpened(IDialogParameters parameters);
    }

    /// <summary>The window that hosts a dialog; a WPF Window provides all but Result.</summary>
    public interface IDialogWindow
    {
        object Content { get; set; }

        object DataContext { get; set; }

        Window Owner { get; set; }

        IDialogResult Result { get; set; }

        event CancelEventHandler Closing;

        event EventHandler Closed;

        void Close();

        bool? ShowDialog();
    }

    public interface IDialogService
    {
        void ShowDialog(string name, IDialogParameters parameters = null, Action<IDialogResult> callback = null);
    }

    public class DialogService : IDialogService
    {
        private readonly IContainerProvider _container;

        public DialogService(IContainerProvider container)
        {
            _container = container;
        }

        public void ShowDialog(string name, IDialogParameters parameters = null, Action<IDialogResult> callback = null)
        {
            var registration = (ViewRegistration)_container.Resolve(typeof(ViewRegistration), name);
            var view = (FrameworkElement)_container.Resolve(registration.ViewType);
            Region.AutowireViewModel(view, registration, _container);
            var viewModel = view.DataContext as IDialogAware
                ?? throw new InvalidOperationException("The view model of dialog " + name + " must implement IDialogAware");

            var window = (IDialogWindow)_container.Resolve(typeof(IDialogWindow));
            window.Content = view;
            window.DataContext = viewModel;
            if (window is Window wpfWindow)
                wpfWindow.Title = viewModel.Title ?? string.Empty;
            // The owner is the application's main window here; Prism makes the currently active
            // window the owner.
            window.Owner = Application.Current?.MainWindow != window ? Application.Current?.MainWindow : null;

            Action<IDialogResult> requestClose = result =>
            {
                window.Result = result;
                window.Close();
            };
            viewModel.RequestClose += requestClose;
            window.Closing += (s, e) => e.Cancel = !viewModel.CanCloseDialog();
            window.Closed += (s, e) =>
            {
                viewModel.RequestClose -= requestClose;
                viewModel.OnDialogClosed();
                callback?.Invoke(window.Result ?? new DialogResult());
            };

            viewModel.OnDialogOpened(parameters ?? new DialogParameters());
            window.ShowDialog();
        }
    }
}
