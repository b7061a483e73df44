// Stand-in for the settings objects of Mitov PlotLab, SignalLab and TimingLab and of their Vcl
// and OpenWire runtime, as the scope designer sets them up. They only hold what they are given;
// the chart, its axes, channels and cursors and the clock that do the work are in Chart.cs and
// ClockGen.cs.
using System.Drawing;
using System.Windows.Forms;

namespace Vcl
{
    public partial class VclBinaryData { }
    public partial class VclComponent : System.ComponentModel.Component { public VclBinaryData InternalData { get; set; } }
    public partial class VclControl : Control { public VclBinaryData InternalData { get; set; } }
    public partial class VclPen : VclProperty { public Color Color { get; set; } }
    public partial class VclProperty { public VclBinaryData InternalData { get; set; } }
}

namespace OpenWire
{
    public partial class Persistent { public PinConnections ConnectionData { get; set; } }
    public partial class PinConnections { }
}

namespace OpenWire.Proxy
{
    public partial class PinList : OpenWire.Persistent { }
    public partial class SinkPin : OpenWire.Persistent { }
    public partial class SourcePin : OpenWire.Persistent { }
    public partial class StatePin : OpenWire.Persistent { }
}

namespace Mitov.SignalLab
{
    public partial class BasicOptionalLabel { public bool Visible { get; set; } }
    public partial class OptionalLabel : BasicOptionalLabel { public string Text { get; set; } }
}

namespace Mitov.PlotLab
{
    public partial class AxisFormat { public int Precision { get; set; } }
    public partial class AxisToolBar : BasicDisplayToolBar { public AxisToolBarButtons Buttons { get; set; } }
    public partial class AxisToolBarButtons { public DisplayToolBarButton ZoomIn { get; set; } public DisplayToolBarButton ZoomOff { get; set; } public DisplayToolBarButton ZoomOneDir { get; set; } public DisplayToolBarButton ZoomOut { get; set; } }
    public partial class AxisValue : BasicRangedAxisValue { public BasicAxisValue Tick { get; set; } }
    public partial class BasicAxisValue { public bool AutoScale { get; set; } public double Value { get; set; } }
    public partial class BasicDisplayTitle : CustomSizeDisplayView { public string Text { get; set; } }
    public partial class BasicDisplayToolBar { public bool AutoHide { get; set; } public Color BorderColor { get; set; } public Color ButtonColor { get; set; } public Cursor Cursor { get; set; } public Color DisabledColor { get; set; } public Color GlyphColor { get; set; } public Color MouseDownBorderColor { get; set; } public Color MouseDownButtonColor { get; set; } public Color MouseOverBorderColor { get; set; } public Color MouseOverButtonColor { get; set; } public bool Visible { get; set; } }
    public partial class BasicDisplayZoom : Vcl.VclProperty { public bool MouseWheelEnabled { get; set; } }
    public partial class BasicLegendGroup { public DisplayLabel Caption { get; set; } public Cursor Cursor { get; set; } public bool Visible { get; set; } }
    public partial class BasicRangedAxisValue : BasicAxisValue { public double DataValue { get; set; } public DisplayValueRange Range { get; set; } }
    public partial class BasicScopeXAxis : TrackingOptionalAxis { public DisplayAxisCursorSettings CursorSettings { get; set; } public DisplayGridDirectionalLinesSettings DataView { get; set; } public ScopeMaxSample MaxSample { get; set; } public ScopeXAxisUnitScale UnitScale { get; set; } }
    public partial class BasicScopeYAxis : TrackingOptionalAxis { public ScopeAutoScaling AutoScaling { get; set; } public DisplayAxisCursorSettings CursorSettings { get; set; } public DisplayGridDirectionalLinesSettings DataView { get; set; } }
    public partial class BasicViewButtonSettings { public Cursor Cursor { get; set; } public bool Enabled { get; set; } public Color MouseDownBorderColor { get; set; } public Color MouseDownColor { get; set; } public Color MouseOverBorderColor { get; set; } public Color MouseOverColor { get; set; } }
    public partial class ChannelItemHighlighting : DisplayItemHighlighting { }
    public partial class ChannelMouseHitPoint : DisplayOptionalHighlighting { public Mitov.SignalLab.OptionalLabel PointLabel { get; set; } }
    public partial class CustomColorDisplayView : OptionalView { public DisplayViewBackground Background { get; set; } }
    public partial class CustomSizeDisplayView : CustomColorDisplayView { public DisplayViewSize ViewSize { get; set; } }
    public partial class DataChart : DataDisplay { public bool CursorsStayInView { get; set; } public ScopeDataView DataView { get; set; } public DataDisplayHighlighting Highlighting { get; set; } public OpenWire.Proxy.PinList InputPins { get; set; } public ScopeLegendView Legend { get; set; } public OpenWire.Proxy.PinList XInputPins { get; set; } }
    public partial class DataDisplay : Vcl.VclControl { public uint RefreshInterval { get; set; } public DisplayTitle Title { get; set; } public DisplayToolBar ToolBar { get; set; } public DisplayTrails Trails { get; set; } }
    public partial class DataDisplayHighlighting : DisplayHighlighting { public ChannelItemHighlighting ChannelLinks { get; set; } public ChannelItemHighlighting Channels { get; set; } public DisplayItemHighlighting Ellipses { get; set; } public DisplayItemHighlighting Zones { get; set; } }
    public partial class DataDisplayLegendView : LegendView { public LegendGroup CursorLinks { get; set; } public LegendGroup Cursors { get; set; } public LegendGroup Labels { get; set; } public LegendGroup MarkerGroups { get; set; } }
    public partial class DisplayAxis : CustomSizeDisplayView { public DisplayTitleLabel AxisLabel { get; set; } public ViewButtonSettings Button { get; set; } public Color Color { get; set; } public AxisFormat Format { get; set; } public MaxAxisValue Max { get; set; } public AxisValue Min { get; set; } public AxisToolBar ToolBar { get; set; } public OpenWire.Proxy.StatePin ZoomPin { get; set; } }
    public partial class DisplayAxisCursorSettings { }
    public partial class DisplayAxisZoom : BasicDisplayZoom { public bool MousePan { get; set; } public DisplayValueRange Range { get; set; } }
    public partial class DisplayGridDirectionalLinesSettings { public DisplayGridLineSettings Lines { get; set; } public DisplayGridLineSettings ZeroLine { get; set; } }
    public partial class DisplayGridLineSettings : VisibleDisplayProperty { public Vcl.VclPen Pen { get; set; } }
    public partial class DisplayHighlighting { public DisplayItemHighlighting CursorLinks { get; set; } public DisplayItemHighlighting Cursors { get; set; } public DisplayItemHighlighting Labels { get; set; } public DisplayItemHighlighting Markers { get; set; } public ChannelMouseHitPoint MouseHitPoint { get; set; } }
    public partial class DisplayItemHighlighting { public Color Color { get; set; } }
    public partial class DisplayLabel : Mitov.SignalLab.OptionalLabel { }
    public partial class DisplayOptionalHighlighting { public Color Color { get; set; } }
    public partial class DisplayOptionalValue { public bool Enabled { get; set; } public double Value { get; set; } }
    public partial class DisplayTitle : BasicDisplayTitle { }
    public partial class DisplayTitleLabel : Mitov.SignalLab.OptionalLabel { }
    public partial class DisplayToolBar : BasicDisplayToolBar { public DisplayToolBarButtons Buttons { get; set; } public ToolBarPosition Position { get; set; } }
    public partial class DisplayToolBarButton { }
    public partial class DisplayToolBarButtons { public DisplayToolBarButton Copy { get; set; } public DisplayToolBarButton Hold { get; set; } public DisplayToolBarButton Print { get; set; } public DisplayToolBarButton Save { get; set; } public DisplayToolBarButton Setup { get; set; } public DisplayToolBarButton XYZoomOn { get; set; } public DisplayToolBarButton ZoomIn { get; set; } public DisplayToolBarButton ZoomMode { get; set; } public DisplayToolBarButton ZoomNext { get; set; } public DisplayToolBarButton ZoomOff { get; set; } public DisplayToolBarButton ZoomOut { get; set; } public DisplayToolBarButton ZoomPrevious { get; set; } }
    public partial class DisplayTrails { public Color Color { get; set; } }
    public partial class DisplayValueRange { public DisplayOptionalValue High { get; set; } public DisplayOptionalValue Low { get; set; } }
    public partial class DisplayViewBackground { public Color Color { get; set; } }
    public partial class DisplayViewSize { public bool AutoSize { get; set; } public uint Size { get; set; } }
    public partial class DisplayZoom : BasicDisplayZoom { public bool HoldOnZoom { get; set; } public bool KeyboardZoom { get; set; } public bool MouseZoom { get; set; } public Color SelectionColor { get; set; } }
    public partial class LegendGroup : BasicLegendGroup { }
    public partial class LegendView : CustomSizeDisplayView { public LegendViewButtonSettings Buttons { get; set; } }
    public partial class LegendViewButtonSettings : BasicViewButtonSettings { public Color BorderColor { get; set; } public Color ButtonColor { get; set; } public Color DisabledColor { get; set; } public Color GlyphColor { get; set; } }
    public partial class MajorTicks : Vcl.VclProperty { public TicksStart StartFrom { get; set; } public double Step { get; set; } }
    public partial class MaxAxisValue : AxisValue { }
    public partial class MinorTicks { }
    public partial class OptionalView : Vcl.VclProperty { public bool Visible { get; set; } }
    public partial class Scope : DataChart { public uint SizeLimit { get; set; } }
    public partial class ScopeAutoScaling { public bool Enabled { get; set; } public uint MaxHistory { get; set; } public ScopeAutoScalingSpace SpaceAbove { get; set; } public ScopeAutoScalingSpace SpaceBelow { get; set; } }
    public partial class ScopeAutoScalingSpace { public uint Space { get; set; } public uint Threshold { get; set; } }
    public partial class ScopeDataView : CustomColorDisplayView { public DisplayGridLineSettings Border { get; set; } }
    public partial class ScopeLegendView : DataDisplayLegendView { public LegendGroup ChannelLinks { get; set; } public LegendGroup Channels { get; set; } public LegendGroup Ellipses { get; set; } public LegendGroup Zones { get; set; } }
    public partial class ScopeMaxSample { public uint Value { get; set; } }
    public partial class ScopeXAxis : BasicScopeXAxis { }
    public partial class ScopeXAxisUnitScale { }
    public partial class ScopeYAxis : BasicScopeYAxis { }
    public partial class TicksStart : Vcl.VclProperty { }
    public partial class ToolBarPosition : Vcl.VclProperty { }
    public partial class TrackingOptionalAxis : DisplayAxis { public MajorTicks MajorTicks { get; set; } public MinorTicks MinorTicks { get; set; } public Color TrackColor { get; set; } }
    public partial class ViewButtonSettings : BasicViewButtonSettings { }
    public partial class VisibleDisplayProperty { public bool Visible { get; set; } }
}

namespace Mitov.TimingLab
{
    public partial class BasicClock : Vcl.VclComponent { public OpenWire.Proxy.SinkPin ClockPin { get; set; } public OpenWire.Proxy.StatePin EnablePin { get; set; } }
    public partial class ClockGen : BasicClock { public OpenWire.Proxy.SourcePin OutputPin { get; set; } public float Rate { get; set; } }
}
