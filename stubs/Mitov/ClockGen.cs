// Stand-in for the Mitov TimingLab clock generator: a Windows Forms timer that raises Clock
// Rate times a second on the UI thread while it is enabled.
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace Mitov.TimingLab
{
    public partial class ClockGen : ISupportInitialize
    {
        readonly Timer timer = new Timer();

        public ClockGen()
        {
            Rate = 10;
            timer.Tick += delegate { if (Clock != null) Clock(this, EventArgs.Empty); };
        }

        public ClockGen(IContainer container) : this()
        {
            if (container != null) container.Add(this);
        }

        public event EventHandler Clock;

        public bool Enabled
        {
            get { return timer.Enabled; }
            set { if (value) Start(); else Stop(); }
        }

        public void Start()
        {
            timer.Interval = Math.Max(1, (int)(1000 / Math.Max(Rate, 0.001f)));
            timer.Start();
        }

        public void Stop()
        {
            timer.Stop();
        }

        public void BeginInit() { }
        public void EndInit() { }

        protected override void Dispose(bool disposing)
        {
            if (disposing) timer.Dispose();
            base.Dispose(disposing);
        }
    }
}
