/*
 * Exposes the logical element definitions referenced inside a parent XML element as a collection.
 * Each section element named by the structure info holds child elements whose identifier attribute
 * names a definition. These are resolved through the definition provider on first read and cached.
 * Reading registers the parent id in each resolved definition's ParentReferences. Remove undoes
 * that while deleting the referencing XML and saving the parent through UpdateDefinition. Adding
 * is not supported.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using SafePLC.LibraryProvider.Model.Definitions.Interfaces;

namespace SafePLC.LibraryProvider.Model.Definitions
{
    internal class DefinitionCollection : ICollection<ILibraryLogicalElementDefinition>
    {
        private readonly ILibraryDefinitionProvider _definitionProvider;
        private readonly DefinitionStructureInfo _structureInfo;
        private readonly XElement _parentElement;

        /// <summary>
        /// Null until the first read. After that it is the cached list that Count, enumeration,
        /// Contains and Remove all work on.
        /// </summary>
        private IList<ILibraryLogicalElementDefinition> _definitions;

        public DefinitionCollection(ILibraryDefinitionProvider definitionProvider, DefinitionStructureInfo structureInfo, XElement parentElement)
        {
            _definitionProvider = definitionProvider;
            _structureInfo = structureInfo;
            _parentElement = parentElement;
        }

        public int Count => GetDefinitions().Count;
        public bool IsReadOnly => false;

        public IEnumerator<ILibraryLogicalElementDefinition> GetEnumerator()
        {
            return GetDefinitions().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public void Add(ILibraryLogicalElementDefinition item)
        {
            throw new System.NotSupportedException();
        }

        public void Clear()
        {
            // A copy is iterated because Remove takes each item out of the cached list, and the
            // parent XML is saved once per removed definition.
            foreach (var definition in GetDefinitions().ToList())
            {
                Remove(definition);
            }
            _definitions.Clear();
        }

        public bool Contains(ILibraryLogicalElementDefinition item)
        {
            return GetDefinitions().Contains(item);
        }

        public void CopyTo(ILibraryLogicalElementDefinition[] array, int arrayIndex)
        {
            var index = arrayIndex;
            // Writes items in enumeration order starting at arrayIndex, so three definitions with
            // arrayIndex 2 fill slots 2, 3 and 4.
            foreach (var definition in this)
            {
                array[index] = definition;
                index++;
            }
        }

        public bool Remove(ILibraryLogicalElementDefinition item)
        {
            if (item == null)
            {
                return false;
            }
            var removed = false;
            // Only the first child with a matching id is removed in each section, so an id listed
            // twice in one section leaves one reference behind.
            foreach (var section in _parentElement.Elements(_structureInfo.SectionName))
            {
                var element = section.Elements().FirstOrDefault(x =>
                                        {
                                            var id = (string)x.Attribute(_structureInfo.IdentifierName);
                                            return id == item.Id;
                                        });
                if (element != null)
                {
                    element.Remove();
                    removed = true;
                }
            }
            // Saves the parent even if nothing matched, and returns whether any element was removed.
            _definitionProvider.UpdateDefinition(_structureInfo.ParentDefinitionId, _parentElement);
            // The item is also taken out of the cached list, so enumeration no longer returns it.
            _definitions?.Remove(item);
            item.ParentReferences.Remove(_structureInfo.ParentDefinitionId);
            return removed;
        }

        private IList<ILibraryLogicalElementDefinition> GetDefinitions()
        {
            if (_definitions != null)
            {
                return _definitions;
            }
            // Ids are read in document order across all sections, and a child without the
            // identifier attribute yields a null id.
            var ids = _parentElement.Elements(_structureInfo.SectionName)
                                    .SelectMany(x => x.Elements())
                                    .Select(x => (string)x.Attribute(_structureInfo.IdentifierName));
            // Ids the provider cannot resolve are dropped, so Count can be smaller than the number
            // of child elements.
            _definitions = ids.Select(x => _definitionProvider.GetDefinition<ILibraryLogicalElementDefinition>(x))
                              .Where(x => x != null)
                              .ToList();
            // Registration happens only on this first load, and later reads return the cache
            // without touching ParentReferences again.
            foreach (var definition in _definitions)
            {
                definition.ParentReferences.Add(_structureInfo.ParentDefinitionId);
            }
            return _definitions;
        }
    }
}
