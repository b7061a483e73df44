/*
 * Wraps a connector id and exposes the matching connector from the parent element's library
 * definition as read-only properties, plus an undoable link to another connector. Each getter
 * calls GetLibraryConnector, which walks from ParentM to its library definition and searches its
 * LogicalConnectors by LibraryId. Nothing is cached, so every read repeats that lookup and
 * reflects the current parent. When the lookup fails, string getters give null, bool getters false
 * and sequence getters an empty sequence. Only the library id and the linked connector are
 * serialized; everything else is derived on demand.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using SafePLC.Core;
using SafePLC.Core.UndoFw;

namespace SafePLC.MVVM.Model
{
    [DataContract]
    internal class LogicalConnectorM : ObjectM
    {
        /// <summary>
        /// The id is stored as given and only matched against LibraryLogicalConnector.Id later;
        /// nothing checks here that such a connector exists, so a wrong id shows up only as null or
        /// false results from the getters.
        /// </summary>
        public LogicalConnectorM(string id)
        {
            _libraryId = id;
        }

        public string LibraryId { get { return _libraryId; } }

        /// <summary>
        /// The pattern used by every string getter below: resolve the library connector once per
        /// call and return null instead of throwing when there is no parent element, no logical
        /// definition or no matching entry.
        /// </summary>
        public string InterfaceType
        {
            get
            {
                LibraryLogicalConnector libConn = GetLibraryConnector();
                if(libConn == null)
                    return null;
                return libConn.InterfaceType;
            }
        }

        public string LibraryName
        {
            get
            {
                LibraryLogicalConnector libConn = GetLibraryConnector();
                if(libConn == null)
                    return null;
                return libConn.Name;
            }
        }

        public string LabelId
        {
            get
            {
                LibraryLogicalConnector libConn = GetLibraryConnector();
                if(libConn == null)
                    return null;
                return libConn.LabelId;
            }
        }

        public string SignalEnumId
        {
            get
            {
                LibraryLogicalConnector libConn = GetLibraryConnector();
                if(libConn == null)
                    return null;
                return libConn.SignalEnumlId;
            }
        }

        /// <summary>
        /// Bool getters collapse an unresolved connector to false, so false here means either "not
        /// an input" or "definition not found".
        /// </summary>
        public bool IsInput
        {
            get
            {
                LibraryLogicalConnector libConn = GetLibraryConnector();
                return libConn != null && libConn.IsInput;
            }
        }

        public string SignalType
        {
            get
            {
                LibraryLogicalConnector libConn = GetLibraryConnector();
                if (libConn == null)
                    return null;
                return libConn.SignalType;
            }
        }

        public string TerminalType
        {
            get
            {
                LibraryLogicalConnector libConn = GetLibraryConnector();
                if (libConn == null)
                    return null;
                return libConn.TerminalType;
            }
        }

        public string RedundantModePropertyId
        {
            get
            {
                LibraryLogicalConnector libConn = GetLibraryConnector();
                if(libConn == null)
                    return null;
                return libConn.RedundantModePropertyId;
            }
        }

        public string CorrespRedundantConnectorId
        {
            get
            {
                LibraryLogicalConnector libConn = GetLibraryConnector();
                if(libConn == null)
                    return null;
                return libConn.CorrespRedundantConnectorId;
            }
        }

        public bool IsRedundant
        {
            get
            {
                LibraryLogicalConnector libConn = GetLibraryConnector();
                return libConn != null && libConn.IsRedundant;
            }
        }

        public string InputOutputPairId
        {
            get
            {
                LibraryLogicalConnector libConn = GetLibraryConnector();
                if (libConn == null)
                    return null;
                return libConn.InputOutputPairId;
            }
        }
        
        public string ElementTypePropId
        {
            get
            {
                LibraryLogicalConnector libConn = GetLibraryConnector();
                if (libConn == null)
                    return null;
                return libConn.ElementTypePropId;
            }
        }

        public string EnabledPropertyId
        {
            get
            {
                LibraryLogicalConnector libConn = GetLibraryConnector();
                if (libConn == null)
                    return null;
                return libConn.EnabledPropertyId;
            }
        }

        public string CanConnectOnlyToSameElementAsLogConId
        {
            get
            {
                LibraryLogicalConnector libConn = GetLibraryConnector();
                if (libConn == null)
                    return null;
                return libConn.CanConnectOnlyToSameElementAsLogConId;
            }
        }

        /// <summary>
        /// Gives an empty sequence rather than null when unresolved, so callers can enumerate
        /// without a null check; when resolved, the library connector's value is returned directly.
        /// </summary>
        public IEnumerable<string> CanConnectOnlyToInterfaceTypes
        {
            get
            {
                LibraryLogicalConnector libConn = GetLibraryConnector();
                if (libConn == null)
                    return Enumerable.Empty<string>();
                return libConn.CanConnectOnlyToInterfaceTypes;
            }
        }

        public bool CanConnectOnlyToMaster
        {
            get
            {
                LibraryLogicalConnector libConn = GetLibraryConnector();
                return libConn != null && libConn.CanConnectOnlyToMaster;
            }
        }

        public IEnumerable<string> BlockedForElementsWithCustomAttrib
        {
            get
            {
                LibraryLogicalConnector libConn = GetLibraryConnector();
                if(libConn == null)
                    return Enumerable.Empty<string>();
                return libConn.BlockedForElementsWithCustomAttrib;
            }
        }

        public LogicalConnectorM LinkedConnectorM
        {
            get
            {
                return _linkedConnector;
            }
            set
            {
                // The reference comparison skips the undo call when the same object is assigned
                // again.
                if(_linkedConnector == value)
                    return;
                // The undo call gets the field name with the old and new values and runs before
                // the assignment, while the old value is still in the field.
                Undo.OnChangingField(this, "_linkedConnector", _linkedConnector, value);
                _linkedConnector = value;
            }
        }

        /// <summary>
        /// Reads the element type currently held by the parent's ElementTypePropId property; null
        /// when the parent is not a LogicalElementM, lacks that dynamic property, or the property
        /// is not evaluated.
        /// </summary>
        public string RestrictedElementTypeToConnect
        {
            get
            {
                LogicalElementM elem = ParentM as LogicalElementM;
                if(elem != null && elem.HasDynamicProperty(ElementTypePropId))
                {
                    BaseProperty prop = elem.Property(ElementTypePropId);
                    // The value is cast directly to string, so a non-string value throws
                    // InvalidCastException instead of giving null.
                    if(prop != null && prop.IsEvaluated)
                        return (string)prop.Value;
                }
                return null;
            }
        }

        /// <summary>
        /// The base clone copies the inherited state; the link is then passed through the same
        /// CloneMgr, so the copy's link is whatever that manager returns for the linked connector,
        /// not the field copied as is.
        /// </summary>
        public override ICloneableObj Clone(CloneMgr mgr)
        {
            LogicalConnectorM res = (LogicalConnectorM)base.Clone(mgr);
            res._linkedConnector = (LogicalConnectorM)mgr.Clone(_linkedConnector);
            return res;
        }

        /// <summary>
        /// Resolution chain: ParentM must be an ElementObjectM, its GetDefinition() must be a
        /// LibraryLogicalElement, and its LogicalConnectors must hold an entry whose Id equals
        /// LibraryId; any failed step gives null. With duplicate ids the first in list order wins.
        /// </summary>
        public LibraryLogicalConnector GetLibraryConnector()
        {
            ElementObjectM parentElem = ParentM as ElementObjectM;
            if (parentElem == null)
                return null;

            LibraryLogicalElement data = parentElem.GetDefinition() as LibraryLogicalElement;
            if(data == null)
                return null;
            
            // A definition with no connector list is treated like one with no match.
            if(data.LogicalConnectors != null)
            {
                LibraryLogicalConnector found = data.LogicalConnectors.FirstOrDefault(c => (c.Id == LibraryId));
                if(found != null)
                    return found;
            }
            return null;
        }

        /// <summary>
        /// Readonly and serialized: fixed at construction and restored by the serializer.
        /// </summary>
        [DataMember]
        private readonly string _libraryId;

        /// <summary>
        /// Serialized with the connector, so the link is kept through save and load.
        /// </summary>
        [DataMember]
        private LogicalConnectorM _linkedConnector;
    }
}
