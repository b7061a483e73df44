/*
 * Function tied to a configuration name that runs parsed code against a configuration byte array.
 * Parse needs a Name attribute and child elements, and parses the first child element as code
 * after putting AllowToSetPropertyValuesFromCode into the inputs. GetDataFromConfiguration fills
 * the inputs with accumulator values, mapping, name, data, a read-only flag and the master device,
 * then evaluates the code with that device. CanBeCalledForConfiguration lets callers pick the
 * matching function by name.
 */
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using SafePLC.Core.Configuration;
using SafePLC.Core.Utilities;
using SafePLC.Core.Xml;
using SafePLC.MVVM.Model;
using SafePLC.MVVM.ViewModel.Document;
using System.Linq;

namespace SafePLC.MVVM.Model
{
    class GetDataFromConfigurationFunction : BaseFunction
    {
        /// <summary>
        /// Read-only view of the name parsed from the Name attribute. It is empty for an unparsed
        /// instance.
        /// </summary>
        public string Name
        {
            get { return _name; }
        }

        public void GetDataFromConfiguration(LogicalDeviceVM masterDevice, byte[] configurationData, 
                                             ConfigurationMapping mapping, ref string error)
        {
            if (Code != null)
            {
                Inputs["Acc"] = 0;
				Inputs["AccDefault"] = 0;
				Inputs["ConfigurationMapping"] = mapping;
                // The configuration name is also passed to the code as an input.
                Inputs["ConfigurationName"] = _name;
                Inputs["ConfigurationData"] = configurationData;
                Inputs["ConfigurationDataAreReadOnly"] = true;
                Inputs["MasterDevice"] = masterDevice;
                
                // The master device is passed both as an input and as the device argument. The
                // item argument is null.
                Code.Evaluate(Inputs, masterDevice, null, ref error);
                return;
            }

            AddErrorLine(ref error, "Code is null.");
        }
        
        public bool CanBeCalledForConfiguration(string configurationName)
        {
            // Exact, case-sensitive comparison. An unparsed instance matches only the empty
            // string.
            return _name == configurationName;
        }

        public override object GetValue(ref string error)
        {
            // GetValue always returns null, since the function acts only through
            // GetDataFromConfiguration.
            return null;
        }

        public static GetDataFromConfigurationFunction Parse(XElement parentNode, ref string error)
        {
            GetDataFromConfigurationFunction result = new GetDataFromConfigurationFunction();
            result.NodeLocationInfo = parentNode.GetLocationInfo();

            // An element with no child elements, even with text, is rejected as an empty
            // definition.
            if (!parentNode.HasElements)
            {
                result.AddErrorLine(ref error, "Empty function definition.");
                return null;
            }

            if (parentNode.Elements().All(t => t.NodeType != XmlNodeType.Element))
            {
                return null; // comments
            }

            if (parentNode.Attribute("Name") == null)
            {
                result.AddErrorLine(ref error, "Missing Name attribute in <GetDataFromConfiguration> node.");
                return null;
            }

            result._name = parentNode.Attribute("Name").Value;
            
            // Stored before the code is parsed so the flag is present in the inputs seen by
            // BaseCode.Parse.
            result.Inputs["AllowToSetPropertyValuesFromCode"] = true;

            // Only the first child element is parsed, and any further elements are ignored.
            result.Code = BaseCode.Parse(parentNode.Elements().First(t => t.NodeType == XmlNodeType.Element), result.Inputs, ref error, result);
            if (result.Code == null)
            {
                result.AddErrorLine(ref error, "Other nodes than Code nodes not yet supported.");
                return null;
            }
            result.Inputs["CurrentObject"] = null;
            return result;
        }

        /// <summary>
        /// Defaults to an empty string rather than null, so the comparison in
        /// CanBeCalledForConfiguration never sees null from this side.
        /// </summary>
        private string _name = "";
    }
}
