// Stand-in for the Mitov PlotLab scope chart (DataDisplay, DataChart, Scope) with its axes,
// channels, cursors and cursor links. The channels keep every point they are given and hand the
// data back; the chart draws them as a plain line plot with GDI+, and the cursors can be dragged
// with the mouse.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Mitov.PlotLab
{
    public delegate void ZoomChangedEvent(object Sender, ZoomChangedEventArgs Args);

    public class ZoomChangedEventArgs : EventArgs
    {
    }

    public delegate void OverChannelEvent(object Sender, OverChannelEventArgs Args);

    public class OverChannelEventArgs : EventArgs
    {
        public OverChannelEventArgs(int channelIndex) { ChannelIndex = channelIndex; }
        public int ChannelIndex { get; private set; }
    }

    public enum ScopeChannelMode { Analog, Digital }

    public partial class DataDisplay : ISupportInitialize
    {
        readonly Timer refreshTimer = new Timer();
        DisplayZoom zooming;
        internal bool Changed;

        public DataDisplay()
        {
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw, true);
            RefreshInterval = 50;
            Zooming = new DisplayZoom();
            Title = new DisplayTitle();
            refreshTimer.Tick += delegate
            {
                if (Changed && !Hold) { Changed = false; Invalidate(); }
            };
        }

        /// <summary>While held, the view keeps its picture; data still arrives.</summary>
        public bool Hold { get; set; }

        public DisplayZoom Zooming
        {
            get { return zooming; }
            set { zooming = value; if (value != null) value.Owner = this; }
        }

        public event ZoomChangedEvent ZoomChanged;

        internal void OnZoomChanged()
        {
            if (ZoomChanged != null) ZoomChanged(this, new ZoomChangedEventArgs());
        }

        public void RefreshView()
        {
            Changed = false;
            Invalidate();
        }

        internal virtual double ViewXMin { get { return 0; } }
        internal virtual double ViewXMax { get { return 0; } }

        public void BeginInit() { }

        public void EndInit()
        {
            refreshTimer.Interval = Math.Max(10, (int)RefreshInterval);
            refreshTimer.Start();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) refreshTimer.Dispose();
            base.Dispose(disposing);
        }
    }

    public partial class DisplayZoom
    {
        internal DataDisplay Owner;
        /// <summary>The X range the display shows now.</summary>
        public double XMin { get { return Owner == null ? 0 : Owner.ViewXMin; } }
        public double XMax { get { return Owner == null ? 0 : Owner.ViewXMax; } }
    }

    public partial class DataChart
    {
        ScopeXAxis xAxis;
        ScopeYAxis yAxis;
        ScopeCursor dragged, overCursor;

        public DataChart()
        {
            Channels = new ScopeChannels(this);
            Cursors = new ScopeCursors(this);
            CursorLinks = new ScopeCursorLinks(this);
            XAxis = new ScopeXAxis();
            YAxis = new ScopeYAxis();
        }

        public ScopeChannels Channels { get; private set; }
        public ScopeCursors Cursors { get; private set; }
        public ScopeCursorLinks CursorLinks { get; private set; }

        public ScopeXAxis XAxis
        {
            get { return xAxis; }
            set { xAxis = value; value.Owner = this; }
        }

        public ScopeYAxis YAxis
        {
            get { return yAxis; }
            set { yAxis = value; value.Owner = this; }
        }

        public event OverChannelEvent OverChannel;

        internal override double ViewXMin { get { return XAxis.VisibleMin; } }
        internal override double ViewXMax { get { return XAxis.VisibleMax; } }

        /// <summary>The X extent of all channel data, or the axis Min/Max while there is none.</summary>
        internal void DataXRange(out double min, out double max)
        {
            min = double.MaxValue;
            max = double.MinValue;
            foreach (ScopeChannel channel in Channels)
            {
                if (channel.Data.Count == 0) continue;
                min = Math.Min(min, channel.Data.X[0]);
                max = Math.Max(max, channel.Data.X[channel.Data.Count - 1]);
            }
            if (min > max)
            {
                min = XAxis.Min == null ? 0 : XAxis.Min.Value;
                max = XAxis.Max == null ? 1 : XAxis.Max.Value;
            }
            if (max <= min) max = min + 1;
        }

        int YToPixel(double y, double yMin, double yMax)
        {
            int height = Math.Max(1, ClientSize.Height - 1);
            return (int)Math.Round(height - (y - yMin) * height / (yMax - yMin));
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            g.Clear(BackColor);
            double xMin = XAxis.VisibleMin, xMax = XAxis.VisibleMax;
            double yMin = YAxis.Min == null ? 0 : YAxis.Min.Value, yMax = YAxis.Max == null ? 1 : YAxis.Max.Value;
            if (yMax <= yMin) { yMin -= 1; yMax += 1; }
            using (Pen grid = new Pen(Color.FromArgb(0, 96, 0)))
            {
                g.DrawRectangle(grid, 0, 0, ClientSize.Width - 1, ClientSize.Height - 1);
                int zero = YToPixel(0, yMin, yMax);
                if (zero > 0 && zero < ClientSize.Height) g.DrawLine(grid, 0, zero, ClientSize.Width, zero);
            }
            foreach (ScopeCursorLink link in CursorLinks)
            {
                if (!link.Selection.Visible || Cursors.Count < 2) continue;
                int a = XAxis.ScaleToPixel(Cursors[0].Position.X), b = XAxis.ScaleToPixel(Cursors[1].Position.X);
                using (Brush brush = new SolidBrush(Color.FromArgb(64, Color.Gray)))
                    g.FillRectangle(brush, Math.Min(a, b), 0, Math.Abs(b - a), ClientSize.Height);
            }
            foreach (ScopeChannel channel in Channels)
            {
                List<Point> points = new List<Point>();
                ScopeChannelData data = channel.Data;
                int step = Math.Max(1, data.Count / Math.Max(1, 2 * ClientSize.Width));
                for (int i = 0; i < data.Count; i += step)
                {
                    if (data.X[i] < xMin || data.X[i] > xMax) continue;
                    Point p = new Point(XAxis.ScaleToPixel(data.X[i]), YToPixel(data.Y[i], yMin, yMax));
                    if (channel.ChannelMode == ScopeChannelMode.Digital && points.Count > 0)
                        points.Add(new Point(p.X, points[points.Count - 1].Y));
                    points.Add(p);
                }
                if (points.Count < 2) continue;
                using (Pen pen = new Pen(channel.Color, Math.Max(1f, channel.Width)))
                    g.DrawLines(pen, points.ToArray());
            }
            foreach (ScopeCursor cursor in Cursors)
            {
                int x = XAxis.ScaleToPixel(cursor.Position.X);
                using (Pen pen = new Pen(cursor.Color))
                    g.DrawLine(pen, x, 0, x, ClientSize.Height);
                if (!string.IsNullOrEmpty(cursor.Name))
                    using (Brush brush = new SolidBrush(cursor.Color))
                        g.DrawString(cursor.Name, Font, brush, x + 2, 2);
            }
            if (Title != null && Title.Visible && !string.IsNullOrEmpty(Title.Text))
                g.DrawString(Title.Text, Font, Brushes.White, 4, 4);
            base.OnPaint(e);
        }

        ScopeCursor CursorAt(int x)
        {
            foreach (ScopeCursor cursor in Cursors)
                if (Math.Abs(XAxis.ScaleToPixel(cursor.Position.X) - x) <= 3) return cursor;
            return null;
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            ScopeCursor cursor = CursorAt(e.X);
            if (cursor != null)
            {
                if (cursor.CanDrag) dragged = cursor;
                cursor.OnMouseDown(e);
            }
            base.OnMouseDown(e);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (dragged != null)
            {
                dragged.Position.X = XAxis.PixelToScale(e.X);
                Invalidate();
            }
            ScopeCursor cursor = dragged ?? CursorAt(e.X);
            if (cursor != overCursor)
            {
                if (overCursor != null) overCursor.OnMouseLeave();
                overCursor = cursor;
                if (cursor != null) cursor.OnMouseEnter();
            }
            int channel = ChannelAt(e.X, e.Y);
            if (channel >= 0 && OverChannel != null) OverChannel(this, new OverChannelEventArgs(channel));
            base.OnMouseMove(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            ScopeCursor cursor = dragged ?? CursorAt(e.X);
            dragged = null;
            if (cursor != null) cursor.OnMouseUp(e);
            base.OnMouseUp(e);
        }

        /// <summary>The channel whose line passes within a few pixels of the point, or -1.</summary>
        int ChannelAt(int x, int y)
        {
            double yMin = YAxis.Min == null ? 0 : YAxis.Min.Value, yMax = YAxis.Max == null ? 1 : YAxis.Max.Value;
            if (yMax <= yMin) return -1;
            foreach (ScopeChannel channel in Channels)
            {
                double[] values = channel.GetYPointsAtValue(XAxis.PixelToScale(x));
                if (values.Length > 0 && Math.Abs(YToPixel(values[0], yMin, yMax) - y) <= 3) return channel.Index;
            }
            return -1;
        }
    }

    public partial class Scope
    {
        public Scope() { }

        public Scope(IContainer container) : this()
        {
            if (container != null) container.Add(this);
        }
    }

    public partial class DisplayAxis
    {
        internal DataChart Owner;
        DisplayAxisZoom zooming;
        internal bool Zoomed;
        internal double ZoomMin, ZoomMax;

        public DisplayAxis()
        {
            Min = new AxisValue();
            Max = new MaxAxisValue();
            Zooming = new DisplayAxisZoom();
            AxisLabel = new DisplayTitleLabel();
        }

        public DisplayAxisZoom Zooming
        {
            get { return zooming; }
            set { zooming = value; if (value != null) value.Axis = this; }
        }

        /// <summary>Plot width in pixels; scale values map onto 0 .. Width of the chart's client area.</summary>
        public int Width { get { return Owner == null ? 0 : Math.Max(1, Owner.ClientSize.Width - 1); } }

        /// <summary>The shown range: the zoomed one, else all the data of the chart.</summary>
        internal double VisibleMin { get { double min, max; Range(out min, out max); return min; } }
        internal double VisibleMax { get { double min, max; Range(out min, out max); return max; } }

        void Range(out double min, out double max)
        {
            if (Zoomed && ZoomMax > ZoomMin) { min = ZoomMin; max = ZoomMax; return; }
            if (Owner != null) { Owner.DataXRange(out min, out max); return; }
            min = Min.Value;
            max = Max.Value > min ? Max.Value : min + 1;
        }

        public double PixelToScale(int pixel)
        {
            double min, max;
            Range(out min, out max);
            return min + pixel * (max - min) / Width;
        }

        public int ScaleToPixel(double value)
        {
            double min, max;
            Range(out min, out max);
            return (int)Math.Round((value - min) * Width / (max - min));
        }

        public void ZoomTo(double min, double max, bool track)
        {
            Zoomed = true;
            ZoomMin = min;
            ZoomMax = max;
            if (Owner != null)
            {
                Owner.Invalidate();
                Owner.OnZoomChanged();
            }
        }
    }

    public partial class DisplayAxisZoom
    {
        internal DisplayAxis Axis;
        public double Min { get { return Axis == null ? 0 : Axis.VisibleMin; } }
        public double Max { get { return Axis == null ? 0 : Axis.VisibleMax; } }
    }

    public partial class DisplayTitle
    {
        public DisplayTitle() { Visible = true; }
    }

    public class ScopeChannelData
    {
        internal readonly List<double> X = new List<double>();
        internal readonly List<double> Y = new List<double>();
        readonly DataChart owner;

        internal ScopeChannelData(DataChart owner) { this.owner = owner; }

        internal int Count { get { return Math.Min(X.Count, Y.Count); } }

        public void AddXYPoint(double x, double y)
        {
            X.Add(x);
            Y.Add(y);
            owner.Changed = true;
        }

        public void SetXYData(double[] x, double[] y)
        {
            Clear();
            X.AddRange(x);
            Y.AddRange(y);
        }

        public double[] GetXData() { return X.ToArray(); }
        public double[] GetYData() { return Y.ToArray(); }

        public void Clear()
        {
            X.Clear();
            Y.Clear();
            owner.Changed = true;
        }
    }

    public class ScopeChannel
    {
        static readonly Color[] palette = { Color.Red, Color.Lime, Color.Cyan, Color.Yellow, Color.Magenta, Color.Orange, Color.DodgerBlue, Color.White };
        readonly ScopeChannels owner;

        internal ScopeChannel(ScopeChannels owner, DataChart chart, int index)
        {
            this.owner = owner;
            Data = new ScopeChannelData(chart);
            Color = palette[index % palette.Length];
            Width = 1;
            Name = "Channel" + index;
        }

        public string Name { get; set; }
        public Color Color { get; set; }
        public float Width { get; set; }
        public ScopeChannelMode ChannelMode { get; set; }
        public ScopeChannelData Data { get; private set; }
        public int Index { get { return owner.IndexOf(this); } }

        /// <summary>The Y value of the last point at or before the given X, none outside the data.</summary>
        public double[] GetYPointsAtValue(double x)
        {
            int count = Data.Count;
            if (count == 0 || x < Data.X[0] || x > Data.X[count - 1]) return new double[0];
            int i = Data.X.BinarySearch(x);
            if (i < 0) i = ~i - 1;
            return new double[] { Data.Y[Math.Max(0, i)] };
        }
    }

    public class ScopeChannels : IEnumerable<ScopeChannel>
    {
        readonly List<ScopeChannel> items = new List<ScopeChannel>();
        readonly DataChart chart;

        internal ScopeChannels(DataChart chart) { this.chart = chart; }

        public int Count { get { return items.Count; } }
        public ScopeChannel this[int index] { get { return items[index]; } }
        internal int IndexOf(ScopeChannel channel) { return items.IndexOf(channel); }

        public ScopeChannel Add()
        {
            ScopeChannel channel = new ScopeChannel(this, chart, items.Count);
            items.Add(channel);
            chart.Changed = true;
            return channel;
        }

        public void Add(int count)
        {
            for (int i = 0; i < count; i++) Add();
        }

        public void Clear()
        {
            items.Clear();
            chart.Invalidate();
        }

        public IEnumerator<ScopeChannel> GetEnumerator() { return items.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return items.GetEnumerator(); }
    }

    public class ScopeCursorPosition
    {
        public double X { get; set; }
        public double Y { get; set; }
    }

    public class ScopeCursor
    {
        internal ScopeCursors Owner;

        public ScopeCursor()
        {
            Position = new ScopeCursorPosition();
            CanDrag = true;
            Name = "";
            Color = Color.Silver;
        }

        public ScopeCursorPosition Position { get; private set; }
        public bool CanDrag { get; set; }
        public string Name { get; set; }
        public Color Color { get; set; }
        public int Tag { get; set; }
        public int Index { get { return Owner == null ? -1 : Owner.IndexOf(this); } }

        public event EventHandler MouseEnter;
        public event EventHandler MouseLeave;
        public event MouseEventHandler MouseDown;
        public event MouseEventHandler MouseUp;

        internal void OnMouseEnter() { if (MouseEnter != null) MouseEnter(this, EventArgs.Empty); }
        internal void OnMouseLeave() { if (MouseLeave != null) MouseLeave(this, EventArgs.Empty); }
        internal void OnMouseDown(MouseEventArgs e) { if (MouseDown != null) MouseDown(this, e); }
        internal void OnMouseUp(MouseEventArgs e) { if (MouseUp != null) MouseUp(this, e); }
    }

    public class ScopeCursors : IEnumerable<ScopeCursor>
    {
        readonly List<ScopeCursor> items = new List<ScopeCursor>();
        readonly DataChart chart;

        internal ScopeCursors(DataChart chart) { this.chart = chart; }

        public int Count { get { return items.Count; } }
        public ScopeCursor this[int index] { get { return items[index]; } }
        internal int IndexOf(ScopeCursor cursor) { return items.IndexOf(cursor); }

        public void Add(ScopeCursor cursor)
        {
            cursor.Owner = this;
            items.Add(cursor);
            chart.Invalidate();
        }

        public void RemoveAt(int index)
        {
            items[index].Owner = null;
            items.RemoveAt(index);
            chart.Invalidate();
        }

        public void Clear()
        {
            foreach (ScopeCursor cursor in items) cursor.Owner = null;
            items.Clear();
            chart.Invalidate();
        }

        public IEnumerator<ScopeCursor> GetEnumerator() { return items.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return items.GetEnumerator(); }
    }

    public class ScopeCursorSelection
    {
        public bool Visible { get; set; }
    }

    /// <summary>A link between the first two cursors; its visible selection shades the span between them.</summary>
    public class ScopeCursorLink
    {
        public ScopeCursorLink() { Selection = new ScopeCursorSelection(); }
        public ScopeCursorSelection Selection { get; private set; }
    }

    public class ScopeCursorLinks : IEnumerable<ScopeCursorLink>
    {
        readonly List<ScopeCursorLink> items = new List<ScopeCursorLink>();
        readonly DataChart chart;

        internal ScopeCursorLinks(DataChart chart) { this.chart = chart; }

        public ScopeCursorLink this[int index] { get { return items[index]; } }

        public ScopeCursorLink Add()
        {
            ScopeCursorLink link = new ScopeCursorLink();
            items.Add(link);
            chart.Invalidate();
            return link;
        }

        public void Clear()
        {
            items.Clear();
            chart.Invalidate();
        }

        public IEnumerator<ScopeCursorLink> GetEnumerator() { return items.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return items.GetEnumerator(); }
    }
}
