/*
 * Base of the builders that turn connector sets into connections on a sheet. A caller adds sets
 * with AddSet, calls PreBuild to sort them with a comparison a subclass supplies, then calls
 * Build. Build takes the sheet's connection manager and lets the subclass fill _connections in
 * OnBuild. OnPostBuild then stamps the type override, junction flag, style and attributes on each
 * connection. Build does not call PreBuild itself.
 */
using SafePLC.MVVM.Model;
using SafePLC.MVVM.ViewModel.Document;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace SafePLC.Core.Arranger
{
    [DebuggerDisplay("{GetType().Name,nq}: name={Name}, attrib={Attribute}, conSet={_connectorSets.Count}")]
    internal class ConnectionBuilder
    {
        private SheetVM _sheet;
        private string _name = "";
        private string _attrib = "";
        private List<ConnectorSet> _connectorSets = new List<ConnectorSet>();

        protected List<ConnectionM> _connections = new List<ConnectionM>();
        protected List<IObjAttrib> _conAttribs = new List<IObjAttrib>();

        public ConnectionBuilder(string name, SheetVM sheet)
        {
            _name = name;
            _sheet = sheet;
            HideJunction = false;
            Style = ConnectionStyle.eDefault;
        }

        public string Name { get { return _name; } }

        public string Attribute { get { return _attrib; } set { _attrib = value; } }

        public IEnumerable<ConnectorSet> Sets { get { return _connectorSets; } }

        public IEnumerable<ConnectionM> Connections { get { return _connections; } }

        public string ConTypeOverride { get; set; }

        public bool HideJunction { get; set; }

        public ConnectionStyle Style { get; set; }

        public void AddSet(ConnectorSet conSet, IConPoint startPnt = null)
        {
            // Contains uses ConnectorSet.Equals, so a set with the same name, attribute and
            // contents as one already held is skipped too. This guard also ends the mutual
            // AddSet/AddBuilder calls.
            if(_connectorSets.Contains(conSet)) return;
            _connectorSets.Add(conSet);
            conSet.AddBuilder(this);
            if (startPnt != null) conSet.SetBuilderStartPnt(this, startPnt);
        }

        public void AddConAttrib(IObjAttrib attr)
        {
            _conAttribs.Add(attr);
        }

        public void PreBuild()
        {
            var sorter = OnGetSorter();
            // With no comparison the sets keep the order they were added in.
            if(sorter != null) _connectorSets.Sort(sorter); 
        }

        public void Build()
        {
            // The explicit cast throws InvalidCastException if the sheet's manager model is some
            // other type.
            var conMgr = (ConnectionManagerM)_sheet.ConnectionManagerVM.Model;

            OnBuild(conMgr);

            OnPostBuild();
        }

        protected virtual Comparison<ConnectorSet> OnGetSorter()
        {
            return null;
        }

        protected virtual void OnBuild(ConnectionManagerM conMgr)
        {

        }

        protected virtual void OnPostBuild()
        {
            foreach (var iterCon in Connections.Where( obj => obj != null))
            {
                iterCon.ConTypeOverride = ConTypeOverride;
                iterCon.HideJunction = HideJunction;
                iterCon.Style = Style;

                foreach (var iterAttr in _conAttribs)
                {
                    // Any attribute of the same type already on the connection gets Disconnect
                    // before the builder's one is added.
                    var targetAttr = iterCon.Attribs.FirstOrDefault(obj => obj.GetType() == iterAttr.GetType());
                    targetAttr?.Disconnect();

                    // With several connections each one gets its own clone. With exactly one, the
                    // builder's own instance is attached.
                    if (Connections.Count() != 1)
                    {
                    var cloneMgr = new CloneMgr(null, true);
                        targetAttr = cloneMgr.Clone(iterAttr) as IObjAttrib;
                    }
                    else
                    {
                        targetAttr = iterAttr;
                    }

                    iterCon.AddAttrib(targetAttr);
                }
            }
        }
    }
}
