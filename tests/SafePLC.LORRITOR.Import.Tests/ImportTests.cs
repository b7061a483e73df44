using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using PrilaVo.View.Services;
using PrilaVo.View.Services.Collector;
using PrilaVo.View.Services.Collector.Builders;
using PrilaVo.View.Services.Collector.Interfaces;
using SafePLC.Common.ServiceFactory;
using SafePLC.LibraryProvider.Model.Definitions.Interfaces;
using SafePLC.LORRITOR.Import.Helpers;
using SafePLC.LORRITOR.Import.Model;
using SafePLC.LORRITOR.Import.Result;
using SafePLC.LORRITOR.Model;
using SafePLC.LORRITOR.Model.Extensions;
using SafePLC.LORRITOR.Model.Model.Extensions;
using Xunit;
using CollectedModule = PrilaVo.View.Services.Collector.PrilaVoModule;

namespace SafePLC.LORRITOR.Import.Tests
{
    /// <summary>
    /// The WPF-free part of the import: reading a description file, choosing its modules, collecting
    /// them, and generating a library profile from a module. (Device objects carry a WPF image and
    /// cannot be loaded under Mono.)
    /// </summary>
    public class ImportTests
    {
        /// <summary>
        /// Test data is read from the Data folder beside the test assembly.
        /// </summary>
        private static readonly string DataPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data");

        /// <summary>
        /// Load returns null for an unreadable document, and then .LORRITOR throws.
        /// </summary>
        private static EtherCATInfo LoadModel() => LORRITORDocument.Load(Path.Combine(DataPath, "device.xml")).LORRITOR;

        [Fact]
        public void A_description_file_becomes_a_profile_definition_of_its_safety_module()
        {
            var model = LoadModel();
            var device = model.GetDevices().Single();
            Assert.Equal("Axis drive", device.Name.Single().Value);
            // ItemElementName tells that Item holds the 16x14 image data.
            Assert.Equal(ItemChoiceType5.ImageData16x14, device.ItemElementName);
            Assert.Equal(new byte[] { 0x42, 0x4D }, (byte[])device.Item);

            // The module without Crc32 stays out; the one merged from modules.xml is offered.
            var module = device.GetSlots().Single().GetAvailableModules(model.Descriptions.Modules).Single();
            Assert.Equal("#x1A2B3C4D", module.Crc32);
            Assert.Equal(new[] { "Position value" }, module.GetAnalogOutputs().Select(x => x.Name.First().Value));

            // The dictionary cast throws if the profile item is of another type. TestProfile
            // adapts the dictionary to the collector's interfaces.
            var importModule = new CollectedModule(new TestModule(module), new TestProfile((DictionaryType)module.Profile.Item))
            {
                // ESIHEX turns the revision into decimal text, as #x1A becomes 26.
                Revision = ESIHEX.Create(device.Type.RevisionNo).ToString(),
                Position = "Position value"
            };
            Assert.Equal(8, importModule.ProcessDataInputs.Length);
            Assert.Equal(4, importModule.ProcessDataOutputs.Length);
            // Split takes the text between the first brackets of each Add value.
            Assert.Equal(new[] { "Input1", "Input2" }, importModule.getCodeForInputs().Select(x => x.Element("Add").Value.Split('[', ']')[1]));

            var code = importModule.getDefCode();
            // Single throws unless exactly one WriteInt path ends with the given suffix.
            string Written(string path) => code.Single(x => x.Name == "WriteInt" && x.Attribute("Path").Value.EndsWith(path)).Value;
            Assert.Equal("0x6203", Written("LINKTABLE_Typ.MACAdresse"));
            Assert.Equal("4", Written("FSoE_Typ.SafePara.appparalen"));
            Assert.Equal("1", Written("PAE_Def[1].Typ"));
            Assert.Equal("2", Written("PAE_Def[1].Len"));
            Assert.Equal("1", Written("PAE_Def[1].Offset"));

            var properties = importModule.getDefProperties().ToDictionary(x => x.Attribute("Id").Value);
            var limit = properties["IDP_Limit_#x8001_2"];
            Assert.Equal("PropertyInt", limit.Name.LocalName);
            Assert.Equal(new[] { "-100", "-200", "65536" }, new[] { "DefaultValue", "Minimum", "Maximum" }.Select(x => limit.Element(x).Value));
            var level = properties["IDP_Level_#x8002_0"];
            Assert.Equal("PropertyEnum", level.Name.LocalName);
            Assert.Equal(new[] { "Off:0", "On:1" }, level.Element("ListedValues").Elements().Select(x => x.Attribute("DisplayName").Value + ":" + x.Value));
            Assert.Equal("0", level.Element("DefaultValue").Value);

            // A profile template without the axis and SSI children is left as it is.
            var children = new XElement("Children");
            importModule.getDefPropertyForChildren(children);
            Assert.Empty(children.Elements());

            var grid = importModule.getDefPropertyGrid().Single(x => x.Attribute("Id").Value == "IDC_0x8001");
            Assert.Equal("0x8001 Parameters", grid.Attribute("DisplayName").Value);
            // ReadOnly is stored as the text True.
            Assert.Equal("True", grid.Elements("Property").Single(x => x.Value == "IDP_Limit_#x8001_2").Attribute("ReadOnly").Value);
        }

        [Fact]
        public void A_missing_dictionary_file_makes_the_document_unreadable()
        {
            var folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
            try
            {
                File.Copy(Path.Combine(DataPath, "device.xml"), Path.Combine(folder, "device.xml"));
                // The dictionary file is not copied, so loading yields null instead of throwing.
                File.Copy(Path.Combine(DataPath, "modules.xml"), Path.Combine(folder, "modules.xml"));
                Assert.Null(LORRITORDocument.Load(Path.Combine(folder, "device.xml")));

                // Without the info file nothing is merged, which is no error.
                File.Delete(Path.Combine(folder, "modules.xml"));
                // Without modules.xml only the file's own module is present.
                Assert.Single(LORRITORDocument.Load(Path.Combine(folder, "device.xml")).LORRITOR.Descriptions.Modules);
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void The_collector_is_complete_for_devices_or_for_modules_with_a_target_device()
        {
            // The module's own registrations (ModuleHandler's scan of all types needs WPF).
            var factory = new ServiceFactory();
            // The collector is registered as a singleton, so both lookups return the same
            // instance.
            new PrilaVoModule().RegisterTypes(factory);
            var collector = factory.GetService<IESIDataCollector>();
            Assert.Same(collector, factory.GetService<IESIDataCollector>());

            var moduleEntry = new LORRITORModuleBuilder(null).Build();
            collector.IncludeModuleToImport(moduleEntry);
            // A module alone is incomplete; it needs a target device.
            Assert.Equal(ImportingDataStatuses.Incomplete, collector.ImportingDataStatus);

            new LORRITORCollectorBuilder(collector).WithLibraryDevice(new TestLibraryDevice());
            // Adding a library device completes a profile import aimed at that device.
            Assert.Equal(ImportingDataStatuses.ProfileImportingDataComplete, collector.ImportingDataStatus);
            var data = collector.GetImportingData();
            Assert.Equal(PrilaVoMode.PROFILE, data.Mode);
            Assert.Equal("ID_Dev_1", data.TargetSlaveDevice.Id);

            var deviceEntry = DataCollectorEntry<IESISlaveDevice, Settings.IESISlaveDeviceImportSettings>.Create(null, null);
            collector.IncludeDeviceToImport(deviceEntry);
            // A device entry makes the data complete as a device import even while the module is
            // still included.
            Assert.Equal(ImportingDataStatuses.DeviceImportingDataComplete, collector.ImportingDataStatus);
            collector.RemoveDeviceFromImport(deviceEntry);
            collector.RemoveModuleFromImport(moduleEntry);
            // Removing both entries returns the collector to Incomplete.
            Assert.Equal(ImportingDataStatuses.Incomplete, collector.ImportingDataStatus);
        }

        [Fact]
        public void Module_choice_matches_idents_by_value_and_classes_by_name()
        {
            var slot = new SlotType { Items = new object[] { new SlotTypeModuleIdent { Value = "#x10" }, new SlotTypeModuleClass { Class = "Safe" } } };
            EtherCATInfoDescriptionsModule Module(string ident, string moduleClass, string crc = "#x1") => new EtherCATInfoDescriptionsModule
            {
                Crc32 = crc,
                Type = new ModuleTypeType { ModuleIdent = ident, ModuleClass = moduleClass },
                SafetyParaMapping = new PdoType[0]
            };
            // 16 is decimal for #x10, so the ident matches by value. byClass matches through the
            // class Safe.
            var byIdent = Module("16", "Other");
            var byClass = Module("#x20", "Safe");
            // This module matches the ident 0x10, but it has no Crc32 and is left out. #x11
            // matches neither rule. The result keeps the input order.
            var withoutCrc = Module("0x10", "Other", null);

            Assert.Equal(new[] { byIdent, byClass }, slot.GetAvailableModules(new[] { byIdent, byClass, withoutCrc, Module("#x11", "Other") }));
        }

        [Fact]
        public void Numbers_and_data_values_are_read_as_the_description_files_write_them()
        {
            Assert.Equal("26", ESIHEX.Create("#x1A").ToString());
            Assert.Equal(26, "0x1a".Create().ToInt());
            // #xFFFFFFFF is read as a 32-bit signed int, which gives -1.
            Assert.Equal(-1, ESIHEX.Create("#xFFFFFFFF").ToInt());
            Assert.Equal("-5", ESIHEX.Create("-5").ToString());
            // x without # or 0 in front is not a valid prefix.
            Assert.Throws<FormatException>(() => ESIHEX.Create("x5"));

            // SINT FE is -2 in two's complement. UINT FE FF is read little-endian as 0xFFFE, which
            // is 65534.
            Assert.Equal("-2", LORRITORValueTypes.GetLORRITORValueType("SINT").GetValue(new byte[] { 0xFE }));
            Assert.Equal("65534", LORRITORValueTypes.GetLORRITORValueType("UINT").GetValue(new byte[] { 0xFE, 0xFF }));
            Assert.Equal("1.5", LORRITORValueTypes.GetLORRITORValueType("REAL").GetValue(BitConverter.GetBytes(1.5f)));
            Assert.Equal("True", LORRITORValueTypes.GetLORRITORValueType("BOOL").GetValue(new byte[] { 1 }));
            Assert.Equal("UInt", LORRITORValueTypes.GetLORRITORValueType("UDINT").ResultTypeName);
            // DT8000 is no base type, so there is no value type for it.
            Assert.Null(LORRITORValueTypes.GetLORRITORValueType("DT8000"));
        }

        /// <summary>
        /// A minimal module: only the name, ident, Crc32 and source module are supplied; the rest
        /// is null.
        /// </summary>
        private class TestModule : IESIModule
        {
            public TestModule(EtherCATInfoDescriptionsModule module)
            {
                SourceModule = module;
            }

            public string Name => SourceModule.Name.First().Value;
            public string ModuleIdent => SourceModule.Type.ModuleIdent;
            public string Crc32 => SourceModule.Crc32;
            public IESIModuleProfile Profile => null;
            public IEnumerable<IESIAnalogOutputGroup> AnalogOutputGroups => null;
            public IESISlaveDevice ParentDevice => null;
            public EtherCATInfoDescriptionsModule SourceModule { get; }
        }

        /// <summary>
        /// One class serves as profile, object and data type; the private constructor builds the
        /// single entries.
        /// </summary>
        private class TestProfile : IPrilaVoModuleProfile, IPrilaVoModuleProfileObject, IPrilaVoModuleProfileDataType
        {
            public TestProfile(DictionaryType dictionary)
            {
                // Each object keeps its source object next to its index, first name, type and bit
                // size.
                Objects = dictionary.Objects.Select(x => new TestProfile { Index = x.Index.Value, Name = x.Name.First().Value, Type = x.Type, BitSize = x.BitSize, SourceObject = x }).ToList();
                DataTypes = dictionary.DataTypes.Select(x => new TestProfile { Name = x.Name, BitSize = x.BitSize, BaseType = x.BaseType, Items = x.Items }).ToList();
            }

            private TestProfile()
            {
            }

            public IEnumerable<IPrilaVoModuleProfileObject> Objects { get; }
            public IEnumerable<IPrilaVoModuleProfileDataType> DataTypes { get; }
            public string Index { get; set; }
            public string Name { get; set; }
            public string Type { get; set; }
            public int BitSize { get; set; }
            public ObjectType SourceObject { get; set; }
            public string BaseType { get; set; }
            public IEnumerable<object> Items { get; set; }
        }

        private class TestLibraryDevice : ILibrarySlaveDeviceInfo
        {
            /// <summary>
            /// The collector test expects this id as its target slave device.
            /// </summary>
            public string Id => "ID_Dev_1";
            public string DisplayName => "Drive";
            public string ECatVendorId => "1";
            public string ECatProductCode => "2";
            public IEnumerable<ILibrarySlaveDeviceProfileInfo> ProfilesInfo => Enumerable.Empty<ILibrarySlaveDeviceProfileInfo>();
            public LibraryLogType AllowedChildrenLogTypes => LibraryLogType.None;
        }
    }
}
