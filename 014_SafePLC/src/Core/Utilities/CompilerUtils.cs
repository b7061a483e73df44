/*
 * Builds an XML description of structure layouts: a File root with a Version attribute and a
 * StructureDefinitions element holding one element per TOC item whose StructName matches a
 * structure definition. Each structure's property keys are grouped by their second dot-separated
 * segment. Two-segment keys become field elements directly under the structure, and longer keys
 * become nested struct elements that are reused or created through a per-group list of built
 * structs. The static _prevDepth is shared by all calls and is reset at the start of each build.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using SafePLC.Core.Configuration;
using SafePLC.Common;

namespace SafePLC.Core.Utilities
{
    internal static class CompilerUtils
    {
        private const int _version = 1;

        private const string _rootElementName = "File";
        private const string _structureDefinitionsElementName = "StructureDefinitions";
        private const string _versionAttributeName = "Version";
        private const string _structAttributeName = "Struct";
        private const string _classIdAttributeName = "ClassId";
        private const string _typeAttributeName = "Type";
        private const string _sizeAttributeName = "ByteSize";
        private const string _offsetAttributeName = "Offset";
        private const string _arrayIndexAttributeName = "ArrayIndex";

        /// <summary>
        /// Path length of the last nested struct element created; when a shorter path follows,
        /// deeper cached structs are dropped. Null means nothing has been created yet in the
        /// current build.
        /// </summary>
        private static int? _prevDepth = null;

        /// <summary>
        /// Creates all XML file data from the given structure definitions.
        /// </summary>
        /// <param name="xmlDoc">The XML document to add the sections of data.</param>
        /// <param name="structDefs">The structure definitions read in from the project's memory file.</param>
        /// <param name="tocElems">IO items stored in the TOC.</param>
        public static void CreateXmlStructure(XmlDocument xmlDoc, Dictionary<string, Dictionary<string, CfgProperty2>> structDefs, List<TocElementItem> tocElems, Dictionary<string, string> structTypes)
        {
            _prevDepth = null;
            XmlElement rootElem = xmlDoc.CreateElement(_rootElementName);
            rootElem.SetAttribute(_versionAttributeName, _version.ToString());

            XmlElement structDefsElem = xmlDoc.CreateElement(_structureDefinitionsElementName);

            foreach (KeyValuePair<string, Dictionary<string, CfgProperty2>> struEntry in structDefs)
            {
                // A structure with no matching TOC item produces no element, and one matched by
                // several TOC items is emitted once per item, each with that item's ClassId.
                IEnumerable<TocElementItem> tocStruct = tocElems.Where(r => r.StructName == struEntry.Key);
                if (tocStruct != null)
                {
                    foreach (TocElementItem tocElem in tocStruct)
                    {
                        // Uses the mapped type name when the key is in structTypes; otherwise null
                        // lets CreateStructElement fall back to the key itself for the Struct
                        // attribute.
                        var structType = structTypes.TryGetValue(struEntry.Key, out string structTypeValue) ? structTypeValue : null;
                        structDefsElem.AppendChild(CreateStructElement(xmlDoc, struEntry, tocElem.ClassId, structType, structTypes));
                    }
                }

            }


            rootElem.AppendChild(structDefsElem);
            // The root is appended last, after all definitions are built; since an XmlDocument
            // holds only one document element, xmlDoc must not already have a root.
            xmlDoc.AppendChild(rootElem);
        }

        /// <summary>
        /// Creates the elements for the given structure entry.
        /// </summary>
        private static XmlElement CreateStructElement(XmlDocument xmlDoc, KeyValuePair<string, Dictionary<string, CfgProperty2>> struEntry, ushort? classId, string name, Dictionary<string, string> structTypes)
        {
            XmlElement structElem = xmlDoc.CreateElement(struEntry.Key);
            structElem.SetAttribute(_structAttributeName, name ?? struEntry.Key);
            if(classId.HasValue)
            {
                // Written as four uppercase hex digits, so a ClassId of 26 becomes 0x001A.
                structElem.SetAttribute(_classIdAttributeName, string.Format("0x{0:X4}", classId.Value));
            }

            List<(string, KeyValuePair<string, CfgProperty2>)> structProps = new List<(string, KeyValuePair<string, CfgProperty2>)>();
            foreach (KeyValuePair<string, CfgProperty2> prop in struEntry.Value)
            {
                List<string> propPaths = prop.Key.ToPaths();

                //Get rid of data type
                propPaths.Remove(propPaths.First());
                string propPathWithoutClassInstance = propPaths.Any() ? string.Join(".", propPaths) : string.Empty;

                structProps.Add((propPathWithoutClassInstance, prop));
            }

            // The whole property dictionary of this structure is laid out under structElem.
            CreateElements(xmlDoc, structElem, struEntry.Value, structTypes);

            return structElem;
        }

        /// <summary>
        /// Creates all elements for the given parent element.
        /// </summary>
        private static void CreateElements(XmlDocument xmlDoc, XmlElement parentElem, Dictionary<string, CfgProperty2> props, Dictionary<string, string> structTypes)
        {
            // Keys are grouped by their second segment, so "T.Motor.Speed" and "T.Motor.Dir" land
            // in one group; GroupBy keeps the order in which groups first appear and the key order
            // within each.
            IEnumerable<IGrouping<string, KeyValuePair<string, CfgProperty2>>> groupedByPerf = props.GroupBy(f => f.Key, new PerformanceGrouper());

            foreach (IGrouping<string, KeyValuePair<string, CfgProperty2>> propsGroup in groupedByPerf)
            {
                // Each group starts with an empty list of built structs, so nested elements are
                // only reused within one top-level member.
                List<(List<string>, XmlElement)> parentStructs = new List<(List<string>, XmlElement)>();
                
                foreach (KeyValuePair<string, CfgProperty2> prop in propsGroup)
                {
                    List<string> paths = prop.Key.ToPaths();
                    // A two-segment key is a plain field: the first segment is dropped and the
                    // second names the field, placed directly under the structure element.
                    if (paths.Count == 2)
                    {
                        paths.Remove(paths.First());
                        CreateFieldElement(xmlDoc, prop.Value, parentElem, paths.ElementAt(0));
                    }
                    else
                    {
                        // Longer keys build nested structs first; keys with one or no segment
                        // reach CreateElement but create nothing there.
                        CreateElement(xmlDoc, parentStructs, prop.Value, parentElem, paths, structTypes);
                    }
                }
            }
        }

        /// <summary>
        /// Creates an element for the given property.
        /// </summary>
        private static XmlElement CreateFieldElement(XmlDocument xmlDoc, CfgProperty2 prop, XmlElement parent, string path)
        {
            (string pathName, ushort? arrayIndex, string dataType, int byteSize, int byteOffset) = prop.ToPropData(path);
            XmlElement propElem = xmlDoc.CreateElement(pathName);
            
            if (arrayIndex.HasValue)
            {
                propElem.SetAttribute(_arrayIndexAttributeName, arrayIndex.ToString());
            }

            // The data type is written upper-cased, and size and offset as decimal integers.
            propElem.SetAttribute(_typeAttributeName, dataType.ToUpper());
            propElem.SetAttribute(_sizeAttributeName, byteSize.ToString());
            propElem.SetAttribute(_offsetAttributeName, byteOffset.ToString());

            parent.AppendChild(propElem);

            return propElem;
        }

        /// <summary>
        /// Initial creation of element; each child struct will go through here.
        /// </summary>
        private static void CreateElement(XmlDocument xmlDoc, List<(List<string>, XmlElement)> parentStructs, CfgProperty2 prop, XmlElement parent, List<string> paths, Dictionary<string, string> structTypes)
        {
            XmlElement closestParseParentElement = null;

            // For paths [T, A, B, C] the loop runs for i = 1 and 2: struct paths are [A] then [A,
            // B], skipping the leading type segment, while type lookup keys are [T, A] then [T, A,
            // B]; the last segment C becomes the field. Fewer than three segments leave the loop
            // empty and nothing is created.
            for (int i = 1; i < paths.Count - 1; i++)
            {
                List<string> currentParentStructPaths = paths.Skip(1).Take(paths.Count - 1).Take(i).ToList();
                List<string> currentTypeStructPaths = paths.Take(paths.Count - 1).Take(i + 1).ToList();

                // The most recently added struct is checked first; otherwise the whole list is
                // searched, where SingleOrDefault throws if two entries share the path and yields
                // a default tuple with a null element if none matches.
                XmlElement structElem = parentStructs.Any() && parentStructs.Last().Item1.SequenceEqual(currentParentStructPaths) ? parentStructs.Last().Item2 : null;
                if (structElem == null)
                {
                    structElem = parentStructs.SingleOrDefault(s => s.Item1.SequenceEqual(currentParentStructPaths)).Item2;
                }

                if(structElem == null)
                {
                    // A new struct hangs under the struct found or created at the previous level,
                    // or under the structure element at the first level.
                    XmlElement parentElem = closestParseParentElement ?? parent;
                    string structType = currentTypeStructPaths.ToTypeNameKey(structTypes);
                    closestParseParentElement = CreateStructElement(xmlDoc, parentStructs, parentElem, prop, currentParentStructPaths, currentParentStructPaths.Last(), structType);
                }

                // Whichever element exists at this level becomes the parent for the next level
                // and, after the loop, for the field.
                closestParseParentElement = structElem ?? closestParseParentElement;
            }

            if(closestParseParentElement != null)
            {
                CreateFieldElement(xmlDoc, prop, closestParseParentElement, paths.Last());
            }
        }

        /// <summary>
        /// Creates an element for the given struct. 
        /// <para>This element will have the array index saved if it exists.
        /// If not, the array index will be recalculated for each item based on the order.</para>
        /// </summary>
        private static XmlElement CreateStructElement(XmlDocument xmlDoc, List<(List<string>, XmlElement)> parentStructs, XmlElement parent, CfgProperty2 prop, List<string> paths, string structName, string structType)
        {
            (string name, ushort? arrayIndex) = structName.ToArrayIndex();

            XmlElement structElem = xmlDoc.CreateElement(name);

            // Example: after creating [A], [A, B] and [A, B, C], a new path [D] has length 1 < 3,
            // so entries longer than one segment are removed and [A] stays cached alongside [D].
            if(_prevDepth != null && paths.Count < _prevDepth)
            {
                parentStructs.RemoveAll(f => f.Item1.Count > paths.Count);
            }

            _prevDepth = paths.Count;

            //Add struct to the list
            parentStructs.Add((paths, structElem));

            if(arrayIndex.HasValue)
            {
                structElem.SetAttribute(_arrayIndexAttributeName, arrayIndex.ToString());
            }

            // Falls back to the element name when no type name was found.
            structElem.SetAttribute(_structAttributeName, string.IsNullOrEmpty(structType) ? name : structType);

            parent.AppendChild(structElem);

            return structElem;
        }

        private class PerformanceGrouper : IEqualityComparer<string>
        {
            public bool Equals(string x, string y)
            {
                // Keys must contain at least one dot; without one, Split returns a single item and
                // indexing [1] throws IndexOutOfRangeException.
                return x.Split('.')[1] == y.Split('.')[1];
            }

            public int GetHashCode(string obj)
            {
                // Hashes the same segment Equals compares, keeping both consistent for GroupBy.
                return obj.Split('.')[1].GetHashCode();
            }
        }
    }
}
