using System;
using System.Text;
using System.Windows.Input;
using SafePLC.Core.Observers;
using SafePLC.Core.Utilities;
using SafePLC.MVVM.ViewModel;
using SafePLC.MVVM.ViewModel.Document;

namespace SafePLC.Core.Commands
{
    using CommandManager = System.Windows.Input.CommandManager;

    /// <summary>
    /// Abstract command for generic actions.
    /// This class injects standard logging for command execution.
    /// </summary>
    internal abstract class BaseCommand : IBaseCommand
    {
        #region Fields

        /// <summary>
        /// Script recording state is static, so every command instance appends to one shared
        /// record.
        /// </summary>
        public static bool EnableRecordingScriptToTemp = false;
        public static string ScriptToTempFilename = null;
        public static StringBuilder ScriptRecord = new StringBuilder();

        /// <summary>
        /// <see cref="MainVM"/>
        /// </summary>
        private MainVM _mainVM;

        private EventHandler _internalCanExecuteChanged;
        #endregion

        #region Implementation of ICommand
        /// <summary>
        /// Raised when <see cref="CanExecute"/> should be requeryed.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            // Handlers go to both the private list and the WPF requery event, so they fire on
            // explicit raises and on global requeries.
            add
            {
                _internalCanExecuteChanged += value;
                CommandManager.RequerySuggested += value;
            }
            // Removal must mirror the add, or the handler stays rooted by the static requery
            // event.
            remove
            {
                _internalCanExecuteChanged -= value;
                CommandManager.RequerySuggested -= value;
            }
        }

        /// <summary>
        /// Gesture of associated <see cref="KeyBinding"/>.
        /// Is assigned in constructor.
        /// </summary>
        public KeyGesture Gesture { get; protected set; }

        /// <summary>
        /// Indicates whether executing was aborted.
        /// </summary>
        public bool IsAborted { get; set; }
        #endregion

        #region Properties

        public MainVM MainVM
        {
            // The main view model is resolved lazily once and then cached per command.
            get { return _mainVM ?? (_mainVM = new ViewModelLocator().MainVM); }
        }

        public DocumentVM ActiveDocument
        {
            get
            {
                return MainVM.DocVM;
            }
        }

        public SchemeVM ActiveScheme
        {
            get
            {
                return MainVM.DocVM.ActiveSchemeVM;
            }
        }

        /// <summary>
        /// Returns null when no scheme is active instead of throwing.
        /// </summary>
        public SheetVM ActiveSheet
        {
            get
            {
                if (MainVM.DocVM.ActiveSchemeVM == null)
                    return null;

                return MainVM.DocVM.ActiveSchemeVM.ActiveSheetVM;
            }
        }

        /// <summary>
        /// <see cref="IsExecuting"/>
        /// </summary>
        public bool IsExecuting { get; private set; }
        /// <summary>
        /// Indicates whether the cursor should be 'Wait' while executing
        /// Defaults to True.
        /// </summary>
        public bool UseWaitCursor { get; set; }
        #endregion

        /// <summary>
        /// Constructor.
        /// </summary>
        protected BaseCommand()
        {
            IsExecuting = false;
            IsAborted = false;
            UseWaitCursor = true;
        }

        #region Implementation of ICommand

        /// <summary>
        /// Executes specific action as well as <see cref="OnActivate"/> and
        /// <see cref="OnPreExecute"/> code.
        /// </summary>
        /// <param name="parameter">The command parameter.</param>
        public void Execute(object parameter)
        {
            // The call is scripted before execution, so aborted or failed runs are recorded too.
            WriteCommnadToScript(parameter);

            IsExecuting = true;
            // IsExecuting is not reset in a finally block, so an exception from the command leaves
            // it true.
            TryExecute(parameter);
            IsExecuting = false;
        }

        /// <summary>
        /// The specific command work executes in <see cref="OnExecute"/>, 
        /// preceded by <see cref="OnActivate"/> and <see cref="OnPreExecute"/> code.
        /// </summary>
        /// <param name="parameter">The command parameter.</param>
        /// <returns>True on success, False if the command was aborted.</returns>
        public virtual bool TryExecute(object parameter)
        {
            // if the command is aborted because of activation failure, return false right away
            bool succeeded = OnActivate(parameter);
            // Failed activation returns without post execute, so nothing set in pre execute needs
            // undoing.
            if (!succeeded)
                return false;

            // if pre execute fails, the command work is skipped but post execute still runs
            succeeded = OnPreExecute(parameter);
            // An abort flagged during execution counts as failure even when OnExecute returns
            // true.
            if (succeeded)
                succeeded = OnExecute(parameter) && !IsAborted;

            // Post execute runs whenever activation passed, which releases the wait cursor and
            // running command.
            OnPostExecute(parameter, !succeeded);

            return succeeded;
        }

        /// <summary>
        /// Checks whether the command can be executed in its current application state.
        /// </summary>
        /// <param name="parameter">The command parameter.</param>
        /// <returns></returns>
        public virtual bool CanExecute(object parameter)
        {
            return true;
        }
        #endregion

        public void RestartScriptRecording()
        {
            ScriptRecord.Clear();
        }

        public void AddLineToScript(string str)
        {
            // Every line ends with CRLF; the temp log is written only when a file name is set.
            ScriptRecord.Append(str + "\r\n");
            if (!string.IsNullOrEmpty(ScriptToTempFilename))
                SimpleLog.Log(ScriptToTempFilename, str);
        }

        /// <summary>
        /// First part of command execution.
        /// Allows commands to stop execution before any <see cref="OnPreExecute"/> work is started.
        /// </summary>
        /// <param name="parameter">The command parameter.</param>
        /// <returns>True if execution can be continued, False if it should be aborted.</returns>
        protected virtual bool OnActivate(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Second part of command execution.
        /// Allows commands to stop execution before actual command work is done in <see cref="OnExecute"/>.
        /// </summary>
        /// <param name="parameter">The command parameter.</param>
        /// <returns>True if execution can be continued, False if it should be aborted.</returns>
        protected virtual bool OnPreExecute(object parameter)
        {
            // The abort flag is cleared first so a stale abort from an earlier run cannot fail
            // this one.
            IsAborted = false;
            ActiveCommand.Singleton.RunningCommand = this;
            VisualUpdateDispatcher.Singleton.RaiseEvent(this, VisualUpdateDispatcher.EventPreExecute);
            // The wait cursor is set only if it is not already active, so the cursor is not
            // refreshed twice.
            if (UseWaitCursor && Mouse.OverrideCursor != Cursors.Wait)
            {
                Mouse.OverrideCursor = Cursors.Wait;
                Mouse.UpdateCursor();
            }
            return true;
        }

        /// <summary>
        /// Execution of specific command operation.
        /// </summary>
        protected abstract bool OnExecute(object parameter);

        /// <summary>
        /// Third part of command execution.
        /// </summary>
        /// <param name="isAborted">
        /// If the command was not aborted by <see cref="OnActivate"/> or <see cref="OnPreExecute"/>,
        /// this parameter indicates whether the <see cref="OnExecute"/> part was aborted.
        /// </param>
        protected virtual void OnPostExecute(object parameter, bool isAborted)
        {
            // The flag is cleared so the next run starts unaborted; the outcome was already passed
            // as isAborted.
            IsAborted = false;
            ActiveCommand.Singleton.RunningCommand = null;
            VisualUpdateDispatcher.Singleton.RaiseEvent(this, VisualUpdateDispatcher.EventPostExecute);

            // The override is always cleared, even if some outer code had set the wait cursor.
            Mouse.OverrideCursor = null;
        }

        /// <summary>
        /// Writes command call to the global script.
        /// The default behavior writes the command name which is what this implementation does. 
        /// This method is overriden by commands requiring a custom behavior.
        /// </summary>
        protected virtual void WriteCommnadToScript(object parameter)
        {
            AddLineToScript(GetType().Name);
        }

        /// <summary>
        /// Indicates changes in the way that <see cref="ICommand.CanExecute"/> of this instance returns true or false.
        /// </summary>
        public void RaiseCanExecuteChanged()
        {
            OnCanExecuteChanged();
        }

        /// <summary>
        /// <see cref="ICommand.CanExecuteChanged"/>
        /// </summary>
        protected virtual void OnCanExecuteChanged()
        {
            // The delegate is copied first so a concurrent unsubscribe cannot null it between test
            // and call.
            var handeler = _internalCanExecuteChanged;
            if (handeler != null)
                handeler(this, EventArgs.Empty);
        }
    }
}
