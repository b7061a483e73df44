/*
 * Finds an element of the master device by a property path and stores it in the inputs variable
 * named by the Id attribute. Parse reads Id and Path and adds the Id key to inputs with a null
 * value. Evaluate requires ConfigurationMgr and MasterDevice entries, then resolves Path through
 * GetElementObjectFromPropertyPath. LoadItemInstruction reuses a LogicalElementVM found under the
 * same Id instead of creating one from the library.
 */
using System.Collections.Generic;
using System.Xml;
using SafePLC.Core.Configuration;
using SafePLC.MVVM.ViewModel.Document;
using SafePLC.MVVM.ViewModel.Document.Base;
using SafePLC.Core.Utilities;

namespace SafePLC.MVVM.Model
{
    class GetItemInstruction : BaseInstruction
    {
        public override object Evaluate(Dictionary<string, object> inputs, ref string error)
        {
            object configurationMgr;
            // Both required entries are checked by type; a missing or wrong-typed entry stops
            // evaluation with an error.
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
            if (masterDevice == null)
                return null;

            // Without an Id there is nowhere to store the result, so nothing is done.
            if (string.IsNullOrEmpty(_id))
                return null;

            string restPath;
            // The rest of the path after the element is discarded. A found object that is not a
            // LogicalElementVM is stored as null through the as cast.
            inputs[_id] = masterDevice.GetElementObjectFromPropertyPath(_path, out restPath) as LogicalElementVM;

            return null;
        }

        new public static BaseCode Parse(XmlNode parentNode, Dictionary<string, object> inputs, ref string error)
        {
            GetItemInstruction newGetItemInstruction = new GetItemInstruction();
            // The XML path is recorded so later errors can point at this node.
            newGetItemInstruction._xmlPath = SafePLC.Core.Utilities.XmlExtension.GetXmlPath(parentNode);

            XmlAttribute attribute = parentNode.Attributes["Id"];
            if (attribute != null && !string.IsNullOrEmpty(attribute.Value))
            {
                newGetItemInstruction._id = attribute.Value;
                // Adding the key at parse time declares the variable to later instructions before
                // any evaluation runs.
                inputs[newGetItemInstruction._id] = null;
            }

            // A missing or empty Path leaves _path null, and it is passed to the lookup unchanged.
            attribute = parentNode.Attributes["Path"];
            if (attribute != null && !string.IsNullOrEmpty(attribute.Value))
            {
                newGetItemInstruction._path = attribute.Value;
            }

            return newGetItemInstruction;
        }

        string _id;
        string _path;
    }
}
