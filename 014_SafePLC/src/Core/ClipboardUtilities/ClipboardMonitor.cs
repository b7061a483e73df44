/*
 * Joins the Win32 clipboard viewer chain through a single shared window and raises
 * ClipboardChanged when the clipboard changes. Setting IsRegistered to true inserts the window
 * into the chain and remembers the viewer that comes after it; setting it to false unlinks the
 * window again. WndProc passes chain messages on to that next viewer, so the rest of the chain
 * keeps receiving them.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace SafePLC.Core.ClipboardUtilities
{
    class ClipboardMonitor : Form
    {
        private static ClipboardMonitor _current;
        /// <summary>
        /// Static and shared with the single Current instance; WndProc updates it when the chain
        /// changes.
        /// </summary>
        private static IntPtr _nextClipboardViewer;
        private bool _isRegistered;

        [DllImport("User32.dll")]
        protected static extern int SetClipboardViewer(int hWndNewViewer);

        [DllImport("User32.dll", CharSet = CharSet.Auto)]
        protected static extern bool ChangeClipboardChain(IntPtr hWndRemove, IntPtr hWndNewNext);

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        protected static extern int SendMessage(IntPtr hwnd, int wMsg, IntPtr wParam, IntPtr lParam);

        public static ClipboardMonitor Current => _current ?? (_current = new ClipboardMonitor());

        public bool IsRegistered
        {
            get { return _isRegistered; }
            set
            {
                if (_isRegistered == value) return;

                if (value)
                {
                    // Reading Current.Handle creates the window handle if needed. The return value
                    // is the viewer that previously headed the chain, and it becomes this window's
                    // successor.
                    _nextClipboardViewer = (IntPtr)SetClipboardViewer((int)Current.Handle);
                }
                else
                {
                    ChangeClipboardChain(Current.Handle, _nextClipboardViewer);
                }

                _isRegistered = value;
            }
        }

        public event EventHandler ClipboardChanged;

        protected override void WndProc(ref Message m)
        {
            // defined in winuser.h
            const int wmDrawclipboard = 776;
            const int wmChangecbchain = 781;

            switch (m.Msg)
            {
                case wmDrawclipboard:
                    if (IsRegistered)
                    {
                        ClipboardChanged?.Invoke(this, EventArgs.Empty);
                    }
                    // Forwarded even when the window is not registered, so later viewers still see
                    // the change.
                    SendMessage(_nextClipboardViewer, m.Msg, m.WParam, m.LParam);
                    break;
                case wmChangecbchain:
                    // If the window being removed is this one's successor, link to its own
                    // successor taken from LParam instead of forwarding the message.
                    if (m.WParam == _nextClipboardViewer)
                    {
                        _nextClipboardViewer = m.LParam;
                    }
                    else
                    {
                        SendMessage(_nextClipboardViewer, m.Msg, m.WParam, m.LParam);
                    }
                    break;
                default:
                    base.WndProc(ref m);
                    break;
            }
        }
    }
}
