/*
 * Builds the TOC structure XML for the compiler and checks PMT metadata before reporting the
 * results. Structure definitions, TOC element items and struct type names are merged from every
 * ConfigurationMappingToc across all configuration managers. The resulting XML is registered as a
 * project document and, depending on the host and a user setting, saved next to the project file.
 * String helpers split dotted member paths and strip or parse "[n]" array indexes, so paths can be
 * matched against the struct type dictionary. The validation methods gather property errors, group
 * them by owner and then by property, and write them into an InlineCompilerResult. That result is
 * either shown directly or copied into a logger.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows.Documents;
using System.Xml;
using SafePLC.Common.Logger.Interfaces;
using SafePLC.Core.Compiler;
using SafePLC.Core.Configuration;
using SafePLC.Core.Interfaces;
using SafePLC.Core.Utilities.TreeViewHelpers;
using SafePLC.MVVM.Model;
using SafePLC.MVVM.Model.TreeViewScheme;
using SafePLC.MVVM.ViewModel.Document;
using SafePLC.MVVM.ViewModel.Document.Base;
using SafePLC.Providers;
using LocalizationMgr = SafePLC.Core.LocalizationMgr;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace SafePLC.Core.Utilities
{
    static class CompilerExtensions
    {
        /// <summary>
        /// Every exception is caught and discarded, so the caller never sees a failure. Any step
        /// that finished before the failure stays done, such as a document that was already added.
        /// </summary>
        public static void CreateTocStructureFile(this IEnumerable<ConfigurationMgr> configurationManagers, string projectFilePath)
        {
            try
            {
                var uniqueStructures = configurationManagers.SelectMany(d => d.MapConfigurations.Values).OfType<ConfigurationMappingToc>().Select(f => f.StructureDefinitions).ToList();
                var uniqueElementTocItems = configurationManagers.SelectMany(d => d.MapConfigurations.Values).OfType<ConfigurationMappingToc>().Select(f => f.TocElementItems).ToList();
                // Merges the StructureTypes dictionaries of all managers. For a duplicate key, the
                // first manager's value wins, because ToLookup keeps the source order and First
                // takes the earliest. Example: A has {"S":"T1"} and B has {"S":"T2"}, so the
                // result is {"S":"T1"}.
                var structTypes = configurationManagers.Select(d => d.StructureTypes).SelectMany(dict => dict)
                    .ToLookup(pair => pair.Key, pair => pair.Value)
                    .ToDictionary(group => group.Key, group => group.First());
                // The list holds one dictionary per TOC mapping, so it is empty only when no
                // ConfigurationMappingToc exists. In that case nothing is generated, added or
                // saved.
                if (!uniqueStructures.Any()) return;

                var xmlDoc = CreateTocStructureXmlDocument(uniqueStructures, uniqueElementTocItems, structTypes);

                // The document is registered under the fixed name StructureDefinition.xml, from
                // its OuterXml encoded with Encoding.Default.
                var bytes = System.Text.Encoding.Default.GetBytes(xmlDoc.OuterXml);
                SafePlcApi.Current.MainVM.DocVM.ModelAsDocumentM.AddDocument("StructureDefinition.xml", bytes);

                SaveTocStructureFile(xmlDoc, projectFilePath);
            }
            catch (Exception)
            {
                // ignored
            }
        }
        /// <summary>
        /// Splits a single array index off the name through ToArrayIndex. Example: "Val[3]" gives
        /// ("Val", 3, TypeString, Size, Offset), and "Val" gives ("Val", null, ...).
        /// </summary>
        public static ( string name ,ushort? index, string type, int size, int offset ) ToPropData(this CfgProperty2 cfgProp, string name)
        {
            var (nameWithoutIndex, index) = name.ToArrayIndex();
            return (nameWithoutIndex, index, cfgProp.TypeString, cfgProp.Size, cfgProp.Offset);
        }
        /// <summary>
        /// Returns the text before the last occurrence of ch, without ch itself. The post-decrement
        /// means the first index checked is Length-2, so a trailing ch is never matched. Example:
        /// "a.b.c" with '.' gives "a.b", "abc." gives "abc." unchanged, and a match at index 0
        /// gives "". Strings shorter than 2 characters come back as they are.
        /// </summary>
        public static string TrimEndToChar(this string str, char ch)
        {
            if (str.Length < 2) return str;
            var index = str.Length - 1;
            while (index-- > 0)
            {
                if (str[index] == ch)
                    return str.Substring(0, index);
            }
            return str;
        }
        /// <summary>
        /// Brackets stay in the segments. Example: "A.B[2].C" gives ["A", "B[2]", "C"].
        /// </summary>
        public static List<string> ToPaths(this string path)
        {
            return path.Split('.').ToList();
        }
        /// <summary>
        /// Parses the index only when exactly one "[digits]" group is present. Example: "Arr[12]"
        /// gives ("Arr", 12), while "M[1][2]" comes back unchanged with a null index. ushort.Parse
        /// throws OverflowException for values above 65535.
        /// </summary>
        public static ( string name, ushort? index) ToArrayIndex(this string name)
        {
            var regex = new Regex(@"\[[0-9]+\]");
            var matchCollection = regex.Matches(name);
            ushort? index = null;
            if (matchCollection.Count == 1)
            {
                index = ushort.Parse(matchCollection[0].Value.Replace("[", string.Empty).Replace("]", string.Empty));
                name = name.Replace(matchCollection[0].Value, string.Empty);
            }

            return (name, index);
        }
        /// <summary>
        /// Removes every bracketed numeric group wherever it appears. Example: "A[1].B[2]" becomes
        /// "A.B".
        /// </summary>
        public static string RemoveIndexes(this string input)
        {
            var regex = new Regex(@"\[[0-9]+\]");
            var indexes = regex.Matches(input).Cast<Match>().Select(m => m.Value).ToArray();

            foreach (var index in indexes)
            {
                input = input.Replace(index, string.Empty);
            }

            return input;
        }
        /// <summary>
        /// A single segment is looked up exactly as given, with no index stripping. Longer paths
        /// are joined with '.' and stripped of indexes first. Example: ["Axis[0]", "Pos"] looks up
        /// "Axis.Pos", but ["Arr[1]"] looks up "Arr[1]". Returns null when the key is missing.
        /// </summary>
        public static string ToTypeNameKey(this List<string> paths, Dictionary<string, string> structTypes)
        {
            var newPaths = new List<string>(paths);
            if (newPaths.Count == 1)
            {
                if (!structTypes.TryGetValue(newPaths.ElementAt(0), out var name))
                    return null;

                return name;
            }

            var inputName = string.Join(".", newPaths);
            inputName = inputName.RemoveIndexes();
            if (!structTypes.TryGetValue(inputName, out var typeName))
                return null;

            return typeName;
        }
        /// <summary>
        /// Frames the per-master reports with a localized heading and blank lines. Each master's
        /// block comes from ValidatePmtMetadataForMaster.
        /// </summary>
        public static void ValidatePmtMetadata(this IEnumerable<LogicalDeviceVM> realMasterDevicesVM, InlineCompilerResult inlineCompiler)
        {
            inlineCompiler.AddLine(LocalizationMgr.GetString("IDS_Pmt_Metadata_Validation", true));
            inlineCompiler.AddLine("");
            foreach (var item in realMasterDevicesVM)
            {
                ValidatePmtMetadataForMaster(item, inlineCompiler);
            }
            inlineCompiler.AddLine("");
        }
        /// <summary>
        /// Looks only at properties that already report HasErrors, with no fresh input validation.
        /// The report is built in a throwaway InlineCompilerResult without SafePLC-context line
        /// breaks. Only the text of ErrorRun and Run inlines is copied to the logger, and other
        /// inline kinds are skipped. Returns true when no error was found.
        /// </summary>
        public static bool ValidatePmtMetadata(this IEnumerable<ITreeViewHierarchyPropertyGroup> groups, ILogger compilationLogger, string masterName)
        {
            compilationLogger.LogInfo(LocalizationMgr.GetString("IDS_Pmt_Metadata_Validation", true));
            compilationLogger.LogRaw("\r\n");
            var propertiesErrors = new List<(string error, ITreeViewBaseProperty treeViewProperty, IIdentifiable owner)>();
            foreach (var group in groups)
            {
                foreach(var item in group.Properties.OfType<INotifyDataErrorInfo>().Where(d => d.HasErrors))
                    propertiesErrors.AddRange(group.Owner.GetNotifyDataErrors(item as ITreeViewBaseProperty));
            }
            var inlineCompiler = new InlineCompilerResult();
            inlineCompiler.Initialize(null);
            PrintPmtDataErrors(masterName, propertiesErrors, inlineCompiler, false);
            foreach (var inline in inlineCompiler.Inlines)
            {
                if (inline is ErrorRun errInline && !string.IsNullOrEmpty(errInline.Text))
                    compilationLogger.LogRaw(errInline.Text);
                else if (inline is Run runInline && !string.IsNullOrEmpty(runInline.Text))
                    compilationLogger.LogRaw(runInline.Text);
            }

            var anyErrors = propertiesErrors.Any();
            return !anyErrors;
        }
        /// <summary>
        /// Union is re-applied for each mapping and the result rebuilt, so the first item seen for
        /// each comparer key is kept and later equal ones are dropped.
        /// </summary>
        static XmlDocument CreateTocStructureXmlDocument(List<Dictionary<string, Dictionary<string, CfgProperty2>>> mappingsStructureDefinitions, List<List<TocElementItem>> tocElementItems, Dictionary<string, string> structTypes)
        {
            var uniqueStructures = new Dictionary<string, Dictionary<string, CfgProperty2>>();
            var uniqueElementTocItems = new List<TocElementItem>();
            foreach (var mapping in mappingsStructureDefinitions)
            {
                //Take only unique structures
                uniqueStructures = uniqueStructures.Union(mapping, new StructDefinitionComparer()).ToDictionary(e => e.Key, e => e.Value);
            }

            foreach (var mapping in tocElementItems)
            {
                //Take only unique TOC element items
                uniqueElementTocItems = uniqueElementTocItems.Union(mapping, new TocElemComparerComparer()).ToList();
            }

            var xmlDoc = new XmlDocument();
            CompilerUtils.CreateXmlStructure(xmlDoc, uniqueStructures, uniqueElementTocItems, structTypes);
            return xmlDoc;

        }
        /// <summary>
        /// The file takes the project's directory and name with a ".xml" extension, so
        /// "dir/proj.ext" becomes "dir/proj.xml". Outside a GUI host it is always written; inside
        /// one, only when IsGenerateTocStructureFile is set. A null path or document writes
        /// nothing.
        /// </summary>
        static void SaveTocStructureFile(XmlDocument xmlDoc, string projectFilePath)
        {
            if (projectFilePath is null || xmlDoc is null) return;

            var xmlFilePath = Path.Combine(Path.GetDirectoryName(projectFilePath), Path.GetFileNameWithoutExtension(projectFilePath) + ".xml");

            if (!ProviderHelper.IsGuiApplication || SafePlcApi.Current.UserSettings.IsGenerateTocStructureFile)
                xmlDoc.Save(xmlFilePath);
        }
        /// <summary>
        /// Checks every property marked IsSelectedForExport on all ElementObjectVM descendants.
        /// exportableItems is a deferred LINQ query, so each of the two loops rebuilds the
        /// descriptors. The first loop gathers errors already stored through INotifyDataErrorInfo.
        /// The second loop requires each property to be a BaseProperty, since the cast throws
        /// otherwise.
        /// </summary>
        static void ValidatePmtMetadataForMaster(LogicalDeviceVM master, InlineCompilerResult inlineCompiler)
        {
            var exportableItems = master.GetAllDescendantsAs<ElementObjectVM>().
                Select(c => new { ExportableProperties = c.GetDynamicPropertyDescriptors().Select(f => f.TreeViewBaseProperty).Where(d => d.IsSelectedForExport).
                Select(d => new { Value = d, Owner = c }) }).
                Where(s => s.ExportableProperties.Any()).SelectMany(s => s.ExportableProperties);
            var propertiesErrors = new List<(string error, ITreeViewBaseProperty treeViewProperty, IIdentifiable owner)>();
            foreach (var item in exportableItems)
            {
                propertiesErrors.AddRange(item.Owner.GetNotifyDataErrors(item.Value));
            }
            foreach (var item in exportableItems)
            {
                var propOwner = new PropertyToEvaluate(item.Owner, item.Value.Id);
                var notify = (BaseProperty)item.Value;
                // ReSharper disable once PossibleInvalidOperationException
                if (notify.ValueValidationCache == false)
                {
                    propertiesErrors.Add((notify.ValidationResultCache, item.Value, item.Owner));
                    continue;
                }
                notify.InputValidation(notify.Value, out var val, propOwner);
                if (!string.IsNullOrEmpty(val))
                {
                    propertiesErrors.Add((val, item.Value, item.Owner));
                }
            }
            PrintPmtDataErrors(master.BrowserName, propertiesErrors, inlineCompiler, true);
        }
        /// <summary>
        /// Writes a header with the master name, then one block per owner and inside it one block
        /// per property. Each property's errors become "Error: message" lines joined with CRLF.
        /// With isSafePlcContext, the owner name goes through a separate Add together with its Id,
        /// and extra CRLFs separate the parts. Otherwise the name is placed inside the formatted
        /// message. A closing "// ----------" line always ends the block.
        /// </summary>
        static void PrintPmtDataErrors(string masterName, IEnumerable<(string error, ITreeViewBaseProperty treeViewProperty, IIdentifiable owner)> propertiesErrors, InlineCompilerResult inlineCompiler, bool isSafePlcContext)
        {
            var propertiesOwners = propertiesErrors.GroupBy(d => d.owner);
            inlineCompiler.AddLine("// ----------" + LocalizationMgr.GetString("IDS_Master", true) + ": " + masterName + " ----------");
            if (isSafePlcContext)
            {
                inlineCompiler.Add("\r\n");
            }

            if (propertiesErrors.Any())
            {
                foreach (var item in propertiesOwners)
                {
                    // ReSharper disable once ReplaceWithSingleCallToAny
                    if (item.Select(y => y).Count() != 0)
                    {                        
                        var name = item?.Key?.Name;
                        object commend = item?.Key?.Id;
                        if (isSafePlcContext)
                        {
                            inlineCompiler.AddError("// " + string.Format(LocalizationMgr.GetString("IDS_Error_Errors_In_Element", true), "") + " ");
                            inlineCompiler.Add(name, commend);
                        }
                        else
                        {
                            inlineCompiler.AddError("// " + string.Format(LocalizationMgr.GetString("IDS_Error_Errors_In_Element", true), " " + name) + " ");
                        }
                        if (isSafePlcContext)
                        {
                            inlineCompiler.Add("\r\n");
                        }
                        var propertyErrors = item.Select(y => y).GroupBy(d => d.treeViewProperty);
                        foreach (var property in propertyErrors)
                        {
                            var propertyName = LocalizationMgr.GetString(property.Key.DisplayName, true);
                            inlineCompiler.Add(LocalizationMgr.GetString("IDS_Pmt_Metadata_Validation_Property", true) + ": " + propertyName);
                            if (isSafePlcContext)
                            {
                                inlineCompiler.Add("\r\n");
                            }

                            var errors = string.Join("\r\n", property.Select(g => g).Select(d => LocalizationMgr.GetString("IDS_Error", true) + ": " + d.error));
                            inlineCompiler.Add(errors);
                            if (isSafePlcContext)
                            {
                                inlineCompiler.Add("\r\n");
                            }
                        }
                        inlineCompiler.Add("\r\n");
                    }
                }
            }
            else
            {
                inlineCompiler.AddLine(LocalizationMgr.GetString("IDS_Pmt_Metadata_Validation_No_Errors", true) + ".");
            }
            inlineCompiler.AddLine("// ----------");
        }
        /// <summary>
        /// Lazily yields one tuple per ValidationResult. Errors are read only for public properties
        /// of the property object that carry a ValidationAttribute, so errors stored under other
        /// names are not reported. A property that does not implement INotifyDataErrorInfo yields
        /// nothing, and a null error list is skipped. The foreach casts each entry to
        /// ValidationResult, which throws if an entry has another type.
        /// </summary>
        static IEnumerable<(string error, ITreeViewBaseProperty treeViewProperty, IIdentifiable owner)> GetNotifyDataErrors(this IIdentifiable owner, ITreeViewBaseProperty treeViewProperty)
        {
            if (treeViewProperty is INotifyDataErrorInfo errorInfo)
            {
                var valinfo = treeViewProperty.GetType().GetProperties().Where(p => p.GetCustomAttributes<ValidationAttribute>().Any());
                foreach (var item in valinfo)
                {
                    var errors = errorInfo.GetErrors(item.Name);
                    if (errors == null) continue;
                    foreach (ValidationResult error in errors)
                    {
                        yield return (error: error.ErrorMessage, treeViewProperty, owner);
                    }
                }
            }
        }
        /// <summary>
        /// Two items are equal when both StructName and ClassId match. The XOR hash uses the same
        /// two fields, which keeps it consistent with Equals.
        /// </summary>
        class TocElemComparerComparer : IEqualityComparer<TocElementItem>
        {
            public bool Equals(TocElementItem x, TocElementItem y)
            {
                return x.StructName == y.StructName && x.ClassId == y.ClassId;
            }

            public int GetHashCode(TocElementItem obj)
            {
                return obj.ClassId.GetHashCode() ^ obj.StructName.GetHashCode();
            }

        }
        class StructDefinitionComparer : IEqualityComparer<KeyValuePair<string, Dictionary<string, CfgProperty2>>>
        {
            //Only consider keys to be unique
            public bool Equals(KeyValuePair<string, Dictionary<string, CfgProperty2>> x, KeyValuePair<string, Dictionary<string, CfgProperty2>> y)
                                    => x.Key == y.Key;

            /// <summary>
            /// Because equality uses the key alone, Union keeps the first dictionary seen for each
            /// struct name, even when a later one has different members.
            /// </summary>
            public int GetHashCode(KeyValuePair<string, Dictionary<string, CfgProperty2>> obj) => obj.Key.GetHashCode();
        }
    }
}
