/*
 * Routes an orthogonal wire between two connection points and models the points and offset pieces
 * such wires are built from. PathFinder.Connect asks PathFinderRay.CreateRay for an outgoing
 * direction at each end. It then grows two half-paths, one from each end, ray by ray until the
 * rays meet; each step adds a segment and moves that half-path's tip point. The half-paths are
 * joined by ConPointM.ConnectTo, which moves segments from one point to another and merges their
 * ConnectionM objects, and their start points are finally joined to the real endpoints.
 * PathFinderRay does the geometry (unit rays, projection, intersection with points, rays, segments
 * and rectangles), while ConPointM, OffsetPointM and OffsetSegmentM keep point–segment links and
 * report redundancy, rigidity and the owning connection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Shapes;

namespace SafePLC.MVVM.Model
{
	// =========================================================================
	// Класс PathFinder 
	// =========================================================================
	class PathFinder
	{
		protected SheetM            _sheet; 

		/// <summary>
		/// When true, CreateSegment builds RubberbandSegmentM instead of plain ConSegmentM for
		/// every segment of the route.
		/// </summary>
		protected bool              _rubberbandMode;

		/// <summary>
		/// The two endpoints to join. Connect may swap them so that _conPnt1 is the end whose ray
		/// came from its own segments; the fields stay swapped afterwards, so ConPoint1 and
		/// ConPoint2 then return the ends in swapped order.
		/// </summary>
		protected IConPoint         _conPnt1;
		protected IConPoint         _conPnt2;

		/// <summary>
		/// State of the half-path grown from the first endpoint: its connection, its moving tip
		/// (_actPnt1), the ray the tip currently follows, and the detached copy of the endpoint
		/// (_initPnt1) that is attached to the real endpoint once routing is done.
		/// </summary>
		protected ConnectionM       _connection1;
		protected IConPoint         _actPnt1;
		protected PathFinderRay     _ray1;
		protected IConPoint         _initPnt1;

		/// <summary>
		/// The same state for the half-path grown from the second endpoint; its segments are moved
		/// onto the first half-path's tip when the rays meet.
		/// </summary>
		protected ConnectionM       _connection2;
		protected IConPoint         _actPnt2;
		protected PathFinderRay     _ray2;
		protected IConPoint         _initPnt2;

		protected List<Rectangle>   _bboxes = new List<System.Windows.Shapes.Rectangle>();

		// ======================================================================
		// Конструктор
		// ======================================================================
		public PathFinder(SheetM sheet)
		{
			_sheet = sheet;
			_rubberbandMode = false;
		}

		// ======================================================================
		// IsRubberbandMode property
		//
		// Запуск PathFinder в резинограннном режиме
		// ======================================================================
		public bool IsRubberbandMode
		{
			get { return _rubberbandMode; }
			set { _rubberbandMode = value; }
		}

		// ======================================================================
		// ConPoint1,2 properties
		// Точки, которые необходимо соедиить
		// ======================================================================
		public IConPoint ConPoint1
		{
			get { return _conPnt1; }
			set { _conPnt1 = value; }
		}

		public IConPoint ConPoint2
		{
			get { return _conPnt2; }
			set { _conPnt2 = value; }
		}

		/// <summary>
		/// Wraps a bare position in a new ConPointM with no segments, so CreateRay falls back to an
		/// axis-aligned direction for this end.
		/// </summary>
		public Point Point1 
		{ 
			set { _conPnt1 = new ConPointM(value); }
		}

		public Point Point2
		{
			set { _conPnt2 = new ConPointM(value); }
		}

		// ======================================================================
		// Connect method
		//
		// Соединить точки, определенные с помощью ConPoint1, ConPoint2
		// ======================================================================
		public bool Connect()
		{
			// Routing needs both ends; nothing is built when either is missing.
			if (_conPnt1 == null || _conPnt2 == null) return false;

			bool                reverse = false;

			// Each ray is aimed using the opposite endpoint as the helper. CreateRay always yields
			// a ray; ok only tells whether it came from the point's segments or redundancy rather
			// than from the axis fallback.
			bool                ok1 = PathFinderRay.CreateRay(_conPnt1, _conPnt2, out _ray1);
			bool                ok2 = PathFinderRay.CreateRay(_conPnt2, _conPnt1, out _ray2);
			// If only the second end has a segment-derived ray, the ends and rays are swapped so
			// the first half-path starts from the constrained end; reverse records this so the
			// final attachment can restore the caller's order.
			if (!ok1 && ok2)
			{
				reverse = true;

				IConPoint       t3 = _conPnt1;
				_conPnt1 = _conPnt2;
				_conPnt2 = t3;

				PathFinderRay   t2 = _ray1;
				_ray1 = _ray2;
				_ray2 = t2;
			}

			_connection1 = new ConnectionM();
			// Both half-paths start at fresh points placed at the endpoints' positions, not at the
			// endpoints themselves; the real endpoints are connected only after routing, once all
			// segments belong to the path.
			_initPnt1 = new ConPointM(_conPnt1.Pos);
			_actPnt1 = _initPnt1;
			_connection1.TempStartPoint = _initPnt1;

			_connection2 = new ConnectionM();
			_initPnt2 = new ConPointM(_conPnt2.Pos);
			_actPnt2 = _initPnt2;
			_connection2.TempStartPoint = _initPnt2;

			bool    intersection = false;
			// Each pass either finishes with an intersection or turns a ray so that a later pass
			// can find one; the loop is left only through a hit or an exception.
			while (!intersection)
			{
				Point   pnt;
				if (_ray1.IntersectWith(_ray2, out pnt))
				{
					// Snaps the hit onto the exact line of an axis-aligned ray, so floating-point
					// error in the intersection cannot leave a slightly slanted segment; e.g. a
					// horizontal ray at Y = 10 turns a computed hit (5, 9.9999999) into (5, 10).
					if (_ray1.IsHorizontal && !_ray1.IsVertical)
						pnt.Y = _ray1.Pos.Y;
					else if (!_ray1.IsHorizontal && _ray1.IsVertical)
						pnt.X = _ray1.Pos.X;

					if (_ray2.IsHorizontal && !_ray2.IsVertical)
						pnt.Y = _ray2.Pos.Y;
					else if (!_ray2.IsHorizontal && _ray2.IsVertical)
						pnt.X = _ray2.Pos.X;

					// Ray 2 needs a segment only when its tip is not already at the hit, e.g. when
					// ray 1 was turned straight toward ray 2's start.
					if (_actPnt2.Pos != pnt)
					{
						ConSegmentM     s2 = CreateSegment(_connection2);
						s2.ConnectTo(_actPnt2);

						_actPnt2 = new ConPointM(pnt);
						s2.ConnectTo(_actPnt2);
					}

					ConSegmentM     s1 = CreateSegment(_connection1);
					s1.ConnectTo(_actPnt1);

					_actPnt1 = new ConPointM(pnt);
					s1.ConnectTo(_actPnt1);

					// Moves every segment of the second tip onto the first tip and merges
					// connection 2 into connection 1, so both half-paths become one route in
					// _connection1.
					_actPnt2.ConnectTo(_actPnt1);

					// If the second half-path never got a segment, its start point still has none,
					// so the meeting point, which then sits at the second endpoint's position, is
					// used instead for the final attachment.
					if (_initPnt2.SegmentsCount == 0)
						_initPnt2 = _actPnt1;

					intersection = true;
				}
				else
				{
					// Rays that miss each other are expected to be parallel; any other miss aborts
					// routing with an exception.
					if (!_ray1.IsParallelTo(_ray2))
						throw new Exception("Non - parallel rays");

					// Parallel and pointing the same way on offset lines: one ray is turned
					// perpendicular toward the other's line. Example: rays from (0,0) and (5,10),
					// both pointing right; (0,0) has no foot on ray 2's forward part, so ray 2 is
					// turned down toward (5,0) on ray 1, and the next pass meets at (5,0),
					// building (0,0)-(5,0) and (5,10)-(5,0).
					if (_ray1.IsCodirectional(_ray2))
					{
						Point   pntProj;
						if (_ray2.Project(_ray1.Pos, out pntProj, false))
							_ray1 = new PathFinderRay(_ray1.Pos, pntProj - _ray1.Pos);
						else if (_ray1.Project(_ray2.Pos, out pntProj, false))
							_ray2 = new PathFinderRay(_ray2.Pos, pntProj - _ray2.Pos);
						else
							throw new Exception("Perpendicular ray create failure");
					}
					else if (_ray1.IsParallelNOppositeDir(_ray2))
					{
						Point   pntProj;
						// Takes the foot of ray 2's start on ray 1's whole line (useXLine) and
						// turns ray 1, from the current tip, perpendicular toward ray 2's start.
						_ray1.Project(_ray2.Pos, out pntProj, true);

						Vector  dir = _ray2.Pos - pntProj;
						_ray1 = new PathFinderRay(_actPnt1.Pos, dir);
					}
					else
					{
						// Rays facing each other on offset lines bend halfway. Example: tip 1 at
						// (0,0) pointing right, tip 2 at (10,10) pointing left; the midpoint (5,5)
						// projects to (5,0), segment (0,0)-(5,0) is added, and ray 1 turns up from
						// (5,0), meeting ray 2 at (5,10) on the next pass.
						Point   pntMid = new Point(0.5 * (_actPnt1.Pos.X + _actPnt2.Pos.X), 0.5 * (_actPnt1.Pos.Y + _actPnt2.Pos.Y));
						_ray1.Project(pntMid, out pnt);

						ConSegmentM     s1 = CreateSegment(_connection1);
						s1.ConnectTo(_actPnt1);

						_actPnt1 = new ConPointM(pnt);
						s1.ConnectTo(_actPnt1);

						_ray1 = new PathFinderRay(pnt, pntMid - pnt);
					}
				}
			}

			// Attaches the path's start points to the real endpoints in the caller's
			// ConPoint1-then-ConPoint2 order, undoing the swap. Each ConnectTo moves the start
			// point's segments onto the endpoint and merges connections, so this order fixes the
			// sequence of the two merges.
			if (reverse)
			{
				_initPnt2.ConnectTo(_conPnt2);
				_initPnt1.ConnectTo(_conPnt1);
			}
			else
			{
				_initPnt1.ConnectTo(_conPnt1);
				_initPnt2.ConnectTo(_conPnt2);
			}

			return true;
		}

		/// <summary>
		/// Picks the segment type from the rubber-band flag; the segment is created with the given
		/// connection as its parent.
		/// </summary>
		protected ConSegmentM CreateSegment(ConnectionM connection)
		{
			if (!_rubberbandMode)
				return new ConSegmentM(connection);
			else
				return new RubberbandSegmentM(connection);
		}
	}

	// =========================================================================
	// Класс PathFinderRay 
	// =========================================================================
	[System.Diagnostics.DebuggerDisplay("[PathFinderRay] pnt={_pnt}, dir={_dir}")]
	class PathFinderRay
	{
		/// <summary>
		/// Start point and direction. The constructor normalises _dir to unit length, so the
		/// parameters k and l in the intersection methods are distances along the rays.
		/// </summary>
		protected Point     _pnt;
		protected Vector    _dir;

		// ======================================================================
		// Конструктор
		// ======================================================================
		public PathFinderRay(Point pnt, Vector dir)
		{
			_pnt = pnt;
			_dir = dir;
			_dir.Normalize();
		}

		public Point Pos { get { return _pnt; } }
		public Vector Direction { get { return _dir; } }

		/// <summary>
		/// Exact zero tests: they hold for the unit axis vectors CreateRay builds and for rays
		/// along exactly axis-aligned segments, but not for directions that are off-axis by a
		/// rounding error.
		/// </summary>
		public bool IsHorizontal { get { return (_dir.Y == 0); } }
		public bool IsVertical { get { return (_dir.X == 0); } }

		// ======================================================================
		// CreateRay method
		// 
		// Возможно три варианта, как точка из которой начинается Ray смотрит
		// на сегменты:
		//      1. Точка является единственной опорной точкой сегмента - в этом
		//         случае нужно выбрать сегмент, чья длина максимальна и 
		//         направление которого не подходит нам.
		//      2. Точка является элементом обычного сегмента - приходим к первому
		//         случаю.
		//      3. Точка является элементом избыточного (redundant) сегмента:
		//          a. До соединения
		//          b. После соединения
		//         В этом случае возвращаем перпендикуляр к направляющему сегменту.
		//         Если проекция точки назначения лежит на прямой сегмента, то
		//         строим перпендикуляр в точке назначения, иначе строим в точке
		//         источника. 
		// ======================================================================
		public static bool CreateRay(IConPoint conPnt, IConPoint conPntHelper, out PathFinderRay ray)
		{
			// res becomes true only when the ray comes from the point's own segments or from the
			// redundant-point rule; the axis-aligned fallback still sets ray but leaves res false.
			bool            res = false;

			ray = null;

			// Direction of the point's offset segment, or of its only segment, used by the
			// fallback to leave at right angles to it; stays zero when neither exists.
			Vector          dir0 = new Vector();
			double          lmax = 0.0;

			for (int i = 0; i < conPnt.SegmentsCount; i += 1)
			{
				ConSegmentM     segment = conPnt.GetSegmentAt(i);

				// VisualConnector point has only single segment attached
				if ((segment is OffsetSegmentM) || conPnt.SegmentsCount == 1)
					dir0 = segment.Direction;

				// Points from the segment's other end through conPnt, i.e. continues the segment
				// outward past the point.
				Vector          dir = conPnt.Pos - segment.NextPoint(conPnt).Pos;
				PathFinderRay   ray0 = new PathFinderRay(conPnt.Pos, dir);
				// Keeps the longest continuation that has the helper ahead of it; e.g. a point at
				// (10,0) on a segment from (0,0) gives a rightward ray, accepted only if the
				// helper's foot on it lies beyond X = 10.
				if (ray0.IsSameSide(conPntHelper.Pos))
				{
					double      l = dir.Length;
					if (l > lmax)
					{
						lmax = l;
						ray = ray0;
						res = true;
					}
				}
			}

			// if the point is perpendicular create new ray in the direction of the helper point
			if (conPnt is ConPointM && ((ConPointM)conPnt).IsRedundant)
			{
				// A redundant point sits mid-way along a straight run, so the ray leaves
				// perpendicular to the run toward the helper, overriding any choice above. The
				// foot is taken on the whole line (useXLine), so a helper abeam of a point behind
				// the start still works.
				PathFinderRay   ray0 = new PathFinderRay(conPnt.Pos, conPnt.GetSegmentAt(0).Direction);

				Point   pntProj;
				ray0.Project(conPntHelper.Pos, out pntProj, true);

				Vector dir = conPntHelper.Pos - pntProj;
				// A helper lying on the run's line gives a zero vector; then no perpendicular is
				// built and the earlier result stands.
				if (dir.Length != 0.0)
				{
					ray = new PathFinderRay(conPnt.Pos, dir);
					res = true;
				}
			}

			// Fallback: a unit axis direction toward the helper on its dominant axis. Example:
			// point (0,0), helper (10,3) gives (1,0); if the attached segment has a non-zero X
			// component the ray goes vertical instead, here (0,1). Equal |X| and |Y| go vertical,
			// and a zero component on the chosen axis picks the negative direction.
			if (ray == null)
			{
				Vector          dir = conPntHelper.Pos - conPnt.Pos;
				dir.Normalize();

				bool    horizontal = Math.Abs(dir.X) > Math.Abs(dir.Y);
				if (horizontal && (dir0.Length != 0.0) && Math.Abs(dir0.X) > 0.0)
					horizontal = false;

				Vector dir1;
				if (horizontal)
					if (dir.X > 0.0)
						dir1 = new Vector(1.0, 0.0);
					else
						dir1 = new Vector(- 1.0, 0.0);
				else
					if (dir.Y > 0.0)
						dir1 = new Vector(0.0, 1.0);
					else
						dir1 = new Vector(0.0, - 1.0);

				ray = new PathFinderRay(conPnt.Pos, dir1);
			}
			return res;
		}

		public void NegateDirection()
		{
			_dir.Negate();
		}

		// ======================================================================
		// IsSameSide method
		// Determine if the ConPoint is on the same side related to 
		// a line or ray (find intersection between line and perpendicular to the
		// line, passing through the ray pos, check ray direction against perpendicular
		// to intersection point).
		// ======================================================================
		public bool IsSameSide(Point pnt)
		{
			Point       pntPrj;

			// The point must have a foot on the forward part of the ray.
			if (!this.Project(pnt, out pntPrj)) return false;

			Vector      dir = pntPrj - _pnt;
			// A foot exactly at the start counts as not ahead, so a helper directly abeam of the
			// start is rejected.
			if (dir.Length == 0.0) 
				return false;

			// Compares signs per axis; a foot pointing against the ray direction on either axis
			// fails.
			if (_dir.X * dir.X < 0) return false;
			if (_dir.Y * dir.Y < 0) return false;

			return true;
		}

		// ======================================================================
		// IsParallelTo method
		//
		// Определим параллельность rays.
		// ======================================================================
		public bool IsParallelTo(PathFinderRay ray)
		{
			// Tolerance test on the unit direction components; for axis-aligned directions the sum
			// is 0 when both lie on the same axis and ±1 when they are perpendicular.
			return Math.Abs((_dir.X * ray.Direction.Y + _dir.Y * ray.Direction.X)) < 0.00001;
		}

		// ======================================================================
		// IsCodirectional method
		//
		// Определим, в одном направлении ли направлены rays.
		// ======================================================================
		public bool IsCodirectional(PathFinderRay ray)
		{
			if (!this.IsParallelTo(ray)) return false;

			// Opposite signs on any axis mean opposite directions; zero components pass either
			// way.
			if (_dir.X * ray.Direction.X < 0) return false;
			if (_dir.Y * ray.Direction.Y < 0) return false;

			return true;
		}

		// ======================================================================
		// IsParallelNOppositeDir method
		//
		// ======================================================================
		public bool IsParallelNOppositeDir(PathFinderRay ray)
		{
			if (!this.IsParallelTo(ray)) return false;
			if (!this.IsCodirectional(ray)) return false;

			// Uses the midpoint of the two starts: the method returns false if either ray points
			// toward it on any axis.
			Point		pntMid = new Point(0.5 * (_pnt.X + ray.Pos.X), 0.5 * (_pnt.Y + ray.Pos.Y));

			Vector		dir = pntMid - _pnt;
			if (_dir.X * dir.X > 0 || _dir.Y * dir.Y > 0) return false;

			dir = pntMid - ray.Pos;
			if (ray.Direction.X * dir.X > 0 || ray.Direction.Y * dir.Y > 0) return false;

			return true;
		}

		// ======================================================================
		// Project method
		//
		// Спроецируем точку на ray, для этого выполним пересечение прямой
		// содержащей ray и перпендикуляром
		// Если пересечение не существует, спроецируем обратно в первоначальном направлении
		// ======================================================================
		public bool Project(Point pnt, out Point pntProj, bool useXLine = false)
		{
			// The perpendicular starts at pnt, and ray-ray hits count only ahead of both starts,
			// so it is tried in both directions. Example with useXLine: ray from (0,0) pointing
			// right, pnt (-5,3); both forward tries fail because the foot (-5,0) is behind, but
			// the reversed copy line1 meets the downward perpendicular at (-5,0).
			PathFinderRay   perp = new PathFinderRay(pnt, new Vector(- _dir.Y, _dir.X));

			if (this.IntersectWith(perp, out pntProj)) return true;

			perp.NegateDirection();

			if (this.IntersectWith(perp, out pntProj)) return true;

			if (useXLine)
			{
				PathFinderRay       line1 = new PathFinderRay(_pnt, _dir);

				line1.NegateDirection();

				if (line1.IntersectWith(perp, out pntProj)) return true;

				perp.NegateDirection();

				if (line1.IntersectWith(perp, out pntProj)) return true;
			}

			// On failure pntProj is reset to (0,0) before returning false.
			pntProj = new Point();

			return false;
		}

		// ======================================================================
		// IntersectWith method
		//
		// Ray может пересекаться с ConPoint, другими rays, сегментами и
		// прямоугольниками.
		// ======================================================================
		public bool IntersectWith(object obj, out Point pntIntersection)
		{
			// Dispatches on the runtime type; any other object, including null, yields false and
			// (0,0).
			if (obj is IConPoint)
			{
				IConPoint   conPnt = (IConPoint)obj;
				return this.IntersectWithPoint(conPnt.Pos, out pntIntersection);
			}
			else if (obj is PathFinderRay)
			{
				PathFinderRay   ray = (PathFinderRay)obj;
				return this.IntersectWithRay(ray, out pntIntersection);
			}
			else if (obj is ConSegmentM)
			{
				ConSegmentM     segment = (ConSegmentM)obj;
				return this.IntersectWithSegment(segment.StartPnt.Pos, segment.EndPnt.Pos, out pntIntersection);
			}
			else if (obj is System.Windows.Rect)
			{
				return this.IntersectWithBBox((System.Windows.Rect)obj, out pntIntersection);
			}

			pntIntersection = new Point();

			return false;
		}

		protected bool IntersectWithPoint(Point obj, out Point pntIntersection)
		{
			pntIntersection = new Point();

			// Near-zero components count as zero so axis-aligned rays avoid dividing by them; k2
			// and k3 are the distances along the ray to reach obj's X and Y, left at -1 when
			// unused.
			bool   zeroDirX = (Math.Abs(_dir.X) <= 0.00001);
			bool   zeroDirY = (Math.Abs(_dir.Y) <= 0.00001);
			
			double k2 = -1;
			if (!zeroDirX)
				k2 = (obj.X - _pnt.X) / _dir.X;
			double k3 = -1;
			if (!zeroDirY)
				k3 = (obj.Y - _pnt.Y) / _dir.Y;

			if (zeroDirX)
			{
				if (Math.Abs(_pnt.X - obj.X) > 0.00001)
					return false;
				// The point must not lie behind the start.
				if (k3 < 0)
					return false;

				// X is taken from the ray, so a point within tolerance of the line is snapped onto
				// it.
				pntIntersection.X = _pnt.X;
				pntIntersection.Y = _pnt.Y + k3 * _dir.Y;

				return true;
			}
			else if (zeroDirY)
			{
				if (Math.Abs(_pnt.Y - obj.Y) > 0.00001)
					return false;
				if (k2 < 0)
					return false;

				pntIntersection.X = _pnt.X + k2 * _dir.X;
				pntIntersection.Y = _pnt.Y;

				return true;
			}
			else
			{
				// For a slanted ray, the point is on the line only when both axes give the same
				// parameter; the result is computed on the ray, not copied from obj.
				if (Math.Abs(k2 - k3) > 0.00001)
					return false;

				pntIntersection = _pnt + k2 * _dir;

				return true;
			}
		}

		protected bool IntersectWithRay(PathFinderRay obj, out Point pntIntersection)
		{
			pntIntersection = new Point();

			// Solves _pnt + k·_dir = obj.Pos + l·objDir by Cramer's rule; odet is the determinant
			// of that 2×2 system. Example: a ray from (0,0) pointing right and one from (5,5)
			// pointing down give odet = 1, k = 5, l = 5, hit (5,0).
			double    a0 = _dir.X;
			double    a1 = -obj.Direction.X;
			double    b0 = _dir.Y;
			double    b1 = -obj.Direction.Y;
			double    odet = a0 * b1 - b0 * a1;

			// For parallel rays the only accepted hit is the other ray's start lying ahead on this
			// ray, as when two collinear rays face each other.
			if (Math.Abs(odet) < 0.00001) // Same direction
			{
				return IntersectWithPoint(obj.Pos, out pntIntersection);
			}

			double    c0 = obj.Pos.X - _pnt.X;
			double    c1 = obj.Pos.Y - _pnt.Y;
			double    k = (c0 * b1 - c1 * a1) / odet;
			double    l = (c1 * a0 - c0 * b0) / odet;

			// Both parameters must be non-negative: the hit has to be ahead of both starts.
			if (k < 0 || l < 0) return false;

			pntIntersection = _pnt + k * _dir;

			return true;
		}

		protected bool IntersectWithSegment(Point pntS, Point pntE, out Point pntIntersection)
		{
			pntIntersection = new Point();

			// The segment is solved like a ray from pntS with a unit direction, then bounded by
			// its length.
			Vector        dir = pntE - pntS;
			double        len = dir.Length;
			dir.Normalize();

			double        a0 = _dir.X;
			double        a1 = -dir.X;
			double        b0 = _dir.Y;
			double        b1 = -dir.Y;
			double        odet = a0 * b1 - b0 * a1;

			if (Math.Abs(odet) < 0.00001) // collinear
			{
				// Collinear case: accepted only if pntS lies on this ray ahead of the start; the
				// segment end nearer the ray start is returned.
				Point     pnt;
				if (!IntersectWithPoint(pntS, out pnt)) return false;

				Vector    vs = pntS - _pnt;
				Vector    ve = pntE - _pnt;

				if (vs.Length < ve.Length)
					pntIntersection = pntS;
				else
					pntIntersection = pntE;

				return true;
			}

			double        c0 = pntS.X - _pnt.X;
			double        c1 = pntS.Y - _pnt.Y;

			double        k = (c0 * b1 - c1 * a1) / odet;   // Line
			// l is measured in units of the normalised segment direction, so the bound
			// compares it against the segment's full length.
			double        l = (a0 * c1 - b0 * c0) / odet;   // Segment

			if (k < 0 || l < 0 || l > len) return false;

			pntIntersection = _pnt + k * _dir;

			return true;
		}

		protected bool IntersectWithBBox(System.Windows.Rect obj, out Point pntIntersection)
		{
			// Tests the edges top, right, bottom and left in turn and keeps the hit nearest the
			// ray start, so a ray crossing a box reports the edge it enters through; with no hit
			// the result is false and (0,0).
			bool    intersects = this.IntersectWithSegment(new Point(obj.Left, obj.Top), new Point(obj.Right, obj.Top), out pntIntersection);

			Point   point;
			if (this.IntersectWithSegment(new Point(obj.Right, obj.Top), new Point(obj.Right, obj.Bottom), out point))
			{
				if (intersects)
				{
					Vector  v0 = pntIntersection - _pnt;
					Vector  v1 = point - _pnt;

					if (v1.Length < v0.Length)
						pntIntersection = point;
				}
				else
				{
					intersects = true;
					pntIntersection = point;
				}
			}

			if (this.IntersectWithSegment(new Point(obj.Left, obj.Bottom), new Point(obj.Right, obj.Bottom), out point))
			{
				if (intersects)
				{
					Vector  v0 = pntIntersection - _pnt;
					Vector  v1 = point - _pnt;

					if (v1.Length < v0.Length)
						pntIntersection = point;
				}
				else
				{
					intersects = true;
					pntIntersection = point;
				}
			}

			if (this.IntersectWithSegment(new Point(obj.Left, obj.Top), new Point(obj.Left, obj.Bottom), out point))
			{
				if (intersects)
				{
					Vector  v0 = pntIntersection - _pnt;
					Vector  v2 = point - _pnt;

					if (v2.Length < v0.Length)
						pntIntersection = point;
				}
				else
				{
					intersects = true;
					pntIntersection = point;
				}
			}

			return intersects;
		}
	}

	// =========================================================================
	// Класс ConPointM 
	//
	// +- - - - - - - - - - - - - - - - - - - - - - - - +
	// | !Возможен переход поинтов с одного конекшна на | 
	// | другой, например через setBlock                | 
	// + - - - - - - - - - - - - - - - - - - - - - - - - +
	// =========================================================================
	[System.Diagnostics.DebuggerDisplay("[{GetType().Name}] pnt={_pnt}, segments={_segments.Count}, conId={ConnectionM != null ? ConnectionM.Id : -1}")]
	[System.Runtime.Serialization.DataContract(IsReference=false)]
	[System.Runtime.Serialization.KnownType(typeof(OffsetSegmentM))]
	class ConPointM : Root, IConPoint
	{
		[System.Runtime.Serialization.DataMember]
		Point                                       _pnt;
		/// <summary>
		/// Has no DataMember attribute, so DataContract serialization leaves the explicit redundant
		/// flag out.
		/// </summary>
		bool                                        _redundant;
		[System.Runtime.Serialization.DataMember]
		SafePLC.Core.UndoFw.UndoObservableCollection<ConSegmentM>
													_segments = new SafePLC.Core.UndoFw.UndoObservableCollection<ConSegmentM>(true, false);

		// ======================================================================
		// Конструктор
		// ======================================================================
		public ConPointM()
		{
		}

		public ConPointM(Point pnt)
		{
			_pnt = pnt;
		}

		public bool IsExplicitRedundant
		{
			get	{ return _redundant; }
			set	
			{ 
				// When SetField reports a change, the connection is notified through the first
				// segment so the wire is redrawn; a point without segments has no connection to
				// notify.
				if (this.SetField(ref _redundant, value, "_redundant", true)) 
					// redraw
					if (this.SegmentsCount > 0) this.ConnectionM.OnSegmentChanged(this.GetSegmentAt(0));
			}
		}

		// ======================================================================
		// IsRedundant property
		//
		// Свойство функционирует для определения избыточности сегментов, 
		// результат необходим для верной отрисовки связи. Точка является избыточной
		// в том случае, когда она является единственной точкой сегмента под углом 
		// 180 градусов к остальным сегментам.
		// ======================================================================
		public virtual bool IsRedundant
		{
			get
			{
				// An explicit flag wins. Otherwise the point is redundant only when it joins
				// exactly two non-rubber-band, non-empty, parallel segments leaving it in opposite
				// directions. Example: (5,0) between (0,0) and (10,0) gives vectors (-5,0) and
				// (5,0) with a negative X product, so it is redundant; with both segments going to
				// X < 5 it folds back and is not.
				if (IsExplicitRedundant) return true;

				if (this.IsJunction || this.SegmentsCount <= 1) return false;

				ConSegmentM     segment0 = GetSegmentAt(0);
				ConSegmentM     segment1 = GetSegmentAt(1);

				if (segment0 is RubberbandSegmentM || segment1 is RubberbandSegmentM) return false;

				if ((segment0.Length == 0) || (segment1.Length == 0)) return false;

				if (!segment0.IsParallelTo(segment1, 0.00001)) return false;

				Vector          vStartPntToSegmentPnt = segment0.NextPoint(this).Pos - this.Pos;
				Vector          vStartPntToAlignSegmentPnt = segment1.NextPoint(this).Pos - this.Pos;

				if (vStartPntToSegmentPnt.X * vStartPntToAlignSegmentPnt.X >= 0 && vStartPntToSegmentPnt.Y * vStartPntToAlignSegmentPnt.Y >= 0) return false;

				return true;
			}
		}

		public Point Pos
		{ 
			get => _pnt;
			set
			{
				// A moved point notifies every attached segment so they follow it.
				if (this.SetField(ref _pnt, value, "_pnt", true))
					foreach (ConSegmentM segment in _segments) segment.OnPointChanged(this);
			}
		}

		// ======================================================================
		// Segments property
		//
		// Возвращает список сегментов данного ConPoint
		// ======================================================================
		public IEnumerable<ConSegmentM> Segments { get { return _segments; } }

		// ======================================================================
		// SegmentsCount property
		// Количество сегментов, прикрепленных к данной точке
		// ======================================================================
		public int SegmentsCount { get { return _segments.Count; } }

		// ======================================================================
		// IsJunction property
		// Определяет, является ли данный ConPoint Junction-ом
		// SegmentsGroup, OffsetSegment не считаются в расчет.
		// ======================================================================
		public bool IsJunction { get { return this.SegmentsCount > 2; } }

		// ======================================================================
		// GetSegment at method
		//
		// Возвращает сегмент по индексу
		// ======================================================================
		public ConSegmentM GetSegmentAt(int ndx)
		{
			return _segments[ndx];
		}

		// ======================================================================
		// DisconnectFrom method
		//
		// disconnect the ConPoint form the segment and vice-versa
		// ======================================================================
		public void DisconnectFrom(ConSegmentM segment)
		{
			// The Contains check makes a repeated call a no-op, so a call back from
			// segment.DisconnectFrom into this point does not loop.
			if (_segments.Contains(segment))
			{
				_segments.Remove(segment);
				segment.DisconnectFrom(this);

				// The connection is notified after both sides are unlinked; a segment without
				// connection skips this.
				if (segment.ConnectionM != null)
					segment.ConnectionM.OnSegmentChanged(segment);
			}
		}

		public static bool IsMidPoint(IConPoint pnt)
		{
			// True for any ConPointM except OffsetPointM; other IConPoint kinds are not counted as
			// mid points.
			ConPointM mp = pnt as ConPointM;

			if (mp == null) return false;

			if (mp is OffsetPointM) return false;

			return true;
		}

		public ConSegmentM CommonSegment(IConPoint conPnt)
		{
			// Compares by reference and returns the first segment shared with conPnt, or null when
			// none is shared or conPnt is null.
			if (conPnt == null) return null;

			foreach (ConSegmentM s1 in _segments)
			{
				for (int i = 0; i < conPnt.SegmentsCount; i += 1)
				{
					ConSegmentM s2 = conPnt.GetSegmentAt(i);
					if (s1 == s2)
						return s1;
				}
			}
			return null;
		}

		public ConSegmentM NextSegment(ConSegmentM segment)
		{
			// First attached segment other than segment; null when there is none, e.g. when
			// segment is this point's only one.
			foreach (ConSegmentM s in _segments)
			{
				if (s != segment)
					return s;
			}
			return null;
		}

		public ConnectionM ConnectionM
		{
			get 
			{
				// The connection is taken from the first segment, so it follows whatever the
				// segments belong to; a point with no segments has none.
				foreach (ConSegmentM segment in _segments) 
					return segment.ConnectionM;
				return null;
			}
			set 
			{ 
				throw new NotSupportedException(); 
			}
		}

		// ======================================================================
		// IsRigid property
		// True - if connected to the symbol
		// ======================================================================
		public virtual bool IsRigid 
		{
			get 
			{
				// Rigid when any attached segment is rigid.
				foreach (ConSegmentM segment in _segments)
					if (segment.IsRigid) 
						return true;
				return false;
			}
		}

		public bool CanConnectTo(IConItem item)
		{
			// Always refuses; ConnectTo in this class does not consult it.
			return false;
		}

		// ======================================================================
		// ConnectTo method
		//
		// Создает соединение между уже существующей точкой и новым сегментом
		// с проверкой корректной принадлежности новой точки связи.
		// ======================================================================
		public virtual bool ConnectTo(IConItem item)
		{
			if (item == null) return false;

			if (item is ConSegmentM)
			{
				ConSegmentM segment = (ConSegmentM)item;

				// Linking the same segment twice changes nothing and still reports success.
				if (_segments.Contains(segment)) return true;

				ConnectionM connection = this.ConnectionM;

				// A point belongs to one connection, so linking to a segment of another is an
				// error; a point with no segments yet accepts any.
				if (connection != null && segment.ConnectionM != connection)
					throw new Exception("Connecting to a segment with different connection!");

				// Added before asking the segment to link back, and removed again if it refuses,
				// so both sides stay consistent.
				_segments.Add(segment);

				if (!segment.ConnectTo(this))
				{
					_segments.Remove(segment);
					return false;
				}

				if (this.ConnectionM != null)
					this.ConnectionM.OnSegmentChanged(segment);
			}
			else if (item is IConPoint)
			{
				// Merging into another point: the target's connection (connection1) absorbs this
				// point's (connection2); nothing is merged when the target has no connection or
				// both already share one.
				ConnectionM     connection1 = item.ConnectionM;
				ConnectionM     connection2 = this.ConnectionM;
				if (connection1 != null && connection1 != connection2)
				{
					if (connection2 != null)
					{
						// The merged connection keeps a single output connector; two different
						// ones cannot merge and the call returns false before anything is changed.
						if (connection2.OutputConnector != null)
						{
							if (connection1.OutputConnector != null && connection1.OutputConnector != connection2.OutputConnector)
								return false;
							else
								connection1.OutputConnector = connection2.OutputConnector;
						}

						// All input connectors move to the target's connection and are cleared
						// from this one.
						for (int i = 0; i < connection2.InputConnectorsCount; i += 1)
							connection1.AddInputConnector(connection2.GetInputConnectorAt(i));

						connection2.ClearInputConnectors(false);
					}

					// update connection of moved segments
					ConSegmIter     iter = new ConSegmIter(this);
					while (!iter.IsDone)
					{
						iter.CurrentSegment.ConnectionM = connection1;
						iter.Next();
					}
				}

				// Each segment is then relinked from this point to item; a copy is iterated so the
				// loop does not rely on _segments staying unchanged while segments are
				// disconnected.
				List<ConSegmentM>   segments = new List<ConSegmentM>();
				segments.AddRange(_segments);

				foreach (ConSegmentM segment in segments)
				{
					segment.DisconnectFrom(this);
					segment.ConnectTo(item);
				}
			}
			return true;
		}

		public override SafePLC.Core.ICloneableObj Clone(SafePLC.Core.CloneMgr mgr)
		{
			// The copy gets its own collection filled with what mgr.Clone returns for each
			// segment, instead of sharing the original's list.
			ConPointM copy = (ConPointM)base.Clone(mgr);

			// Clone _segments collection preserving reference
			copy._segments = new SafePLC.Core.UndoFw.UndoObservableCollection<ConSegmentM>();
			foreach (ConSegmentM segment in _segments)
			{
				ConSegmentM     clone = (ConSegmentM)mgr.Clone(segment);
				if (clone != null)
					copy._segments.Add(clone); // possible that clone is null (e.g if its connection not cloned ('self-sufficient'))
			}

			return copy;
		}
	}

	// =========================================================================
	// OffsetPointM class
	// 
	// Offset point apears when Connector(VisualOutConnector) or
	// setBlockM(VisualSetBlockM) connects with a regular signal.
	// =========================================================================
	[System.Runtime.Serialization.DataContract(IsReference = false)]
	class OffsetPointM : ConPointM
	{
		// ======================================================================
		// Конструктор
		// ======================================================================
		public OffsetPointM()
		{
			
		}

		public OffsetPointM(Point pnt)
			: base(pnt)
		{
			
		}

		// ======================================================================
		// OffsetSegment property
		// Возвращает OffsetSegmentM прикрепленный к данному OffsetPointM
		// ======================================================================
		public OffsetSegmentM OffsetSegmentM
		{
			get
			{
				// First attached OffsetSegmentM, or null when none is attached.
				for (int i = 0; i < this.SegmentsCount; i += 1)
				{
					OffsetSegmentM segment = this.GetSegmentAt(i) as OffsetSegmentM;
					if (segment != null) return segment;
				}
				return null;
			}
		}

		// ======================================================================
		// Connector property
		// Возвращает связующую точку на другом конце сегмента
		// ======================================================================
		public VisualConnectorM Connector
		{
			// First VisualConnectorM among the end points of all attached segments, or null when
			// there is none.
			get { return Segments.SelectMany(segment => segment.ConPoints).OfType<VisualConnectorM>().FirstOrDefault(); }
		}

		public VisualElementM VisElementM
		{ 
			// Parent of that connector, or null when the parent is not a VisualElementM.
			get { return this.Connector.ParentM as VisualElementM; }
		}

		public override bool IsRedundant
		{
			get 
			{
				// An offset point is never redundant, so CreateRay never builds a perpendicular
				// ray from it.
				return false;
			}
		}

		// ======================================================================
		// IsRigid property
		// True - if connected to the Symbol
		// ======================================================================
		public override bool IsRigid 
		{
			get 
			{
				// Always rigid, whatever its segments report.
				return true;
			}
		}

		public override bool ConnectTo(IConItem item)
		{
			// An offset point may take segments but can never be merged into another point.
			if (item is IConPoint)
				throw new Exception("Can't connect offset point to other point!");

			return base.ConnectTo(item);
		}
	}

	// =========================================================================
	// Класс OffsetSegmentM
	//
	// Используется для связи сигнала, видом которого является Connector, или
	// видом SetBlockM, с обычным сигналом с помощью OffsetPointM
	// =========================================================================
	[System.Runtime.Serialization.DataContract(IsReference = false)]
	class OffsetSegmentM : ConSegmentM
	{
		// ======================================================================
		// Конструктор
		// ======================================================================
		public OffsetSegmentM(ConnectionM parent = null)
			: base(parent)
		{

		}

		// ======================================================================
		// OffsetPoint property
		// Возвращает OffsetPointM
		// ======================================================================
		public OffsetPointM OffsetPointM
		{
			get
			{
				// The start is checked first; null when neither end is an offset point.
				if (this.StartPnt is OffsetPointM)
					return (OffsetPointM)this.StartPnt;

				return this.EndPnt as OffsetPointM;
			}
		}

		// ======================================================================
		// Connector property
		// Возвращает точку, на другом конце сегмента
		// ======================================================================
		public VisualConnectorM Connector
		{
			// The end opposite the offset point, if that end is a VisualConnectorM.
			get { return NextPoint(OffsetPointM) as VisualConnectorM; }
		}

		// ======================================================================
		// SplitAt method
		//
		// Доступен для OffsetSegment, разделить их, оставив только один - это
		// не имеет смысла. Именно по этой причине конструкторы соединения
		// учитывают разницу в типах ConPoint при создании нового сегмента.
		// Returns the OffsetPoint
		// ======================================================================
		public override IConPoint SplitAt(Point pnt)
		{
			// Callers get the existing offset point back; no point or segment is created.
			return OffsetPointM;
		}

		public void RaiseConnectorPositionChanged()
		{
			// Raises the change for the end held by the connector: _pntS when the start is the
			// connector, otherwise _pntE.
			if (this.StartPnt is VisualConnectorM)
				this.OnPropertyChanged("_pntS");
			else
				this.OnPropertyChanged("_pntE");
		}

		public override bool IsRigid
		{
			get
			{
				// Always rigid, so every ConPointM attached to such a segment reports IsRigid as
				// true.
				return true;
			}
		}
	}
}
