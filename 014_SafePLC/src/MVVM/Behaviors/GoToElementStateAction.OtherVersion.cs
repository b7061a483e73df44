using System.Windows;
using System.Windows.Interactivity;

namespace SafePLC.MVVM.Behaviors
{
    /// <summary>
    /// This Action allows you to invoke the VisualStateManager.GoToElementState method. 
    /// The content of the application's MainWindow will be used as the state group FrameworkElement.
    /// </summary>
    public class GoToElementStateAction : TriggerAction<DependencyObject>
    {
        /// <summary>
        /// No metadata is registered, so StateName defaults to null.
        /// </summary>
        public static readonly DependencyProperty StateNameProperty = 
            DependencyProperty.Register(
                "StateName",
                typeof(string),
                typeof(GoToElementStateAction),
                null);

        public string StateName
        {
            get { return (string)GetValue(StateNameProperty); }
            set { SetValue(StateNameProperty, value); }
        }

        protected override void Invoke(object parameter)
        {
            // The target is the main window's content, not the associated object. Nothing happens
            // when that content is not a FrameworkElement, and the state change is not animated.
            var frameworkElement = Application.Current.MainWindow.Content as FrameworkElement;

            if (frameworkElement != null)
            {
                VisualStateManager.GoToElementState(frameworkElement, StateName, false);
            }
        }
    }
}
