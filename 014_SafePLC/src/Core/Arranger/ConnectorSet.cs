/*
 * Groups the connectors and extra points that one or more connection builders must join, and links
 * the set to those builders both ways. The first connector is the primary point, which builders
 * use as their start point unless one was set per builder. SetHelper lets a helper point stand in
 * for a point. The read-only views derive points, connections, parent elements and devices from
 * the connectors on each read. Equals and GetHashCode compare sets by name, attribute and
 * contents.
 */
using SafePLC.MVVM.Model;
using SafePLC.MVVM.ViewModel.Document;
using SafePLC.MVVM.ViewModel.Document.Base;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace SafePLC.Core.Arranger
{
    [DebuggerDisplay("{GetType().Name,nq}: name={Name}, connectors={_connectors.Count}")]
    internal class ConnectorSet
    {
        private string _name;
        private bool _isHelper = false;
        private string _attrib = "";
        private List<VisualConnectorVM> _connectors = new List<VisualConnectorVM>();
        private List<IConPoint> _conPnts = new List<IConPoint>();
        private List<ConnectionBuilder> _conBuilders = new List<ConnectionBuilder>();
        private Dictionary<IConPoint, IConPoint> _pnt2Helper = new Dictionary<IConPoint, IConPoint>();
        private Dictionary<ConnectionBuilder, IConPoint> _builderStartPnt = new Dictionary<ConnectionBuilder,IConPoint>();
        private List<ConnectionBuilder> _solvedBuilders = new List<ConnectionBuilder>();
       
        public ConnectorSet(string name = "")
        {
            _name = name;
        }

        public static string TerminalType
        {
            get { return "Terminal"; }
        }

        public static string TerminalManualType
        {
            get { return "TerminalManual"; }
        }

        public string Name { get { return _name; } }

        public string Attribute { get { return _attrib; } set { _attrib = value; } }

        public bool IsHelper { get { return _isHelper; } set { _isHelper = value; } }

        public IEnumerable<VisualConnectorVM> ConnectorsVM { get { return _connectors; } }

        public IEnumerable<VisualConnectorM> Connectors { get { return _connectors.Select(obj => obj.ModelAsConnector); } }

        public IEnumerable<IConPoint> Points
        {
            get
            {
                // Connector models come first, then points added with AddPoint. A new list is
                // built on every read.
                var pnts = Connectors.OfType<IConPoint>().ToList();
                pnts.AddRange(_conPnts);
                return pnts;
            }
        }

        public IEnumerable<ConnectionBuilder> Builders { get { return _conBuilders; } }

        public IEnumerable<ConnectionBuilder> SolvedBuilders { get { return _solvedBuilders; } }

        /// <summary>
        /// Null when the set has no connectors. InsertConnector changes it by placing a connector
        /// at index 0.
        /// </summary>
        public IConPoint PrimaryPoint { get { return Connectors.FirstOrDefault(); } }

        public IEnumerable<VisualItemVM> Devices
        {
            get
            {
                // The loop goes over a ToList copy because it appends to elems, and List.ForEach
                // fails once its own list changes. Only direct neighbours are added, one level
                // deep.
                var elems = ElementsWithLog.ToList();
                //向前, 向後找哪些元素有connect到目前的連接陣列
                elems.ToList().ForEach(
                    obj => 
                    {
                        elems.AddRange(obj.ConnectedElements);
                    });

                return elems.OfType<VisualItemVM>().Where(obj => obj.IsDevice).Distinct();
            }
        }

        public IEnumerable<VisualElementVM> ElementsWithLog
        {
            get
            {
                //向後找哪些元素有connect到目前的連接陣列
                return ConnectorsVM.Where(obj => obj.ParentVisualElementVMWithLogElement != null)
                    .Select(obj => obj.ParentVisualElementVMWithLogElement).Distinct();
            }
        }

        public IEnumerable<VisualElementVM> Elements
        {
            get
            {
                var elems = ElementsWithLog.ToList();
                elems.AddRange(ConnectorsVM.Select(obj => obj.ParentVisualItemVM));
                return elems.Distinct();
            }
        }

        public IEnumerable<ConnectionM> Connections
        {
            get
            {
                // Distinct, so several points on one connection yield it once.
                return Points.Where(obj => obj.ConnectionM != null).Select(obj => obj.ConnectionM).Distinct();
            }
        }

        public bool NeedTerminalItem
        {
            get
            {
                // For example, two connectors on one sheet and one on another give 2 distinct
                // sheets, so the result is true.
                return _connectors.Select(obj => obj.ParentSheetVM).Distinct().Count() > 1;
            }
        }

        public void AddConnector(VisualConnectorVM con)
        {
            if (!_connectors.Contains(con)) _connectors.Add(con);
        }

        /// <summary>
        /// Puts a new connector first, making it the new PrimaryPoint. A connector already in the
        /// set keeps its position.
        /// </summary>
        public void InsertConnector(VisualConnectorVM con)//insert at index[0]
        {
            if (!_connectors.Contains(con)) _connectors.Insert(0, con);
        }

        public void AddPoint(IConPoint conPoint)
        {
            if (!_conPnts.Contains(conPoint)) _conPnts.Add(conPoint);
        }

        public void AddBuilder(ConnectionBuilder builder)
        {
            // This calls back into builder.AddSet, whose Contains check returns early, so linking
            // from either side stops after one round with both lists holding each other.
            if (_conBuilders.Contains(builder)) return;
            _conBuilders.Add(builder);
            builder.AddSet(this);
        }

        public void AddSolvedBuilder(ConnectionBuilder builder)
        {
            // No duplicate check, unlike AddBuilder.
            _solvedBuilders.Add(builder);
        }

        public void SetHelper(IConPoint conPnt, IConPoint helperPnt)
        {
            _pnt2Helper[conPnt] = helperPnt;
        }

        public IConPoint GetHelperOf(IConPoint conPnt)
        {
            // Returns null for a null point or for a point that has no helper.
            if (conPnt == null) return null;

            IConPoint result;
            _pnt2Helper.TryGetValue(conPnt, out result);
            return result;
        }

        public void SetBuilderStartPnt(ConnectionBuilder builder, IConPoint pnt)
        {
            _builderStartPnt[builder] = pnt;
        }

        public IConPoint GetBuilderStartPnt(ConnectionBuilder builder)
        {
            IConPoint result;
            // Falls back to PrimaryPoint when no start point was set for this builder.
            if (!_builderStartPnt.TryGetValue(builder, out result))
            {
                result = PrimaryPoint;
            }
            return result;
        }
        
        public override bool Equals(object obj)
        {
            var rhs = obj as ConnectorSet;
            if (rhs == null) return false;
            //先比對Name與Attribute
            if (Name != rhs.Name || Attribute != rhs.Attribute) return false;

            // Counts must match and every item must be in the other set too, so only sets of the
            // same contents are equal.
            if (_connectors.Count != rhs._connectors.Count ||
                _conPnts.Count != rhs._conPnts.Count ||
                _conBuilders.Count != rhs._conBuilders.Count ||
                _pnt2Helper.Count != rhs._pnt2Helper.Count)
                return false;
            
            if (_connectors.Count != 0 && !_connectors.All(iter => rhs._connectors.Contains(iter)))
                return false;

            if (_conPnts.Count != 0 && !_conPnts.All(iter => rhs._conPnts.Contains(iter)))
                return false;

            if (_conBuilders.Count != 0 && !_conBuilders.All(iter => rhs._conBuilders.Contains(iter)))
                return false;

            // Only the helper values are compared here, not the points they are mapped from.
            if (_pnt2Helper.Values.Count != 0 && !_pnt2Helper.Values.All(iter => rhs._pnt2Helper.Values.Contains(iter)))
                return false;

            return true;
        }

        public override int GetHashCode()
        {
            // XOR of member hashes does not depend on order, so sets that are equal with items in
            // another order hash alike. The value changes as members are added.
            var hash = _name.GetHashCode();
            hash &= _attrib.GetHashCode();
            _connectors.ForEach(obj => hash ^= obj.GetHashCode());
            _conPnts.ForEach(obj => hash ^= obj.GetHashCode());
            _conBuilders.ForEach(obj => hash ^= obj.GetHashCode());

            _pnt2Helper.Values.ToList().ForEach(obj => hash ^= obj.GetHashCode());

            return hash;
        }
    }
}
