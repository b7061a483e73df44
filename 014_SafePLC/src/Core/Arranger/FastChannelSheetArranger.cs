/*
 * Fast-channel sheet arranger that does no positioning and only wires encoders. In each
 * encoder-combination item, encoder-peripheral outputs are paired with axis inputs, and each pair
 * becomes an "Encoder" connector set. A locked "FunctionalEncoder" builder then connects these
 * sets ahead of the base builders. Terminal cleanup and connection deletion are turned off, so
 * existing wiring stays in place.
 */
using System.Collections.Generic;
using SafePLC.MVVM.Model;
using SafePLC.MVVM.ViewModel.Document;
using System.Linq;

namespace SafePLC.Core.Arranger
{
    //-----------------------------------------------------------------------
    /// <summary>
    /// Sheet Arranger for the Fast Channel
    /// </summary>
    //-----------------------------------------------------------------------
    internal class FastChannelSheetArranger : SheetArranger
    {
        public FastChannelSheetArranger(SheetVM sheet)
            : base(sheet)
        {
        }

        /// <summary>
        /// Empty, so items keep their current positions.
        /// </summary>
        public override void Arrange()
        {
            
        }

        //-------------------------------------------------------------------
        protected override void OnGatherConnectorSets(List<ConnectorSet> conSets)
        {
            var conPairs = new Dictionary<VisualConnectorVM, VisualConnectorVM>();
            _boxElements.Select(obj => obj.Element).OfType<VisualItemVM>()
                .Where(obj => obj.IsEncoderCombination)
                .ToList().ForEach(obj => GetItemConnectorPairs(obj, conPairs));

            // construct a connection set for each pair of connectors
            foreach (var con in conPairs)
            {
                var cs = new ConnectorSet("Encoder");
                cs.AddConnector(con.Key);
                cs.AddConnector(con.Value);
                conSets.Add(cs);
            }

            // The base sets are added after the encoder sets, so they follow them in the list.
            base.OnGatherConnectorSets(conSets);
        }

        protected override void OnDeleteTerminalItems(List<ConnectorSet> conSets)
        {
        }

        /// <summary>
        /// No connection is treated as deletable on this sheet.
        /// </summary>
        protected override bool OnCanDeleteConnection(ConnectionVM connection, List<ConnectorSet> conSets)
        {
            return false;
        }

        protected override void OnCreateBuilders(List<ConnectorSet> conSets, List<ConnectionBuilder> builders)
        {
            // This builder receives every set in conSets, including any the base class gathered,
            // and marks its connections locked.
            var encBuilder = new SimpleConnectionBuilder("FunctionalEncoder", SheetVM);
            encBuilder.AddConAttrib(new LockedObjAttribute());
            conSets.ForEach(obj => encBuilder.AddSet(obj));
            builders.Add(encBuilder);

            base.OnCreateBuilders(conSets, builders);
        }

        //-------------------------------------------------------------------
        protected void GetItemConnectorPairs(VisualItemVM item, Dictionary<VisualConnectorVM, VisualConnectorVM> conPairs)
        {
            var conns = item.GetAllConnectors();
            var listO =
                conns.Where(obj => !obj.IsInput && obj.ParentVisualElementVMWithLogElement.LogicalElementVM.IsLogTypeOf("EncoderPeripheral") &&
                                   (obj.ConnectionType == "Encoder" || obj.ConnectionType == "AnalogEncoder")).ToList();

            var listI =
                conns.Where(obj => obj.IsInput && obj.ParentVisualElementVMWithLogElement.LogicalElementVM.IsLogTypeOf("Axis") &&
                                   (obj.ConnectionType == "Encoder" || obj.ConnectionType == "AnalogEncoder")).ToList();

            // Connectors are paired by position: the i-th output goes with the i-th input, and
            // extras are left unpaired. E.g. 2 outputs and 3 inputs give 2 pairs.
            var len = System.Math.Min(listO.Count, listI.Count);
            // Dictionary.Add throws if an output connector is already a key.
            for (var i = 0; i < len; i++)
                conPairs.Add(listO[i], listI[i]);
        }
    }
}
