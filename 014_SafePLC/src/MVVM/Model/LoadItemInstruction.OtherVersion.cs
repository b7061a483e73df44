/*
 * Gets a configurable element and writes its configuration. Evaluate reuses a LogicalElementVM
 * already stored under the Id variable, or creates one from the library object named by
 * LibraryObjectId. It then resolves property path replacements, applies property overrides and
 * calls SaveConfiguration, which is empty in this class and virtual for derived instructions.
 * Parsing happens in ParseLoadItemInstruction on an existing instance, so a subclass can construct
 * itself and reuse the same parsing. Parse registers the Id and each replacement variable in
 * inputs with null; override and replacement texts are kept as text and evaluated only at Evaluate
 * time.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Windows;
using System.Xml;
using SafePLC.Core;
using SafePLC.Core.Configuration;
using SafePLC.MVVM.ViewModel.Document;
using SafePLC.MVVM.ViewModel.Document.Base;
using SafePLC.Core.Utilities;

namespace SafePLC.MVVM.Model
{
    class LoadItemInstruction : BaseInstruction
    {
        /// <summary>
        /// Exposes the parsed UsePresetValues attribute, which is true unless the XML says False.
        /// </summary>
        public bool UsePresetValues { get { return _usePresetValues; } }

        public override object Evaluate(Dictionary<string, object> inputs, ref string error)
        {
            object configurationMgr;
            // Both ConfigurationMgr and MasterDevice must be present with the right types before
            // anything is created or changed.
            if (!inputs.TryGetValue("ConfigurationMgr", out configurationMgr) || !(configurationMgr is ConfigurationMgr))
            {
                AddErrorLine(ref error, "Missing Configuration object for writing configuration.");
                return null;
            }

            object masterDeviceObject;
            if (!inputs.TryGetValue("MasterDevice", out masterDeviceObject) || !(masterDeviceObject is LogicalDeviceVM))
            {
                AddErrorLine(ref error, "Missing MasterDevice object for writing configuration.");
                return null;
            }

            LogicalDeviceVM masterDevice = (LogicalDeviceVM)masterDeviceObject;

            // Find the item we are writing configuration for.
            LogicalElementVM itemVMasLogicalElementVM = null;
            // The inputs[_id] indexer would throw on a missing key, but Parse always adds the Id
            // key. The stored value is reused only if it is a LogicalElementVM, so null or any
            // other object leads to creating a new item.
            if (!string.IsNullOrEmpty(_id) && inputs[_id] != null && inputs[_id] is LogicalElementVM)
                itemVMasLogicalElementVM = (LogicalElementVM)inputs[_id];

            if (itemVMasLogicalElementVM == null)
            {
                // We want to create the item from library instead.

                // GET LIBRARY OBJECT
                LibraryObject libraryObject = SafePlcApi.Current.LibraryProvider.GetLibraryObject(_libraryObjectId);

                // A folder in the library counts as not found.
                if (libraryObject == null || libraryObject is LibraryFolder)
                {
                    AddErrorLine(ref error, "Cannot find library object for library object id: " + _libraryObjectId + ".");
                    return null;
                }
                // Exactly one instance is required. It is created at the origin in the functional
                // scheme.
                IEnumerable<ObjectM> createdObjects = ElementObjectM.CreateInstances(_libraryObjectId, new Point(0, 0), SchemeTypeM.Functional, false);

                if (createdObjects == null || createdObjects.Count() == 0)
                {
                    AddErrorLine(ref error, "Cannot cannot create instance of library object with id: " + _libraryObjectId + ".");
                    return null;
                }

                // More than one instance is treated as an error rather than silently picking the
                // first.
                if (createdObjects.Count() > 1)
                {
                    AddErrorLine(ref error, "More than 1 instance created by CreateInstances for library object with id: " + _libraryObjectId + ".");
                    return null;
                }

                ObjectM objectInstanceM = createdObjects.First();
                Dictionary<ICloneableObj, IObjectVM> replacedVMObjects = new Dictionary<ICloneableObj, IObjectVM>();
                ObjectVM objectInstanceVM = ObjectVM.CreateInstance(objectInstanceM, null, replacedVMObjects, false);

                if (objectInstanceVM == null)
                {
                    AddErrorLine(ref error, "Creating VM from M failed for library object with id: " + _libraryObjectId + ".");
                    return null;
                }

                // Only a LogicalElementVM has the replacements and properties used below.
                if (!(objectInstanceVM is LogicalElementVM))
                {
                    AddErrorLine(ref error, "Cannot write configuration for type: " + objectInstanceVM.GetType().ToString() + ". Instance was created from library object with id: " + _libraryObjectId + ".");
                    return null;
                }

                // From here the new item goes through the same replacement and override steps as a
                // reused one.
                itemVMasLogicalElementVM = (LogicalElementVM)objectInstanceVM;

                // SET REPLACEMENTS
                bool needToUpdateProperties = false;
                // A new item is always refreshed below, so the change flag is not needed here.
                // Replacements are set before that refresh.
                if (!SetPropertyPathReplacements(inputs, itemVMasLogicalElementVM, ref needToUpdateProperties, ref error))
                    return null;

                itemVMasLogicalElementVM.UpdateProperties(true);

                // Storing the new item under Id lets later evaluations reuse it instead of
                // creating another.
                if (!string.IsNullOrEmpty(_id))
                    inputs[_id] = itemVMasLogicalElementVM;
            }
            else
            {
                // ItemVM exists, update only replacements.
                bool needToUpdateProperties = false;
                // A reused item is refreshed only if a replacement now points at a different
                // element, which avoids needless UpdateProperties calls.
                if (!SetPropertyPathReplacements(inputs, itemVMasLogicalElementVM, ref needToUpdateProperties, ref error))
                    return null;

                if (needToUpdateProperties)
                {
                    itemVMasLogicalElementVM.UpdateProperties(true);
                }
            }

            // SET OVERRIDES
            foreach (KeyValuePair<string, string> pair in _overrides)
            {
                // Each override value is an expression evaluated against inputs. A null result
                // adds an error and the property is left unchanged.
                object propertyValue = EvaluateInput(pair.Value, inputs, ref error);
                if (propertyValue == null)
                    AddErrorLine(ref error, "Source for property override is null. " + pair.Value + " is null.");
                else if (pair.Key.IndexOf("Children[") == 0)
                {
                    // This is override for the child object. We have to first get to the child object.
                    string restPath;
                    // The lookup returns the child named at the start of the key and gives back,
                    // in restPath, the part that names the child's property.
                    ElementObjectVM child = itemVMasLogicalElementVM.GetElementObjectFromPropertyPath(pair.Key, out restPath);
                    if (child == null)
                        AddErrorLine(ref error, "Cannot found child in property override for: " + pair.Key);
                    else if (string.IsNullOrEmpty(restPath))
                        AddErrorLine(ref error, "Rest path is empty in property override for: " + pair.Key);
                    else if (!child.HasProperty(restPath))
                        AddErrorLine(ref error, "Missing destination property in property override for: " + pair.Key);
                    else
                        child[restPath] = propertyValue;
                }
                else
                    itemVMasLogicalElementVM[pair.Key] = propertyValue;
            }

            // Saving runs even if some overrides failed, because those errors only accumulate in
            // the error text. False is passed for callConfigurationCRCFunction.
            SaveConfiguration(masterDevice, itemVMasLogicalElementVM, (ConfigurationMgr)configurationMgr, false, ref error);

            return null;
        }

        /// <summary>
        /// Does nothing in this class; an override in a derived class determines what is saved.
        /// </summary>
        protected virtual void SaveConfiguration(LogicalDeviceVM masterDevice, LogicalElementVM itemVMasLogicalElementVM, ConfigurationMgr configurations, bool callConfigurationCRCFunction, ref string error)
        {
    }

    public BaseCode ParseLoadItemInstruction(XmlNode parentNode, Dictionary<string, object> inputs, ref string error)
    {
      // This works on this instance, so a subclass instance that calls the method is filled in
      // place and returned.
      LoadItemInstruction loadItemInstruction = this;
            loadItemInstruction._xmlPath = SafePLC.Core.Utilities.XmlExtension.GetXmlPath(parentNode);

      XmlAttribute attribute = parentNode.Attributes["LibraryObjectId"];
      // LibraryObjectId is the only mandatory attribute; without it the instruction cannot create
      // an item and parsing fails.
      if (attribute == null || string.IsNullOrEmpty(attribute.Value))
      {
                loadItemInstruction.AddErrorLine(ref error, "Missing LibraryObjectId attribute on parsing WriteItem instruction.");
        return null;
      }
      loadItemInstruction._libraryObjectId = attribute.Value;

      attribute = parentNode.Attributes["Id"];
      if (attribute != null && !string.IsNullOrEmpty(attribute.Value))
      {
        loadItemInstruction._id = attribute.Value;
        inputs[loadItemInstruction._id] = null;
      }

      // Only the exact texts True and False are accepted. Any other non-empty value adds an error,
      // but parsing continues with the default of true.
      attribute = parentNode.Attributes["UsePresetValues"];
      if (attribute != null && !string.IsNullOrEmpty(attribute.Value))
      {
        if (attribute.Value == "True")
          _usePresetValues = true;
        else if (attribute.Value == "False")
          _usePresetValues = false;
        else
                    loadItemInstruction.AddErrorLine(ref error, "Unknow value of UsePresetValues attribute. Only True or False are allowed values. Value is: " + attribute.Value);
      }

      // Parse overrides.
      XmlElement overrideProperties = parentNode["OverrideProperties"];
      // Children of OverrideProperties that are not named Property are ignored.
      if (overrideProperties != null)
      {
        foreach (XmlNode properties in overrideProperties.ChildNodes)
        {
          if (properties.Name.Equals("Property"))
          {
            if (properties.Attributes["Id"] != null)
            {
              string key = properties.Attributes["Id"].Value;
              if (!string.IsNullOrEmpty(key))
              {
                // FillInputs registers the variables referenced by the override text. Add throws
                // on a repeated Id, so each property may be overridden once.
                FillInputs(properties.InnerText, inputs, ref error, loadItemInstruction);
                                loadItemInstruction._overrides.Add(key, properties.InnerText);
              }
              else
                                loadItemInstruction.AddErrorLine(ref error, "Missing Id attribute of Property xml element in OverrideProperties.");
            }
            else
                            loadItemInstruction.AddErrorLine(ref error, "Missing Id attribute of Property xml element in OverrideProperties.");
          }
        }
      }
      // Each Replace element maps a property path to a variable given as {name} in its text.
      XmlElement propertyPathReplacements = parentNode["PropertyPathReplacements"];
      if (propertyPathReplacements != null)
      {
        foreach (XmlNode properties in propertyPathReplacements.ChildNodes)
        {
          if (properties.Name.Equals("Replace"))
          {
            if (properties.Attributes["Path"] != null)
            {
              string path = properties.Attributes["Path"].Value;
              if (!string.IsNullOrEmpty(path))
              {
                string value = properties.InnerText;
                // The text must be wrapped in braces. Example: {Dev.Output} gives Dev.Output,
                // while {} leaves an empty string and is rejected.
                if (!string.IsNullOrEmpty(value) && value[0] == '{' && value[value.Length - 1] == '}')
                {
                  value = value.Substring(1, value.Length - 2);
                  if (!string.IsNullOrEmpty(value))
                  {
                    loadItemInstruction._propertyPathReplacements.Add(path, value);
                    // The whole inner text, dot part included, is registered as an input key, even
                    // though SetPropertyPathReplacements later looks up only the part before the
                    // dot.
                    inputs[value] = null;
                  }
                  else
                                        loadItemInstruction.AddErrorLine(ref error, "Replacement instance is not valid string (it should be {variable_name}) in PropertyPathReplacements.");
                }
                else
                                    loadItemInstruction.AddErrorLine(ref error, "Replacement instance is not valid string (it should be {variable_name}) in PropertyPathReplacements.");
              }
              else
                                loadItemInstruction.AddErrorLine(ref error, "Missing Path attribute of Replace xml element in PropertyPathReplacements.");
            }
            else
                            loadItemInstruction.AddErrorLine(ref error, "Missing Path attribute of Replace xml element in PropertyPathReplacements.");
          }
        }
      }

      return loadItemInstruction;
    }

    public new static BaseCode Parse(XmlNode parentNode, Dictionary<string, object> inputs, ref string error)
    {
      LoadItemInstruction loadItem = new LoadItemInstruction();
      return loadItem.ParseLoadItemInstruction(parentNode, inputs, ref error);
    }

        private bool SetPropertyPathReplacements(Dictionary<string, object> inputs, LogicalElementVM itemVMasLogicalElementVM, ref bool needToUpdateProperties, ref string error)
        {
            // With no replacements the method succeeds at once and leaves the item untouched.
            if (_propertyPathReplacements.Any())
            {
                if (itemVMasLogicalElementVM.PropertyPathReplacements == null)
                    itemVMasLogicalElementVM.PropertyPathReplacements = new Dictionary<string, LogicalElementVM>();

                foreach (KeyValuePair<string, string> pair in _propertyPathReplacements)
                {
                    object result;
                    string variableName = pair.Value;
                    string restPath = "";
                    // Text before the first dot names the variable and the rest is a path inside
                    // it. Example: Dev.Output gives variable Dev and path Output, while Dev. ends
                    // with the dot and keeps the whole text as the variable name.
                    int dotIndex = variableName.IndexOf('.');
                    if (dotIndex != -1 && variableName.Length > dotIndex + 1)
                    {
                        restPath = variableName.Substring(dotIndex + 1);
                        variableName = variableName.Substring(0, dotIndex);
                    }
                    if (!inputs.TryGetValue(variableName, out result) || !(result is LogicalElementVM))
                    {
                        AddErrorLine(ref error, "Missing replacement instance for replacement: " + pair.Key + " -> " + pair.Value);
                        return false;
                    }
                    if (!string.IsNullOrEmpty(restPath))
                    {
                        // A single-segment path gets .IDP_ appended, so Output becomes Output.IDP_
                        // before the element lookup.
                        if (restPath.IndexOf('.') == -1)
                            restPath += ".IDP_";
                        string ignore;
                        ElementObjectVM newElementObjectVM = ((LogicalElementVM)result).GetElementObjectFromPropertyPath(restPath, out ignore);
                        if (newElementObjectVM is LogicalElementVM)
                            result = (LogicalElementVM)newElementObjectVM;
                        else
                        {
                            AddErrorLine(ref error, "Missing replacement instance for replacement: " + pair.Key + " -> " + pair.Value);
                            return false;
                        }
                    }

                    // Comparison is by reference. Only a different element sets the flag; adding a
                    // new key does not.
                    if (itemVMasLogicalElementVM.PropertyPathReplacements.ContainsKey(pair.Key))
                    {
                        if (result != itemVMasLogicalElementVM.PropertyPathReplacements[pair.Key])
                        {
                            itemVMasLogicalElementVM.PropertyPathReplacements[pair.Key] = (LogicalElementVM)result;
                            needToUpdateProperties = true;
                        }
                    }
                    else
                        itemVMasLogicalElementVM.PropertyPathReplacements.Add(pair.Key, (LogicalElementVM)result);
                }
            }
            // The method stops at the first bad entry. Entries applied before the failure stay on
            // the item.
            return true;
        }

        /// <summary>
        /// _libraryObjectId and _id come from Parse; the two dictionaries map keys to unevaluated
        /// texts that are read at each Evaluate.
        /// </summary>
        string _libraryObjectId;
        string _id;
        Dictionary<string, string> _overrides = new Dictionary<string, string>();
        Dictionary<string, string> _propertyPathReplacements = new Dictionary<string, string>();

        bool _usePresetValues = true;
    }
}
