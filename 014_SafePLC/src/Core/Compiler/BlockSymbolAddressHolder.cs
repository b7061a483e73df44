using SafePLC.MVVM.Model;
using SafePLC.MVVM.ViewModel.Document;
using SafePLC.MVVM.ViewModel.Document.Base;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SafePLC.Core.Compiler
{
    /// <summary>
    /// This class holds cross referencing information about symbol address. We are using this information for 
    /// topological sorting when generating a final device memory layout.
    /// In case the AlgorithmsOfDocument does not have connection to all other blocks and has no input channels etc. we need
    /// to ensure another method to assign symbol addresses.
    /// Imagine a AND -> OR -> EQ block, where AND -> OR blocks are connected to HW input. Then since there is only one path all blocks can be evaluated and have symbol addresses assigned. EQ.Block is then evaluated partially so it has it's first input already evaluated.
    /// Another block may iterate over EQ block which actually does not have all symbol addresses set.
    /// </summary>
    class BlockSymbolAddressHolder
    {
        /// <summary>
        /// Maps each connector to its symbol address. An empty or null value means no address yet.
        /// Keys come from the Functional, Groups and FastChannel schemes together.
        /// </summary>
        public Dictionary<VisualConnectorVM, string> Inputs = new Dictionary<VisualConnectorVM, string>();
        public Dictionary<VisualConnectorVM, string> Outputs = new Dictionary<VisualConnectorVM, string>();

        public BlockSymbolAddressHolder(LogicalElementVM block)
        {
            List<VisualConnectorVM> allConnectors = block.GetAllConnectorVMsAccordingScheme(SchemeTypeM.Functional);
            allConnectors.AddRange(block.GetAllConnectorVMsAccordingScheme(SchemeTypeM.Groups));
            allConnectors.AddRange(block.GetAllConnectorVMsAccordingScheme(SchemeTypeM.FastChannel));

            foreach (VisualConnectorVM iConnector in allConnectors)
            {
                if (iConnector.IsInput)
                    Inputs.Add(iConnector, iConnector["IDP_Symbol_Address"] as string);
                else
                    Outputs.Add(iConnector, iConnector["IDP_Symbol_Address"] as string);
            }
        }

        /// <summary>
        /// Method assigns unique symbol addresses to all output connectors. It recursively fills mapBlockToBlockSymbolAddressHolder so that 
        /// correct information is propagated even to other blocks. The algorithm proceeds only to the next block if all of it's inputs have a symbol address assigned. This assures us that the dependency resolution will work and
        /// won't be blocked by connection between yet unresolved blocks.
        /// </summary>
        /// <param name="mapBlockToBlockSymbolAddressHolder"></param>
        /// <param name="helpingSymbolAddressGenerator"></param>
        /// <param name="startBlock"></param>
        /// <param name="checkForAllInputConnectors">Set <code>true</code> if check for assigned symbol addresses in already
        /// visited blocks should check all input connectors. Set <code>false</code> if the method should check only one input connector
        /// </param>
        /// <returns>Information about whether all input connectors in start block have a symbol address assigned so we can proceed with sorting</returns>
        public bool AssignHelpingSymbolAddressAndCheckIfStartBlockCanBeUsedAsNext(Dictionary<LogicalElementVM, BlockSymbolAddressHolder> mapBlockToBlockSymbolAddressHolder, ref int helpingSymbolAddressGenerator, LogicalElementVM startBlock, bool checkForAllInputConnectors)
        {
            // A snapshot is iterated so that entries can be reassigned inside the loop without
            // invalidating the enumerator.
            foreach (KeyValuePair<VisualConnectorVM, string> iOutputConnector in Outputs.ToList()) // This is because we want to change the Value in the Dictionary at place
            {
                // Outputs that already have an address are skipped, so repeated calls never
                // renumber them or push them downstream again.
                if (String.IsNullOrEmpty(iOutputConnector.Value))
                {
                    // We have to add connector to map.
                    string symbolAddress = (helpingSymbolAddressGenerator++).ToString();
                    Outputs[iOutputConnector.Key] = symbolAddress;
                    if (iOutputConnector.Key.ConnectionVM != null)
                    {
                        bool startBlockReached = false;
                        foreach (VisualConnectorVM iDownstreamInputConnector in iOutputConnector.Key.ConnectionVM.GetRealInConnectors(true))
                        {
                            LogicalElementVM downstreamBlock = iDownstreamInputConnector.ParentVisualElementVMWithLogElement.LogicalElementVM;
                            // Downstream blocks are created lazily, so the map gains every block
                            // that can be reached through a newly numbered output.
                            if (!mapBlockToBlockSymbolAddressHolder.ContainsKey(downstreamBlock))
                                mapBlockToBlockSymbolAddressHolder.Add(downstreamBlock, new BlockSymbolAddressHolder(downstreamBlock));
                            mapBlockToBlockSymbolAddressHolder[downstreamBlock].Inputs[iDownstreamInputConnector] = symbolAddress;
                            // Blocks are compared by reference. Returning early leaves this
                            // block's remaining unnumbered outputs for a later call.
                            if ((object)downstreamBlock == (object)startBlock)
                            {
                                // In the strict mode the start block counts only once every one of
                                // its inputs has an address. Otherwise a single fed input is
                                // enough.
                                if (checkForAllInputConnectors)
                                {
                                    if (mapBlockToBlockSymbolAddressHolder[startBlock].AllInputsHaveSymbolAddressAssigned())
                                        startBlockReached = true;  // We should have an information about all input connectors
                                }
                                else
                                    startBlockReached = true; // We have at least one input connector so we can process next.
                            }
                        }
                        if (startBlockReached)
                            return true;
                    }
                }
            }

            return false; // We didn't find a start block
        }

        /// <summary>
        /// Returns true when there are no inputs at all, so a block without inputs always counts as
        /// resolved.
        /// </summary>
        public bool AllInputsHaveSymbolAddressAssigned()
        {
            foreach (KeyValuePair<VisualConnectorVM, string> iInput in Inputs)
            {
                if (String.IsNullOrEmpty(iInput.Value))
                    return false;
            }
            return true;
        }
    }
}
