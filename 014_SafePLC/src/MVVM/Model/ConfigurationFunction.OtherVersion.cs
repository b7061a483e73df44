using SafePLC.Core.Communications.MainDevice;
using SafePLC.Core.Configuration;
using SafePLC.Core.Utilities;
using SafePLC.MVVM.ViewModel.Document;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using SafePLC.MVVM.ViewModel.Document.Base;
using System.Reflection;

namespace SafePLC.MVVM.Model
{
    /// <summary>
    /// Moves settings between the master device and the configuration data selected by its Name. It
    /// never produces a value.
    /// </summary>
    internal class ConfigurationFunction : BaseFunction
    {
        /// <summary>
        /// Method to evaluate the configuration code for the master device
        /// </summary>
        /// <param name="masterDevice">Master device whose configuration data is used</param>
        /// <param name="configurations">Configuration mappings</param>
        public void WriteToConfiguration(LogicalDeviceVM masterDevice, ConfigurationMgr configurations, Boolean usePresetValues, ref string error)
        {
            if (this.Code != null)
            {
                // Inputs are reset on every call, so Acc and AccDefault start as Int32 0. Mapping
                // and data are looked up by _name, and CanBeCalledForConfiguration tells whether a
                // mapping exists.
                Inputs["Acc"] = 0;
                Inputs["AccDefault"] = 0;
                Inputs["ConfigurationMgr"] = configurations;
                Inputs["ConfigurationMapping"] = configurations[_name];
                Inputs["ConfigurationData"] = masterDevice.ModelAsLogicalDeviceM.DeviceConfiguration[_name];
                Inputs["MasterDevice"] = masterDevice;
                // PRESET is stored as the string "True" or "False", not as a Boolean.
                if (usePresetValues)
                    Inputs["PRESET"] = "True";
                else
                    Inputs["PRESET"] = "False";


                this.Code.Evaluate(Inputs, ref error);

                // This runs only after Code has finished. Any ElementObjectVM left in Inputs
                // without a ParentVM is then marked not alive.
                foreach (var input in Inputs)
                {
                    if (input.Value is ElementObjectVM && ((ElementObjectVM)(input.Value)).ParentVM == null)
                        ((ElementObjectVM)(input.Value)).IsAlive = false;
                }
            }
            else
            {
                this.AddErrorLine(ref error, "Code is null.");
            }
        }

        String _name = "";

        /// <summary>
        /// Method returns true if there is configuration mapping for this configuration and false if doesn't
        /// </summary>
        /// <param name="configurations">Configuration mappings</param>
        /// <returns>True if a mapping exists</returns>
        public Boolean CanBeCalledForConfiguration(ConfigurationMgr configurations)
        {
            return configurations[_name] != null;
        }

        public override object GetValue(ref string error)
        {
            return null; //Configuration functions can only be called to read/write data to main device and not to calculate something
        }

        /// <summary>
        /// Method to parse function from xml node
        /// </summary>
        /// <param name="parentNode">Xml node with the function definition</param>
        /// <param name="error">Collected error text</param>
        /// <returns>Parsed function or null</returns>
        public new static ConfigurationFunction Parse(XmlNode parentNode, ref string error)
        {
            ConfigurationFunction function = new ConfigurationFunction();
            function._xmlPath = parentNode.GetXmlPath();

            if (parentNode.ChildNodes.Count == 0)
            {
                function.AddErrorLine(ref error, "Empty function definition.");
                return null;
            }

            IEnumerable<XmlElement> xmlElements = parentNode.ChildNodes.OfType<XmlElement>();

            // Exactly one child element is required. Otherwise null is returned without an error
            // line.
            if (xmlElements.Count() != 1)
            {
                return null;
            }

            if (parentNode.Attributes["Name"] == null)
            {
                function.AddErrorLine(ref error, "Missing Name attribute in <Configuration> node.");
                return null;
            }
            function._name = parentNode.Attributes["Name"].InnerText;

            // These must be set before Code is parsed. SetInstruction checks the flag while
            // parsing, and Set's CurrentObject lookup needs the key to exist.
            function.Inputs["AllowToSetPropertyValuesFromCode"] = true;
            function.Inputs["CurrentObject"] = null;
            function.Code = BaseCode.Parse(xmlElements.First(), function.Inputs, ref error, function);
            if (function.Code == null)
            {
                function.AddErrorLine(ref error, "Other nodes than Code nodes not yet supported.");
                return null;
            }
            return function;
        }
    }
}
