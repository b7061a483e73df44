/*
 * Supplies slave device descriptions from the library to the LORRITOR import through
 * IESILibraryDataProvider. GetSlaveDevices takes each library slave with a non-null value and
 * copies its id, name, ECat product code and vendor id into a private info object that allows only
 * logical resources as children. Profiles come from loading the device's XML file and resolving
 * each child of its EncoderCombinations elements by its Id in the library system.
 */
using SafePLC.Core.Utilities;
using SafePLC.LORRITOR.Import;
using SafePLC.MVVM.Model;
using System.Collections.Generic;
using System.Linq;

namespace SafePLC.Core.Import
{
    internal class LORRITORLibraryDataProvider : IESILibraryDataProvider
    {
        public IEnumerable<ILibrarySlaveDeviceInfo> GetSlaveDevices()
        {
            // ToList builds the slave list once, and it calls GetProfilesInfo for each slave at
            // that point.
            return SafePlcApi.Current.MainVM.LibraryVM.getAllSlaves()
                .Where(x => x?.Value != null)
                .Select(x => x.Value)
                .Select(x => new LibrarySlaveDeviceInfo
                {
                    Id = x.LibObject.Id,
                    DisplayName = x.Name,
                    ECatProductCode = x.LibObject.ECatProductCode,
                    ECatVendorId = x.LibObject.ECatVendorID,
                    ProfilesInfo = GetProfilesInfo(x.LibObject as LibraryLogicalDevice),
                    AllowedChildrenLogTypes = LibraryProvider.Model.Definitions.Interfaces.LibraryLogType.LogicalResource
                })
                .ToList();
        }

        private static IEnumerable<ILibrarySlaveDeviceProfileInfo> GetProfilesInfo(LibraryLogicalDevice device)
        {
            string fileVersion = string.Empty;
            // A slave whose library object is not a LibraryLogicalDevice gets an empty profile
            // list.
            if (device == null)
                return Enumerable.Empty<ILibrarySlaveDeviceProfileInfo>();
            var doc = XmlExtension.LoadXmlWithVersionCheck(null, device.Path, ref fileVersion, "Root");
            // When there is no LogicalDevice element, the ?? turns the null into an empty
            // sequence, so the result is no profiles.
            var encoderCombinations = doc.Element("LogicalDevice")?.Elements("EncoderCombinations") ?? Enumerable.Empty<System.Xml.Linq.XElement>();

            // The XML is loaded when this method runs, but the library lookups are lazy and repeat
            // on each enumeration. Ids the library cannot resolve are dropped, and a profile's Id
            // is the resolved object's DisplayName rather than the attribute value.
            return encoderCombinations.SelectMany(x => x.Elements())
                .Select(x => (string)x.Attribute("Id"))
                .Select(x => SafePlcApi.Current.LibraryHandler.LibrarySystem.GetLibraryObject(x))
                .Where(x => x != null)
                .Select(x => new LibrarySlaveDeviceProfileInfo
                {
                    Id = x.DisplayName,
                    ModuleIndent = x.ModuleIdent,
                });
        }

        private class LibrarySlaveDeviceInfo : ILibrarySlaveDeviceInfo
        {
            public string Id { get; set; }
            public string DisplayName { get; set; }
            public string ECatVendorId { get; set; }
            public string ECatProductCode { get; set; }
            public IEnumerable<ILibrarySlaveDeviceProfileInfo> ProfilesInfo { get; set; }
            public LibraryProvider.Model.Definitions.Interfaces.LibraryLogType AllowedChildrenLogTypes { get; set; }
        }

        private class LibrarySlaveDeviceProfileInfo : ILibrarySlaveDeviceProfileInfo
        {
            public string Id { get; set; }
            public string ModuleIndent { get; set; }
        }
    }
}
