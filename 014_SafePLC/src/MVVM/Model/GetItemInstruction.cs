/*
 * Looks up an element of the master device by a property path and stores it in the inputs variable
 * named by the Id attribute. Parse reads Id and Path and registers the Id key in inputs with a
 * null value. Evaluate requires ConfigurationMgr and MasterDevice entries of the right types, then
 * resolves the path through GetElementObjectFromPropertyPath. LoadItemInstruction can then reuse a
 * LogicalElementVM stored under the same Id instead of creating one.
 */
using System;
using System.Collections.Generic;
using SafePLC.MVVM.ViewModel.Document;
using SafePLC.Core;
using SafePLC.Core.Configuration;
using SafePLC.Core.Xml;
using System.Xml.Linq;
using SafePLC.MVVM.ViewModel.Document.Base;

namespace SafePLC.MVVM.Model
{
    class GetItemInstruction : BaseInstruction
    {
        private string _id;
        private string _path;

        public override object Evaluate(Dictionary<string, object> inputs, LogicalDeviceVM device, ObjectVM item, ref string error)
        {
            object outObject;

            // A missing entry and a wrong-typed entry both stop evaluation with the same error.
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

            if(masterVM == null)
            {
                return null;
            }

            // With no Id there is no variable to receive the result, so the lookup is skipped.
            if (String.IsNullOrEmpty(_id))
            {
                return null;
            }


            string restPart;

            // The remaining path is discarded. A result that is not a LogicalElementVM becomes
            // null through the as cast.
            inputs[_id] = masterVM.GetElementObjectFromPropertyPath(_path, out restPart) as LogicalElementVM;

            return null;
        }

        public static new BaseCode Parse(XElement parentNode, Dictionary<string, object> inputs, ref string error)
        {
            GetItemInstruction result = new GetItemInstruction();
            // The node location is kept so errors can point at the XML source.
            result.NodeLocationInfo = parentNode.GetLocationInfo();
            XAttribute attr = parentNode.Attribute("Id");
            if (attr != null && !String.IsNullOrEmpty(attr.Value))
            {
                result._id = attr.Value;
                // Registering the Id with null at parse time lets later instructions refer to the
                // variable before this one has run.
                inputs[result._id] = null;
            }
            attr = parentNode.Attribute("Path");
            if (attr != null && !String.IsNullOrEmpty(attr.Value))
            {
                // Without a Path attribute, _path stays null and is passed to the lookup
                // unchanged.
                result._path = attr.Value;
            }

            return result;
        }
    }
}
