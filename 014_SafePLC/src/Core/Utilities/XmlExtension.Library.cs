using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using SafePLC.MVVM.Model;

namespace SafePLC.Core.Utilities
{
    /// <summary>
    /// Reads the library object files (def_*.xml). A file holds a Root element (with the library
    /// Version) and in it one library object. The element of an object is named after its class
    /// without the "Library" prefix (Folder, LogicalDevice, LogicalElement, VisualItem ...); its
    /// attributes set the properties of the same names (text, numbers, booleans, enumerations;
    /// lists, of enumerations too, separated by commas). Its children are object elements, Include File="..." (the object
    /// of another file, the path relative to this file) or Include Id="..." (an object of the
    /// library, joined once the whole library is read). The rest of an element, its Properties
    /// (elements named after the property classes: PropertyString, PropertyInt ..., with their
    /// functions such as DefaultValue), its canvas Children and its Configurations, is read on
    /// first use (ParseElementRest).
    /// </summary>
    internal static partial class XmlExtension
    {
        private const string RootElementName = "Root";
        private const string LibraryPrefix = "Library";

        private static readonly string[] LibraryNamespaces = { "SafePLC.MVVM.Model", "SafePLC.MVVM.Model.Library.LibraryObjects" };

        /// <summary>
        /// The folder that profiles without a parent of their own are put into (the library object
        /// marked ProfilesParent="True").
        /// </summary>
        public static LibraryObject ProfilesParent { get; private set; }

        public static LibraryObject GetLibraryObjectFromXml(string rootPath, string relPath, LibraryObject parent,
            ref Dictionary<string, LibraryObject> dict, ref string error)
        {
            XElement root = LoadXmlWithVersionCheck(rootPath, relPath, ref error, RootElementName);
            if (root == null)
                return null;
            return GetLibraryObjectFromRootXElement(root, rootPath, relPath, parent, false, ref dict, ref error);
        }

        public static LibraryObject GetLibraryObjectFromRootXElement(XElement root, string rootPath, string relPath, LibraryObject parent,
            ref Dictionary<string, LibraryObject> dict, ref string error)
        {
            return GetLibraryObjectFromRootXElement(root, rootPath, relPath, parent, false, ref dict, ref error);
        }

        /// <summary>
        /// Reads the object of a Root element; replace lets it take the place of a loaded object of the
        /// same id (a profile imported again).
        /// </summary>
        public static LibraryObject GetLibraryObjectFromRootXElement(XElement root, string rootPath, string relPath, LibraryObject parent,
            bool replace, ref Dictionary<string, LibraryObject> dict, ref string error)
        {
            XElement objectElement = root.Elements().FirstOrDefault();
            if (objectElement == null)
            {
                AddError(ref error, LocalizationMgr.GetStringFormat("IDS_Error_Xml_Missing_Element", "Folder", root.Name.LocalName), relPath, true, root);
                return null;
            }
            int version;
            int.TryParse((string)root.Attribute(VersionAttribute), NumberStyles.Integer, CultureInfo.InvariantCulture, out version);
            return ParseLibraryObject(objectElement, rootPath, relPath, parent, replace, version, dict, ref error);
        }

        /// <summary>
        /// Reads the rest of a library element: its property definitions (into LibraryElementData) and
        /// its default properties (into ElementData). Returns the element, or null when its file or
        /// its element cannot be read. Ids of objects the rest includes are added to includeIds.
        /// </summary>
        public static LibraryElement ParseElementRest(string rootPath, string relPath, LibraryElement element, ref string error, List<string> includeIds)
        {
            XElement root = LoadXmlWithVersionCheck(rootPath, relPath, ref error, RootElementName);
            XElement objectElement = root?.DescendantsAndSelf().FirstOrDefault(e => (string)e.Attribute("Id") == element.Id);
            if (objectElement == null)
            {
                if (root != null)
                    AddError(ref error, LocalizationMgr.GetStringFormat("IDS_Error_Xml_Missing_Element", element.Id, RootElementName), relPath, true, root);
                return null;
            }

            if (element.LibraryElementData == null)
                element.LibraryElementData = new LibraryElementData();
            if (element.ElementData == null)
                element.ElementData = new ElementData();
            // Instances find their definition by this id.
            element.ElementData.LibraryObjectId = element.Id;

            XElement properties = objectElement.Element("Properties");
            if (properties != null)
            {
                foreach (XElement propertyElement in properties.Elements())
                {
                    Type libraryType = FindLibraryType(propertyElement.Name.LocalName, typeof(LibraryBaseProperty));
                    Type propertyType = typeof(BaseProperty).Assembly.GetType(typeof(BaseProperty).Namespace + "." + propertyElement.Name.LocalName);
                    if (libraryType == null
                        || propertyType == null || !typeof(BaseProperty).IsAssignableFrom(propertyType) || propertyType.IsAbstract)
                    {
                        AddError(ref error, LocalizationMgr.GetStringFormat("IDS_Error_Xml_Unknown_Element", propertyElement.Name.LocalName), relPath, true, propertyElement);
                        continue;
                    }
                    var libraryProperty = (LibraryBaseProperty)Activator.CreateInstance(libraryType, true);
                    SetMembers(libraryProperty, propertyElement, relPath, ref error);
                    SetFunctions(libraryProperty, propertyElement, ref error);
                    if (string.IsNullOrEmpty(libraryProperty.Id) || !element.LibraryElementData.AddProperty(libraryProperty))
                    {
                        AddError(ref error, LocalizationMgr.GetStringFormat("IDS_Error_Xml_Missing_Attribute", "Id", propertyElement.Name.LocalName), relPath, true, propertyElement);
                        continue;
                    }
                    // A dialog property's data: ProvidedData Key="..." Value="..." (a property path in braces or text).
                    foreach (XElement data in propertyElement.Elements("ProvidedData"))
                        (libraryProperty as LibraryPropertyDialog)?.ProvidedDataDef.Add((string)data.Attribute("Key"), (string)data.Attribute("Value"));
                    element.ElementData.AddProperty(Utils.CreateProperty(libraryProperty, (PropertyType)Enum.Parse(typeof(PropertyType), propertyElement.Name.LocalName)));
                }
            }

            // The canvas children (Children: Child and ChildrenArray, each naming the library object it
            // creates, with its OverrideProperties) and the configuration functions (Configurations).
            XElement children = objectElement.Element("Children");
            if (children != null)
            {
                foreach (XElement childElement in children.Elements())
                {
                    Type categoryType = typeof(BaseCategory).Assembly.GetType(typeof(BaseCategory).Namespace + "." + childElement.Name.LocalName + "Category");
                    if (categoryType == null || !typeof(ChildCategory).IsAssignableFrom(categoryType))
                    {
                        AddError(ref error, LocalizationMgr.GetStringFormat("IDS_Error_Xml_Unknown_Element", childElement.Name.LocalName), relPath, true, childElement);
                        continue;
                    }
                    var category = (ChildCategory)Activator.CreateInstance(categoryType, true);
                    SetMembers(category, childElement, relPath, ref error);
                    foreach (XElement overrideElement in childElement.Elements("OverrideProperties").Elements())
                        category.OverrideProps.Add(new PropertyOverrideXmlData { PropertyId = (string)overrideElement.Attribute("Id"), NewValue = overrideElement.Value });
                    element.CanvasChildren.Add(category);
                }
            }
            var logicalElement = element as LibraryLogicalElement;
            if (logicalElement != null)
            {
                foreach (XElement configuration in objectElement.Elements("Configurations").Elements("Configuration"))
                    logicalElement.ConfigFunctions.Add(ConfigurationFunction.Parse(configuration, ref error));
            }

            foreach (XElement include in objectElement.Elements("Include"))
            {
                string id = (string)include.Attribute("Id");
                if (!string.IsNullOrEmpty(id) && includeIds != null)
                    includeIds.Add(id);
            }

            element.IsParsedPartially = false;
            return element;
        }

        private static LibraryObject ParseLibraryObject(XElement element, string rootPath, string relPath, LibraryObject parent, bool replace,
            int version, Dictionary<string, LibraryObject> dict, ref string error)
        {
            Type type = FindLibraryType(element.Name.LocalName, typeof(LibraryObject));
            if (type == null)
            {
                AddError(ref error, LocalizationMgr.GetStringFormat("IDS_Error_Xml_Unknown_Element", element.Name.LocalName), relPath, true, element);
                return null;
            }

            var libraryObject = (LibraryObject)Activator.CreateInstance(type, true);
            SetMembers(libraryObject, element, relPath, ref error);
            if (string.IsNullOrEmpty(libraryObject.Id))
            {
                AddError(ref error, LocalizationMgr.GetStringFormat("IDS_Error_Xml_Missing_Attribute", "Id", element.Name.LocalName), relPath, true, element);
                return null;
            }
            if (dict.ContainsKey(libraryObject.Id) && !replace)
            {
                AddError(ref error, LocalizationMgr.GetStringFormat("IDS_Error_Duplicate_Library_Object_Id", libraryObject.Id), relPath, true, element);
                return null;
            }

            libraryObject.Path = relPath;
            libraryObject.Version = version;
            libraryObject.Parent = parent;
            dict[libraryObject.Id] = libraryObject;
            if (parent != null)
                parent.AddChild(libraryObject);
            if (libraryObject is LibraryElement)
                libraryObject.IsParsedPartially = true;
            if ((bool?)element.Attribute("ProfilesParent") == true)
                ProfilesParent = libraryObject;

            foreach (XElement child in element.Elements())
            {
                if (child.Name.LocalName == "Include")
                {
                    string file = (string)child.Attribute("File");
                    string id = (string)child.Attribute("Id");
                    if (!string.IsNullOrEmpty(file))
                        GetLibraryObjectFromXml(rootPath, Path.Combine(Path.GetDirectoryName(relPath) ?? string.Empty, file), libraryObject, ref dict, ref error);
                    else if (!string.IsNullOrEmpty(id))
                        LibraryBaseSystem.LibraryObjectIncludes.Add(new KeyValuePair<LibraryObject, string>(libraryObject, id));
                    else
                        AddError(ref error, LocalizationMgr.GetStringFormat("IDS_Error_Xml_Missing_Attribute", "File", "Include"), relPath, true, child);
                }
                else if (FindLibraryType(child.Name.LocalName, typeof(LibraryObject)) != null)
                {
                    ParseLibraryObject(child, rootPath, relPath, libraryObject, replace, version, dict, ref error);
                }
            }
            return libraryObject;
        }

        /// <summary>
        /// Sets the public settable properties named by the element's attributes and by its child
        /// elements that hold only text. Unknown attributes are reported.
        /// </summary>
        private static void SetMembers(object target, XElement element, string relPath, ref string error)
        {
            Type type = target.GetType();
            foreach (XAttribute attribute in element.Attributes())
            {
                string name = attribute.Name.LocalName;
                if (name == "ProfilesParent" || attribute.IsNamespaceDeclaration)
                    continue;
                if (!SetMember(target, type, name, attribute.Value))
                    AddError(ref error, LocalizationMgr.GetStringFormat("IDS_Error_Xml_Unknown_Attribute", name, element.Name.LocalName), relPath, true, element);
            }
            foreach (XElement child in element.Elements().Where(e => !e.HasElements && !e.HasAttributes))
                SetMember(target, type, child.Name.LocalName, child.Value);
        }

        /// <summary>
        /// Reads the functions of a library property: a child element X sets the property XFunction
        /// (DefaultValue: DefaultValueFunction ...), parsed by the function class from its text or code.
        /// </summary>
        private static void SetFunctions(object target, XElement element, ref string error)
        {
            foreach (XElement child in element.Elements())
            {
                PropertyInfo property = target.GetType().GetProperty(child.Name.LocalName + "Function", BindingFlags.Public | BindingFlags.Instance);
                if (property == null || !typeof(BaseFunction).IsAssignableFrom(property.PropertyType) || property.GetSetMethod(true) == null)
                    continue;
                MethodInfo parse = property.PropertyType.GetMethod("Parse", BindingFlags.Public | BindingFlags.Static, null, new[] { typeof(XElement), typeof(string).MakeByRefType() }, null);
                var arguments = new object[] { child, error };
                object function = parse?.Invoke(null, arguments);
                error = (string)arguments[1];
                if (function != null)
                    property.GetSetMethod(true).Invoke(target, new[] { function });
            }
        }

        private static bool SetMember(object target, Type type, string name, string text)
        {
            PropertyInfo property = type.GetProperty(name, BindingFlags.Public | BindingFlags.Instance);
            MethodInfo setter = property?.GetSetMethod(true);
            if (setter == null)
                return false;
            object value;
            Type propertyType = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
            if (propertyType == typeof(string))
                value = text;
            else if (propertyType == typeof(string[]))
                value = text.Split(',').Select(s => s.Trim()).Where(s => s.Length > 0).ToArray();
            else if (propertyType.IsEnum)
                value = Enum.Parse(propertyType, text, true);
            else if (propertyType.IsArray && propertyType.GetElementType().IsEnum)
            {
                string[] names = text.Split(',').Select(s => s.Trim()).Where(s => s.Length > 0).ToArray();
                var array = Array.CreateInstance(propertyType.GetElementType(), names.Length);
                for (int i = 0; i < names.Length; i++)
                    array.SetValue(Enum.Parse(propertyType.GetElementType(), names[i], true), i);
                value = array;
            }
            else
            {
                TypeConverter converter = TypeDescriptor.GetConverter(propertyType);
                if (!converter.CanConvertFrom(typeof(string)))
                    return false;
                value = converter.ConvertFromInvariantString(text);
            }
            setter.Invoke(target, new[] { value });
            return true;
        }

        /// <summary>
        /// The library class of an element name ("Library" + name) in the namespaces of the library
        /// classes; null when there is none.
        /// </summary>
        private static Type FindLibraryType(string elementName, Type baseType)
        {
            foreach (string ns in LibraryNamespaces)
            {
                Type type = baseType.Assembly.GetType(ns + "." + LibraryPrefix + elementName);
                if (type != null && !type.IsAbstract && baseType.IsAssignableFrom(type)
                    && type.GetConstructor(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, Type.EmptyTypes, null) != null)
                    return type;
            }
            return null;
        }
    }
}
