using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows;
using System.Xml;
using SafePLC.Core.Interfaces;
using SafePLC.Core.UndoFw;
using SafePLC.MVVM.Commands.Document;
using SafePLC.MVVM.Helpers;
using SafePLC.MVVM.Languages;
using SafePLC.MVVM.Model.Document;
using SafePLC.MVVM.Model.Document.Base;
using SafePLC.MVVM.Model.Document.Embedded;
using SafePLC.MVVM.Model.Document.Functions;
using SafePLC.MVVM.Model.Document.Properties;
using SafePLC.MVVM.Model.Document.Resources;
using SafePLC.Core.Plc;
using SafePLC.MVVM.Model.Library.Categories;
using SafePLC.MVVM.Model.Library.LibraryObjects;
using SafePLC.MVVM.DFL;
using SafePLC.MVVM.ViewModel.Document;
using SafePLC.Core.Connection;
using SafePLC.Core.Utilities;
using SafePLC.MVVM.ViewModel.DeviceInterface.Diagnosis;
using SafePLC.Core.Configuration;
using AlneZo;

namespace SafePLC.MVVM.Model.DeviceInterface.Diagnosis
{
    /// <summary>
    /// Tab driven by a protocol file. A script function fetches raw bytes, and the data definition
    /// maps names to an offset and a type within those bytes.
    /// </summary>
    [DataContract]
    class DiagnosisTabM : VisualElementM, IDiagnosisTabM
    {
        #region Properties

        /// <summary>
        /// Bytes from the last non-null refresh result; null until then.
        /// </summary>
        public Byte[] Data { get; private set; }

        /// <summary>
        /// Paths are this prefix, then one separator character, then the name. For example,
        /// "Data.Temp" looks up "Temp".
        /// </summary>
        public const String ProtocolPropertyPathPrefix = "Data";

        #endregion

        #region ctor

        public DiagnosisTabM(String protocolFilePath, ElementData elementData, Dictionary<String, TableViewCategory> tableViewCategories)
            : base(0, elementData, new VisualData())
        {
            // A parse failure is not reported. Parts read before the failure stay set, and parts
            // after it stay null.
            TryParseProtocolFile(protocolFilePath);
            TableViewCategories = tableViewCategories;
        }
        #endregion

        #region methods

        /// <summary>
        /// Returns 0 when there is no data, the prefix is missing, the name is unknown or the
        /// offset lies past the end. A real 0 looks the same.
        /// </summary>
        public double GetPropertyFromData(string propertyPath)
        {
            if (Data == null) 
                return 0;
            
            if (propertyPath.StartsWith(ProtocolPropertyPathPrefix) && Data != null)
            {
                // Skips 4 + 1 = 5 characters, so "Data.Temp" becomes "Temp".
                string propertyToGet = new string(propertyPath.Skip(ProtocolPropertyPathPrefix.Length + 1).ToArray());
                if (this.DataDefinition != null && this.DataDefinition.ContainsKey(propertyToGet))
                {
                    CfgProperty2 prop = this.DataDefinition[propertyToGet];
                    return ConvertByteArrayToDouble(Data, prop.Offset, prop.TypeString);
                }
            }
            return 0;
        }

        public void Refresh(DiagnosisTabVM viewModel)
        {
            if (DataFunction == null)
                return;
            // A null result keeps the previous bytes, so the tab keeps showing the last values
            // read.
            Object result = DataFunction.Evaluate(viewModel, viewModel.ConnectClass);
            if (result != null)
                Data = (byte[])result;
        }

        /// <summary>
        /// Order matters. DataFunction and VisibilityFunction are set before DataDefinition is
        /// read, so an early false leaves them set while DataDefinition stays null.
        /// </summary>
        private bool TryParseProtocolFile(string configurationFilePath)
        {
            if (String.IsNullOrEmpty(configurationFilePath))
            {
                return false;
            }

            var libSys = SafePlcApi.Current.LibraryProvider.LibrarySystem;
            if (libSys == null || !libSys.FileExists(configurationFilePath))
            {
                return false;
            }

            String reason = string.Empty;
            // The root element must be named "Root". A load or version failure gives null and ends
            // parsing.
            XmlElement root = XmlExtension.LoadXmlWithVersionCheck(null, configurationFilePath, ref reason, "Root");
            if (root == null)
            {
                return false;
            }

            XmlElement protocoldefElement = root["DiagnosisProtocol"];
            if (protocoldefElement == null)
            {
                return false;
            }

            XmlElement dataFunctionElement = protocoldefElement["DataFunction"];
            if (dataFunctionElement != null)
            {
                // A DataFunction element without a ScriptFunction child stops the whole parse, so
                // the visibility function and data definition are never read.
                if (dataFunctionElement["ScriptFunction"] == null)
                {
                    return false;
                }
                this.DataFunction = (ScriptFunction)ScriptFunction.Parse(dataFunctionElement["ScriptFunction"], null, ref reason);
            }

            XmlElement visibilityFunctionElement = protocoldefElement["VisibilityFunction"];
            if (visibilityFunctionElement != null)
            {
                if (visibilityFunctionElement["ScriptFunction"] == null)
                {
                    return false;
                }
                this.VisibilityFunction = (ScriptFunction)ScriptFunction.Parse(visibilityFunctionElement["ScriptFunction"], null, ref reason);
            }

            XmlElement dataDefinitionElement = protocoldefElement["DataDefinition"];
            if (dataDefinitionElement != null)
            {
                // The capacity counts every child node, including those skipped below.
                DataDefinition = new Dictionary<string, CfgProperty2>(dataDefinitionElement.ChildNodes.Count);
                foreach (XmlNode child in dataDefinitionElement.ChildNodes)
                {
                    // Both Offset and Type attributes are required. Text and comment nodes have no
                    // attributes and are skipped.
                    if (child.Attributes != null && child.Attributes["Offset"] != null && child.Attributes["Type"] != null)
                    {
                        Int32 offset;
                        String typeString = child.Attributes["Type"].Value;
                        // Type must name a System type: "Int16" resolves System.Int16. A name that
                        // resolves but is not handled by the converter, such as Double, is still
                        // accepted and reads as 0.
                        if (Int32.TryParse(child.Attributes["Offset"].Value, out offset)
                            && Type.GetType(String.Format("System.{0}", typeString)) != null)
                        {
                            // A duplicate element name makes Add throw, and the exception leaves
                            // the constructor.
                            DataDefinition.Add(child.Name, new CfgProperty2()
                            {
                                Offset = offset,
                                TypeString = typeString
                            });
                        }
                    }

                }
            }
            return true;
        }

        #endregion // methods

        #region Properties

        public ScriptFunction DataFunction { get; set; }
        public ScriptFunction VisibilityFunction { get; set; }
        public Dictionary<String, CfgProperty2> DataDefinition { get; set; }

        // Table View Info
        public Dictionary<String, TableViewCategory> TableViewCategories { get; set; }

        #endregion

        #region Private Helpers

        /// <summary>
        /// BitConverter uses the machine's byte order. On little-endian hardware, bytes 0x10 0x00
        /// at the offset read as Int16 16. Only the start is checked, so a multi-byte value running
        /// past the end makes BitConverter throw.
        /// </summary>
        private double ConvertByteArrayToDouble(byte[] array, int start, string typeName)
        {
            if (start >= array.Length)
            {
                return 0;
            }
            // Type names not listed here read as 0.
            switch (typeName)
            {
                case "Byte":
                    return (Byte)array[start];
                case "Int16":
                    return BitConverter.ToInt16(array, start);
                case "UInt16":
                    return BitConverter.ToUInt16(array, start);
                case "Int32":
                    return BitConverter.ToInt32(array, start);
                case "UInt32":
                    return BitConverter.ToUInt32(array, start);
                default:
                    return 0;
            }
        }

        #endregion // Private Helpers
    }

    #region Function Block Diagnosis
    /// <summary>
    /// Function block tab that requests process data directly from the connection, without a
    /// protocol file.
    /// </summary>
    class FunctionBlockM : ObjectM, IDiagnosisTabM
    {
        #region Properties

        public Byte[] Data { get; private set; }

        #endregion

        #region methods

        public void Refresh(ConnectionClassLibrary.ConnectClass connectClass)
        {
            // Data is read only when IsSync is true or an emulator is connected; otherwise the
            // previous data stays.
            if (!connectClass.IsSync && !connectClass.isEmulatorConnected())
                return;

            // Supposed device types are tested first. The connected type is checked only for
            // Modular after no supposed type matched, and anything else gets the same request as
            // Compact.
            if (connectClass.SupposedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Compact", connectClass.DeviceId))
            {
                this.Data = connectClass.GetDiagData(DynEnums.ValueOf("Command_Code.FL_PROZESSDATA", connectClass.DeviceId), 220);
            }
            else if (connectClass.SupposedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Modular", connectClass.DeviceId))
            {
                this.Data = connectClass.GetDiagData(DynEnums.ValueOf("Command_Code.FL_PROZESSDATA", connectClass.DeviceId), 820);
            }
            else if (connectClass.SupposedDeviceType == DynEnums.ValueOf("Connected_Device_Type.SCP", connectClass.DeviceId))
            {
                // For SCP and Modular200, Get_AWL_Data is called before the data request, and both
                // then use the same argument.
                connectClass.Get_AWL_Data();
                this.Data = connectClass.GetDiagData(DynEnums.ValueOf("Command_Code.FL_PROZESSDATA", connectClass.DeviceId), 1776);
            }
            else if (connectClass.SupposedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Modular200", connectClass.DeviceId))
            {
                connectClass.Get_AWL_Data();
                this.Data = connectClass.GetDiagData(DynEnums.ValueOf("Command_Code.FL_PROZESSDATA", connectClass.DeviceId), 1776);
            }
            else if (connectClass.ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Modular", connectClass.DeviceId))
            {
                this.Data = connectClass.GetDiagData(DynEnums.ValueOf("Command_Code.FL_PROZESSDATA", connectClass.DeviceId), 820);
            }
            else
            {
                // Civil Compact
                this.Data = connectClass.GetDiagData(DynEnums.ValueOf("Command_Code.FL_PROZESSDATA", connectClass.DeviceId), 220);
            }
        }
        #endregion // methods
    }
    #endregion
}
