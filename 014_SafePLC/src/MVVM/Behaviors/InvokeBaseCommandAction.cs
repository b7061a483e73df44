/*
 * WPF trigger action that runs its bound IBaseCommand when CommandParameter changes, not when the
 * trigger fires. Invoke is empty, so trigger firings do nothing on their own. The
 * parameter-changed callback reads the current Command and passes the new parameter through
 * CanExecute and then Execute.
 */
using System.Windows;
using System.Windows.Interactivity;
using SafePLC.Core.Commands;

namespace SafePLC.MVVM.Behaviors
{
    /// <summary>
    /// Overriding the base class invocation of the Microsoft.Expression.Interactivity.Core.InvokeCommandAction as it causes strange behaviors using the EventTrigger
    /// http://www.cambiaresearch.com/articles/149/why-is-eventtrigger-firing-twice
    /// </summary>
    public class InvokeBaseCommandAction : TriggerAction<DependencyObject>
    {
        /// <summary>
        /// Registered without metadata, so changing Command runs no callback and does not execute
        /// anything.
        /// </summary>
        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.Register("Command", typeof(IBaseCommand), typeof(InvokeBaseCommandAction),
                null);

        public static readonly DependencyProperty CommandParameterProperty =
            DependencyProperty.Register("CommandParameter", typeof(object), typeof(InvokeBaseCommandAction),
                new PropertyMetadata(null, CommandParameterChangedCallback)); 

        public IBaseCommand Command
        {
            get { return (IBaseCommand)GetValue(CommandProperty); } 
            set { SetValue(CommandProperty, value); }
        }

        public object CommandParameter
        { 
            get { return GetValue(CommandParameterProperty); }
            set { SetValue(CommandParameterProperty, value); }
        }

        private static void CommandParameterChangedCallback(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            var action = (InvokeBaseCommandAction) dependencyObject;
            var command = action.Command;

            // A parameter change made while Command is still null is skipped and not replayed once
            // a command is bound later. The same happens when CanExecute returns false.
            if (command == null || !command.CanExecute(action.CommandParameter))
                return ;

            command.Execute(action.CommandParameter);
        }

        /// <summary>
        /// Left empty on purpose, so firing the trigger executes nothing; execution happens only
        /// through the parameter callback.
        /// </summary>
        protected override void Invoke(object parameter)
        {
        }
    }
}
