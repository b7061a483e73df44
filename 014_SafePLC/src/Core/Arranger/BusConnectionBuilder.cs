/*
 * Lays out a bus. It draws a trunk line between the first two helper sets, projects each other
 * set's point onto that trunk, splits the trunk at each projected spot and draws a drop line from
 * the point to the split. It can then lock the trunk segments before handing the result to the
 * base class's build step.
 */
using SafePLC.MVVM.Model;
using SafePLC.MVVM.ViewModel.Document;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace SafePLC.Core.Arranger
{
    internal class BusConnectionBuilder : AreaConnectionBuilder
    {
        public BusConnectionBuilder(string name, bool isHorizontal, SheetVM sheet)
            : base(name, sheet)
        {
            IsHorizontal = isHorizontal;
            LockBusSegments = true;
        }

        public bool LockBusSegments { get; set; }

        protected override void OnBuild(ConnectionManagerM conMgr)
        {
            // First throws unless at least two sets are marked as helpers, and these two become
            // the trunk ends.
            var primCon1 = Sets.First(obj => obj.IsHelper);
            var primCon2 = Sets.First(obj => obj.IsHelper && obj != primCon1);

            ConnectionM connection = null;
            // Keeps the first existing connection found on any set's primary point, so the trunk
            // is built into it rather than as a new one.
            Sets.ToList().ForEach(obj =>
            {
                connection = connection ?? obj.PrimaryPoint.ConnectionM;
            });

            connection = conMgr.CreateLineConnection(primCon1.PrimaryPoint, primCon2.PrimaryPoint, true, connection);
            if (connection == null) return;

            var projPntDic = new Dictionary<IConPoint, Point>();

            // Segment index 1 serves as the trunk, so the line needs at least two segments. Its
            // orientation and fixed coordinate are used below to pick the segments to lock.
            var firstSeg = connection.Segments.ElementAt(1);

            var isHorizontal = firstSeg.IsHorizontal;
            var segPos = isHorizontal ? firstSeg.StartPnt.Pos.Y : firstSeg.StartPnt.Pos.X;

            foreach (var iterCon in Sets.Where(obj => obj != primCon1 && obj != primCon2))
            {
                var conPnt = iterCon.GetHelperOf(iterCon.PrimaryPoint);
                conPnt = conPnt ?? iterCon.PrimaryPoint;

                Point projPnt;
                firstSeg.Project(conPnt.Pos, out projPnt);
                // The dictionary is keyed by point, so two sets resolving to the same point give a
                // single drop.
                projPntDic[conPnt] = projPnt;
            }

            foreach (var iterPair in projPntDic)
            {
                var seg = connection.Segments.FirstOrDefault(obj => obj.IsPointOn(iterPair.Value));
                if (seg != null)
                {
                    var addedConPnt = seg.SplitAt(iterPair.Value);
                    connection = conMgr.CreateLineConnection(iterPair.Key, addedConPnt, false, null);
                }
                connection = connection ?? seg?.ConnectionM;

                if (connection == null) break;
            }

            // For example, with a horizontal trunk at Y=120, horizontal segments with Y=120 get
            // locked and vertical drops do not. The Any check keeps each segment from getting a
            // second lock.
            if (LockBusSegments && connection != null) 
            {
                foreach (var iterSegs in connection.Segments.Where(obj => 
                    obj.IsHorizontal == isHorizontal && (isHorizontal ? obj.StartPnt.Pos.Y == segPos : obj.StartPnt.Pos.X == segPos)))
                {
                    if (!iterSegs.Attribs.Any(obj => obj is LockedObjAttribute)) iterSegs.AddAttrib(new LockedObjAttribute());
                } 
            }

            _connections.Add(connection);

            base.OnBuild(conMgr);
        }
    }
}
