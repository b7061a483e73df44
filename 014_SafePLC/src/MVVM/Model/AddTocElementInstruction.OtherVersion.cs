/*
 * Adds one entry to a table-of-contents mapping, built from four XML attribute expressions. Parse
 * reads Path (optional, empty by default), Type and ClassId (both required) and Count (default
 * "1"), passes each to FillInputs, and keeps them as unevaluated strings. Evaluate resolves them
 * against the inputs at run time and checks that the struct name is non-empty. It also checks that
 * class id and count fit the unsigned 16-bit range, then calls AddTocElement on the
 * ConfigurationMappingToc found under the ConfigurationMapping key. Any failed check appends to
 * error and returns null before the mapping is touched.
 */
using System.Collections.Generic;
using System.Xml;
using SafePLC.Core.Common.Code;
using SafePLC.Core;
using SafePLC.Core.Configuration;
using SafePLC.Core.Configuration.ConfigurationMappingTask;
using SafePLC.Core.Utilities;
using SafePLC.MVVM.ViewModel.Document;
using SafePLC.MVVM.ViewModel.Document.ConfigurationEditor;

namespace SafePLC.MVVM.Model
{
    class AddTocElementInstruction : BaseInstruction
    {
        /// <summary>
        /// The four fields hold raw attribute text. It is evaluated only inside Evaluate, so one
        /// parsed instruction can produce different entries for different input sets.
        /// </summary>
        private string _path;
        private string _type;
        private string _classId;
        private string _count;

        public override object Evaluate(Dictionary<string, object> inputs, ref string error)
        {
            object configurationMappingObject;
            // The object under ConfigurationMapping must be a ConfigurationMappingToc, because
            // AddTocElement is called on that type. A missing key or another type stops evaluation
            // here.
            if (!inputs.TryGetValue("ConfigurationMapping", out configurationMappingObject) || !(configurationMappingObject is ConfigurationMappingToc)) {
                AddErrorLine(ref error, "No ConfigurationMappingToc object for evaluating AddTocElement instruction.");
                return null;
            }

            var configurationMappingToc = (ConfigurationMappingToc) configurationMappingObject;
            var evaluatedPath = EvaluateInputAsString(_path, inputs, ref error);

            var structName = EvaluateInputAsString(_type, inputs, ref error);
           
            // Both null and an empty result are rejected. This also covers a Type attribute that
            // was present but empty, which Parse accepts.
            if (string.IsNullOrEmpty(structName)) {
                AddErrorLine(ref error, "Cannot evaluate AddTocElement instruction because struct name is empty. Source struct name: " + _type + ".");
                return null;
            }

            var classId = EvaluateInputAsDouble(_classId, inputs, ref error);

            ushort classIdushort = 0;
            // Bounds are checked on the double before the cast, and the cast then drops any
            // fraction. So 12.7 gives class id 12, while -1 or 70000 are rejected, as is a null
            // evaluation.
            if (!classId.HasValue || classId < ushort.MinValue || classId > ushort.MaxValue) {
                AddErrorLine(ref error, "Cannot evaluate AddTocElement instruction because class id is incorrect. Source ClassId: " + _classId + ".");
                return null;
            }

            classIdushort = (ushort)classId.Value;

            var count = EvaluateInputAsDouble(_count, inputs, ref error);

            ushort countushort = 0;
            // Count follows the same range rule. Without a Count attribute the expression is "1",
            // giving a count of 1.
            if (!count.HasValue || count < ushort.MinValue || count > ushort.MaxValue) {
                AddErrorLine(ref error, "Cannot evaluate AddTocElement instruction because count is incorrect. Source Count: " + _count + ".");
                return null;
            }

            countushort = (ushort) count.Value;

            configurationMappingToc.AddTocElement(evaluatedPath, structName, classIdushort, countushort);

            return null;
        }

        public static BaseCode Parse(XmlNode parentNode, Dictionary<string, object> inputs, ref string error)
        {
            var instruction = new AddTocElementInstruction();

            instruction._xmlPath = parentNode.GetXmlPath();

            if (parentNode.Attributes["Path"] != null) {
                instruction._path = parentNode.Attributes["Path"].InnerText;
            } else {
                instruction._path = "";
            }

            if (parentNode.Attributes["Type"] != null) {
                instruction._type = parentNode.Attributes["Type"].InnerText;
            } else {
                instruction.AddErrorLine(ref error, "Missing Type attribute in AddTocElement instruction.");
                return null;
            }

            // A ClassId attribute that is present but empty counts as missing. An empty Type
            // passes Parse and is only rejected later in Evaluate.
            if (parentNode.Attributes["ClassId"] != null && !string.IsNullOrEmpty(parentNode.Attributes["ClassId"].InnerText)) {
                instruction._classId = parentNode.Attributes["ClassId"].InnerText;
            } else {
                instruction.AddErrorLine(ref error, "Missing ClassId attribute in AddTocElement instruction.");
                return null;
            }

            if (parentNode.Attributes["Count"] != null && !string.IsNullOrEmpty(parentNode.Attributes["Count"].InnerText)) {
                instruction._count = parentNode.Attributes["Count"].InnerText;
            } else {
                instruction._count = "1";
            }

            // Each expression that Evaluate later resolves is handed to FillInputs with the shared
            // inputs dictionary, including the default "" path and the "1" count.
            FillInputs(instruction._path, inputs, ref error, instruction);
            FillInputs(instruction._type, inputs, ref error, instruction);
            FillInputs(instruction._classId, inputs, ref error, instruction);
            FillInputs(instruction._count, inputs, ref error, instruction);

            return instruction;
        }
    }
}
