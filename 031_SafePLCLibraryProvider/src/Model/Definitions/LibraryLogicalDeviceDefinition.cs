/*
 * Reads a logical device's attributes from its XML element. The allowed child log types are parsed
 * once from a comma-separated attribute into flags and then cached. The encoder combination
 * definitions are built once as a collection over the element's "EncoderCombinations" section,
 * keyed by each entry's "Id" and tied to this device's Id. Both caches live as long as this
 * object, so later changes to the element are not seen by them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using SafePLC.LibraryProvider.Model.Definitions.Interfaces;

namespace SafePLC.LibraryProvider.Model.Definitions
{
    internal class LibraryLogicalDeviceDefinition : LibraryDefinition, ILibraryLogicalDeviceDefinition
    {
        private static class Const
        {
            public const string EncoderCombinationsElementName = "EncoderCombinations";
            public const string AllowedChildrenLogTypesAttribute = "AllowedChildrenLogTypes";
            public const string CombinationIdAttribute = "Id";

            public const string LibraryIconAttribute = "LibraryIcon";

            public const string ECatVendorIdAttribute = "eCatVendorID";
            public const string ECatProductCodeAttribute = "eCatProductCode";
            public const string ECatRevisionAttribute = "eCatRevision";
        }

        /// <summary>
        /// Null until first read. After that it holds the parsed flags, including None when the
        /// attribute is missing.
        /// </summary>
        private LibraryLogType? _allowedChildrenLogTypes;
        private ICollection<ILibraryLogicalElementDefinition> _encoderCombinations;

        public LibraryLogicalDeviceDefinition(DefinitionProvider definitionProvider, XElement logicalElement) 
            : base(definitionProvider, logicalElement)
        {
        }

        public string LibraryIcon => (string)Element.Attribute(Const.LibraryIconAttribute);

        public string ECatVendorId => (string)Element.Attribute(Const.ECatVendorIdAttribute);

        public string ECatProductCode => (string)Element.Attribute(Const.ECatProductCodeAttribute);

        public string ECatRevision => (string)Element.Attribute(Const.ECatRevisionAttribute);

        /// <summary>
        /// Parsed only once. Later changes to the attribute are not seen.
        /// </summary>
        public LibraryLogType AllowedChildrenLogTypes =>
            _allowedChildrenLogTypes ?? (_allowedChildrenLogTypes = ParseAllowedChildrenLogTypes()).Value;

        /// <summary>
        /// The same collection instance is returned on every later call, and LibraryLogicalDevice
        /// relies on this when it shares it with its wrappers.
        /// </summary>
        public ICollection<ILibraryLogicalElementDefinition> EncoderCombinationDefinitions => 
            _encoderCombinations ?? (_encoderCombinations = GetEncoderCombinations());

        private LibraryLogType ParseAllowedChildrenLogTypes()
        {
            var types = LibraryLogType.None;
            var typesString = (string)Element.Attribute(Const.AllowedChildrenLogTypesAttribute);

            // A missing attribute means no child log types are allowed.
            if (typesString == null)
                return types;

            // Splits on the exact text ", ". For example "InputPeripheral, OutputPeripheral" gives
            // two names, which combine to 0x2 | 0x4 = 0x6.
            foreach (var typeString in typesString
                .Split(new []{", "}, StringSplitOptions.RemoveEmptyEntries)
                .Select(x => x.Trim()))
            {
                // Unknown names are skipped without error. Matching is case-sensitive.
                // Enum.TryParse also accepts a text with commas and no spaces, such as
                // "InputPeripheral,OutputPeripheral", and gives the same 0x6.
                if (Enum.TryParse<LibraryLogType>(typeString, out var type))
                    types |= type;
            }

            return types;
        }

        private ICollection<ILibraryLogicalElementDefinition> GetEncoderCombinations()
        {
            // Points the collection at the "EncoderCombinations" section, uses "Id" as each
            // entry's key, and records this device's Id as the parent.
            var definitionStructure = new DefinitionStructureInfo
            {
                SectionName = Const.EncoderCombinationsElementName,
                IdentifierName = Const.CombinationIdAttribute,
                ParentDefinitionId = Id
            };
            return new DefinitionCollection(DefinitionProvider, definitionStructure, Element);
        }
    }
}
