using System.ComponentModel;

namespace SafePLC.Core.Observers
{
    /// <summary>
    /// Single shared hub for global redraw events. Each event name travels as the PropertyName of a
    /// PropertyChanged notification, so handlers must compare e.PropertyName against the Event*
    /// properties below.
    /// </summary>
    internal class VisualUpdateDispatcher : INotifyPropertyChanged
    {
        private static VisualUpdateDispatcher _singleton = new VisualUpdateDispatcher();

        //Property changed event handle to event objects to dispatch global visual events like update and arrange
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Protected so that the only instance is the Singleton below.
        /// </summary>
        protected VisualUpdateDispatcher() { }

        public static VisualUpdateDispatcher Singleton
        { get { return _singleton; } }

        public static string EventPreExecute
        { get { return "PreExecute"; } }
        public static string EventPostExecute
        { get { return "PostExecute"; } }
        public static string EventForceUpdate
        { get { return "ForceUpdate"; } }
        public static string EventForceArrange
        { get { return "ForceArrange"; } }
        public static string EventSkipArrange
        { get { return "SkipArrange"; } }
        public static string EventSkipLogicalUpdate
        { get { return "SkipLogicalUpdate"; } }
        public static string EventVisualRearrange //rufen sie das auf immer wenn die visuelle struktur rearrange soll
        { get { return "VisualRearrange"; } }
        public static string EventDirty //rufen sie das auf immer wenn die doc dirty gesetzt werden soll
        { get { return "ExplicitDirty"; } }
        public static string EventConnectionDelete
        {  get { return "ConnectionDelete"; } }
        public static string EventDeleteOnSheet
        { get { return "DeleteOnSheet"; } }
        /// <summary>
        /// Passes the caller's sender through, not the dispatcher, so handlers can tell where the
        /// event came from. With no subscribers the call does nothing.
        /// </summary>
        public void RaiseEvent(object sender, string eventName)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(sender, new PropertyChangedEventArgs(eventName));
        }

        
    }
}
