using System.Text;
using GalaSoft.MvvmLight;
using SafePLC.Core.Interfaces;

namespace SafePLC.MVVM.ViewModel
{
    /// <summary>
    /// The debug log of the application (timings and traces): text added by the core, shown by the
    /// Log pane of the debug page.
    /// </summary>
    internal class LogVM : ViewModelBase, ILogVM
    {
        private static LogVM _current;
        private readonly StringBuilder _text = new StringBuilder();

        public static LogVM Current
        {
            get { return _current ?? (_current = new LogVM()); }
        }

        public string Text
        {
            get
            {
                lock (_text)
                {
                    return _text.ToString();
                }
            }
        }

        /// <summary>Appends the text as it is (callers end their lines themselves).</summary>
        public void Add(string text)
        {
            lock (_text)
            {
                _text.Append(text);
            }
            RaisePropertyChanged("Text");
        }
    }
}
