/*
 * Builds a new export element from a library object and attaches it to the master device's export
 * tree, filled from configuration data. Parse stores the library Id and a map from property path
 * to input expression, read from the OverrideProperties element. Evaluate needs MasterDevice,
 * ConfigurationMapping, ConfigurationName and ConfigurationData in inputs. It instantiates the
 * element, applies the overrides, attaches it to the tree and then loads variables from the
 * configuration. Errors are collected in the error string; missing inputs return null, later
 * failures return false, and success returns null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Xml.Linq;
using SafePLC.Core;
using SafePLC.Core.Configuration;
using SafePLC.Core.Xml;
using SafePLC.MVVM.Model.Document;
using SafePLC.MVVM.Model.Document.Export;
using SafePLC.MVVM.ViewModel.Document;
using SafePLC.MVVM.ViewModel.Document.Base;
using SafePLC.MVVM.ViewModel.Document.Export;

namespace SafePLC.MVVM.Model
{
    class CreateExportElementInstruction : BaseInstruction
    {
        /// <summary>
        /// Keys are property paths on the new element, or on one of its children when they begin
        /// with "Children["; values are expressions resolved through EvaluateInput at evaluation
        /// time.
        /// </summary>
        private Dictionary<string, string> _overrides = new Dictionary<string, string>();
        private string _id;

        public override Object Evaluate(Dictionary<string, Object> inputs, LogicalDeviceVM device, ObjectVM item, ref string error)
        {
            Object masterDeviceObject;
            // Each required input is checked for presence and runtime type; a missing or wrongly
            // typed entry stops evaluation before anything is created.
            if(!inputs.TryGetValue("MasterDevice", out masterDeviceObject) || !(masterDeviceObject is LogicalDeviceVM))
            {
                AddErrorLine(ref error, "Missing MasterDevice object.");
                return null;
            }
            var masterDevice = (LogicalDeviceVM)masterDeviceObject;
            if (masterDevice == null)
                return null;

            Object config;
            if (!inputs.TryGetValue("ConfigurationMapping", out config) || !(config is ConfigurationMapping))
            {
                AddErrorLine(ref error, "Missing ConfigurationMapping object.");
                return null;
            }
            var mapping = (ConfigurationMapping)config;
            Object configName;
            if (!inputs.TryGetValue("ConfigurationName", out configName) || !(configName is string))
            {
                AddErrorLine(ref error, "Missing configuration name.");
                return null;
            }
            var name = (string)configName;
            Object configData;
            if (!inputs.TryGetValue("ConfigurationData", out configData) || !(configData is byte[]))
            {
                AddErrorLine(ref error, "Missing configuration data.");
                return null;
            }
            var data = (byte[])configData;

            string error2 = "";
            // error2 is kept separate from error so that messages from the library provider can be
            // prefixed with "Parsing error:".
            LibraryObject libObj = SafePlcApi.Current.LibraryProvider.GetParsedLibraryObject(_id, ref error2);

            if (libObj == null)
            {
                AddErrorLine(ref error, "Missing export element library object: "+_id);
                if (!String.IsNullOrEmpty(error2))
                    AddErrorLine(ref error, "Parsing error: "+error2);
                return false;
            }

            // A parse message counts as failure even when an object was returned.
            if (!String.IsNullOrEmpty(error2))
            {
                AddErrorLine(ref error, "Parsing error: " + error2);
                return false;
            }

            var libExportElement = libObj as LibraryExportElement;
            if (libExportElement == null)
            {
                AddErrorLine(ref error, "Error: LibraryObject is not LibraryExportElement. Id: "+_id);
                return false;
            }

            // Exactly one instance is required; zero instances and several instances both fail.
            var instances = libExportElement.CreateInstances(SafePlcApi.Current.LibraryProvider, new Point(0, 0), SchemeTypeM.NotDefined, false, null, null, null, null);
            if (instances.Count() != 1)
            {
                AddErrorLine(ref error, "Create instances failed. Id: "+_id);
                return false;
            }

            var exportElementM = instances.First() as ExportElementM;
            if (exportElementM == null)
            {
                AddErrorLine(ref error, "Expected ExportElementM type, found: "+instances.First().GetType());
                return false;
            }
            var exportElementVM = ObjectVM.CreateInstance(exportElementM) as ExportElementVM;
            if (exportElementVM == null)
            {
                AddErrorLine(ref error, "Error: Expected ExportElementVM type.");
                return false;
            }
            // Refreshed once before the overrides are applied and again after the configuration
            // data is read.
            exportElementVM.UpdateLocalProperties();

            // apply property overrides
            foreach (var ovr in _overrides)
            {
                // A null result skips only this override; the remaining overrides are still
                // applied and the element is still created.
                var resultProp = EvaluateInput(ovr.Value, inputs, ref error);
                if(resultProp == null)
                {
                    AddErrorLine(ref error, "Source for property override is null. " + ovr.Value + " is null.");
                    continue;
                }
                // Only keys starting with "Children[" address a child.
                // GetElementObjectFromPropertyPath returns that child and the remaining path,
                // which must be non-empty and name a property that exists on the child.
                if(ovr.Key.IndexOf("Children[") == 0)
                {
                    string propertyPath;
                    var childToSet = exportElementVM.GetElementObjectFromPropertyPath(ovr.Key, out propertyPath, false);

                    if(childToSet == null)
                    {
                        AddErrorLine(ref error, "Cannot found child in property override for: " + ovr.Key);
                        continue;
                    }
                    if(String.IsNullOrEmpty(propertyPath))
                    {
                        AddErrorLine(ref error, "Rest path is empty in property override for: " + ovr.Key);
                        continue;
                    }
                    if (!childToSet.HasProperty(propertyPath))
                    {
                        AddErrorLine(ref error, "Missing destination property in property override for: " + ovr.Key);
                        continue;
                    }

                    childToSet[propertyPath] = resultProp;
                }
                else
                    exportElementVM[ovr.Key] = resultProp;
            }

            // add export element to tree
            if (masterDevice.ExportTreeVM == null || !masterDevice.ExportTreeVM.AttachChild(exportElementVM, false))
            {
                AddErrorLine(ref error, "Cannot add ExportElementVM to ExportTreeVM.");
                return false;
            }
            // Overrides are applied before the element joins the tree, and the folders are
            // refreshed right after attaching and before the configuration data is read.
            masterDevice.ExportTreeVM.RefreshBrowserFolders();

            // get variables from configuration
            error2 = null;
            // GetDataFromConfiguration writes its own messages into error. A false result ends
            // evaluation, and the element stays attached to the tree.
            if(!exportElementVM.GetDataFromConfiguration(masterDevice, name, data, mapping, ref error))
            {
                AddErrorLine(ref error, error2);
                return false;
            }
            exportElementVM.UpdateLocalProperties();
            return null;
        }

        /// <summary>
        /// Returns null only when Id is missing or empty; faulty Property entries add error lines
        /// but do not stop parsing.
        /// </summary>
        public static BaseCode Parse(XElement parentNode, Dictionary<string, Object> inputs, ref string error)
        {
            var retVal = new CreateExportElementInstruction();
            retVal.NodeLocationInfo = parentNode.GetLocationInfo();

            var id = parentNode.Attribute("Id");
            if(id != null && !String.IsNullOrEmpty(id.Value))
                retVal._id = id.Value;
            else
            {
                retVal.AddErrorLine(ref error, "Missing Id attribute.");
                return null;
            }

            // Only child elements named Property are read, and all others are ignored. The text of
            // each Property is its override expression, which is passed to FillInputs with inputs
            // before it is stored.
            var overridesRoot = parentNode.Element("OverrideProperties");
            if(overridesRoot != null)
            {
                foreach (var ovr in overridesRoot.Elements())
                {
                    if (ovr.Name.LocalName.Equals("Property"))
                    {
                        if (ovr.Attribute("Id") != null)
                        {
                            string id2 = ovr.Attribute("Id").Value;
                            if(!String.IsNullOrEmpty(id2))
                            {
                                FillInputs(ovr.Value, inputs, ref error, retVal);
                                // A repeated Id makes Dictionary.Add throw ArgumentException.
                                retVal._overrides.Add(id2, ovr.Value);
                            }
                            else
                                retVal.AddErrorLine(ref error, "Missing Id attribute of Property xml element in OverrideProperties.");
                        }
                        else
                            retVal.AddErrorLine(ref error, "Missing Id attribute of Property xml element in OverrideProperties.");
                    }
                }
            }

            return retVal;
        }
    }
}
