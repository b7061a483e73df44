/*
 * Loads a LORRITOR document and wraps its EtherCATInfo model in read-only objects behind the IESI
 * interfaces. GetStructure builds a LORRITORStructure, which maps group types to names and, for
 * each device, creates a LORRITORSlaveDevice. Each device gets one slot per slot type that has
 * available modules, and lazily built LORRITORModule objects that point back to that device. A
 * module's profile merges the module's own dictionary with its parent device's profile. Each
 * module exposes a position group and a speed group, both built from the same analog outputs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using SafePLC.LORRITOR.Import;
using SafePLC.LORRITOR.Import.Model;
using SafePLC.LORRITOR.Model;
using SafePLC.LORRITOR.Model.Extensions;
using PrilaVo.View.Helpers;
using PrilaVo.View.Services.Collector.Interfaces;

namespace PrilaVo.View.Services;

class LORRITORService : IESIService
{
    public IESIStructure GetStructure(string documentPath)
    {
        var model = (GetLORRITORModel(documentPath));
        // A null model, when the document does not load or has no LORRITOR content, yields a null
        // structure rather than an empty one.
        return model is null ? null : new LORRITORStructure(model);
    }

    private static EtherCATInfo GetLORRITORModel(string documentPath)
    {
        // The ?. passes a null from Load straight through as a null model.
        return LORRITORDocument.Load(documentPath)?.LORRITOR;
    }

    private class LORRITORStructure : IESIStructure
    {
        /// <summary>
        /// Maps each group type to the value of its first name; a group with no names maps to null.
        /// </summary>
        private readonly Dictionary<string, string> _groupTypeName;
        public LORRITORStructure(EtherCATInfo model)
        {
            VendorId = model.Vendor?.Id ?? string.Empty;
            VendorName = model.GetVendorName();
            // ToDictionary throws ArgumentException if two groups share a type.
            _groupTypeName = model.Descriptions.Groups.ToDictionary(
                group => group.Type,
                group => group.Name.FirstOrDefault()?.Value);
            SlaveDevices = GetSlaveDevices(model);
        }

        public string VendorId { get; }
        public string VendorName { get; }
        public IEnumerable<IESISlaveDevice> SlaveDevices { get; }

        private IEnumerable<IESISlaveDevice> GetSlaveDevices(EtherCATInfo model)
        {
            var lorritorSlaveDevices = new List<IESISlaveDevice>();
            var devices = model.GetDevices();
            // A document without a module list is treated as having no modules, so every slot is
            // dropped.
            var modules = model.Descriptions.Modules ?? Array.Empty<EtherCATInfoDescriptionsModule>();
            foreach (var device in devices)
            {
                var slots = new List<LORRITORSlaveDeviceSlot>();
                var slotTypes = device.GetSlots();
                // The indexer throws KeyNotFoundException when a device's group type matches no
                // group. The device is created before its slots so each module can hold it as its
                // parent.
                var lorritorSlaveDevice = new LORRITORSlaveDevice(device, VendorId, VendorName, _groupTypeName[device.GroupType]);
                foreach (var slotType in slotTypes)
                {
                    var availableModules = slotType
                        .GetAvailableModules(modules)
                        .ToList();

                    // Slot types with no available modules get no slot at all, so a device can end
                    // up with an empty slot list.
                    if (availableModules.Any())
                    {
                        // This stays lazy, so every enumeration of the slot's modules builds new
                        // LORRITORModule objects and reference comparisons between passes fail.
                        var lorritorModules = availableModules.Select(x => new LORRITORModule(x, lorritorSlaveDevice));
                        slots.Add(new LORRITORSlaveDeviceSlot(slotType, lorritorModules));
                    }
                }
                // Slots stays null until this call, so it must come after all slots are built.
                lorritorSlaveDevice.SetSlots(slots);
                lorritorSlaveDevices.Add(lorritorSlaveDevice);
            }
            return lorritorSlaveDevices;
        }
    }

    private class LORRITORSlaveDevice : IESISlaveDevice
    {
        public LORRITORSlaveDevice(EtherCATInfoDescriptionsDevice device, string vendorId, string vendorName, string groupName)
        {
            // Id is the LcId of the first name entry; both Id and Name are null when the device
            // has no names.
            Id = device.Name?.FirstOrDefault()?.LcId;
            Name = device.Name?.FirstOrDefault()?.Value;
            ProductCode = device.Type.ProductCode;
            RevisionNo = device.Type.RevisionNo;
            VendorId = vendorId;
            VendorName = vendorName;
            GroupName = groupName;
            Icon = LORRITORDeviceIconHelper.GetIcon(device);
            Profile = GetProfile(device);
        }

        public string Id { get; }
        public string Name { get; }
        public string ProductCode { get; }
        public string RevisionNo { get; }
        public string VendorId { get; }
        public string VendorName { get; }
        public string GroupName { get; }
        public ImageSource Icon { get; }
        public IESIModuleProfile Profile { get; }
        public IEnumerable<IESISlaveDeviceSlot> Slots { get; private set; }

        internal void SetSlots(IEnumerable<IESISlaveDeviceSlot> slots)
        {
            // ToList takes a snapshot, so later changes to the passed sequence are not seen.
            Slots = slots.ToList();
        }

        private static IESIModuleProfile GetProfile(EtherCATInfoDescriptionsDevice device)
        {
            var profile = device.Profile?.FirstOrDefault();
            // Only the first profile is used. A string Item is treated as having no dictionary and
            // yields the shared Empty profile, so the DictionaryType cast later on never sees a
            // string.
            return profile is not null && profile.Item is not string
                ? new LORRITORModuleProfile(profile)
                : LORRITORModuleProfile.Empty;
        }
    }

    private class LORRITORSlaveDeviceSlot : IESISlaveDeviceSlot
    {
        public LORRITORSlaveDeviceSlot(SlotType slot, IEnumerable<IESIModule> modules)
        {
            Name = GetSlotName(slot);
            // Kept as given, so the lazy module sequence from GetSlaveDevices is re-run on each
            // enumeration.
            Modules = modules;
            // Also deferred: each enumeration reads slot.Items again and builds new ident objects.
            ModuleIdents = slot.Items.OfType<SlotTypeModuleIdent>().Select(m => new LORRITORSlotTypeModuleIdent(m.Default, m.Value));
        }

        public string Name { get; }
        public IEnumerable<IESIModule> Modules { get; }
        public IEnumerable<IESISlotTypeModuleIdent> ModuleIdents { get; }

        private static string GetSlotName(SlotType slot)
        {
            var nameTypes = slot.Name;
            // A slot with no names, or with an empty name list, gets a null name.
            return (nameTypes ?? Enumerable.Empty<NameType>()).FirstOrDefault()?.Value;
        }
    }

    private class LORRITORSlotTypeModuleIdent : IESISlotTypeModuleIdent
    {
        public LORRITORSlotTypeModuleIdent(string @default, string value)
        {
            Default = @default;
            Value = value;
        }

        public string Default { get; }
        public string Value { get; }
    }

    private class LORRITORModule : IESIModule
    {
        public LORRITORModule(EtherCATInfoDescriptionsModule module, IESISlaveDevice device)
        {
            Name = module.Name.FirstOrDefault()?.Value;
            ModuleIdent = module.Type?.ModuleIdent;
            Crc32 = module.Crc32;
            Profile = GetProfile(module, device);
            AnalogOutputGroups = GetAnalogOutputGroups(module);
            ParentDevice = device;
            SourceModule = module;
        }

        public string Name { get; }
        public string ModuleIdent { get; }
        public string Crc32 { get; }
        public IESIModuleProfile Profile { get; }
        public IEnumerable<IESIAnalogOutputGroup> AnalogOutputGroups { get; }
        public IESISlaveDevice ParentDevice { get; }

        public EtherCATInfoDescriptionsModule SourceModule { get; }

        private static IESIModuleProfile GetProfile(EtherCATInfoDescriptionsModule module, IESISlaveDevice device)
        {
            var moduleProfile = (module.Profile is not null && module.Profile.Item is not string)
                ? new LORRITORModuleProfile(module.Profile)
                : LORRITORModuleProfile.Empty;
            var deviceProfile = device.Profile;
            // The merged profile lists the module's objects first, then the device's.
            return new LORRITORModuleMergedProfile(moduleProfile, deviceProfile);
        }

        /// <summary>
        /// An iterator, so each enumeration of AnalogOutputGroups creates two new groups. Each new
        /// group reads the module's analog outputs again, and the two differ only in GroupType.
        /// </summary>
        private IEnumerable<IESIAnalogOutputGroup> GetAnalogOutputGroups(EtherCATInfoDescriptionsModule module)
        {
            yield return new LORRITORAnalogOutputGroup(AnalogOutputGroupType.Position, module);
            yield return new LORRITORAnalogOutputGroup(AnalogOutputGroupType.Speed, module);
        }
    }

    private class LORRITORAnalogOutputGroup : IESIAnalogOutputGroup
    {
        public LORRITORAnalogOutputGroup(AnalogOutputGroupType groupType, EtherCATInfoDescriptionsModule module)
        {
            GroupType = groupType;
            // ToList fixes the outputs when the group is created, so repeated reads of one group
            // give the same output objects.
            AnalogOutputs = module.GetAnalogOutputs().Select(x => new LORRITORAnalogOutput(x)).ToList();
        }

        public AnalogOutputGroupType GroupType { get; }
        public IEnumerable<IESIAnalogOutput> AnalogOutputs { get; }
    }

    private class LORRITORAnalogOutput : IESIAnalogOutput
    {
        public LORRITORAnalogOutput(PdoTypeEntry pdoTypeEntry)
        {
            Name = GetName(pdoTypeEntry);
        }

        public string Name { get; }

        private static string GetName(PdoTypeEntry pdoTypeEntry)
        {
            var name = pdoTypeEntry.Name?.FirstOrDefault();
            return name?.Value;
        }
    }

    private class LORRITORModuleProfile : IESIModuleProfile
    {
        /// <summary>
        /// Used only for the shared Empty instance, whose sequences have no items.
        /// </summary>
        private LORRITORModuleProfile()
        {
            Objects = Enumerable.Empty<IESIModuleProfileObject>();
            DataTypes = Enumerable.Empty<IESIModuleProfileDataType>();
        }

        public LORRITORModuleProfile(ProfileType profileType)
        {
            Objects = GetObjects(profileType);
            DataTypes = GetDataTypes(profileType);
        }

        public IEnumerable<IESIModuleProfileObject> Objects { get; }
        public IEnumerable<IESIModuleProfileDataType> DataTypes { get; }

        /// <summary>
        /// A single instance shared by every device and module that has no usable profile.
        /// </summary>
        public static LORRITORModuleProfile Empty { get; } = new();

        private static IEnumerable<IESIModuleProfileObject> GetObjects(ProfileType profileType)
        {
            return GetProfileObjects(profileType).Select(x => new LORRITORModuleProfileObject(x)).ToList();
        }

        private static IEnumerable<IESIModuleProfileDataType> GetDataTypes(ProfileType profileType)
        {
            return GetProfileDataTypes(profileType).Select(x => new LORRITORModuleProfileDataType(x)).ToList();
        }

        private static IEnumerable<ObjectType> GetProfileObjects(ProfileType profile)
        {
            // The cast throws InvalidCastException if the item is neither null nor a
            // DictionaryType; a string item is kept out by both the device path and the module
            // path.
            var objects = ((DictionaryType)profile?.Item)?.Objects;
            return objects ?? Enumerable.Empty<ObjectType>();
        }

        private static IEnumerable<DataTypeType> GetProfileDataTypes(ProfileType profile)
        {
            // Same cast rule as GetProfileObjects.
            var dataTypes = ((DictionaryType)profile?.Item)?.DataTypes;
            return dataTypes ?? Enumerable.Empty<DataTypeType>();
        }
    }

    private class LORRITORModuleMergedProfile : IESIModuleProfile
    {
        public LORRITORModuleMergedProfile(params IESIModuleProfile[] profiles)
        {
            // SelectMany is deferred, so each enumeration walks both profiles again. Entries that
            // appear in both the module and the device profile are not merged or removed.
            Objects = profiles.SelectMany(x => x.Objects);
            DataTypes = profiles.SelectMany(x => x.DataTypes);
        }

        public IEnumerable<IESIModuleProfileObject> Objects { get; }
        public IEnumerable<IESIModuleProfileDataType> DataTypes { get; }
    }

    private class LORRITORModuleProfileObject : IESIModuleProfileObject
    {
        public LORRITORModuleProfileObject(ObjectType objectType)
        {
            Index = objectType.Index.Value;
            // First, unlike FirstOrDefault elsewhere in this file, throws
            // InvalidOperationException when the object has no name.
            Name = objectType.Name.First().Value;
            BitSize = objectType.BitSize;
            Type = objectType.Type;
            SourceObject = objectType;
        }

        public string Index { get; }
        public string Name { get; }
        public string Type { get; }
        public int BitSize { get; }

        public ObjectType SourceObject { get; }
    }

    private class LORRITORModuleProfileDataType : IESIModuleProfileDataType
    {
        public LORRITORModuleProfileDataType(DataTypeType dataTypeType)
        {
            Name = dataTypeType.Name;
            BitSize = dataTypeType.BitSize;
            BaseType = dataTypeType.BaseType;
            // The array is shared with the source DataTypeType rather than copied, so changes to
            // either are visible through both.
            Items = dataTypeType.Items;
        }

        public string Name { get; }
        public int BitSize { get; }
        public string BaseType { get; }
        public object[] Items { get; }
    }
}
