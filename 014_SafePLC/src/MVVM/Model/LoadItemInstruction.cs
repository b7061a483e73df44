/*
 * Gets a configurable element and writes its configuration. Evaluate reuses a LogicalElementVM
 * stored under the Id variable, or creates one from the library object named by LibraryObjectId.
 * It then resolves property path replacements, applies property overrides and calls
 * SaveConfiguration, which is empty here and virtual for derived classes. Parsing is done by
 * ParseLoadItemInstruction on an existing instance, so a subclass can reuse it on itself. Parse
 * registers the Id and each replacement variable in inputs with null, while override and
 * replacement texts stay as text until Evaluate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SafePLC.MVVM.ViewModel.Document;
using SafePLC.Core;
using SafePLC.Core.Configuration;
using SafePLC.Core.Xml;
using System.Xml.Linq;
using SafePLC.MVVM.ViewModel.Document.Base;
using System.Windows;
using SafePLC.Core.Utilities;

namespace SafePLC.MVVM.Model
{
    class LoadItemInstruction : BaseInstruction
    {
        private string _id;
        private string _libraryObjectId;
        Dictionary<string, string> _overrides = new Dictionary<string, string>();
        Dictionary<string, string> _propertyPathReplacements = new Dictionary<string, string>();
        /// <summary>
        /// Defaults to true and changes only when the attribute is exactly False.
        /// </summary>
        bool _usePresetValues = true;

        /// <summary>
        /// Exposes the parsed UsePresetValues setting.
        /// </summary>
        public bool UsePresetValues
        {
            get { return _usePresetValues; }
        }

        public override object Evaluate(Dictionary<string, object> inputs, LogicalDeviceVM device, ObjectVM item, ref string error)
        {
            object outObject;
            // Both ConfigurationMgr and MasterDevice must be present and correctly typed before
            // any item is created or changed.
            if (!inputs.TryGetValue("ConfigurationMgr", out outObject) || !(outObject is Core.Configuration.ConfigurationMgr))
            {
                AddErrorLine(ref error, "Missing Configuration object for writing configuration.");
                return null;
            }
            object outLogicalDeviceVM;
            if (!inputs.TryGetValue("MasterDevice", out outLogicalDeviceVM) || !(outLogicalDeviceVM is LogicalDeviceVM))
            {
                AddErrorLine(ref error, "Missing MasterDevice object for writing configuration.");
                return null;
            }
            LogicalDeviceVM masterVM = (LogicalDeviceVM)outLogicalDeviceVM;
            LogicalElementVM itemVMasLogicalElementVM = null;
            // Parse always adds the Id key, so this indexer does not throw. A stored value that is
            // not a LogicalElementVM, including null, leads to creating a new item.
            if (!String.IsNullOrEmpty(_id) && inputs[_id] != null && inputs[_id] is LogicalElementVM)
            {
                itemVMasLogicalElementVM = (LogicalElementVM)inputs[_id];
            }

            if (itemVMasLogicalElementVM == null)
            {
                LibraryObject libraryObject = SafePlcApi.Current.LibraryProvider.GetLibraryObject(_libraryObjectId);

                // A library folder is treated the same as a missing object.
                if (libraryObject == null || libraryObject is LibraryFolder)
                {
                    AddErrorLine(ref error, "Cannot find library object for library object id: " + _libraryObjectId + ".");
                    return null;
                }
                // Instances are created at a default point; exactly one is required below.
                IEnumerable <ObjectM> instances = ElementObjectM.CreateInstances(_libraryObjectId, new Point(), SchemeTypeM.Functional);
                instances.Concat(ElementObjectM.CreateInstances(_libraryObjectId, new Point(), SchemeTypeM.FastChannel));

                if (instances == null || instances.Count() == 0)
                {
                    AddErrorLine(ref error, "Cannot cannot create instance of library object with id: " + _libraryObjectId + ".");
                    return null;
                }
                // More than one instance is treated as an error rather than silently picking the
                // first.
                if (instances.Count() > 1)
                {
                    AddErrorLine(ref error, "More than 1 instance created by CreateInstances for library object with id: " + _libraryObjectId + ".");
                    return null;
                }

                ObjectM itemM = instances.First();
                Dictionary<ICloneableObj, IObjectVM> objectDictionary = new Dictionary<ICloneableObj, IObjectVM>();
                // The item's view model is built from the model instance, starting with an empty
                // object dictionary.
                ObjectVM itemVM = ObjectVM.CreateInstance(itemM, null, objectDictionary);
                if (itemVM == null)
                {
                    AddErrorLine(ref error, "Creating VM from M failed for library object with id: " + _libraryObjectId + ".");
                    return null;
                }

                // Only a LogicalElementVM carries the replacements and properties set below.
                if (!(itemVM is LogicalElementVM))
                {
                    AddErrorLine(ref error, "Cannot write configuration for type: " + itemVM.GetType().ToString() + ". Instance was created from library object with id: " + _libraryObjectId + ".");
                    return null;
                }

                itemVMasLogicalElementVM = (LogicalElementVM)itemVM;
                bool needToUpdateProperties = false;
                // The new item is always refreshed after this, so the change flag is ignored. The
                // replacements are set first so they are already in place for that refresh.
                if (!SetPropertyPathReplacements(inputs, itemVMasLogicalElementVM, ref needToUpdateProperties, ref error))
                {
                    return null;
                }

                itemVMasLogicalElementVM.UpdateProperties(true);

                // Storing the item under Id lets later evaluations reuse it instead of creating a
                // new one each time.
                if (!String.IsNullOrEmpty(_id))
                {
                    inputs[_id] = itemVMasLogicalElementVM;
                }
            }
            else
            {
                bool needToUpdateProperties = false;
                // An existing item is refreshed only when a replacement now points at a different
                // element.
                if (!SetPropertyPathReplacements(inputs, itemVMasLogicalElementVM, ref needToUpdateProperties, ref error))
                {
                    return null;
                }
                if (needToUpdateProperties)
                {
                    itemVMasLogicalElementVM.UpdateProperties(true);
                }
            }

            // Each override is an expression evaluated against inputs. A failing override adds an
            // error and continues with the next, so one bad entry does not block the rest.
            foreach (KeyValuePair<string, string> property in _overrides)
            {
                object resultObj = EvaluateInput(property.Value, inputs, ref error);
                if (resultObj == null)
                {
                    AddErrorLine(ref error, "Source for property override is null. " + property.Value + " is null.");
                    continue;
                }
                // Keys starting with Children[ address a child object rather than the item itself.
                if (property.Key.IndexOf("Children[") == 0)
                {
                    string restPath;
                    // The lookup returns the child and puts the part of the key that names the
                    // child's property into restPath.
                    ElementObjectVM elementObj = itemVMasLogicalElementVM.GetElementObjectFromPropertyPath(property.Key, out restPath);
                    if (elementObj == null)
                    {
                        AddErrorLine(ref error, "Cannot found child in property override for: " + property.Key);
                        continue;
                    }
                    if (String.IsNullOrEmpty(restPath))
                    {
                        AddErrorLine(ref error, "Rest path is empty in property override for: " + property.Key);
                        continue;
                    }
                    // An unknown property on the child is reported instead of being assigned.
                    if (!elementObj.HasProperty(restPath))
                    {
                        AddErrorLine(ref error, "Missing destination property in property override for: " + property.Key);
                        continue;
                    }
                    elementObj[restPath] = resultObj;
                }
                else
                {
                    itemVMasLogicalElementVM[property.Key] = resultObj;
                }
            }

            // Saving happens even when some overrides failed, because those failures only add
            // error text. False is passed for callConfigurationCRCFunction.
            SaveConfiguration(masterVM, itemVMasLogicalElementVM, (Core.Configuration.ConfigurationMgr)outObject, false, ref error);

            return null;
        }

        /// <summary>
        /// Empty in this class; a derived class overrides it to decide what is saved.
        /// </summary>
        protected virtual void SaveConfiguration(LogicalDeviceVM masterDevice, LogicalElementVM itemVMasLogicalElementVM, Core.Configuration.ConfigurationMgr configurations, bool callConfigurationCRCFunction, ref string error)
        {
        }

        public BaseCode ParseLoadItemInstruction(XElement parentNode, Dictionary<string, object> inputs, ref string error)
        {
            // The method fills this instance, which lets a subclass construct itself and reuse the
            // same parsing.
            LoadItemInstruction result = this;
            result.NodeLocationInfo = parentNode.GetLocationInfo();

            XAttribute attr = parentNode.Attribute("LibraryObjectId");

            if (attr == null || String.IsNullOrEmpty(attr.Value))
            {
                result.AddErrorLine(ref error, "Missing LibraryObjectId attribute on parsing WriteItem instruction.");
                return null;
            }
            result._libraryObjectId = attr.Value;

            // A non-empty Id is registered in inputs with null so later instructions can refer to
            // the variable.
            attr = parentNode.Attribute("Id");
            if (attr != null && !String.IsNullOrEmpty(attr.Value))
            {
                result._id = attr.Value;
                inputs[result._id] = null;
            }

            // Only the exact texts True and False are accepted. Other values add an error but keep
            // the default.
            attr = parentNode.Attribute("UsePresetValues");
            if (attr != null && !String.IsNullOrEmpty(attr.Value))
            {
                if (attr.Value == "True")
                {
                    _usePresetValues = true;
                }
                else if (attr.Value == "False")
                {
                    _usePresetValues = false;
                }
                else
                {
                    result.AddErrorLine(ref error, "Unknow value of UsePresetValues attribute. Only True or False are allowed values. Value is: " + attr.Value);
                }
            }

            XElement propertiesNode = parentNode.Element("OverrideProperties");
            if (propertiesNode != null)
            {
                foreach (XElement propertyNode in propertiesNode.Elements())
                {
                    // Child elements other than Property are skipped without an error.
                    if (propertyNode.Name.LocalName.Equals("Property"))
                    {
                        if (propertyNode.Attribute("Id") != null)
                        {
                            string id = propertyNode.Attribute("Id").Value;
                            if (!String.IsNullOrEmpty(id))
                            {
                                // Variables used in the override text are registered first. Add
                                // then throws on a repeated Id, so each property can be overridden
                                // only once.
                                FillInputs(propertyNode.Value, inputs, ref error, this);
                                result._overrides.Add(id, propertyNode.Value);
                            }
                            else
                            {
                                result.AddErrorLine(ref error, "Missing Id attribute of Property xml element in OverrideProperties.");
                            }
                        }
                        else
                        {
                            result.AddErrorLine(ref error, "Missing Id attribute of Property xml element in OverrideProperties.");
                        }
                    }
                }
            }

            XElement propertyPathReplacementsNode = parentNode.Element("PropertyPathReplacements");
            if (propertyPathReplacementsNode != null)
            {
                foreach (XElement propertyPathReplaceNode in propertyPathReplacementsNode.Elements())
                {
                    if (propertyPathReplaceNode.Name.LocalName.Equals("Replace"))
                    {
                        if (propertyPathReplaceNode.Attribute("Path") != null)
                        {
                            string path = propertyPathReplaceNode.Attribute("Path").Value;
                            if (!String.IsNullOrEmpty(path))
                            {
                                string key = propertyPathReplaceNode.Value;
                                // The replacement text must be {name}. Example: {Dev.Output} gives
                                // Dev.Output, while {} becomes empty and is rejected.
                                if (!String.IsNullOrEmpty(key) && key[0] == '{' && key[key.Length - 1] == '}')
                                {
                                    key = key.Substring(1, key.Length - 2);
                                    if (!String.IsNullOrEmpty(key))
                                    {
                                        result._propertyPathReplacements.Add(path, key);
                                        // The full inner text, including any dot part, becomes an
                                        // input key, while SetPropertyPathReplacements looks up
                                        // only the part before the dot.
                                        inputs[key] = null;
                                    }
                                    else
                                    {
                                        result.AddErrorLine(ref error, "Replacement instance is not valid string (it should be {variable_name}) in PropertyPathReplacements.");
                                    }
                                }
                                else
                                {
                                    result.AddErrorLine(ref error, "Replacement instance is not valid string (it should be {variable_name}) in PropertyPathReplacements.");
                                }
                            }
                            else
                            {
                                result.AddErrorLine(ref error, "Missing Path attribute of Replace xml element in PropertyPathReplacements.");
                            }
                        }
                        else
                        {
                            result.AddErrorLine(ref error, "Missing Path attribute of Replace xml element in PropertyPathReplacements.");
                        }
                    }
                }
            }

            return result;
        }

        public static BaseCode Parse(XElement parentNode, Dictionary<string, object> inputs, ref string error)
        {
            LoadItemInstruction newInstance = new LoadItemInstruction();

            return newInstance.ParseLoadItemInstruction(parentNode, inputs, ref error);
        }

        private bool SetPropertyPathReplacements(Dictionary<string, object> inputs, LogicalElementVM itemVMasLogicalElementVM, ref bool needToUpdateProperties, ref string error)
        {
            // With no replacements, the item is left untouched and the method returns true.
            if (_propertyPathReplacements.Any())
            {
                if (itemVMasLogicalElementVM.PropertyPathReplacements == null)
                {
                    itemVMasLogicalElementVM.PropertyPathReplacements = new Dictionary<string, LogicalElementVM>();
                }

                foreach (KeyValuePair<string, string> prPathReplRepl in _propertyPathReplacements)
                {
                    object resObj;
                    string varName = prPathReplRepl.Value;
                    string pathToProperty = "";

                    // The variable name ends at the first dot and the rest is a path within it.
                    // Example: Dev.Output gives Dev and Output, while a trailing dot as in Dev.
                    // keeps the whole text as the name.
                    int iofDot = varName.IndexOf('.');
                    if (iofDot != -1 && varName.Length > iofDot + 1)
                    {
                        pathToProperty = varName.Substring(iofDot + 1);
                        varName = varName.Substring(0, iofDot);
                    }

                    if (!inputs.TryGetValue(varName, out resObj) || !(resObj is LogicalElementVM))
                    {
                        AddErrorLine(ref error, "Missing replacement instance for replacement: " + prPathReplRepl.Key + " -> " + prPathReplRepl.Value);
                        return false;
                    }

                    // The path is resolved from the variable's element, and the result must itself
                    // be a LogicalElementVM.
                    if (!String.IsNullOrEmpty(pathToProperty))
                    {
                        // A single-segment path gets .IDP_ appended, so Output becomes
                        // Output.IDP_.
                        if (pathToProperty.IndexOf('.') == -1)
                        {
                            pathToProperty += ".IDP_";
                        }
                        string restPart;
                        ElementObjectVM prop = ((LogicalElementVM)resObj).GetElementObjectFromPropertyPath(pathToProperty, out restPart);
                        if (prop is LogicalElementVM)
                        {
                            resObj = (LogicalElementVM)prop;
                        }
                        else
                        {
                            AddErrorLine(ref error, "Missing replacement instance for replacement: " + prPathReplRepl.Key + " -> " + prPathReplRepl.Value);
                            return false;
                        }
                    }

                    // References are compared. Only a changed element sets needToUpdateProperties;
                    // a newly added key does not.
                    if (itemVMasLogicalElementVM.PropertyPathReplacements.ContainsKey(prPathReplRepl.Key))
                    {
                        if ((LogicalElementVM)resObj != itemVMasLogicalElementVM.PropertyPathReplacements[prPathReplRepl.Key])
                        {
                            itemVMasLogicalElementVM.PropertyPathReplacements[prPathReplRepl.Key] = (LogicalElementVM)resObj;
                            needToUpdateProperties = true;
                        }
                    }
                    else
                    {
                        itemVMasLogicalElementVM.PropertyPathReplacements.Add(prPathReplRepl.Key, (LogicalElementVM)resObj);
                    }

                }
            }

            // A failure returns false at the first bad entry. Replacements applied before it stay
            // on the item.
            return true;
        }
    }
}
