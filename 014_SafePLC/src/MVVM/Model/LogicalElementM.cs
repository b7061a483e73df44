/*
 * Logical side of an element: it owns the list of visual elements that display it and a fixed
 * logical type. It reads resources, requirements and connector type from its library definition,
 * which is fetched again on each access. Visual elements are linked both ways: AddVisualChild sets
 * the visual's back reference, and that setter calls AddVisualChild again, which the duplicate
 * check stops. Requirements are filtered by the logical type of the nearest master device.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using SafePLC.Core;
using SafePLC.Core.UndoFw;

namespace SafePLC.MVVM.Model
{
    [DataContract]
    internal class LogicalElementM : ElementObjectM
    {
        [DataMember] private UndoObservableCollection<VisualElementM> _visualElementsM = new UndoObservableCollection<VisualElementM>();
        [DataMember] private readonly string _instanceLogicalType;

        public LogicalElementM(int version, ElementData elementData, string instanceLogicalType)
            : base(version, elementData)
        {
            _instanceLogicalType = instanceLogicalType;
        }

        public IEnumerable<VisualElementM> VisualElementsM { get { return _visualElementsM; } }
        /// <summary>
        /// Gives an empty string instead of null.
        /// </summary>
        public string InstanceLogicalType { get { return _instanceLogicalType ?? ""; } }

        public IEnumerable<LibraryResource> Resources
        {
            get
            {
                LibraryLogicalElement libLogicalElement = LibraryLogElement;
                return (libLogicalElement != null) ? libLogicalElement.Resources : Enumerable.Empty<LibraryResource>();
            }
        }

        public IEnumerable<LibraryRequirement> Requirements
        {
            get
            {
                LibraryLogicalElement logElement = LibraryLogElement;
                if (logElement != null)
                {
                    LogicalDeviceM master = this.GetFirstAncestorAs<LogicalDeviceM>(true);
                    // If the first lookup finds a device that is not a master, a second lookup
                    // with the other flag is done, and its result is used even if that device is
                    // not a master either.
                    if ((master != null) && !master.IsMaster) master = this.GetFirstAncestorAs<LogicalDeviceM>(false);
                    string masterLogicalType = master != null ? master.InstanceLogicalType : null;

                    // Drops library-filtering-only requirements; a master-type list restricts a
                    // requirement only when a master type is known. E.g. list {A,B}: master A
                    // keeps it, master C drops it, no master keeps it.
                    return logElement.Requirements.Where(req => (!req.OnlyForLibraryFiltering) && (!req.OnlyForMasterLogTypes.Any() || string.IsNullOrEmpty(masterLogicalType)|| req.OnlyForMasterLogTypes.Contains(masterLogicalType)));
                }
                return Enumerable.Empty<LibraryRequirement>();
            }
        }

        /// <summary>
        /// Names of the resources whose requirement is defined by a connection (a non-empty
        /// DefinedByConnectionId), each name once; an empty list when there is none.
        /// </summary>
        public List<string> getResourceNamesWithDefinedByConnectionIdFromRequirements()
        {
            return Requirements.Where(req => !string.IsNullOrEmpty(req.DefinedByConnectionId))
                               .Select(req => req.ResourceName)
                               .Distinct()
                               .ToList();
        }

        public override ICloneableObj Clone(CloneMgr mgr)
        {
            LogicalElementM clone = (LogicalElementM)base.Clone(mgr);

            // The clone gets its own list filled with the manager's clones; null results are
            // skipped.
            clone._visualElementsM = new UndoObservableCollection<VisualElementM>();
            foreach (VisualElementM child in _visualElementsM)
            {
                VisualElementM cloneChild = (VisualElementM)mgr.Clone(child);
                if (cloneChild != null) clone._visualElementsM.Add(cloneChild);
            }

            return clone;
        }

        public LibraryLogicalElement LibraryLogElement { get { return GetDefinition() as LibraryLogicalElement; } }
        public IEnumerable<LogicalConnectorM> LogicalConnectorsM { get { return ChildrenM.OfType<LogicalConnectorM>(); } }
        public string ElementTypeForConnectors
        {
            get
            {
                LibraryLogicalElement logLibElement = LibraryLogElement;
                return (logLibElement != null) ? logLibElement.ElementTypeForConnectors : null;
            }
        }

        public void AddVisualChild(VisualElementM child)
        {
            // The duplicate check also ends the round trip through the
            // VisualElementM.LogicalElementM setter, which calls back here.
            if ((child == null) || (_visualElementsM.Contains(child))) return;

            _visualElementsM.Add(child);
            child.LogicalElementM = this;
        }

        public void RemoveVisualChild(VisualElementM child)
        {
            if ((child == null) || (!_visualElementsM.Contains(child))) return;

            _visualElementsM.Remove(child);
            // Setting null has the setter only store the value; it does not call back into this
            // list.
            child.LogicalElementM = null;
        }

        public override bool SetReferencesToLibraryObjects()
        {
            if (!base.SetReferencesToLibraryObjects()) return false;
            // Stops and returns false at the first visual element that fails.
            foreach (VisualElementM ml in VisualElementsM)
                if (!ml.SetReferencesToLibraryObjects()) return false;
            return true;
        }
    }
}
