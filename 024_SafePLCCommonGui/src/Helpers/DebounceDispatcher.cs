using System;
using System.Windows.Threading;

namespace SafePLC.Common.Gui.Helpers
{
    /// <summary>
    /// Delays an action on a dispatcher; only one pending action exists per instance, and a new
    /// call replaces any earlier one.
    /// </summary>
    public class DebounceDispatcher
    {
        private DispatcherTimer _timer;

        public void Debounce(int interval, Action<object> action,
            object param = null,
            DispatcherPriority priority = DispatcherPriority.ApplicationIdle,
            Dispatcher disp = null)
        {
            // kill pending timer and pending ticks
            _timer?.Stop();
            _timer = null;

            if (disp == null)
            {
                disp = Dispatcher.CurrentDispatcher;
            }

            // timer is recreated for each event and effectively
            // resets the timeout. Action only fires after timeout has fully
            // elapsed without other events in between
            _timer = new DispatcherTimer(TimeSpan.FromMilliseconds(interval), priority,
                (s, e) =>
                {
                    // Guards against a tick already queued after the timer was stopped.
                    if (_timer == null)
                    {
                        return;
                    }

                    // kill the timer - one time action only
                    _timer?.Stop();
                    _timer = null;
                    action.Invoke(param);
                }, disp);

            _timer.Start();
        }

        /// <summary>
        /// Starts a year in the past so the first throttled call waits the full interval.
        /// </summary>
        private DateTime _timerStarted { get; set; } = DateTime.UtcNow.AddYears(-1);

        public void Throttle(int interval, Action<object> action,
            object param = null,
            DispatcherPriority priority = DispatcherPriority.ApplicationIdle,
            Dispatcher disp = null)
        {
            // kill pending timer and pending ticks
            _timer?.Stop();
            _timer = null;

            if (disp == null)
            {
                disp = Dispatcher.CurrentDispatcher;
            }

            // figure out how much time has passed
            var ts = DateTime.UtcNow;
            // Example: with interval 500 and 200 ms since the last call, the timer fires after 300
            // ms.
            var diff = ts.Subtract(_timerStarted).TotalMilliseconds;

            // if the new interval is shorter it fires in the remainder of the period
            if (diff < interval)
            {
                // If more than the interval has passed, the full interval is used.
                interval -= (int) diff;
            }

            // timer is recreated for each event and effectively
            // resets the timeout. Action only fires after timeout has fully
            // elapsed without other events in between
            _timer = new DispatcherTimer(TimeSpan.FromMilliseconds(interval), priority,
                (s, e) =>
                {
                    if (_timer == null)
                    {
                        return;
                    }

                    // kill the timer - it's a one time act
                    _timer?.Stop();
                    _timer = null;
                    action.Invoke(param);
                }, disp);

            _timer.Start();
            _timerStarted = ts;
        }
    }
}
