/*
 * Registers one table-of-contents element (path, struct type, class id, count) in a
 * ConfigurationMappingToc. Parse keeps the attribute expressions as text: Path defaults to "",
 * Type and ClassId must be present, and Count defaults to "1". Every expression is passed to
 * FillInputs. Evaluate fetches the mapping from the ConfigurationMapping input, resolves the
 * expressions, validates them, and only then calls AddTocElement, so a rejected value leaves the
 * mapping unchanged.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using SafePLC.Core;
using SafePLC.Core.Compiler.LORRITOR;
using SafePLC.Core.Configuration;
using SafePLC.Core.Utilities;
using SafePLC.Core.Xml;
using SafePLC.MVVM.ViewModel;
using SafePLC.MVVM.ViewModel.Document;
using SafePLC.MVVM.ViewModel.Document.Base;
using SafePLC.MVVM.ViewModel.Library;


namespace SafePLC.MVVM.Model
{
    class AddTocElementInstruction : BaseInstruction
    {
        /// <summary>
        /// The four fields are unevaluated expressions taken from the XML attributes; their values
        /// depend on the inputs passed to each Evaluate call.
        /// </summary>
        private string _path;
        private string _type;
        private string _classId;
        private string _count;

        public override object Evaluate(System.Collections.Generic.Dictionary<string, object> inputs, LogicalDeviceVM device, ObjectVM item, ref string error)
        {
            object configurationMappingTocObj;
            // The mapping must exist and be a ConfigurationMappingToc. A plain mapping of another
            // type fails IsInstanceOfType and the instruction reports an error.
            if(!inputs.TryGetValue("ConfigurationMapping", out configurationMappingTocObj) ||
                !typeof(ConfigurationMappingToc).IsInstanceOfType(configurationMappingTocObj))
            {
                AddErrorLine(ref error, "No ConfigurationMappingToc object for evaluating AddTocElement instruction.");
                return null;
            }
            ConfigurationMappingToc configurationMappingTocObject =
                (ConfigurationMappingToc)configurationMappingTocObj;

            string path = EvaluateInputAsString(_path, inputs, ref error);
            string type = EvaluateInputAsString(_type, inputs, ref error);
            // An empty struct name is refused whether it came from an empty Type attribute or from
            // an expression that resolved to nothing.
            if (String.IsNullOrEmpty(type))
            {
                AddErrorLine(ref error, "Cannot evaluate AddTocElement instruction because struct name is empty. Source struct name: " + _type + ".");
                return null;
            }
            double? classIdEvaluated = EvaluateInputAsDouble(_classId, inputs, ref error);
            ushort classId = 0;
            // Valid class ids are 0 to 65535, tested before truncation. An evaluated 300.9 stores
            // 300, and 65536 or a null result abort with an error.
            if (classIdEvaluated == null || classIdEvaluated < 0 || classIdEvaluated > 65535)
            {
                AddErrorLine(ref error, "Cannot evaluate AddTocElement instruction because class id is incorrect. Source ClassId: " + _classId + ".");
                return null;
            }
            classId = (ushort)classIdEvaluated.Value;
            double? countEvaluated = EvaluateInputAsDouble(_count, inputs, ref error);
            ushort count = 0;
            // Count uses the same 0 to 65535 rule. The default expression "1" yields one element.
            if (countEvaluated == null || countEvaluated < 0 || countEvaluated > 65535)
            {
                AddErrorLine(ref error, "Cannot evaluate AddTocElement instruction because count is incorrect. Source Count: " + _count + ".");
                return null;
            }
            count = (ushort)countEvaluated.Value;

            // Path may be empty here, since Parse substitutes "" when the Path attribute is
            // missing.
            configurationMappingTocObject.AddTocElement(path, type, classId, count);
            
            return null;
        }
        
        public new static BaseCode Parse(XElement parentNode, Dictionary<string, object> inputs, ref string error)
        {
            AddTocElementInstruction result = new AddTocElementInstruction();
            result.NodeLocationInfo = parentNode.GetLocationInfo();
            if(parentNode.Attribute("Path") != null)
            {
                result._path = parentNode.Attribute("Path").Value;
            }
            else
            {
                result._path = "";
            }
            if(parentNode.Attribute("Type") != null)
            {
                result._type = parentNode.Attribute("Type").Value;
            }
            else
            {
                result.AddErrorLine(ref error, "Missing Type attribute in AddTocElement instruction.");
                return null;
            }
            // ClassId must be present and non-empty, while Count falls back to "1" in both cases.
            if(parentNode.Attribute("ClassId") != null && !String.IsNullOrEmpty(parentNode.Attribute("ClassId").Value))
            {
                result._classId = parentNode.Attribute("ClassId").Value;
            }
            else
            {
                result.AddErrorLine(ref error, "Missing ClassId attribute in AddTocElement instruction.");
                return null;
            }
            if(parentNode.Attribute("Count") != null && !String.IsNullOrEmpty(parentNode.Attribute("Count").Value))
            {
                result._count = parentNode.Attribute("Count").Value;
            }
            else
            {
                result._count = "1";
            }
            // FillInputs receives all four expressions, including the defaults, so every string
            // that Evaluate resolves has passed through it.
            FillInputs(result._path, inputs, ref error, result);
            FillInputs(result._type, inputs, ref error, result);
            FillInputs(result._classId, inputs, ref error, result);
            FillInputs(result._count, inputs, ref error, result);

            return result;
        }
    }
}
