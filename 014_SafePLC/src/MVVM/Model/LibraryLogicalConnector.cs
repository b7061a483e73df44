using SafePLC.Core.Interfaces;
using System.Collections.Generic;

namespace SafePLC.MVVM.Model
{
    /// <summary>
    /// Library logical connector
    /// </summary>
    internal class LibraryLogicalConnector
    {
        /// <summary>
        /// Get logical connector interface type
        /// </summary>
        public string InterfaceType { get; private set; }

        /// <summary>
        /// Get Id of logical connector
        /// </summary>
        public string Id { get; private set; }

        /// <summary>
        /// Get name of logical connector
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// Get Id of text resource for logical connector displayed in UI
        /// </summary>
        public string LabelId { get; private set; }

        /// <summary>
        /// Get flag indicating whether logical connector is input, if false it is output 
        /// </summary>
        public bool IsInput { get; private set; }

        /// <summary>
        /// Gets type of input\output signal as defined in regular connector
        /// </summary>
        public string SignalType { get; private set; }

        /// <summary>
        /// Gets terminal type of input\output signal as defined in regular connector
        /// </summary>
        public string TerminalType { get; private set; }

        /// <summary>
        /// Gets the id of the enumeration describing the signal this connector publishes/subscribes
        /// </summary>
        public string SignalEnumlId { get; private set; }

        /// <summary>
        /// Property id which determines redundant mode of element, see parameter table documentation section VII
        /// </summary>
        public string RedundantModePropertyId { get; private set; }

        /// <summary>
        /// Indicates whether connector is redundant
        /// </summary>
        public bool IsRedundant { get; private set; }

        /// <summary>
        /// Id of corresponding redundant connector which needs to be connected (if neccessary)
        /// Could be null
        /// </summary>
        public string CorrespRedundantConnectorId { get; private set; }

        /// <summary>
        /// Id of standard input or output connector, for which we are defining LogicalConnector.
        /// Connection to virtual arrays (which are not present in LibraryElement) are defined by this element.
        /// </summary>
        public string InputOutputPairId { get; private set; }

        /// <summary>
        /// Optional property which determines if connector should get connected. If ommitted
        /// logical connector is always taken into account.
        /// , e.g. STO(With abilities)
        /// </summary>
        public string ElementTypePropId { get; private set; }

        /// <summary>
        /// Property id which determines wether evaluate this connector or not. e.g. base fceComplex without Retention;e.g. STO cat FSource
        /// </summary>
        public string EnabledPropertyId { get; private set; }

        /// <summary>
        /// Gets or sets the identifier of connector to which lic can connect only to.
        /// </summary>
        public string CanConnectOnlyToSameElementAsLogConId { get; private set; }

        /// <summary>
        /// Magic word for "all other elements" only for elements MSME and PUA by now.
        /// </summary>
        public IEnumerable<string> CanConnectOnlyToInterfaceTypes { get; private set; }

        /// <summary>
        /// If <c>true</c> this lic will only connect to a device with master capabilities.
        /// </summary>
        public bool CanConnectOnlyToMaster { get; private set; }

        /// <summary>
        /// Ids of elements which prevents instantiation of this lic.
        /// </summary>
        public IEnumerable<string> BlockedForElementsWithCustomAttrib { get; private set; }

        public string ConnectorGroup { get; private set; }

        /// <summary>
        /// Create new returnable library logical connector
        /// </summary>
        /// <param name="interfaceType">Library logical connector interface type</param>
        /// <param name="id">Library logical connector id</param>
        /// <param name="name">Library logical connector name</param>
        /// <param name="labelId">Library logical connector labad id</param>
        /// <param name="isInput">Library logical connector is input</param>
        /// <param name="signalType">Library logical connector signal type</param>
        /// <param name="terminalType">Library logical connector terminal type</param>
        /// <param name="signalEnumlId">Library logical connector signal enumeration id</param>
        /// <param name="redundantModePropertyId">Library logical connector redundant mode property id</param>
        /// <param name="isRedudant">Library logical connector is redundant</param>
        /// <param name="correspRedundantConnectorId">Library logical connector corresp. redundant connector id</param>
        /// <param name="inputOutputPairId">Library logical connector input output pair id</param>
        /// <param name="elementTypePropId">Library logical connector element type property id</param>
        /// <param name="enabledPropertyId">Library logical connector enabled property id</param>
        /// <param name="canConnectOnlyToSameElementAsLogConId">Library logical connector can connect only to logical conenctor id</param>
        /// <param name="canConnectOnlyToInterfaceTypes">Library logical connector can connect only to interface types</param>
        /// <param name="canConnectOnlyToMaster">Library logical connector can connect only to master</param>
        /// <param name="blockedForElementsWithCustomAttrib">Library logical connector blocked for elements with custom attribute</param>
        /// <param name="connectorGroup">Library logical connector's group</param>
        public LibraryLogicalConnector(string interfaceType,
            string id,
            string name,
            string labelId,
            bool isInput,
            string signalType,
            string terminalType,
            string signalEnumlId,
            string redundantModePropertyId,
            bool isRedudant,
            string correspRedundantConnectorId,
            string inputOutputPairId,
            string elementTypePropId,
            string enabledPropertyId,
            string canConnectOnlyToSameElementAsLogConId,
            IEnumerable<string> canConnectOnlyToInterfaceTypes,
            bool canConnectOnlyToMaster,
            IEnumerable<string> blockedForElementsWithCustomAttrib,
            string connectorGroup)
        {
            this.InterfaceType = interfaceType;
            this.Id = id;
            this.Name = name;
            this.LabelId = labelId;
            this.IsInput = isInput;
            this.SignalType = signalType;
            this.TerminalType = terminalType;
            this.SignalEnumlId = signalEnumlId;
            this.RedundantModePropertyId = redundantModePropertyId;
            this.IsRedundant = isRedudant;
            this.CorrespRedundantConnectorId = correspRedundantConnectorId;
            this.InputOutputPairId = inputOutputPairId;
            this.ElementTypePropId = elementTypePropId;
            this.EnabledPropertyId = enabledPropertyId;
            this.CanConnectOnlyToSameElementAsLogConId = canConnectOnlyToSameElementAsLogConId;
            this.CanConnectOnlyToInterfaceTypes = canConnectOnlyToInterfaceTypes;
            this.CanConnectOnlyToMaster = canConnectOnlyToMaster;
            this.BlockedForElementsWithCustomAttrib = blockedForElementsWithCustomAttrib;
            this.ConnectorGroup = connectorGroup;
        }
    }
}
