// Stand-in for DevExpress.Mvvm (BindableBase, DelegateCommand, UICommand, IDialogService) and the helper
// extensions of DevExpress.Mvvm.Native and DevExpress.Xpf.Core.Native that the callers use.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Input;

namespace DevExpress.Mvvm
{
    /// <summary>Base of view models that report property changes.</summary>
    public abstract class BindableBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected void RaisePropertiesChanged(params string[] propertyNames)
        {
            foreach (var name in propertyNames)
                RaisePropertyChanged(name);
        }
    }

    /// <summary>Command that runs a delegate; CanExecuteChanged follows the WPF requery.</summary>
    public class DelegateCommand<T> : ICommand
    {
        private readonly Action<T> _execute;
        private readonly Func<T, bool> _canExecute;
        private EventHandler _canExecuteChanged;

        public DelegateCommand(Action<T> executeMethod) : this(executeMethod, null) { }

        public DelegateCommand(Action<T> executeMethod, Func<T, bool> canExecuteMethod)
        {
            _execute = executeMethod ?? throw new ArgumentNullException(nameof(executeMethod));
            _canExecute = canExecuteMethod;
        }

        public event EventHandler CanExecuteChanged
        {
            add { _canExecuteChanged += value; CommandManager.RequerySuggested += value; }
            remove { _canExecuteChanged -= value; CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(T parameter) => _canExecute == null || _canExecute(parameter);

        public void Execute(T parameter)
        {
            if (CanExecute(parameter))
                _execute(parameter);
        }

        public void RaiseCanExecuteChanged() => _canExecuteChanged?.Invoke(this, EventArgs.Empty);

        bool ICommand.CanExecute(object parameter) => CanExecute(Convert(parameter));

        void ICommand.Execute(object parameter) => Execute(Convert(parameter));

        private static T Convert(object parameter)
        {
            if (parameter == null || parameter is T)
                return parameter == null ? default(T) : (T)parameter;
            return (T)System.Convert.ChangeType(parameter, typeof(T));
        }
    }

    public class DelegateCommand : DelegateCommand<object>
    {
        public DelegateCommand(Action executeMethod) : this(executeMethod, null) { }

        public DelegateCommand(Action executeMethod, Func<bool> canExecuteMethod)
            : base(_ => executeMethod(), canExecuteMethod == null ? (Func<object, bool>)null : _ => canExecuteMethod())
        {
        }
    }

    /// <summary>A dialog button: caption, command and its default/cancel role.</summary>
    public class UICommand : BindableBase
    {
        private object _caption;

        public object Id { get; set; }

        public object Caption
        {
            get { return _caption; }
            set { _caption = value; RaisePropertyChanged(nameof(Caption)); }
        }

        public ICommand Command { get; set; }

        public bool IsDefault { get; set; }

        public bool IsCancel { get; set; }
    }

    /// <summary>Shows a view model as a modal dialog with the given buttons; returns the button chosen.</summary>
    public interface IDialogService
    {
        UICommand ShowDialog(IEnumerable<UICommand> dialogCommands, string title, object viewModel);
    }
}

namespace DevExpress.Mvvm.Native
{
    public static class MayBe
    {
        /// <summary>Applies the evaluator, or gives null when the input is null.</summary>
        public static TR With<TI, TR>(this TI input, Func<TI, TR> evaluator) where TI : class where TR : class
        {
            return input == null ? null : evaluator(input);
        }
    }

    public static class EnumerableExtensions
    {
        public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
        {
            foreach (var item in source)
                action(item);
        }
    }
}

namespace DevExpress.Xpf.Core.Native
{
    public static class CollectionExtensions
    {
        public static void AddRange<T>(this ICollection<T> target, IEnumerable<T> items)
        {
            foreach (var item in items)
                target.Add(item);
        }
    }
}

namespace DevExpress.Mvvm.UI.Interactivity
{
    // Imported by a caller that uses none of its types; keeps the namespace present.
    internal static class NamespaceMarker { }
}

namespace DevExpress.Data
{
    // Imported by a caller that uses none of its types; keeps the namespace present.
    internal static class NamespaceMarker { }
}

namespace DevExpress.Utils
{
    public enum DefaultBoolean
    {
        True,
        False,
        Default
    }
}
