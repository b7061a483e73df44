/*
 * Function bound to one configuration name that runs its parsed code over raw configuration bytes.
 * Parse requires a Name attribute and exactly one child element, parsed as code with
 * AllowToSetPropertyValuesFromCode already set in the inputs. GetDataFromConfiguration seeds the
 * inputs with the accumulator, mapping, byte array, a read-only flag and the master device, then
 * evaluates the code. Callers choose the function by matching names through
 * CanBeCalledForConfiguration.
 */
using System;
using System.Linq;
using System.Xml;
using System.Reflection;
using SafePLC.MVVM.ViewModel.NetworkConfiguration;
using SafePLC.Core.Utilities;
using SafePLC.MVVM.Model.Library;
using SafePLC.Core.UndoFw;
using SafePLC.Core;
using SafePLC.Core.DebugExport;
using SafePLC.Core.Configuration;
using SafePLC.MVVM.ViewModel.Document;
using SafePLC.MVVM.Model.Library.LibraryObjects.LibraryProperties.PropertyContent;
using SafePLC.MVVM.Model.Library.LibraryObjects.LibraryProperties;


namespace SafePLC.MVVM.Model
{
    class GetDataFromConfigurationFunction : BaseFunction
    {
        #region Members to serialize
        /// <summary>
        /// Empty until Parse copies the Name attribute, so an unparsed instance matches only an
        /// empty configuration name.
        /// </summary>
        private string _name = "";
        #endregion

        public GetDataFromConfigurationFunction() : base() { }


        public void GetDataFromConfiguration(LogicalDeviceVM masterDevice, byte[] configurationData, ConfigurationMapping mapping, ref string error)
        {
            if (Code != null)
            {
                // Acc and AccDefault are reset to int 0 on each call so one run's accumulator does
                // not carry into the next.
                Inputs["Acc"] = 0;
                Inputs["AccDefault"] = 0;
                Inputs["ConfigurationMapping"] = mapping;
                Inputs["ConfigurationData"] = configurationData;
                Inputs["ConfigurationDataAreReadOnly"] = true;
                Inputs["MasterDevice"] = masterDevice;
                Code.Evaluate(Inputs, ref error);
            }
            else
            {
                AddErrorLine(ref error, "Code is null.");
            }
        }


        public bool CanBeCalledForConfiguration(string configurationName)
        {
            // Exact, case-sensitive string comparison.
            return _name == configurationName;
        }

        public override object GetValue(ref string error)
        {
            // GetValue always returns null. The work happens in GetDataFromConfiguration.
            return null;
        }

        #region Parsing
        public static GetDataFromConfigurationFunction Parse(XmlNode parentNode, ref string error)
        {
            GetDataFromConfigurationFunction func = new GetDataFromConfigurationFunction();
            func._xmlPath = parentNode.GetXmlPath();

            if (parentNode.ChildNodes.Count == 0)
            {
                func.AddErrorLine(ref error, "Empty function definition.");
                return null;
            }
            // Zero element children (only text or comments) or more than one element make Parse
            // return null without adding an error line.
            if (parentNode.ChildNodes.OfType<XmlElement>().Count() != 1)
                return null;

            if (parentNode.Attributes["Name"] == null)
            {
                func.AddErrorLine(ref error, "Missing Name attribute in <GetDataFromConfiguration> node.");
                return null;
            }
            func._name = parentNode.Attributes["Name"].InnerText;

            // Set before BaseCode.Parse runs, so the flag is already in the inputs handed to the
            // code parser.
            func.Inputs["AllowToSetPropertyValuesFromCode"] = true;
            func.Code = BaseCode.Parse(parentNode.ChildNodes.OfType<XmlElement>().First(), func.Inputs, ref error, func);

            if (func.Code == null)
            {
                func.AddErrorLine(ref error, "Other nodes than Code nodes not yet supported.");
                return null;
            }
            // Added as a null entry after parsing, so the key exists before any evaluation.
            func.Inputs["CurrentObject"] = null;

            return func;
        }
        #endregion
    }
}
