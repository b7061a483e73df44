/*
 * When its trigger fires, it switches the main window's content to the visual state named by
 * StateName, without transitions. The element the action is attached to plays no part.
 */
using System.Windows;
using System.Windows.Interactivity;

namespace SafePLC.MVVM.Behaviors
{
    public class GoToElementStateAction : TriggerAction<DependencyObject>
    {
        public static readonly DependencyProperty StateNameProperty = DependencyProperty.Register("StateName", typeof(string), typeof(GoToElementStateAction), null);

        public string StateName
        {
            get { return (string)GetValue(StateNameProperty); }
            set { SetValue(StateNameProperty, value); }
        }

        protected override void Invoke(object parameter)
        {
            var mainWindowContent = Application.Current.MainWindow.Content as FrameworkElement;

            // Content that is not a FrameworkElement, such as a plain string, is skipped silently.
            if (mainWindowContent != null)
                VisualStateManager.GoToElementState(mainWindowContent, StateName, false);
        }
    }
}
