/*
 * Loads every definition file the library service finds for prefix "def_" and extension "xml" into
 * an Id-keyed map when it is built. It parses the first element under each file's root into a
 * device or element definition. Each entry keeps the file moniker it came from. Updates rewrite
 * that file and replace the entry with a freshly parsed definition. Removal deletes the file's
 * whole folder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using SafePLC.LibraryProvider.Model.Definitions.Interfaces;
using SafePLC.LibraryProvider.Services;

namespace SafePLC.LibraryProvider.Model.Definitions
{
    internal class DefinitionProvider : ILibraryDefinitionProvider
    {
        /// <summary>
        /// Pairs a parsed definition with the moniker of the file it came from, so updates and
        /// removals know where to write.
        /// </summary>
        private class DefinitionEntry
        {
            public ILibraryDefinition Definition { get; set; }

            public string Moniker { get; set; }
        }

        private static class Const
        {
            public const string LogicalDeviceElementName = "LogicalDevice";
            public const string LogicalElementElementName = "LogicalElement";
        }

        private readonly ILibraryService _libraryService;
        /// <summary>
        /// Keyed by definition Id. The first file with a given Id wins, and later files with the
        /// same Id are ignored.
        /// </summary>
        private readonly IDictionary<string, DefinitionEntry> _definitionEntries;

        public DefinitionProvider(ILibraryService libraryService)
        {
            _libraryService = libraryService;
            // Loading happens in the constructor, so the library service must already be able to
            // list and read files.
            _definitionEntries = LoadDefinitions();
        }

        public TDefinition GetDefinition<TDefinition>(string id) where TDefinition : class, ILibraryDefinition
        {
            // An unknown Id gives null. A known Id whose definition is not a TDefinition throws
            // InvalidCastException.
            return _definitionEntries.TryGetValue(id, out var entry) 
                ? (TDefinition)entry.Definition 
                : default(TDefinition);
        }

        public void UpdateDefinition(string id, XElement content)
        {
            // Unknown Ids are ignored, so no new definition file is created here.
            if (!_definitionEntries.TryGetValue(id, out var entry))
                return;

            var moniker = entry.Moniker;

            // The file is rebuilt as a declaration plus a Root element with Version 1 that holds
            // the given content.
            var document = new XDocument(
                new XDeclaration("1.0", "utf-8", "yes"),
                new XElement("Root", 
                    new XAttribute("Version", 1), 
                    content
                )
            );

            _libraryService.CreateFile(moniker, document.ToString());
            // A new definition object replaces the entry, so later GetDefinition calls return it
            // instead of the one that called the update.
            _definitionEntries[id] = new DefinitionEntry
            {
                Definition = ParseDefinition(content),
                Moniker = entry.Moniker
            };
        }

        public void RemoveDefinition(string id)
        {
            if (!_definitionEntries.TryGetValue(id, out var entry))
                return;

            var path = entry.Moniker;
            // Cuts the moniker after its last slash, e.g. "devices/abc/def_x.xml" becomes
            // "devices/abc/". A moniker without a slash makes Substring throw
            // ArgumentOutOfRangeException.
            var folder = path.Substring(0, path.LastIndexOf('/')) + "/";
            _libraryService.RemoveDirectory(folder);
        }

        private IDictionary<string, DefinitionEntry> LoadDefinitions()
        {
            var result = new Dictionary<string, DefinitionEntry>();
            var definitionFiles = _libraryService.FindFiles("def_", "xml");
            foreach (var definitionFile in definitionFiles)
            {
                var xmlContent = _libraryService.GetStringData(definitionFile);
                var root = XDocument.Parse(xmlContent).Root;
                // Only the first child of the root is read. A file with an empty root is skipped.
                var element = root?.Elements().FirstOrDefault();
                if (element == null) 
                    continue;

                var definition = ParseDefinition(element);

                // Unknown element names give null and are skipped. A definition with no Id
                // attribute has a null Id, which makes ContainsKey throw ArgumentNullException.
                if (definition != null && !result.ContainsKey(definition.Id))
                {
                    result.Add(definition.Id, new DefinitionEntry
                    {
                        Definition = definition,
                        Moniker = definitionFile
                    });
                }
            }

            return result;
        }

        private ILibraryDefinition ParseDefinition(XElement element)
        {
            ILibraryDefinition definition = null;

            // Chooses by local name, so a namespace prefix on the element does not stop it from
            // matching.
            if (element.Name.LocalName == Const.LogicalDeviceElementName)
                definition = new LibraryLogicalDeviceDefinition(this, element);
            else if (element.Name.LocalName == Const.LogicalElementElementName)
                definition = new LibraryLogicalElementDefinition(this, element);

            return definition;
        }
    }
}
