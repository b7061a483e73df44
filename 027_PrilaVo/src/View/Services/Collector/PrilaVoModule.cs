/*
 * Wraps an imported module model in the shape the PrilaVo consumer reads. Identity strings are
 * copied from the model, and the module's RxPdo and TxPdo lists become input and output
 * process-data layouts, resolved against the module profile. Speed, Position,
 * CalculateSpeedByPosition and Revision are not set by the constructor; the collector assigns them
 * through an object initializer afterwards. The nested LorritorProcessData does the layout work.
 * It walks PDO entries in order, skips certain entries, and resolves sizes and type names from the
 * profile's objects and data types.
 */
using SafePLC.LORRITOR.Import.Model;
using SafePLC.LORRITOR.Import.Result;
using SafePLC.LORRITOR.Model;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PrilaVo.View.Services.Collector
{
    /// <summary>
    /// Model for LORRITOR Module.
    /// </summary>
    public class PrilaVoModule : IPrilaVoModule
    {
        #region Constructors

        /// <summary>
        /// Creates a new instance of <see cref="PrilaVoModule"/>.
        /// </summary>
        /// <param name="module">Source Module model.</param>
        /// <param name="profile">Module profile.</param>
        public PrilaVoModule(IESIModule module, IPrilaVoModuleProfile profile)
        {
            Name = module.Name;
            Crc32 = module.Crc32;
            ModuleIdent = module.ModuleIdent;
            Profile = profile;
            // SourceModule must be assigned before the two process-data objects below, which read
            // its RxPdo and TxPdo.
            SourceModule = module.SourceModule;

            // The same profile serves both directions, so object and data-type lookups behave
            // identically for inputs and outputs.
            ProcessDataInputs = new LorritorProcessData(SourceModule.RxPdo, Profile);
            ProcessDataOutputs = new LorritorProcessData(SourceModule.TxPdo, Profile);
        }

        #endregion Constructors

        #region LORRITORModule

        /// <summary>
        /// LORRITOR module name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// LORRITOR module CRC32.
        /// </summary>
        public string Crc32 { get; set; }

        /// <summary>
        /// LORRITOR module revision number.
        /// </summary>
        public string Revision { get; set; }

        /// <summary>
        /// Module Ident.
        /// </summary>
        public string ModuleIdent { get; set; }

        /// <summary>
        /// The name of the selected speed channel.
        /// </summary>
        public string Speed { get; set; }

        /// <summary>
        /// The name of the selected position channel.
        /// </summary>
        public string Position { get; set; }

        /// <summary>
        /// Calculate speed depending on the position.
        /// </summary>
        public bool CalculateSpeedByPosition { get; set; }

        /// <summary>
        /// LORRITOR Profile data.
        /// </summary>
        public IPrilaVoModuleProfile Profile { get; set; }

        /// <summary>
        /// Source Module model.
        /// </summary>
        public EtherCATInfoDescriptionsModule SourceModule { get; set; }

        /// <summary>
        /// Inputs process data.
        /// </summary>
        public ILorritorProcessData ProcessDataInputs { get; protected set; }

        /// <summary>
        /// Outputs process data.
        /// </summary>
        public ILorritorProcessData ProcessDataOutputs { get; protected set; }

        /// <summary>
        /// Length in bytes depending of PDO.
        /// </summary>
        /// <param name="pdoTypes"></param>
        /// <returns></returns>
        private int CalculateLength(PdoType[] pdoTypes, string datatype = null, int bitLen = 0)
        {
            int length = 0;
            foreach (var pdo in pdoTypes?.Where(e => e.Entry != null))
            {

                foreach (var entry in pdo.Entry)
                {
                    if (datatype == null || entry.DataType == null)
                    {
                        if (bitLen == 0)
                            length += entry.BitLen;
                        else if (entry.BitLen == bitLen)
                            length += entry.BitLen;
                    }
                    else if (entry.DataType.Value == datatype)
                        length += entry.BitLen;
                }
            }

            length = (int)Math.Ceiling((decimal)length / 8);

            if (datatype == null && bitLen == 0)
            {
                // Exclude prefix byte, line CTRL and line CRC
                --length;
                length -= 2;
                length /= 2;
            }

            return length;
        }

        #endregion LORRITORModul

        #region Helpers

        /// <summary>
        /// One process-data entry. Position and Size are in bits, and Position counts from the
        /// start of the whole PDO list, including digital entries.
        /// </summary>
        private class LORRITORProcessDataEntry : IESIProcessDataEntry
        {
            public string Name { get; set; }
            public string DataType { get; set; }
            public int Size { get; set; }
            public int Position { get; set; }
        }

        /// <summary>
        /// The layout is computed once in the constructor; every property is read-only afterwards.
        /// </summary>
        private class LorritorProcessData : ILorritorProcessData
        {
            public List<IESIProcessDataEntry> ProcessDataEntries { get; }
            public int Length { get; }
            public int LengthDigital { get; }

            public LorritorProcessData(PdoType[] pdoTypes, IPrilaVoModuleProfile profile)
            {
                var processDataEntries = new List<IESIProcessDataEntry>();

                // position tracks the bit offset over every kept entry, digital or not;
                // digPosition only sums the bits of digital entries.
                var position = 0;
                var digPosition = 0;
                Length = 0;

                foreach (var pdo in pdoTypes?.Where(e => e.Entry != null))
                {
                    // Captured per PDO, so the index filter below compares against each PDO's own
                    // first entry.
                    var firstEntry = pdo.Entry.First();
                    foreach (var entry in pdo.Entry)
                    {
                        var name = entry.Name?.FirstOrDefault().Value;
                        // Entries whose name contains either spelling are skipped entirely: they
                        // advance neither position nor digPosition.
                        if (name?.Contains("FSoE") == true || name?.Contains("FSOE") == true)
                            continue;

                        // Every entry sharing the first entry's index, the first entry included,
                        // is skipped the same way, before any offset moves.
                        if (entry.Index.Value == firstEntry.Index.Value)
                            continue;

                        var subIndex = entry.SubIndex;
                        var size = entry.BitLen;
                        var dataType = entry.DataType?.Value;
                        // An entry counts as digital when it has no data type, a BOOL or BIT type,
                        // or a one-bit length. Digital entries keep their raw BitLen and type, and
                        // are still added to the list below.
                        if (dataType == null || dataType == Const.DigitalEntryType || dataType == Const.DigitalEntryTypeBit || entry.BitLen == 1)
                        {
                            digPosition += entry.BitLen;
                        }
                        else
                        {
                            // For non-digital entries the profile is searched for the first object
                            // whose Index string contains the entry's index; Contains is a
                            // substring test, not equality. Without a match the entry keeps its
                            // own BitLen and data type.
                            var entryObject = profile?.Objects?.FirstOrDefault(o => o.Index.Contains(entry.Index.Value));
                            if (entryObject != null)
                            {
                                var dataTypeSource = profile?.DataTypes?.FirstOrDefault(d => d.Name == entryObject.Type);
                                if (dataTypeSource?.Items != null)
                                {
                                    // Only sub-items are matched; the items of an enumeration type are not.
                                    var subEntry = dataTypeSource.Items.OfType<SubItemType>().FirstOrDefault(sub => sub.SubIdx == subIndex);
                                    // A sub-item with the entry's SubIndex supplies size and type.
                                    // Otherwise the whole data type's BitSize and Name are used;
                                    // for example, a type with no sub-item for SubIndex 3 gives
                                    // that type's total BitSize.
                                    if (subEntry is SubItemType item)
                                    {
                                        size = item.BitSize;
                                        dataType = item.Type;
                                    }
                                    else
                                    {
                                        size = dataTypeSource.BitSize;
                                        dataType = dataTypeSource.Name;
                                    }
                                }
                                else
                                {
                                    // With no item list, the profile object's own BitSize and Type
                                    // are used.
                                    size = entryObject.BitSize;
                                    dataType = entryObject.Type;
                                }
                            }
                        }

                        // A named entry is dropped when an already kept entry's name contains it
                        // as a substring; unnamed entries are always added. Example: with "Status
                        // Word" kept, a later "Status" is dropped, but "Status Word 2" is added.
                        if (string.IsNullOrEmpty(name) || !processDataEntries.Any(pd => !string.IsNullOrEmpty(pd.Name) && pd.Name.Contains(name)))
                            processDataEntries.Add(new LORRITORProcessDataEntry { Name = name, DataType = dataType, Size = size, Position = position });
                        // The offset advances by the raw BitLen even when the entry was dropped or
                        // its Size was replaced from the profile, so Position follows the PDO's
                        // raw bit layout.
                        position += entry.BitLen;
                    }
                }

                ProcessDataEntries = processDataEntries;
                // Digital bits rounded up to whole bytes, e.g. 10 bits gives 2.
                LengthDigital = (int)Math.Ceiling((decimal)digPosition / 8);

                if (processDataEntries.Any())
                {
                    // Length is the end of the last kept entry, rounded up to bytes: Position 40
                    // and Size 16 give 56 bits, so 7. It uses the profile-derived Size; with no
                    // kept entries Length stays 0.
                    var startPosition = processDataEntries.Last().Position + processDataEntries.Last().Size;
                    Length = (int)Math.Ceiling((decimal)startPosition / 8);
                }
            }
        }

        private static class Const
        {
            /// <summary>
            /// Compared exactly against the entry's data type, so case matters.
            /// </summary>
            public const string DigitalEntryType = "BOOL";
            public const string DigitalEntryTypeBit = "BIT";
        }

        #endregion Helpers
    }
}
