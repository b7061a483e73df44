/*
 * Extension helpers over the imported EtherCAT description model. The device and slot getters
 * return empty sequences instead of null when their lists are missing. Other helpers choose a
 * module's analog output entries from its TxPdo list and find the modules a slot accepts by ident
 * or class. The last one reads the vendor name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using SafePLC.LORRITOR.Import.Result;
using SafePLC.LORRITOR.Model.Model.Extensions;

namespace SafePLC.LORRITOR.Model.Extensions
{
    public static class EtherCATInfoModelExtensions
    {
        private static class Const
        {
            /// <summary>
            /// Entries of type BOOL or BIT count as digital and are excluded from the analog
            /// outputs.
            /// </summary>
            public const string DigitalEntryType = "BOOL";
            public const string DigitalEntryTypeBit = "BIT";
            /// <summary>
            /// Entries whose first name contains this text are excluded from the analog outputs.
            /// </summary>
            public const string AuxiliaryNameOfPDO = "FSoE";
        }
        
        public static IEnumerable<EtherCATInfoDescriptionsDevice> GetDevices(this EtherCATInfo model)
        {
            return model.Descriptions?.Devices ?? Enumerable.Empty<EtherCATInfoDescriptionsDevice>();
        }

        public static IEnumerable<SlotType> GetSlots(this EtherCATInfoDescriptionsDevice device)
        {
            return device.Slots?.Slot ?? Enumerable.Empty<SlotType>();
        }

        /// <summary>
        /// Returns an empty sequence for a null module, a missing TxPdo, or no entries. The
        /// filtering query is returned unevaluated over a materialized entry list.
        /// </summary>
        public static IEnumerable<PdoTypeEntry> GetAnalogOutputs(this EtherCATInfoDescriptionsModule module)
        {
            if (module?.TxPdo == null)
            {
                return Enumerable.Empty<PdoTypeEntry>();
            }

            var entries = module.TxPdo
                .Where(x => x.Entry != null)
                .SelectMany(x => x.Entry)
                .ToList();

            if (!entries.Any())
            {
                return Enumerable.Empty<PdoTypeEntry>();
            }

            // All entries sharing the first entry's index are excluded, not only that entry
            // itself.
            var ignoredEntry = entries.First();

            var outputs = entries
                .Where(x => x.Index.Value != ignoredEntry.Index.Value)
                .Where(x => ESIHEX.Create(x.Index.Value).ToInt() != 0)
                .Where(x => x.Name != null && x.DataType != null)
                .Where(x => !x.DataType.Value.Equals(Const.DigitalEntryType))
                .Where(x => !x.DataType.Value.Equals(Const.DigitalEntryTypeBit))
                .Where(x => !x.Name.First().Value.Contains(Const.AuxiliaryNameOfPDO))
                .GroupBy(x => x.Name.First().Value)
                .Select(x => x.First());

            return outputs;
        }

        /// <summary>
        /// Idents are compared as integers after ESIHEX conversion, not as text. Only modules with
        /// a non-empty Crc32 and a SafetyParaMapping are returned. Ident matches come before class
        /// matches, and a module matching both appears twice.
        /// </summary>
        public static IEnumerable<EtherCATInfoDescriptionsModule> GetAvailableModules(this SlotType slot, IEnumerable<EtherCATInfoDescriptionsModule> modules)
        {
            var slotModuleIndentIds = slot.Items
                .OfType<SlotTypeModuleIdent>()
                .Select(x => x.Value);

            var slotModuleIndentValues = slotModuleIndentIds.Select(x => ESIHEX.Create(x).ToInt());

            var slotModuleFromIdentities = modules
                .Where(x => slotModuleIndentValues.Contains(ESIHEX.Create(x.Type.ModuleIdent).ToInt()))
                .Where(x => !string.IsNullOrEmpty(x.Crc32) && x.SafetyParaMapping != null);

            var slotModuleClasses = slot.Items.OfType<SlotTypeModuleClass>();
            var slotModuleClassIds = slotModuleClasses.Select(x => x.Class);

            var slotModuleFromClasses = modules
                .Where(x => slotModuleClassIds.Contains(x.Type.ModuleClass))
                .Where(x => !string.IsNullOrEmpty(x.Crc32) && x.SafetyParaMapping != null);

            return slotModuleFromIdentities.Concat(slotModuleFromClasses);
        }

        /// <summary>
        /// Returns the first vendor name, or null if the vendor, its names or the first name is
        /// missing.
        /// </summary>
        public static string GetVendorName(this EtherCATInfo model)
        {
            return model.Vendor?.Name?.FirstOrDefault()?.Value;
        }
    }
}
