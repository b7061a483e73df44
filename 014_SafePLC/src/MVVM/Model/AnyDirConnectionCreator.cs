using System.Windows;
using System.Windows.Controls;

namespace SafePLC.MVVM.Model {
  /// <summary>
  /// Lets the user draw lines that need not be orthogonal. The current point is tied to the last
  /// fixed point by a rubberband segment, and that segment is turned into a normal segment when the
  /// point is fixed.
  /// </summary>
  internal class AnyDirConnectionCreator : ConnectionCreator {

    public AnyDirConnectionCreator(ConnectionManagerM parent) : base(parent) { }

    /// <summary>
    /// Replaces rubberband segment but keeps the orientation of the original rubberband point.
    /// </summary>
    protected void ReplaceRubberband() {
      // Expects the active point to have exactly one segment, and that it is the rubberband.
      RubberbandSegmentM rubberband = _actPnt.GetSegmentAt(0) as RubberbandSegmentM;

      IConPoint firstPnt = rubberband.NextPoint(_actPnt);

      ConSegmentM normalSegm = new ConSegmentM(_connection);

      _actPnt.DisconnectFrom(rubberband);
      _actPnt.ConnectTo(normalSegm);

      firstPnt.DisconnectFrom(rubberband);
      firstPnt.ConnectTo(normalSegm);
    }

    /// <summary>
    /// Changes the position of current (rubberband) point. If it is the first call, it also creates a new connection (segment + point).
    /// </summary>
    /// <param name="pnt">new position of current point</param>
    /// <param name="conItem">will be ignored</param>
    /// <returns>true if current position was changed successfully</returns>
    protected override bool OnCurrentPos(Point pnt, IConItem conItem) {
      if (_lastPnt == null)
        return false;

      // The first call creates the rubberband segment and the moving point; after that only the
      // position changes.
      if (_actPnt == null) {
        RubberbandSegmentM seg = new RubberbandSegmentM(_connection);
        _lastPnt.ConnectTo(seg);

        _actPnt = new ConPointM(pnt);
        _actPnt.ConnectTo(seg);
      }

      _actPnt.Pos = pnt;
      return true;
    }

    /// <summary>
    /// Finishes the rubberband phase and proceeds to the normal phase.
    /// </summary>
    /// <param name="pnt">position of the new rubberband point</param>
    /// <returns>true if the new point was created successfully</returns>
    protected override bool OnNextPoint(Point pnt) {
      ReplaceRubberband();
      return base.OnNextPoint(pnt);
    }

    protected override IConPoint OnSplitSegment(ConSegmentM segment, Point pnt) {
      return segment.SplitAt(pnt);
    }

    protected override bool OnEndPoint(IConPoint conPnt) {
      ReplaceRubberband();
      return base.OnEndPoint(conPnt);
    }
  }
}
