/*
 * Provides a shared event hub that broadcasts named visual events through the standard
 * PropertyChanged event, with the property name carrying the event name. Code that wants an
 * update, arrange, dirty mark or deletion handled calls RaiseEvent on Singleton with one of the
 * static name properties. Listeners subscribe to Singleton.PropertyChanged and compare
 * PropertyName against the same properties, so both sides must agree on these strings.
 */
namespace SafePLC.Core.Observers
{
    using System.ComponentModel;

    internal class VisualUpdateDispatcher : INotifyPropertyChanged
    {
        /// <summary>
        /// Built once when the type is first used; the protected constructor keeps code outside the
        /// class and its subclasses from creating more instances.
        /// </summary>
        private static VisualUpdateDispatcher _singleton = new VisualUpdateDispatcher();

        public event PropertyChangedEventHandler PropertyChanged;
        
        public static VisualUpdateDispatcher Singleton
        {
            get { return _singleton; }
        }

        public static string EventPreExecute
        {
            get { return "PreExecute"; }
        }

        public static string EventPostExecute
        {
            get { return "PostExecute"; }
        }

        public static string EventForceUpdate
        {
            get { return "ForceUpdate"; }
        }

        public static string EventForceArrange
        {
            get { return "ForceArrange"; }
        }

        public static string EventSkipArrange
        {
            get { return "SkipArrange"; }
        }

        public static string EventSkipLogicalUpdate
        {
            get { return "SkipLogicalUpdate"; }
        }

        public static string EventVisualRearrange
        {
            get { return "VisualRearrange"; }
        }

        public static string EventDirty
        {
            get { return "ExplicitDirty"; }
        }

        public static string EventConnectionDelete
        {
            get { return "ConnectionDelete"; }
        }

        public static string EventDeleteOnSheet
        {
            get { return "DeleteOnSheet"; }
        }

        /// <summary>
        /// Listeners receive the given sender, not the dispatcher; with no subscribers the call
        /// does nothing.
        /// </summary>
        public void RaiseEvent(object sender, string eventName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(sender, new PropertyChangedEventArgs(eventName));
            }
        }

        protected VisualUpdateDispatcher()
        {
        }
    }
}
