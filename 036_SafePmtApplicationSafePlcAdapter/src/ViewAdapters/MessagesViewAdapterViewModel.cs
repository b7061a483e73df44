/*
 * Holds the most recent log line published on LogEvent. Each publish replaces the previous line
 * and raises a change notification, so a bound view shows only the latest message.
 */
using Prism.Events;
using Prism.Mvvm;
using SafePmt.Application.SafePlcAdapter.PubSubEvents;
using SafePLC.Common.Logger.Interfaces;

namespace SafePmt.Application.SafePlcAdapter.ViewAdapters
{
    // ReSharper disable once ClassNeverInstantiated.Global
    class MessagesViewAdapterViewModel : BindableBase
    {
        private (LogLevels Level, string Component, string Message) _logMessage;

        public (LogLevels Level, string Component, string Message) LogMessage
        {
            get => _logMessage;
            set
            {
                _logMessage = value;
                RaisePropertyChanged();
            }
        }

        public MessagesViewAdapterViewModel(IEventAggregator eventAggregator)
        {
            // The subscription uses Prism's default options, so the handler runs on the
            // publisher's thread.
            eventAggregator.GetEvent<LogEvent>().Subscribe(logTuple => OnNewLog(logTuple.Level, logTuple.Component, logTuple.Message));
        }

        private void OnNewLog(LogLevels level, string component, string message)
        {
            LogMessage = (level, component, message);
        }
    }
}
