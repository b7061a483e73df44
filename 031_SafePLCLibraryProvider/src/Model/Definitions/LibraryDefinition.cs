/*
 * Base for definitions backed by one XML element. Id, Version and DisplayName are read straight
 * from the element's attributes, and a missing attribute gives null. Setting DisplayName changes
 * the element and then has the provider rewrite the whole file. Remove hands the Id to the
 * provider. An empty placeholder definition serves nodes with no definition.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using SafePLC.LibraryProvider.Model.Definitions.Interfaces;

namespace SafePLC.LibraryProvider.Model.Definitions
{
    internal abstract class LibraryDefinition : ILibraryDefinition
    {
        private static class Const
        {
            public const string IdAttribute = "Id";
            public const string DisplayNameAttribute = "DisplayName";
            public const string VersionAttribute = "Version";
        }

        /// <summary>
        /// Placeholder for nodes without a definition: its Id and Version are empty strings and its
        /// Remove does nothing.
        /// </summary>
        private class EmptyLibraryDefinition : ILibraryDefinition
        {
            public string Id => string.Empty;

            public string Version => string.Empty;

            public string DisplayName { get; set; }

            /// <summary>
            /// A new list is returned on every read, so it always looks empty and additions are
            /// lost.
            /// </summary>
            public ICollection<string> ParentReferences => new List<string>();

            public void Remove()
            {
                // placeholder object diesnt do anything
            }
        }

        static LibraryDefinition()
        {
            Empty = new EmptyLibraryDefinition();
        }

        protected LibraryDefinition(DefinitionProvider definitionProvider, XElement element)
        {
            DefinitionProvider = definitionProvider;
            Element = element;
            // Starts empty. Only code outside this class fills it.
            ParentReferences = new List<string>();
        }

        protected DefinitionProvider DefinitionProvider { get; }

        protected XElement Element { get; }

        public static ILibraryDefinition Empty { get; }

        /// <summary>
        /// Reads from the live element on each call, so an edit to the element shows up at once.
        /// </summary>
        public string Id => (string)Element.Attribute(Const.IdAttribute);

        public string Version => (string)Element.Attribute(Const.VersionAttribute);

        public string DisplayName
        {
            get => (string)Element.Attribute(Const.DisplayNameAttribute);
            // The attribute is set first so the provider saves the element with the new name.
            // Setting null removes the attribute. This replaces this definition's entry in the
            // provider with a new object.
            set
            {
                Element.SetAttributeValue(Const.DisplayNameAttribute, value);
                DefinitionProvider.UpdateDefinition(Id, Element);
            }
        }
            
        public ICollection<string> ParentReferences { get; }

        /// <summary>
        /// Deletes the folder that holds this definition's file. The provider's entry for the Id is
        /// not touched here.
        /// </summary>
        public void Remove()
        {
            DefinitionProvider.RemoveDefinition(Id);
        }
    }
}
