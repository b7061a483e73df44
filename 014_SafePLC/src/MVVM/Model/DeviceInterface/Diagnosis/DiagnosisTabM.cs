/*
 * Holds one diagnosis tab. The constructor loads a protocol XML file that defines a data script, a
 * visibility script and a map from field names to byte offsets and types. Refresh runs the data
 * script against a view model's connection and stores the returned byte array, and
 * GetPropertyFromData then reads a field from that array as a double, found by its path. Until
 * Refresh produces data, every property read returns 0.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml.Linq;
using SafePLC.Core;
using SafePLC.Core.Configuration;
using SafePLC.Core.Interfaces;
using SafePLC.Core.Utilities;
using SafePLC.MVVM.Model.Library.LibraryObjects;
using SafePLC.MVVM.Model.Library.Categories;
using SafePLC.MVVM.ViewModel.DeviceInterface.Diagnosis;

namespace SafePLC.MVVM.Model.DeviceInterface.Diagnosis
{
    [DataContract(IsReference = false)]
    internal class DiagnosisTabM : VisualElementM, IDiagnosisTabM
    {
        #region Constants

        public const string ProtocolPropertyPathPrefix = "Data";

        #endregion

        #region Constructor / Initialization

        public DiagnosisTabM(
            string protocolFilePath, 
            ElementData elementData, 
            Dictionary<string, TableViewCategory> tableViewCategories)
            : base(0, elementData, new VisualData())
        {
            // A missing or unreadable protocol file leaves the scripts and the field map null, so
            // Refresh does nothing and reads return 0.
            TryParseProtocolFile(protocolFilePath);
            TableViewCategories = tableViewCategories;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Raw bytes from the last Refresh that returned a result; null until then.
        /// </summary>
        public byte[] Data { get; private set; }
        public ScriptFunction DataFunction { get; set; }
        public ScriptFunction VisibilityFunction { get; set; }
        /// <summary>
        /// Maps a field name to the offset and type name used to decode that field from Data.
        /// </summary>
        public Dictionary<string, CfgProperty2> DataDefinition { get; set; }        // Key is Property Name
        public Dictionary<string, TableViewCategory> TableViewCategories { get; set; }

        #endregion

        #region

        /// <summary>
        /// Returns 0 when no data has been read, when the path lacks the prefix or when the field
        /// is not defined; otherwise it decodes the field at its offset.
        /// </summary>
        public double GetPropertyFromData(string propertyPath)
        {
            if (Data == null)
            {
                return 0;
            }

            if (propertyPath.StartsWith(ProtocolPropertyPathPrefix) && Data != null)
            {
                // Drops the prefix plus one separator character, e.g. "Data.Speed" becomes
                // "Speed", which is the key looked up in DataDefinition.
                string definition = new string(propertyPath.Skip(ProtocolPropertyPathPrefix.Length + 1).ToArray());

                if (DataDefinition != null && DataDefinition.ContainsKey(definition))
                {
                    CfgProperty2 offset = DataDefinition[definition];
                    return ConvertByteArrayToDouble(Data, offset.Offset, offset.TypeString);
                }
            }
            return 0;
        }

        #endregion

        #region Refresh

        /// <summary>
        /// A null script result leaves Data unchanged, so it keeps its last value when the script
        /// returns nothing.
        /// </summary>
        public void Refresh(DiagnosisTabVM viewModel)
        {
            if (DataFunction == null)
            {
                return;
            }

            object result = DataFunction.Evaluate(viewModel, viewModel.ConnectClass);
            if (result != null)
            {
                // The script result must be a byte array, because the direct cast throws for any
                // other type.
                Data = (byte[])result;
            }
        }

        #endregion

        #region Private methods

        private bool TryParseProtocolFile(string configurationFilePath)
        {
            if (string.IsNullOrEmpty(configurationFilePath))
            {
                return false;
            }

            ILibrarySystem librarySystem = SafePlcApi.Current.LibraryProvider.LibrarySystem;
            if (librarySystem == null || !librarySystem.FileExists(configurationFilePath))
            {
                return false;
            }

            string version = string.Empty;
            // version is filled here and then passed by reference to each ScriptFunction.Parse
            // call below.
            XElement xRoot = SafePLC.Core.Utilities.XmlExtension.LoadXmlWithVersionCheck(null, configurationFilePath, ref version, "Root");
            if (xRoot == null)
            {
                return false;
            }

            XElement xProtocol = xRoot.Element("DiagnosisProtocol");
            if (xProtocol == null)
            {
                return false;
            }

            XElement xFunction = xProtocol.Element("DataFunction");
            if (xFunction != null)
            {
                if (xFunction.Element("ScriptFunction") == null)
                {
                    return false;
                }
                DataFunction = (ScriptFunction)ScriptFunction.Parse(xFunction.Element("ScriptFunction"), null, ref version);
            }

            XElement xVisFunction = xProtocol.Element("VisibilityFunction");
            if (xVisFunction != null)
            {
                if (xVisFunction.Element("ScriptFunction") == null)
                {
                    return false;
                }
                VisibilityFunction = (ScriptFunction)ScriptFunction.Parse(xVisFunction.Element("ScriptFunction"), null, ref version);
            }

            XElement xDataDefinition = xProtocol.Element("DataDefinition");
            if (xDataDefinition != null)
            {
                // The capacity is the element count, but entries with missing attributes, a
                // non-integer offset or an unknown type are skipped.
                DataDefinition = new Dictionary<string, CfgProperty2>(xDataDefinition.Elements().Count());

                foreach (XElement xDefinition in xDataDefinition.Elements())
                {
                    if (xDefinition.Attribute("Offset") != null && xDefinition.Attribute("Type") != null)
                    {
                        int offset;
                        string typeString = xDefinition.Attribute("Type").Value;
                        if (int.TryParse(xDefinition.Attribute("Offset").Value, out offset))
                        {
                            // Only type names that resolve under the System namespace are kept;
                            // e.g. "Int16" resolves to System.Int16, while an unknown name is
                            // dropped.
                            if (Type.GetType(String.Format("System.{0}", typeString)) == null)
                            {
                                continue;
                            }

                            // Add throws on a repeated element name, so each field name must
                            // appear only once in the definition.
                            DataDefinition.Add(
                                xDefinition.Name.LocalName,
                                new CfgProperty2
                                {
                                    Offset = offset,
                                    TypeString = typeString,
                                });
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Decodes in the machine's byte order through BitConverter; types other than the five
        /// listed, and offsets past the end, give 0.
        /// </summary>
        private double ConvertByteArrayToDouble(byte[] array, int start, string typeName)
        {
            if (start >= array.Length)
            {
                return 0.0;
            }

            switch (typeName)
            {
                case "Byte": return array[start];
                case "Int16": return BitConverter.ToInt16(array, start);
                case "UInt16": return BitConverter.ToUInt16(array, start);
                case "Int32": return BitConverter.ToInt32(array, start);
                case "UInt32": return BitConverter.ToUInt32(array, start);
            }
            return 0.0;
        }

        #endregion
    }
}
