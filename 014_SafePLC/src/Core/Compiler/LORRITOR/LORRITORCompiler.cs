/*
 * Generates an XML device description file for each logical device that has a definition-file
 * property, then recurses into that device's slaves. The template is loaded once and cached on the
 * library element. Each device works on a copy of it, which passes through three stages in order:
 * the device functions, then master functions for each child item, then CRC functions. The text
 * before the root element is copied from the raw definition file, double spaces become tabs, and
 * the result is ASCII-encoded and saved. The remaining helpers resolve property paths with
 * `Device[n].` prefixes and `{key}` placeholders, and find XML elements by `Name[index]` paths.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using SafePLC.Core.Configuration;
using SafePLC.Core.Utilities;
using System.IO;
using SafePLC.MVVM.Model;
using SafePLC.Core.Compiler;
using System.Xml.Linq;
using SafePLC.MVVM.ViewModel.Document;
using SafePLC.MVVM.ViewModel.Document.Base;
using System.Text.RegularExpressions;

namespace SafePLC.Core.Compiler.LORRITOR
{
    class LORRITORCompiler
    {
        /// <summary>
        /// `error` is passed by ref through every recursive call, so messages from all devices end
        /// up in the same string. A device without the definition property writes nothing, but its
        /// slaves are still visited.
        /// </summary>
        public static void GenerateESIifEnabled(LogicalDeviceVM device, ref string error)
        {
            if (device.ModelAsElementObjectM.HasDynamicProperty("IDP_LORRITORDefinitionFile"))
            {
                DocumentVM doc = device.RootDocument;
                string folder;
                if (device.IsMaster)
                {
                    // For a master, the folder is the saved path with ".spl2" removed, e.g.
                    // "plant.spl2" becomes "plant". It is null when the document has never been
                    // saved.
                    folder = !String.IsNullOrEmpty(doc.SavedToFileFullPath) ? doc.SavedToFileFullPath.Replace(".spl2", "") : null;
                }
                else
                {
                    // A slave's folder gets "_Device_" plus its address, e.g. "plant_Device_3". If
                    // the device has no address property, "x" is used instead.
                    var logDevAddr = device.ModelAsElementObjectM.HasDynamicProperty("IDP_LogDevAddr") ? device["IDP_LogDevAddr"] : "x";
                    folder = !String.IsNullOrEmpty(doc.SavedToFileFullPath) ? (doc.SavedToFileFullPath.Replace(".spl2", "") + "_Device_" + logDevAddr) : null;
                }
                string defFileName = device["IDP_LORRITORDefinitionFile"] as string;
                string rootNodeName = "EtherCATInfo";

                // The template is cached on the shared library element, so every device built from
                // the same library element reuses the first loaded copy.
                if (device.ModelAsLogicalDeviceM.LibraryLogElement.LORRITORTemplate == null)
                    device.ModelAsLogicalDeviceM.LibraryLogElement.LORRITORTemplate = XmlExtension.LoadXmlWithVersionCheck(null, defFileName, ref error, rootNodeName);
                // A failed load returns here, before the slave recursion at the end of the method,
                // so this device's slaves are not processed either.
                if (device.ModelAsLogicalDeviceM.LibraryLogElement.LORRITORTemplate == null)
                    return;
                // The placeholder root name is replaced with the actual root element name. The
                // header scan below stops at the first line containing this name.
                rootNodeName = device.ModelAsLogicalDeviceM.LibraryLogElement.LORRITORTemplate.FirstNode.Parent.Name.LocalName;
                // This deep copy keeps the function passes from changing the cached template.
                XElement newElement = new XElement(device.ModelAsLogicalDeviceM.LibraryLogElement.LORRITORTemplate);
                // Functions run in list order, and each one receives the element returned by the
                // previous one.
                foreach(var fun in device.ModelAsLogicalDeviceM.LibraryLogElement.LORRITORFunctions)
                    newElement = fun.EvaluateFunctions(newElement, rootNodeName, device, ref error);
                //after evaluate all for devices, we can evaluate things for master only (like VendorSpecific)
                if (device.IsMaster)
                    foreach (ObjectVM devC in device.ChildrenVM)
                        if (devC is LogicalItemVM)
                            foreach(var fun in ((LogicalItemVM)devC).ModelAsLogicalElementM.LibraryLogElement.LORRITORMasterFunctions)
                                newElement = fun.EvaluateFunctions(newElement, rootNodeName, device, devC, ref error);
                // CRC functions run last, so they see the content as already changed by the device
                // and master passes.
                foreach (var fun in device.ModelAsLogicalDeviceM.LibraryLogElement.LORRITOR_CRCFunctions)
                    newElement = fun.EvaluateFunctions(newElement, rootNodeName, device, ref error);
                if (newElement != null)
                {
                    // The raw file is read again because serializing the XElement drops the XML
                    // declaration and anything else before the root. Lines are copied up to, but
                    // not including, the first line that contains the root name, since the
                    // element's own serialization supplies that line.
                    StreamReader reader = new StreamReader(SafePlcApi.Current.LibraryProvider.LibrarySystem.GetStream(defFileName, ref error));
                    string resultFile = reader.ReadLine() + "\n"; //add xml version
                    string auxLine = reader.ReadLine();
                    while (!auxLine.Contains(rootNodeName))
                    {
                        resultFile += auxLine + "\n";
                        auxLine = reader.ReadLine();
                    }
                    ConfigurationMappingLORRITOR configurationMappingLORRITOR = new ConfigurationMappingLORRITOR(null, Path.GetExtension(defFileName));
                    // Two-space indentation becomes tabs in both the header and the body before
                    // ASCII encoding.
                    byte[] configurationBytes = ASCIIEncoding.ASCII.GetBytes(Regex.Replace(resultFile, "  ", "\t") + Regex.Replace(newElement.ToString(), "  ", "\t"));
                    configurationMappingLORRITOR.SaveToFile(folder, configurationBytes, "");
                }
            }
            // Only non-slave devices recurse, which descends from a master into each of its slave
            // devices.
            if(!device.IsSlave)
                if (device.SlaveChildren != null)
                    foreach (LogicalDeviceVM loD in device.SlaveChildren)
                    {
                        GenerateESIifEnabled(loD, ref error);
                    }
        }


        /// <summary>
        /// Path segments look like `Name[index]` and are joined by dots. An index may be a literal
        /// or a `{key}` looked up in `inputs`. Example: for "Module[{m}].Entry[2]" with m=1, the
        /// element name is "Module", the index is "1" and the rest is "Entry[2]". The second Module
        /// element is chosen, and the search continues in its children.
        /// </summary>
        public static XElement getElementByPath(IEnumerable<XNode> nodoes, String path, Dictionary<String, Object> inputs)
        {
            String element = Regex.Replace(path, "\\[.*", "");
            String input = (Regex.Replace(Regex.Replace(path, "\\].*", ""), ".*\\[", ""));
            String index = null;
            if (input.StartsWith("{") && input.EndsWith("}"))
            {
                String key = input.Substring(1, input.Length - 2);
                index = inputs[key].ToString();
            }
            else
            {
                index = input;
            }
            var newPath = Regex.Replace(path, "^" + element + "\\[" + input + "\\]\\.", "");
            int nodesSeen = 0;
            int realIndex = 0;
            // A segment with no brackets yields its own name as the index. That fails to parse,
            // leaving 0, so the first element with that name is taken.
            int.TryParse(index, out realIndex);
            foreach (var node in nodoes)
            {
                if (node is XElement)
                {
                    XElement element2 = (XElement)node;
                    if (element2.Name.LocalName.Equals(element))
                    {
                        // Only elements with the matching name are counted, so the index is
                        // zero-based among siblings with that name.
                        if (nodesSeen >= realIndex)
                        {
                            if (path.Contains("."))
                                return getElementByPath(element2.Nodes(), newPath, inputs);
                            else
                                //we are done
                                return element2;
                        }
                        else
                            nodesSeen++;

                    }
                }
            }

            // Null when fewer elements match than the index requires, or when a recursive step
            // finds nothing.
            return null;
        }

        public static Dictionary<String, Object> evaluateInputs(Dictionary<String, Object> inputs, LogicalDeviceVM device)
        {
            return evaluateInputs(inputs, device, null);
        }

        /// <summary>
        /// Resolves in two passes. Keys without "{" are looked up in the model right away. Keys
        /// with "{" are kept unchanged and then resolved by evaluateDependentInputs, which can use
        /// the values from the first pass. Lookups go to `item` when one is given, otherwise to the
        /// device or the device a `Device[n].` prefix selects.
        /// </summary>
        public static Dictionary<String, Object> evaluateInputs(Dictionary<String, Object> inputs, LogicalDeviceVM device, ObjectVM item)
        {
            Dictionary<String, Object> result = new Dictionary<string, object>();
            Dictionary<String, Object> restOfEvalInputs = new Dictionary<string, object>();

            foreach (var iKey in inputs.Keys)
            {
                if (!iKey.Contains("{")) // we have a constant path, lets get the value from LD
                    restOfEvalInputs.Add(iKey, inputs[iKey]);
                else
                    result.Add(iKey, inputs[iKey]);
            }


            foreach (var rKey in restOfEvalInputs.Keys)
            {
                ElementObjectVM foundVM;
                string foundPath;
                object inputVar = null;

                string path = rKey;

                if (item == null)
                {

                    LogicalDeviceVM aux = device;
                    // `Device[0].` means the master or complex parent of a slave, or the device
                    // itself when it is not a slave. Any other number selects the slave whose
                    // address equals that number, e.g. "Device[3].X" looks up "X" on the slave
                    // with address 3.
                    if (rKey.StartsWith("Device["))
                    {
                        string indexOfSlave = Regex.Match(rKey, @"\d+").Value;
                        if (indexOfSlave.Equals("0"))
                        {
                            path = rKey.Replace("Device[0].", "");
                            if (device.IsSlave)
                                aux = device.GetParentMasterOrComplexDevice();
                        }
                        else
                        {
                            path = Regex.Replace(rKey, @"Device\[\d+\]\.", "");
                            if (device.IsSlave)
                                aux = getSlaveByIndex(device.GetParentMasterOrComplexDevice(), indexOfSlave);

                            else
                                aux = getSlaveByIndex(device, indexOfSlave);
                        }
                    }
                    inputVar = aux.GetValueFromPropertyPath(path, out foundVM, out foundPath, true);
                }
                else if (item is LogicalItemVM)
                {
                   inputVar = ((LogicalItemVM)item).GetValueFromPropertyPath(path, out foundVM, out foundPath, true);
                }
                else if (item is LogicalDeviceVM)
                {
                    inputVar = ((LogicalDeviceVM)item).GetValueFromPropertyPath(path, out foundVM, out foundPath, true);
                }

                // A key that cannot be resolved keeps its original value, so it remains in the
                // result for the dependent pass.
                if (inputVar != null)
                {
                    result.Add(rKey, inputVar);
                }
                else
                {
                    //Probably nested list index, we analyze this later
                    result.Add(rKey, inputs[rKey]);
                }
            }

            evaluateDependentInputs(result, device, item);
            return result;
        }

        /// <summary>
        /// Changes `inputs` in place. Only keys containing "{" are resolved, and in the device case
        /// their placeholders are filled in by updatePath before the lookup.
        /// </summary>
        public static void evaluateDependentInputs(Dictionary<String, Object> inputs, LogicalDeviceVM device, ObjectVM item)
        {
            // The keys are copied into a separate dictionary because the loop below writes to
            // `inputs`, which would break an enumeration of its own keys.
            Dictionary<String, Object> restOfEvalInputs = new Dictionary<string, object>();

            foreach (var iKey in inputs.Keys)
            {
                if (iKey.Contains("{")) // we have a dependable path, lets get the target index
                    restOfEvalInputs.Add(iKey, inputs[iKey]);
            }


            foreach (var rKey in restOfEvalInputs.Keys)
            {
                ElementObjectVM foundVM;
                string foundPath;
                object inputVar = null;

                string path = rKey;

                if (item == null)
                {

                    LogicalDeviceVM aux = device;
                    if (rKey.StartsWith("Device["))
                    {
                        string indexOfSlave = Regex.Match(rKey, @"\d+").Value;
                        if (indexOfSlave.Equals("0"))
                        {
                            path = rKey.Replace("Device[0].", "");
                            if (device.IsSlave)
                                aux = device.GetParentMasterOrComplexDevice();
                        }
                        else
                        {
                            path = Regex.Replace(rKey, @"Device\[\d+\]\.", "");
                            if (device.IsSlave)
                                aux = getSlaveByIndex(device.GetParentMasterOrComplexDevice(), indexOfSlave);

                            else
                                aux = getSlaveByIndex(device, indexOfSlave);
                        }
                    }
                    // Placeholders are substituted only on this device branch. The item branches
                    // look up the raw key.
                    inputVar = aux.GetValueFromPropertyPath(updatePath(path, inputs), out foundVM, out foundPath, true);
                }
                else if (item is LogicalItemVM)
                {
                    inputVar = ((LogicalItemVM)item).GetValueFromPropertyPath(path, out foundVM, out foundPath, true);
                }
                else if (item is LogicalDeviceVM)
                {
                    inputVar = ((LogicalDeviceVM)item).GetValueFromPropertyPath(path, out foundVM, out foundPath, true);
                }

                if (inputVar != null)
                {
                    inputs[rKey] = inputVar;
                    // The value is stored under the original key and also under the substituted
                    // key, e.g. under both "List[{i}].Value" and "List[2].Value" when i=2.
                    inputs[updatePath(rKey, inputs)] = inputVar;
                }
                else
                {
                    //Probably nested list index not found
                    if (item == null)
                        inputs[rKey] = null;
                    else
                        inputs[rKey] = inputs[path];
                }
            }
        }

        /// <summary>
        /// Replaces each `{word}` with the string form of its value, e.g. "Obj[{n}].Val" with n=4
        /// becomes "Obj[4].Val". A placeholder whose value is null is left as it is. A key that is
        /// missing from `inputs` makes the dictionary indexer throw.
        /// </summary>
        public static String updatePath(String _path, Dictionary<String, Object> inputs)
        {
            Regex rx = new Regex(@"{\w*}");
            foreach (Match match in rx.Matches(_path))
            {
                String key = match.Value.Substring(1, match.Value.Length - 2);
                if (inputs[key] != null)
                    _path = _path.Replace(match.Value, inputs[key].ToString());
            }
            return _path;
        }

        /// <summary>
        /// Returns the slave whose address property equals the parsed index. The match succeeds
        /// only when that property holds an int with that value. If no slave matches, or anything
        /// inside the try throws, the master itself is returned.
        /// </summary>
        private static LogicalDeviceVM getSlaveByIndex(LogicalDeviceVM master, string index)
        {
            try
            {
                foreach (LogicalDeviceVM slaveDevice in master.SlaveChildren)
                    if(slaveDevice["IDP_LogDevAddr"].Equals(int.Parse(index)))
                        return slaveDevice;
            }
            catch
            {

            }
            return master;
        }
    }
}
