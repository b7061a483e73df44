/*
 * Resolves dotted property paths such as "Connectors[X].Connection.LogicalParent.Y" or "MyAxis.Z"
 * against a logical element, and manages the element's connectors, symbol addresses, visual
 * elements and drop handling. GetElementObjectFromPropertyPath checks the path for known prefixes
 * in a fixed order. A matching prefix either moves resolution to another element (parent,
 * connector, master device, axis, encoder, device or visual element) with the prefix removed, or
 * rewrites the path into a longer form and recurses on this element. Paths with no recognised
 * prefix go to the base class. The connector helpers collect VisualConnectorVMs per scheme type,
 * and the symbol-address and input-block lookups use them to assign, clear and check addresses.
 * The visual-child helpers keep the view-model list, the back-reference and the model's visual
 * children in step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

using GalaSoft.MvvmLight.Command;

using SafePLC.Core;
using SafePLC.Core.UndoFw;
using SafePLC.Core.Utilities;

using SafePLC.MVVM.Model;
using SafePLC.MVVM.Model.ResourceChecker;


using SafePLC.Core.Compiler;

using SafePLC.MVVM.ViewModel.Document.Base;
using CommonServiceLocator;
using ProfileManagement;

namespace SafePLC.MVVM.ViewModel.Document.Base
{
    internal abstract partial class LogicalElementVM : ElementObjectVM, IPastableVM
    {
        /// <summary>
        /// Resolves the first segment of path to an element and recurses on it with that segment
        /// stripped, until an element's base implementation takes the rest; restPath receives
        /// whatever that final element could not consume. A null return with restPath null means
        /// the path could not be resolved, for example because a referenced parent, device,
        /// connector or child block is missing.
        /// </summary>
        public override ElementObjectVM GetElementObjectFromPropertyPath(string path, out string restPath, bool showAssert = true)
        {
            // Replacement keys are checked first, so they take priority over every built-in
            // prefix. The first key in enumeration order that is a prefix of path wins, and the
            // remainder after the key goes to the mapped element.
            if (PropertyPathReplacements != null)
            {
                foreach (KeyValuePair<string, LogicalElementVM> pair in PropertyPathReplacements)
                {
                    if (path.IndexOf(pair.Key) == 0)
                    {
                        string newPath = path.Substring(pair.Key.Length);
                        return pair.Value.GetElementObjectFromPropertyPath(newPath, out restPath, showAssert);
                    }
                }
            }
            //zjisteni je-li "path" rozbaleno na LogicalParent.IDP_Name_System
            if (path.IndexOf("LogicalParent.") == 0)
            {
                // For "LogicalParent.IDP_Name_System", newPath becomes "IDP_Name_System". A bare
                // "LogicalParent." leaves an empty remainder and resolves to nothing.
                string newPath = path.Substring("LogicalParent.".Length);
                if (string.IsNullOrEmpty(newPath))
                {
                    restPath = null;
                    return null;
                }
                ElementObjectVM elementObject = ParentVM as ElementObjectVM;
                if (elementObject == null)
                {
                    restPath = null;
                    return null;
                }
                // A logical parent gets the stripped path. A non-logical parent gets the full
                // path, prefix included, so that its own override handles "LogicalParent.".
                if (elementObject is LogicalElementVM)
                {
                    return elementObject.GetElementObjectFromPropertyPath(newPath, out restPath, showAssert);
                }
                else
                {
                    return elementObject.GetElementObjectFromPropertyPath(path, out restPath, showAssert);
                }
            }
            //zjisteni, cetne vyrazu path ma tvar Connectors[0]. ...
            if (path.IndexOf("Connectors[") == 0)
            {
                // Connectors from all four scheme types are pooled so that a connector id can
                // match on any scheme. FastChannel connectors are included only when fast channel
                // is enabled for the visual element's logical element.
                List<VisualConnectorVM> connectorsVM = GetAllConnectorVMsAccordingScheme(SchemeTypeM.Functional);
                connectorsVM.AddRange(GetAllConnectorVMsAccordingScheme(SchemeTypeM.Groups));
                connectorsVM.AddRange(GetAllConnectorVMsAccordingScheme(SchemeTypeM.Wiring));
                connectorsVM.AddRange(GetAllConnectorVMsAccordingScheme(SchemeTypeM.FastChannel));
                string newPath;
                // Uses the bracketed key as connectorId, with the text after it in newPath. A null
                // key is treated as unresolvable.
                string connectorId = ExtractKeyFromPropertyPath(path, showAssert, out newPath);                
                if (connectorId == null)
                {
                    restPath = null;
                    return null;
                }
                IEnumerable<VisualConnectorVM> connectorsA = connectorsVM.Where<VisualConnectorVM>(con => con["IDP_Connector_Id"] as string == connectorId);
                // Exactly one match is required. If two connectors share an IDP_Connector_Id, the
                // lookup falls through to IDP_Logical_Connector_Id, and if that is also ambiguous
                // or absent the path is unresolved.
                if (connectorsA.Count<VisualConnectorVM>() == 1)
                {
                    return connectorsA.FirstOrDefault<VisualConnectorVM>().GetElementObjectFromPropertyPath(newPath, out restPath, showAssert);
                }
                IEnumerable<VisualConnectorVM> connectorsB = connectorsVM.Where<VisualConnectorVM>(con => con["IDP_Logical_Connector_Id"] as string == connectorId);
                if (connectorsB.Count<VisualConnectorVM>() == 1)
                {
                    return connectorsB.FirstOrDefault<VisualConnectorVM>().GetElementObjectFromPropertyPath(newPath, out restPath, showAssert);
                }
                restPath = null;
                return null;
            }
            if (path.IndexOf("MyMasterDevice.") == 0)//zjisteni, zda path ma tvar MyMasterDevice. ...
            {
                // "MyMasterDevice." goes to the nearest master or complex device above this
                // element, with the prefix removed.
                LogicalDeviceVM masterOrComplexDevice = GetParentMasterOrComplexDevice();
                if (masterOrComplexDevice == null)
                {
                    restPath = null;
                    return null;
                }
                string newPath = path.Substring("MyMasterDevice.".Length);
                return masterOrComplexDevice.GetElementObjectFromPropertyPath(newPath, out restPath, showAssert);
            }
            if (path.IndexOf("MyAxisDevice.") == 0)//zjisteni, zda path ma tvar MyAxisDevice. ...
            {
                string newPath;
                // Resolves "MyAxis." with a placeholder property name only to get the axis element
                // itself. The returned restPath is ignored, and the axis element's parent then
                // decides which device owns the axis.
                ElementObjectVM obj = GetElementObjectFromPropertyPath("MyAxis.DummyPropertyName", out newPath, showAssert);
                if (obj == null)
                {
                    restPath = null;
                    return null;
                }
                if (obj.ParentVM == null)
                {
                    restPath = null;
                    return null;
                }
                LogicalEncoderCombItemVM encoderCombItem = null;
                // An axis inside an encoder-combination item is owned by that item's axis owner
                // device. An axis directly under a logical device belongs to that device. Any
                // other parent gives no result.
                if (obj.ParentVM is LogicalEncoderCombItemVM)
                {
                    encoderCombItem = (LogicalEncoderCombItemVM)obj.ParentVM;
                }
                else if (obj.ParentVM is LogicalDeviceVM)
                {
                    // For "MyAxisDevice.IDP_X" the device receives "IDP_X".
                    string restPath2 = path.Substring("MyAxisDevice.".Length);
                    return ((LogicalDeviceVM)obj.ParentVM).GetElementObjectFromPropertyPath(restPath2, out restPath, showAssert);
                }
                else
                {
                    restPath = null;
                    return null;
                }

                var ownerDevice = encoderCombItem.GetAxisOwnerDevice();
                if (ownerDevice == null)
                {
                    restPath = null;
                    return null;
                }
                string restPath3 = path.Substring("MyAxisDevice.".Length);
                return ownerDevice.GetElementObjectFromPropertyPath(restPath3, out restPath, showAssert);
            }
            if (path.IndexOf("MyAxis.") == 0)//zjisteni, zda path ma tvar MyAxis. ...
            {
                // An Axis element answers MyAxis itself, so "MyAxis.P" becomes "P" on this
                // element.
                if (IsLogTypeOf("Axis"))
                {
                    return GetElementObjectFromPropertyPath(path.Substring("MyAxis.".Length), out restPath, showAssert);
                }
                else if (IsLogTypeOf("EncoderPeripheral"))
                {
                    // An encoder peripheral inside an EncoderCombination or ProfileBlock takes the
                    // first Axis sibling under that parent. Otherwise it follows its functional
                    // output connection to the connected block.
                    if ((ParentVM is LogicalElementVM && ((LogicalElementVM)ParentVM).IsLogTypeOf("EncoderCombination")) ||
                        (ParentVM is LogicalElementVM && ((LogicalElementVM)ParentVM).IsLogTypeOf("ProfileBlock")))
                    {//preda axis ze sveho EncoderCombinationBlock je v PLC Functional child
                        var axis = ParentVM.ChildrenVMReadOnly.Where(obj => obj is LogicalElementVM && ((LogicalElementVM)obj).IsLogTypeOf("Axis")).FirstOrDefault();
                        if (axis == null || !(axis is LogicalElementVM))
                        {
                            restPath = null;
                            return null;
                        }
                        return ((LogicalElementVM)axis).GetElementObjectFromPropertyPath(path.Substring("MyAxis.".Length), out restPath, showAssert);
                    }
                    else
                    {//prehozeni path za Connecotr[Functional Output].Connection.LogicalParent. ...
                        // The rewritten path recurses on this element and is then handled by the
                        // "Connectors[" branch. Inside that branch the segment after the connector
                        // is resolved by the connector, which continues with
                        // ".Connection.LogicalParent.".
                        path = "Connectors[Functional Output].Connection.LogicalParent." + path.Substring("MyAxis.".Length);
                        return GetElementObjectFromPropertyPath(path, out restPath, showAssert);
                    }
                }
                else if (IsAnyLogTypeOf("SafeMonitoringBlock", "SafeMonitoringChild", "MutingFunction"))
                {                    
                    var lParent = ParentVM as LogicalElementVM;
                    // The "Parent." depth depends on nesting. A direct child of a monitoring block
                    // or muting function goes up one level, a child of a SafeMonitoringChild goes
                    // up two, and a top-level element uses its own AxisInput connector.
                    if (lParent != null && lParent.IsAnyLogTypeOf("SafeMonitoringBlock", "MutingFunction"))
                    {
                        path = "Parent.Connectors[AxisInput].Connection.LogicalParent." + path.Substring("MyAxis.".Length);
                    }
                    else if (lParent != null && lParent.IsAnyLogTypeOf("SafeMonitoringChild"))
                    {
                        path = "Parent.Parent.Connectors[AxisInput].Connection.LogicalParent." + path.Substring("MyAxis.".Length);
                    }
                    else
                    {
                        path = "Connectors[AxisInput].Connection.LogicalParent." + path.Substring("MyAxis.".Length);
                    }
                    return GetElementObjectFromPropertyPath(path, out restPath, showAssert);
                }
                else if (IsLogTypeOf("EncoderCombination") || IsLogTypeOf("ProfileBlock"))
                {//preda axis ze sveho EncoderCombinationBlock, jeden z jeho childs je Axis block
                    // Combination and profile blocks hold their Axis block as a child, and the
                    // first such child is used.
                    var axis = ChildrenVMReadOnly.Where(obj => obj is LogicalElementVM && ((LogicalElementVM)obj).IsLogTypeOf("Axis")).FirstOrDefault();
                    if (axis == null || !(axis is LogicalElementVM))
                    {
                        restPath = null;
                        return null;
                    }
                    return ((LogicalElementVM)axis).GetElementObjectFromPropertyPath(path.Substring("MyAxis.".Length), out restPath, showAssert);
                }
                else if (ParentVM == null)
                {
                    restPath = null;
                    return null;
                }
            }
            else if (path.IndexOf("MyEncoder1.") == 0)//zjisteni, zda path ma tvar MyEncoder1. ...
            {
                LogicalElementVM logElem = null;
                // The encoder container is either this element, when it is a combination or
                // profile block, or its direct parent of that type.
                if (IsLogTypeOf("EncoderCombination") || IsLogTypeOf("ProfileBlock"))
                {
                    logElem = this;
                }
                else if ((ParentVM is LogicalElementVM && ((LogicalElementVM)ParentVM).IsLogTypeOf("EncoderCombination")) ||
                         (ParentVM is LogicalElementVM && ((LogicalElementVM)ParentVM).IsLogTypeOf("ProfileBlock")))
                {
                    logElem = (LogicalElementVM)ParentVM;
                }
                if (logElem != null)
                {
                    // MyEncoder1 selects the EncoderPeripheral child whose IDP_EncoderIndex is the
                    // integer 0. The ToArray snapshot means the child collection is read once
                    // before iteration. A non-int index value never matches.
                    foreach (LogicalElementVM encoder in logElem.ChildrenVMReadOnly.Where(obj => obj is LogicalElementVM && ((LogicalElementVM)obj).IsLogTypeOf("EncoderPeripheral")).ToArray())
                    {
                        object encIndex = encoder["IDP_EncoderIndex"];
                        if (encIndex is int && (int)encIndex == 0)
                        {
                            return encoder.GetElementObjectFromPropertyPath(path.Substring("MyEncoder1.".Length), out restPath, showAssert);
                        }
                    }
                    restPath = null;
                    return null;
                }
                else
                {//prehozeni path za Connecotr[Input 1].Connection.LogicalParent. ...
                    // Outside a combination block, encoder 1 is found by following the element's
                    // "Input 1" connector to the block connected to it.
                    path = "Connectors[Input 1].Connection.LogicalParent." + path.Substring("MyEncoder1.".Length);
                    return GetElementObjectFromPropertyPath(path, out restPath, showAssert);
                }
            }
            else if (path.IndexOf("MyEncoder2.") == 0)//zjisteni, zda path ma tvar MyEncoder2. ...
            {
                // This mirrors the MyEncoder1 branch, with encoder index 1 and connector "Input
                // 2".
                LogicalElementVM logElem = null;
                if (IsLogTypeOf("EncoderCombination") || IsLogTypeOf("ProfileBlock"))
                {
                    logElem = this;
                }
                else if ((ParentVM is LogicalElementVM && ((LogicalElementVM)ParentVM).IsLogTypeOf("EncoderCombination")) ||
                         (ParentVM is LogicalElementVM && ((LogicalElementVM)ParentVM).IsLogTypeOf("ProfileBlock")))
                {
                    logElem = (LogicalElementVM)ParentVM;
                }
                if (logElem != null)
                {
                    foreach (LogicalElementVM encoder in logElem.ChildrenVMReadOnly.Where(obj => obj is LogicalElementVM && ((LogicalElementVM)obj).IsLogTypeOf("EncoderPeripheral")).ToArray())
                    {
                        object encIndex = encoder["IDP_EncoderIndex"];
                        if (encIndex is int && (int)encIndex == 1)
                        {
                            return encoder.GetElementObjectFromPropertyPath(path.Substring("MyEncoder2.".Length), out restPath, showAssert);
                        }
                    }
                    restPath = null;
                    return null;
                }
                else
                {//prehozeni path za Connecotr[Input 2].Connection.LogicalParent. ...
                    path = "Connectors[Input 2].Connection.LogicalParent." + path.Substring("MyEncoder2.".Length);
                    return GetElementObjectFromPropertyPath(path, out restPath, showAssert);
                }
            }
            else if (path.IndexOf("EncoderCombination1.") == 0 || path.IndexOf("EncoderCombination2.") == 0)//zjisteni, zda path ma tvar EncoderCombination1. nebo EncoderCombination2. ...
            {
                // The axis number is taken from the prefix. "EncoderCombination2." selects 2, and
                // anything else that reached this branch selects 1.
                int id = 1;
                if (path.IndexOf("EncoderCombination2.") == 0)
                    id = 2;                

                // This branch expects the element to be a LogicalDeviceVM, because the cast throws
                // InvalidCastException for any other element.
                LogicalEncoderCombItemVM encCombItem = ((LogicalDeviceVM)this).GetCurrentEncoderCombinationForAxis(id);
                if (encCombItem != null)
                {
                    // Stripping with the length of "EncoderCombination1." also serves
                    // "EncoderCombination2.", because both prefixes are 20 characters long.
                    return encCombItem.GetElementObjectFromPropertyPath(path.Substring("EncoderCombination1.".Length), out restPath, showAssert);
                }
                else
                {
                    restPath = null;
                    return null;
                }
            }
            else if (path.IndexOf("Device[") == 0)//zjisteni, zda path ma tvar Device[0]. ...
            {
                string newPath;
                string deviceIDString = ExtractKeyFromPropertyPath(path, showAssert, out newPath);                
                if (deviceIDString == null)
                {
                    restPath = null;
                    return null;
                }

                LogicalDeviceVM masterOrComplexDevice = GetParentMasterOrComplexDevice();
                if (masterOrComplexDevice == null)
                {
                    restPath = null;
                    return null;
                }
                // Key "0" stands for the master or complex device itself, so "Device[0].P"
                // resolves P on it without any address search.
                if (deviceIDString == "0")
                {
                    return masterOrComplexDevice.GetElementObjectFromPropertyPath(newPath, out restPath, showAssert);
                }
                int deviceID;
                // Other keys are parsed by MathUtils.TryParseIntegerOrHexNumber and compared with
                // IDP_LogDevAddr of every descendant LogicalDeviceVM. For example, "Device[5].P"
                // goes to the first descendant whose address is the int 5.
                if (!MathUtils.TryParseIntegerOrHexNumber(deviceIDString, out deviceID))
                {
                    restPath = null;
                    return null;
                }
                IEnumerable<LogicalDeviceVM> alldevicesVM = masterOrComplexDevice.GetAllDescendantsAs<LogicalDeviceVM>();
                foreach (LogicalDeviceVM deviceVM in alldevicesVM)
                {
                    object deviceAddr = deviceVM["IDP_LogDevAddr"];
                    if (deviceAddr is int && (int)deviceAddr == deviceID)
                    {
                        return deviceVM.GetElementObjectFromPropertyPath(newPath, out restPath, showAssert);
                    }
                }
                // An unparsable key, or an address no descendant carries, leaves the path
                // unresolved.
                restPath = null;
                return null;
            }
            else if (path.IndexOf("Masters[") == 0)//zjisteni, zda path ma tvar Masters[0]. ...
            {
                string newPath;
                string masterIDString = ExtractKeyFromPropertyPath(path, showAssert, out newPath);
                if (masterIDString == null)
                {
                    restPath = null;
                    return null;
                }
                int masterID;
                // The parsed key is matched against IDP_LogSMMCMasterAddr of the document's real
                // master devices. Masters without that property are skipped, and the first match
                // wins.
                if (!MathUtils.TryParseIntegerOrHexNumber(masterIDString, out masterID))
                {
                    restPath = null;
                    return null;
                }
                // Masters are looked up document-wide, so an element that is not attached to a
                // document cannot resolve "Masters[".
                DocumentVM doc = RootDocument;
                if (doc == null)
                {
                    restPath = null;
                    return null;
                }
                IEnumerable<LogicalDeviceVM> masters = doc.LogicalTreeVM.RealMasterDevicesVM;
                foreach (LogicalDeviceVM master in masters)
                {
                    if (master.HasDynamicProperty("IDP_LogSMMCMasterAddr"))
                    {
                        object masterAddr = master["IDP_LogSMMCMasterAddr"];
                        if (masterAddr is int && (int)masterAddr == masterID)
                        {
                            return master.GetElementObjectFromPropertyPath(newPath, out restPath, showAssert);
                        }
                    }
                }
                restPath = null;
                return null;
            }
            else if (path.IndexOf("VisualElement[") == 0)
            {
                string newPath;
                string schemeName = ExtractKeyFromPropertyPath(path, showAssert, out newPath);
                if (schemeName == null)
                {
                    restPath = null;
                    return null;
                }                
                SchemeTypeM schemeType;
                // The key must be a SchemeTypeM member name, for example
                // "VisualElement[Wiring].P". An unknown name yields no result.
                if (!Enum.TryParse<SchemeTypeM>(schemeName, out schemeType))
                {
                    restPath = null;
                    return null;
                }
                // This call can also remove duplicate visual elements for that scheme type, as a
                // side effect.
                VisualElementVM visElementVM = GetVisualElementForSchemeType(schemeType);
                if (visElementVM == null)
                {
                    restPath = null;
                    return null;
                }
                return visElementVM.GetElementObjectFromPropertyPath(newPath, out restPath, showAssert);                                
            }
            // Every path without a recognised prefix, and the "MyAxis." fall-through case, is
            // resolved by the base class.
            return base.GetElementObjectFromPropertyPath(path, out restPath, showAssert);
        }

        /// <summary>
        /// Concatenates the connectors of every visual element in every scheme, without the
        /// fast-channel filter that the per-scheme helper applies.
        /// </summary>
        public List<VisualConnectorVM> GetAllVisConnectors()
        {
            var list = new List<VisualConnectorVM>();
            foreach (VisualElementVM visElem in VisualElementsVM)
            {
                list.AddRange(visElem.GetAllConnectors());                
            }
            return list;
        }

        /// <summary>
        /// An element placed on a scheme is matched by that scheme's type. An element with no
        /// parent scheme is matched by its TargetScheme. For SchemeTypeM.FastChannel, visual
        /// elements whose logical element has fast channel disabled contribute nothing.
        /// </summary>
        public List<VisualConnectorVM> GetAllConnectorVMsAccordingScheme(SchemeTypeM schemeType)
        {
            var allConnectorsVM = new List<VisualConnectorVM>();
            foreach (var visElem in VisualElementsVM)
            {
                if (schemeType == SchemeTypeM.FastChannel && !visElem.LogicalElementVM.IsFastChannelEnabled())
                {
                    continue;
                }
                SchemeVM scheme = visElem.ParentSchemeVM;
                bool canAdd = false;
                if (scheme != null)
                {
                    if (scheme.SchemeType == schemeType)
                    {
                        canAdd = true;
                    }
                }
                else if (visElem.TargetScheme == schemeType)
                {
                    canAdd = true;
                }
                if (canAdd)
                {
                    var connectorsVM = new List<ObjectVM>();
                    // Collects all descendant VisualConnectorVMs of the visual element, at any
                    // depth, not only its direct children.
                    visElem.GetAllDescendants(connectorsVM, obj => obj is VisualConnectorVM);
                    foreach (VisualConnectorVM con in connectorsVM.OfType<VisualConnectorVM>())
                    {
                        allConnectorsVM.Add(con);
                    }
                }
            }
            return allConnectorsVM;
        }

        /// <summary>
        /// Counts only connectors with IsInput set, on the one requested scheme type.
        /// </summary>
        public int GetCountOfInputConnectorVMsAccordingScheme(SchemeTypeM schemeType)
        {
            IEnumerable<VisualConnectorVM> connectorsVM = GetAllConnectorVMsAccordingScheme(schemeType);
            IEnumerable<VisualConnectorVM> connectorsVMOnlyInput = connectorsVM.Where<VisualConnectorVM>((con) => con.IsInput);
            return connectorsVMOnlyInput.Count<VisualConnectorVM>();
        }

        /// <summary>
        /// Blanks the symbol address of every connector across the four scheme types. A connector
        /// missing IDP_Symbol_Address first receives the property from the code library, so after
        /// this call all those connectors carry an empty address.
        /// </summary>
        public void ClearSymbolAddressOfConnectors()
        {
            List<VisualConnectorVM> allConnectorsVM = GetAllConnectorVMsAccordingScheme(SchemeTypeM.Functional);
            allConnectorsVM.AddRange(GetAllConnectorVMsAccordingScheme(SchemeTypeM.Groups));
            allConnectorsVM.AddRange(GetAllConnectorVMsAccordingScheme(SchemeTypeM.Wiring));
            allConnectorsVM.AddRange(GetAllConnectorVMsAccordingScheme(SchemeTypeM.FastChannel));
            foreach (VisualConnectorVM con in allConnectorsVM)
            {
                if (!con.HasDynamicProperty("IDP_Symbol_Address"))
                {
                    var symbolAddressProp = Utils.CreateProperty(SafePlcApi.Current.LibraryProvider.GetCodeLibraryProperty("IDP_Symbol_Address"), PropertyType.PropertyString);
                    con.ModelAsConnector.AddProperty(symbolAddressProp);
                }
                con["IDP_Symbol_Address"] = "";
            }
            // The start-test address is cleared only if the element's model already defines it; it
            // is never created here.
            if (ModelAsElementObjectM.HasDynamicProperty("IDP_Start_Test_Symbol_Address"))
            {
                this["IDP_Start_Test_Symbol_Address"] = "";
            }
        }

        /// <summary>
        /// Assigns addresses to connectors wired to a device first, then to the rest from the
        /// generator. The second call is a separate statement, so it runs even when the first
        /// already reported a change. The result is true if either step changed a property.
        /// </summary>
        public bool AssignSymbolAddressForConnectors(SymbolAddressGenerator symbolAddressGenerator)
        {
            bool anyDigPropChanged = AssignSymbolAddressForConnectorsConnectedToDevice();
            if (AssignSymbolAddressForConnectorsNotConnectedToDevice(symbolAddressGenerator))
            {
                anyDigPropChanged = true;
            }
            return anyDigPropChanged;
        }

        /// <summary>
        /// Timer, safe-monitoring and muting blocks choose their address source from
        /// IDP_OutputSymbolAddress. Other elements take the next fast-channel address when isFC is
        /// true, and otherwise the generator's next general address.
        /// </summary>
        public string GetNextSymbolAddress(SymbolAddressGenerator symbolAddressGenerator, bool isFC = false)
        {
            if (IsAnyLogTypeOf("TimerBlock", "SafeMonitoringBlock", "MutingFunction"))
            {
                string outputSymbolAddress = null;
                if (ModelAsElementObjectM.HasDynamicProperty("IDP_OutputSymbolAddress"))
                {
                    outputSymbolAddress = this["IDP_OutputSymbolAddress"] as string;
                }
                // A missing or empty IDP_OutputSymbolAddress gives "", and the generator is not
                // advanced.
                if (string.IsNullOrEmpty(outputSymbolAddress))
                {
                    return "";
                }
                else if (outputSymbolAddress == "SMF")
                {
                    return symbolAddressGenerator.GetNextSMF();
                }
                else if (outputSymbolAddress == "MX")
                {
                    return symbolAddressGenerator.GetNextSymbolAddress();
                }
                else if (outputSymbolAddress == "FC_MX" && symbolAddressGenerator.GeneteraNextFC_MX())
                {
                    return symbolAddressGenerator.Get_FC_MX();
                }
                //buffer|bypass memory
                object outputSymbolAddressIndex = null;
                if (ModelAsElementObjectM.HasDynamicProperty("IDP_OutputSymbolAddressIndex"))
                {
                    outputSymbolAddressIndex = this["IDP_OutputSymbolAddressIndex"];
                }
                // For any other value, such as "B" with index 3, the result is "B.3". Without an
                // index the result is "".
                if (outputSymbolAddressIndex == null)
                {
                    return "";
                }
                return outputSymbolAddress + "." + outputSymbolAddressIndex;
            }
            else if (isFC)
            {
                // The generator's return value is ignored here, so Get_FC_MX returns whatever the
                // generator holds after the attempt.
                symbolAddressGenerator.GeneteraNextFC_MX();
                return symbolAddressGenerator.Get_FC_MX();
            }
            else
            {
                return symbolAddressGenerator.GetNextSymbolAddress();
            }
        }

        /// <summary>
        /// Finds a source block whose output has not yet received a symbol address. Only input
        /// connectors on the Functional, Groups and FastChannel schemes are scanned; Wiring is
        /// excluded.
        /// </summary>
        public LogicalElementVM GetInputBlockWithNotAssignedSymbolAddress()
        {            
            List<VisualConnectorVM> connectorsVM = GetAllConnectorVMsAccordingScheme(SchemeTypeM.Functional).Where<VisualConnectorVM>(con => con.IsInput).ToList();
            connectorsVM.AddRange(GetAllConnectorVMsAccordingScheme(SchemeTypeM.Groups).Where<VisualConnectorVM>(con => con.IsInput));
            connectorsVM.AddRange(GetAllConnectorVMsAccordingScheme(SchemeTypeM.FastChannel).Where<VisualConnectorVM>(con => con.IsInput));

            foreach (VisualConnectorVM connectorVM in connectorsVM)
            {
                // Only Digital, Monitored, FastChannel and SARC connections carry symbol
                // addresses. Other connection types are skipped.
                if (connectorVM.ConnectionType != "Digital" && connectorVM.ConnectionType != "Monitored" && connectorVM.ConnectionType != "FastChannel" && connectorVM.ConnectionType != "SARC")
                {
                    continue;
                }
                // The first connected input with an empty or non-string address decides the
                // result, which is the element that drives that connection. A null return means
                // every such input is addressed.
                if (connectorVM.ConnectionVM != null && string.IsNullOrEmpty(connectorVM["IDP_Symbol_Address"] as string))
                {                    
                    return connectorVM.ConnectionVM.GetRealOutLogicalElement(null, null);
                }
            }
            return null;
        }

        //vraci pozici v seznamu pro TSP Resources
        public int GetResourceIDForCompiler()
        {
            int resID = -1;
            // The resource is looked up by the IDP_OutputSymbolAddressIndex value read as a string
            // in the root master device's resource checker. A non-string value passes null to
            // GetResource.
            if (ModelAsElementObjectM.HasDynamicProperty("IDP_OutputSymbolAddressIndex"))
            {
                ResourceCheckerM.Resource resource = RootAsMasterDevice.ResourceChecker.GetResource(this["IDP_OutputSymbolAddressIndex"] as string);
                if (resource != null)
                {
                    int index;
                    resID = resource.GetPositionOfUser(this.Model, out index);
                    // Converts the zero-based position to a one-based id. For example, position 0
                    // gives 1, and a negative position stays as the -1 "not found" result.
                    if (resID >= 0)
                    {
                        resID++;
                    }
                }
            }
            return resID;
        }
        
        /// <summary>
        /// Returns the first visual item targeting the scheme type. As a side effect, every later
        /// item whose ToString text equals the first one's is deleted and removed from
        /// _visualElementsVM, so duplicates for the same scheme collapse to one. Items with
        /// different text remain.
        /// </summary>
        public virtual VisualItemVM GetVisualChildForSchemeType(SchemeTypeM schemeType)
        {
            var items = VisualItemsVM.Where(child => child.TargetScheme == schemeType).ToList();
            if (items.Any())
            {
                if (items.Count > 1)
                {
                    int index = 0;
                    // The loop runs over the ToList snapshot, so removing items from
                    // _visualElementsVM does not disturb the iteration.
                    foreach (var itemVM in items)
                    {
                        if ((index > 0) && (itemVM.ToString().Equals(items[0].ToString())))
                        {
                            itemVM.DoDelete();
                            _visualElementsVM.Remove(itemVM);
                        }
                        index++;
                    }
                }
                return items.First();
            }
            return null;
        }

        /// <summary>
        /// Keeps only the first visual element for the scheme type and removes all others from
        /// _visualElementsVM, unconditionally. Unlike GetVisualChildForSchemeType, the removed
        /// elements are not deleted.
        /// </summary>
        public virtual VisualElementVM GetVisualElementForSchemeType(SchemeTypeM schemeType)
        {
            var items = VisualElementsVM.Where(child => child.TargetScheme == schemeType).ToList();
            if (items.Any())
            {
                if (items.Count > 1)
                {
                    int index = 0;
                    foreach (var itemVM in items)
                    {
                        if (index > 0)
                        {
                            _visualElementsVM.Remove(itemVM);
                        }
                        index++;
                    }
                }
                return items.First();
            }
            return null;
        }

        /// <summary>
        /// Matches the element's visual item or element by reference equality on the sheet. The
        /// first match is returned, or null if the element has no representation on that sheet.
        /// </summary>
        public VisualItemVM GetVisualChildInSheet(SheetVM sheetVM)
        {
            return VisualItemsVM.FirstOrDefault(child => child.ParentSheetVM == sheetVM);
        }

        public VisualElementVM GetVisualElementInSheet(SheetVM sheetVM)
        {
            return VisualElementsVM.FirstOrDefault(child => child.ParentSheetVM == sheetVM);
        }

        /// <summary>
        /// Expects RootDocument and its active scheme to be set. The result is the absolute
        /// top-left of the visual item on the active sheet, or null if the element is not drawn
        /// there.
        /// </summary>
        public Vector? GetPositionInActiveSheet()
        {
            DocumentVM docVM = RootDocument;
            var visualItemVM = GetVisualChildInSheet(docVM.ActiveSchemeVM.ActiveSheetVM);
            if (visualItemVM == null)
            {
                return null;
            }
            return new Vector(visualItemVM.AbsLeft, visualItemVM.AbsTop);
        }

        /// <summary>
        /// Runs after the element is placed. It reports the element's resources to the resource
        /// checkers, auto-connects all requirements, reloads resource properties, and then repeats
        /// the same steps for each logical child.
        /// </summary>
        public virtual bool OnDropped(IDictionary<string, object> customParams = null, bool autoConnectLogConnectors = true)
        { 
            var masterOrComplexDevice = GetParentMasterOrComplexDevice();

            // Resources are gathered relative to the enclosing master or complex device's model,
            // or null when there is none.
            var enumRes = GetMyResources(masterOrComplexDevice != null ? masterOrComplexDevice.ModelAsLogicalDeviceM : null);
            if (enumRes.Any())
            {
                ResourceCheckerM resCheckerMasterOrComplexDevice;
                ResourceCheckerM resCheckerRoot;
                GetResourceCheckers(out resCheckerMasterOrComplexDevice, out resCheckerRoot);
                // Resources not restricted to the root logical tree go to the device-level
                // checker. Root-only resources go to the root checker, further down.
                IEnumerable<Tuple<LibraryResource, ObjectM>> enumResLogical = enumRes.Where(res => !res.Item1.OnlyForRootLogicalTree);

                if (enumResLogical.Any() && resCheckerMasterOrComplexDevice != null)
                {
                    //POZOR: zatim zakaz pridavat a mazat per device, prejmenovat je povoleno                    
                    if (!(this is LogicalDeviceVM && ((LogicalDeviceVM)this).DevType == LogicalDeviceTypeM.Complex))
                    {
                        // Both the added and removed change types are signalled for the same
                        // resource names, so the checker re-evaluates them in either direction.
                        resCheckerMasterOrComplexDevice.OnChanged(new[] { ResourceCheckerM.ResourceCheckerChangeType.AddedResources, ResourceCheckerM.ResourceCheckerChangeType.RemovedResources }, enumResLogical.Select((resPair) => resPair.Item1.Name));
                        //zakaz pridavat a mazat per device nebude zatim platit jen pro Zone Monitoring Complex Device, protoze to je virtualni device a logical device se nepridava
                    }
                }

                IEnumerable<Tuple<LibraryResource, ObjectM>> enumResRoot = enumRes.Where(res => res.Item1.OnlyForRootLogicalTree);
                if (enumResRoot.Any() && resCheckerRoot != null)
                {
                    resCheckerRoot.OnChanged(new[] { ResourceCheckerM.ResourceCheckerChangeType.AddedResources, ResourceCheckerM.ResourceCheckerChangeType.RemovedResources }, enumResRoot.Select((resPair) => resPair.Item1.Name));
                }
            }
                        

            // A failed auto-connect stops the drop immediately. Resource properties are not
            // reloaded and the children are not processed.
            if (!AutoConnectRequirements(onlyReqWithAutoConnectAttribute: false, onlyRequirementsWithNames: null))
            {
                return false;
            }

            ReloadResourceProperties();

            bool ret = true;
            // The children are snapshotted with ToList so they can change during their own
            // OnDropped calls. Every child is processed even after one fails, and any failure
            // makes the whole result false.
            foreach (LogicalElementVM logChildVM in ChildrenVMReadOnly.OfType<LogicalElementVM>().ToList())
            {
                if (!logChildVM.OnDropped(customParams, autoConnectLogConnectors))
                {
                    ret = false;
                }
            }
            return ret;
        }

        public virtual void OnPasted()
        {
            // A paste is a drop with FindVisualIntersection set to false and logical connectors
            // auto-connected. The boolean result is discarded.
            OnDropped(new Dictionary<string, object>() { { "FindVisualIntersection", false } }, true);
        }

        /// <summary>
        /// Keeps three things in step: the VM list, the child's back-reference and the model's
        /// visual children. A null child or one already present is ignored, so repeated adds do not
        /// duplicate entries.
        /// </summary>
        public void AddVisualChild(VisualElementVM childVM)
        {
            if (childVM == null)
            {
                return;
            }
            if (!VisualElementsVM.Contains(childVM))
            {
                _visualElementsVM.Add(childVM);
                childVM.LogicalElementVM = this;
                ModelAsLogicalElementM.AddVisualChild(childVM.ModelAsVisualElementM);
            }
        }

        /// <summary>
        /// Undoes the three links made by AddVisualChild. A null child or one not in the list is
        /// ignored.
        /// </summary>
        public void RemoveVisualChild(VisualElementVM childVM)
        {
            if (childVM == null)
            {
                return;
            }
            if (VisualElementsVM.Contains(childVM))
            {
                _visualElementsVM.Remove(childVM);
                childVM.LogicalElementVM = null;
                ModelAsLogicalElementM.RemoveVisualChild(childVM.ModelAsVisualElementM);
            }
        }
    }
}
