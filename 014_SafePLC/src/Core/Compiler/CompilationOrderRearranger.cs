/*
 * Reorders the owner slots of master resources tied to compilation order so that they follow the
 * order of the compiled blocks. For each such resource found in the master's resource checker, it
 * walks the ordered block groups. A group counts when any of its blocks has an output-symbol
 * operand code equal to the resource's TiedToCompilationOrder value, or comes from the ST library.
 * Within counted groups, each block with an integer IDP_Index_SARC property contributes the slots
 * it owns. Those slots move to the front in first-seen order, and the remaining slots keep their
 * earlier order behind them.
 */
using SafePLC.Core.Compiler.OpCode;
using SafePLC.Core.Configuration;
using static SafePLC.MVVM.Model.ResourceChecker.ResourceCheckerM;
using SafePLC.MVVM.ViewModel.Document;
using SafePLC.MVVM.ViewModel.Document.Base;
using System.Collections.Generic;
using System.Linq;

namespace SafePLC.Core.Compiler
{
    internal static class CompilationOrderRearranger
    {
        public static void RearrangeTiedToCompilationOrderResources(LogicalDeviceVM masterDev, ConfigurationMgr configurationMgr, List<List<LogicalElementVM>> orderedBlocks)
        {
            var compiler = configurationMgr.OpCodeCompiler as OpcodeCompilerModular200;
            var resources = masterDev.GetResourcesTiedToCompilationOrder();
            if (compiler == null || !resources.Any())
            {
                return;
            }

            foreach (var resource in resources)
            {
                var slots = new List<ResourceSlot>();
                var checkerResource = masterDev.ResourceChecker.Resources.FirstOrDefault(res => string.Equals(res.Name, resource.Name));
                // Resources that the resource checker does not list are skipped, because they have
                // no slots to reorder.
                if (checkerResource != null)
                {
                    foreach (var blocks in orderedBlocks.Where(blockList => blockList.Any()))
                    {
                        // One matching block is enough to qualify the whole group, so every block
                        // in it then adds its slots, even blocks whose own operand code differs.
                        if (blocks.Any(block =>
                        {
                            int blockOpCode = GetOperandCodeForBlock(compiler, block);
                            var isBlockTiedToCompilationOrder = blockOpCode == resource.TiedToCompilationOrder;
                            return isBlockTiedToCompilationOrder || block.LibraryName == "ST";
                        }))
                        {
                            foreach (var block in blocks)
                            {
                                bool hasSarcEntry = block.GetDynamicProperty("IDP_Index_SARC") is MVVM.Model.PropertyInt;
                                if (hasSarcEntry)
                                {
                                    var reources = checkerResource.OwnerUserSlots.Where(slot => slot.SingleUser == block.ModelAsElementObjectM).ToList();
                                    if (reources.Any())
                                    {
                                        slots.AddRange(reources);
                                    }
                                }
                            }
                        }
                    }

                    // The collected slots take the first positions once each, and the remaining
                    // slots follow in their existing relative order.
                    var orderedSlots = slots.Distinct().ToList();
                    orderedSlots.AddRange(checkerResource.OwnerUserSlots.Where(slot => !orderedSlots.Contains(slot)).ToList());
                    // Overwrites the slots by index, e.g. slots [A,B,C] with collected [C,A,C]
                    // become [C,A] plus the remaining B, giving [C,A,B].
                    int i = 0;
                    foreach (var slot in orderedSlots)
                    {
                        checkerResource.OwnerUserSlots[i] = slot;
                        i++;
                    }
                }
            }
        }

        private static int GetOperandCodeForBlock(OpcodeCompilerModular200 compiler, LogicalElementVM block)
        {
            if (block.GetDynamicProperty("IDP_OutputSymbolAddress") is MVVM.Model.PropertyString prop)
            {
                return compiler.GetOperandCode(prop.ValueString);
            }
            // A block without a string IDP_OutputSymbolAddress gets 0, which matches only a
            // resource whose TiedToCompilationOrder is also 0.
            return 0;
        }
    }
}
