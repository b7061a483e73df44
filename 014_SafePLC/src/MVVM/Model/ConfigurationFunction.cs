/*
 * Runs a named configuration script against a master device. Parse reads a node with a Name
 * attribute and one code child, and seeds Inputs so the script may set object properties.
 * WriteToConfiguration fills Inputs with the device's configuration data for that name and a
 * PRESET flag, replaces each ".UserDefined" entry with a changed-from-default bool through
 * EvaluateInputs, and runs the code. After the run it marks parentless element objects left in
 * Inputs as not alive. GetValue yields null, so the function does its work only through
 * WriteToConfiguration.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using SafePLC.Core.Configuration;
using SafePLC.Core.Xml;
using SafePLC.MVVM.ViewModel.Document;
using SafePLC.MVVM.ViewModel.Document.Base;
using DevExpress.Xpf.Core.Native;

namespace SafePLC.MVVM.Model
{
    internal class ConfigurationFunction : BaseFunction
    {
        //Parsing of ConfigurationFunction should always set AllowToSetPropertyValuesFromCode to true.
        //This code creates Dictionary<string,object> from Inputs.
        public void WriteToConfiguration(LogicalDeviceVM masterDevice, ConfigurationMgr configurations, bool usePresetValues, ref string error)
        {
            if (Code != null)
            {
                // Acc and AccDefault are reset to int 0 on every call, so a value left by an
                // earlier run does not carry over.
                Inputs["Acc"] = 0;
                Inputs["AccDefault"] = 0;
                Inputs["ConfigurationMgr"] = configurations;
                // This is the same lookup that CanBeCalledForConfiguration tests; a name with no
                // mapping stores null here.
                Inputs["ConfigurationMapping"] = configurations[_name];
                Inputs["ConfigurationData"] = masterDevice.ModelAsLogicalDeviceM.DeviceConfiguration[_name];
                Inputs["MasterDevice"] = masterDevice;
                // PRESET is stored as the text "True" or "False", not as a bool.
                if (usePresetValues)
                {
                    Inputs["PRESET"] = "True";
                }
                else
                {
                    Inputs["PRESET"] = "False";
                }
                // This must run after the keys above are set. The copy keeps every entry by
                // reference except keys ending in ".UserDefined", whose values become bools, and
                // Inputs is refilled from that copy so the code reads the replaced values.
                Dictionary<string, object> inputsCopy = EvaluateInputs(Inputs);
                Inputs.Clear();
                Inputs.AddRange(inputsCopy);
                // The code runs with the master device and no item. Its return value is discarded,
                // so results come only from what the code changes in Inputs and in objects.
                Code.Evaluate(Inputs, masterDevice, null, ref error);

                // Any ElementObjectVM still in Inputs that has no ParentVM after evaluation gets
                // IsAlive set to false.
                foreach (var item in Inputs)
                {
                    if (item.Value is ElementObjectVM && ((ElementObjectVM)item.Value).ParentVM == null)
                    {
                        ((ElementObjectVM)item.Value).IsAlive = false;
                    }
                }
            }
            else
            {
                AddErrorLine(ref error, "Code is null.");
            }
            return;
        }

        public bool CanBeCalledForConfiguration(ConfigurationMgr configurations)
        {
            return configurations[_name] != null;
        }

        public override object GetValue(ref string error)
        {
            return null;
        }

        //Creates copy of inputs. If input key ends with ".UserDefined", evaluate, rest just copy reference.
        private Dictionary<string, object> EvaluateInputs(Dictionary<string, object> inputs)
        {
            // The current object is read from the Inputs field, not from the inputs parameter. It
            // is only cast here and is dereferenced only when a ".UserDefined" key is met.
            ElementObjectVM currentObject = (ElementObjectVM)Inputs["CurrentObject"];
            Dictionary<string, object> copyInputs = new Dictionary<string, object>();
            foreach (string key in inputs.Keys)
            {
                object value = inputs[key];

                if (key.EndsWith(".UserDefined"))
                {
                    // The property name is the text before the first dot, e.g. "Speed.UserDefined"
                    // gives "Speed".
                    string propertyName = key.Split('.')[0];
                    BaseProperty property = currentObject.GetDynamicProperty(propertyName) as BaseProperty;
                    if (property != null)
                    {
                        // When DefaultValue returns null, DefaultDefaultValue is used instead. For
                        // example, if Speed is 10 and its default is 5, the entry becomes true,
                        // and equal values give false. A name that does not resolve to a
                        // BaseProperty keeps the entry's original value.
                        object defaultValue = property.DefaultValue() ?? property.DefaultDefaultValue();
                        //bool value indicates if value of property should be set to configuration.
                        value = !currentObject[propertyName].Equals(defaultValue);
                    }
                }

                copyInputs.Add(key, value);
            }
            return copyInputs;
        }

        /// <summary>
        /// Returns null with an error when the node has no children, has no Name attribute, or its
        /// first element child does not parse as code.
        /// </summary>
        public static ConfigurationFunction Parse(XElement parentNode, ref string error)
        {
            ConfigurationFunction newInstance = new ConfigurationFunction();
            newInstance.NodeLocationInfo = parentNode.GetLocationInfo();

            if (!parentNode.HasElements)
            {
                newInstance.AddErrorLine(ref error, "Empty function definition.");
                return null;
            }

            // Returns null without adding any error text.
            if (parentNode.Elements().All(t => t.NodeType != XmlNodeType.Element))
            {
                //No children - maybe dll function.
                return null;
            }

            if (parentNode.Attribute("Name") == null)
            {
                newInstance.AddErrorLine(ref error, "Missing Name attribute in <Configuration> node.");
                return null;
            }
            newInstance._name = parentNode.Attribute("Name").Value;

            // This flag lets SetInstructions with a Property target parse inside this function's
            // code. CurrentObject starts as null.
            newInstance.Inputs["AllowToSetPropertyValuesFromCode"] = true;
            newInstance.Inputs["CurrentObject"] = null;
            // Only the first element child is parsed; any further children are ignored.
            newInstance.Code = BaseCode.Parse(parentNode.Elements().First(t => t.NodeType == XmlNodeType.Element), newInstance.Inputs, ref error, newInstance);

            if (newInstance.Code == null)
            {
                newInstance.AddErrorLine(ref error, "Other nodes than Code nodes not yet supported.");
                return null;
            }

            return newInstance;
        }

        /// <summary>
        /// The same key indexes both ConfigurationMgr and the device's DeviceConfiguration. It is
        /// set only from the Name attribute.
        /// </summary>
        private string _name = "";
    }
}
