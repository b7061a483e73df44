/*
 * Represents one logical connector of an element by its library id and reads every descriptive
 * attribute from the matching LibraryLogicalConnector in the parent element's library definition.
 * All getters go through GetLibraryConnector on each call, so the values follow the current parent
 * and definition and none are stored here. Unresolved connectors give null for strings, false for
 * flags and an empty sequence for lists. The only mutable state is the link to another connector,
 * changed through the undo framework.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using SafePLC.Core;
using SafePLC.Core.UndoFw;

namespace SafePLC.MVVM.Model
{
    [DataContract(IsReference = false)]
    class LogicalConnectorM : ObjectM
    {
        /// <summary>
        /// Fixed at construction; the key used to find the connector in the library definition.
        /// </summary>
        [DataMember]
        private readonly string _libraryId;
        /// <summary>
        /// Serialized link to another connector, changed only through LinkedConnectorM's setter or
        /// Clone.
        /// </summary>
        [DataMember]
        private LogicalConnectorM _linkedConnector;

        /// <summary>
        /// No validation: an id absent from the parent's definition makes every derived getter
        /// return its empty value.
        /// </summary>
        public LogicalConnectorM(string id)
        {
            _libraryId = id;
        }

        public string LibraryId { get { return _libraryId; } }
        /// <summary>
        /// Each string getter resolves the library connector afresh and uses the conditional
        /// operator to turn a failed lookup into null.
        /// </summary>
        public string InterfaceType
        {
            get
            {
                LibraryLogicalConnector connector = GetLibraryConnector();
                return connector == null ? null : connector.InterfaceType;
            }
        }
        public string LibraryName
        {
            get
            {
                LibraryLogicalConnector connector = GetLibraryConnector();
                return connector == null ? null : connector.Name;
            }
        }

        public string LabelId
        {
            get
            {
                LibraryLogicalConnector connector = GetLibraryConnector();
                return connector == null ? null : connector.LabelId;
            }
        }

        public string SignalEnumId
        {
            get
            {
                LibraryLogicalConnector connector = GetLibraryConnector();
                return connector == null ? null : connector.SignalEnumlId;
            }
        }

        /// <summary>
        /// False both for an output connector and for one whose definition cannot be found.
        /// </summary>
        public bool IsInput
        {
            get
            {
                LibraryLogicalConnector connector = GetLibraryConnector();
                return connector != null && connector.IsInput;
            }
        }

        public string SignalType
        {
            get
            {
                LibraryLogicalConnector connector = GetLibraryConnector();
                return connector == null ? null : connector.SignalType;
            }
        }

        public string TerminalType
        {
            get
            {
                LibraryLogicalConnector connector = GetLibraryConnector();
                return connector == null ? null : connector.TerminalType;
            }
        }

        public string RedundantModePropertyId
        {
            get
            {
                LibraryLogicalConnector connector = GetLibraryConnector();
                return connector == null ? null : connector.RedundantModePropertyId;
            }
        }

        public string CorrespRedundantConnectorId
        {
            get
            {
                LibraryLogicalConnector connector = GetLibraryConnector();
                return connector == null ? null : connector.CorrespRedundantConnectorId;
            }
        }

        public bool IsRedundant
        {
            get
            {
                LibraryLogicalConnector connector = GetLibraryConnector();
                return connector != null && connector.IsRedundant;
            }
        }

        public string InputOutputPairId
        {
            get
            {
                LibraryLogicalConnector connector = GetLibraryConnector();
                return connector == null ? null : connector.InputOutputPairId;
            }
        }

        public string ElementTypePropId
        {
            get
            {
                LibraryLogicalConnector connector = GetLibraryConnector();
                return connector == null ? null : connector.ElementTypePropId;
            }
        }

        public string EnabledPropertyId
        {
            get 
            {
                LibraryLogicalConnector connector = GetLibraryConnector();
                return connector == null ? null : connector.EnabledPropertyId;
            }
        }

        public string CanConnectOnlyToSameElementAsLogConId
        {
            get 
            { 
                LibraryLogicalConnector connector = GetLibraryConnector();
                return connector == null ? null : connector.CanConnectOnlyToSameElementAsLogConId;
            }
        }

        /// <summary>
        /// Empty rather than null when unresolved, so callers can enumerate without a null check.
        /// </summary>
        public IEnumerable<string> CanConnectOnlyToInterfaceTypes
        {
            get
            {
                LibraryLogicalConnector connector = GetLibraryConnector();
                return connector == null ? Enumerable.Empty<string>() : connector.CanConnectOnlyToInterfaceTypes;
            }
        }

        public bool CanConnectOnlyToMaster
        {
            get
            {
                LibraryLogicalConnector connector = GetLibraryConnector();
                return connector != null && connector.CanConnectOnlyToMaster;
            }
        }

        /// <summary>
        /// Read from ConnectorGroup on the library connector; null when the connector cannot be
        /// resolved, like the other string getters.
        /// </summary>
        public string GetConnectorGroup
        {
            get
            {
                LibraryLogicalConnector connector = GetLibraryConnector();
                return connector == null ? null : connector.ConnectorGroup;
            }
        }

        public IEnumerable<string> BlockedForElementsWithCustomAttrib
        {
            get
            {
                LibraryLogicalConnector connector = GetLibraryConnector();
                return connector == null ? Enumerable.Empty<string>() : connector.BlockedForElementsWithCustomAttrib;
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
                // Skips the undo call when the same reference is assigned again.
                if (_linkedConnector == value) return;
                // Called before the assignment, so the old value passed is still the one in the
                // field; the named flag undoAndSave is set in addition to the field name and
                // values.
                Undo.OnChangingField(this, "_linkedConnector", _linkedConnector, value, undoAndSave: true);
                _linkedConnector = value;
            }
        }

        /// <summary>
        /// The element type this connector is restricted to, taken from the parent's
        /// ElementTypePropId property; null unless the parent is a LogicalElementM that has that
        /// property and it is evaluated.
        /// </summary>
        public string RestrictedElementTypeToConnect
        {
            get
            {
                LogicalElementM parent = ParentM as LogicalElementM;

                if (parent != null && parent.HasDynamicProperty(ElementTypePropId))
                {
                    BaseProperty restrictionProperty = parent.Property(ElementTypePropId);
                    if (restrictionProperty != null && restrictionProperty.IsEvaluated)
                    {
                        // Direct cast: a non-string value throws InvalidCastException.
                        return (string)restrictionProperty.Value;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// After the base clone, the link is passed through the same CloneMgr, so the copy's link
        /// is what that manager returns for the linked connector rather than the original field
        /// value.
        /// </summary>
        public override Core.ICloneableObj Clone(CloneMgr mgr)
        {
            var cw = (LogicalConnectorM)base.Clone(mgr);
            cw._linkedConnector = (LogicalConnectorM)mgr.Clone(_linkedConnector);
            return cw;
        }

        /// <summary>
        /// Returns the first entry in the definition's LogicalConnectors whose Id equals LibraryId.
        /// Null when ParentM is not an ElementObjectM, its definition is not a
        /// LibraryLogicalElement, the list is null, or nothing matches.
        /// </summary>
        public LibraryLogicalConnector GetLibraryConnector()
        {
            ElementObjectM elementM = ParentM as ElementObjectM;
            if (elementM == null)
            {
                return null;
            }

            LibraryLogicalElement logElement = elementM.GetDefinition() as LibraryLogicalElement;

            if (logElement == null)
            {
                return null;
            }

            // A missing connector list is treated the same as an empty one.
            if (logElement.LogicalConnectors != null)
            {
                var logicalConnector = logElement.LogicalConnectors.FirstOrDefault(c => c.Id == LibraryId);

                if (logicalConnector != null)
                {
                    return logicalConnector;
                }
            }

            return null;
        }
    }
}
