/*
 * Describes a library element for the logical layer and turns it into model objects when placed.
 * It holds connector, requirement, resource, configuration and LORRITOR function lists, which the
 * Add methods fill. CreateInstance chooses a concrete logical model from the first logical type
 * string. CreateInstances builds that element through the base class, attaches one
 * LogicalConnectorM per library connector, creates every library child beneath it, and then links
 * nested visual elements to the logical children that share their InstanceId. Requirements are
 * collected recursively through canvas child categories resolved by the global library provider.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SafePLC.Core.Interfaces;
using System.Windows;
using SafePLC.Core;
using System.Windows.Controls;
using PrilaVo;
using System.Xml.Serialization;
using SafePLC.Core.UndoFw;
using System.Xml.Linq;
using System.Windows.Documents;
using SafePLC.MVVM.ViewModel.Document;
using Diagnosis;
using System.Windows.Input;
using ProfileManagement;
using System.Printing.Interop;

using SafePLC.MVVM;
using SafePLC.MVVM.Model;
using SafePLC.MVVM.ViewModel;
using Microsoft.Win32;
using Ionic.Zip;
using System.Collections;

namespace SafePLC.MVVM.Model
{
    /// <summary>
    /// LibraryLogicalElement
    /// </summary>
    internal class LibraryLogicalElement : LibraryElement
    {
       
        #region Properties + ctor

        /// <summary>
        /// CreateInstances creates one LogicalConnectorM per entry from its Id, and
        /// GetPropertiesNeededForConnectionsUpdate yields each non-empty SignalEnumlId.
        /// </summary>
        public List<LibraryLogicalConnector> LogicalConnectors { get; private set; }

        /// <summary>
        /// GetAllMyAndChildrenRequirements yields these entries before those of the logical
        /// children.
        /// </summary>
        public List<LibraryRequirement> Requirements { get; private set; }

        public List<LibraryResource> Resources { get; private set; }

        public List<ConfigurationFunction> ConfigFunctions { get; private set; }

        public List<ConfigurationFunction> ConfigCRCFunctions { get; private set; }

        public List<LORRITORFunction> LORRITORFunctions { get; private set; }

        public List<LORRITORFunction> LORRITORMasterFunctions { get; private set; }

        public List<LORRITORFunction> LORRITOR_CRCFunctions { get; private set; }

        public string ElementTypeForConnectors { get; set; }

        public XElement LORRITORTemplate { get; set; }


        /// <summary>
        /// Constructor
        /// </summary>
        public LibraryLogicalElement()
        {
            // Every list starts empty here, and the setters are private, so the Add methods and
            // the enumerations never meet a null list.
            LogicalConnectors = new List<LibraryLogicalConnector>();
            Requirements = new List<LibraryRequirement>();
            Resources = new List<LibraryResource>();
            ConfigFunctions = new List<ConfigurationFunction>();
            ConfigCRCFunctions = new List<ConfigurationFunction>();
            LORRITORFunctions = new List<LORRITORFunction>();
            LORRITORMasterFunctions = new List<LORRITORFunction>();
            LORRITOR_CRCFunctions = new List<LORRITORFunction>();
        }


        #endregion

        #region Methods

        protected override ObjectM CreateInstance(VisualData visualData, ElementData elementData, ObjectM logicalParent, LogicalDeviceVM activeMaster)
        {
            // Only the first logical type decides the model, and a null or empty LogicalTypes
            // produces no instance.
            string type = LogicalTypes != null && LogicalTypes.Any() ? LogicalTypes.First() : null;
            if (type == null)
                return null;

            // A terminal needs a scheme. For a type containing "TerminalIn" whose first child is a
            // visual item with drop scheme S, this returns LogicalTerminalInM with S. If the child
            // is missing, is not a visual item, or has scheme NotDefined, control falls through to
            // the generic LogicalItemM at the end.
            if (type.Contains("TerminalIn") || type.Contains("TerminalOut"))
            {
                var child = Children.FirstOrDefault(); //Assuming that there is only one visual child.
                if (child != null && child is LibraryVisualItem)
                {
                    SchemeTypeM scheme = (child as LibraryVisualItem).GetFirstDropSchemeType();
                    bool terminalIn = type.Contains("TerminalIn");
                    if (scheme != SchemeTypeM.NotDefined)
                    {
                        if (terminalIn)
                            return new LogicalTerminalInM(Version, elementData, type, scheme);
                        else
                            return new LogicalTerminalOutM(Version, elementData, type, scheme);
                    }
                }
            }

            else if (type == "Group")
                return new LogicalGroupM(Version, elementData, type);
            else if (type.Contains("GroupInput"))
                return new LogicalGroupInterfaceM(Version, elementData, type, true);
            else if (type.Contains("GroupOutput"))
                return new LogicalGroupInterfaceM(Version, elementData, type, false);
            else if (type.Contains("SDBusGroupPeripheral"))
                return new LogicalSDBusGroupM(Version, elementData, type);
            else if (type.Contains("EncoderCombination"))
                return new LogicalEncoderCombItemM(Version, elementData, type);
            else if (type.Contains("ProfileBlock"))
                return new LogicalEncoderCombItemM(Version, elementData, type);

            // This fallback covers every unmatched type and terminals that have no usable scheme.
            return new LogicalItemM(Version, elementData, type);
        }

        /// <summary>
        /// Returns null when the base call does not yield exactly one object, when that object is
        /// not a LogicalElementM, or when library is null. Otherwise it returns a single-item list
        /// containing the new logical element. Its connectors, logical children and visual items
        /// are reachable through that element's child and visual-child relations.
        /// </summary>
        public override IEnumerable<ObjectM> CreateInstances(LibraryProvider library, Point insertPoint, SchemeTypeM requestTo, bool preview, ObjectM logicalParent, ObjectM visualParent, ChildCategory childCat, LogicalDeviceVM activeMaster)
        {
            // The logical element itself is created without a scheme, and the caller's requestTo
            // applies only to the children below it.
            SchemeTypeM newRequestTo = SchemeTypeM.NotDefined;

            //Create logical instance.
            IEnumerable<ObjectM> createdLogicalElements = base.CreateInstances(library, insertPoint, newRequestTo, preview, logicalParent, visualParent, childCat, activeMaster);
            //Exactly one logical element should exist.
            if ((createdLogicalElements == null) || (createdLogicalElements.Count() != 1))
                return null;

            LogicalElementM logicalElement = createdLogicalElements.FirstOrDefault() as LogicalElementM;
            //There is nothing to do with visual items.
            if (logicalElement == null)
                return null;
            if (library == null)
                return null;

            List<ObjectM> allCreatedInstances = new List<ObjectM>();
            allCreatedInstances.Add(logicalElement);


            // Connectors are attached before any child is created, so they come first among the
            // element's children.
            for (int i = 0; i < LogicalConnectors.Count; i++)
            {
                //Create logical connector instance.
                LogicalConnectorM connector = new LogicalConnectorM(LogicalConnectors[i].Id);
                //Attach to its parent.
                logicalElement.AttachChild(connector);
            }
            foreach (LibraryObject libChild in Children)
            {

                // A visual child that declares drop schemes not including requestTo is created in
                // its first declared scheme. With no drop schemes, requestTo is kept.
                SchemeTypeM childRequestTo = requestTo;
                var libVisItem = libChild as LibraryVisualItem;
                if (libVisItem != null)
                {
                   
                    if ((!libVisItem.IsDropSchemesNullOrEmpty()) && (!libVisItem.IsInDropSchemes(requestTo)))
                    {
                        childRequestTo = libVisItem.GetFirstDropSchemeType();
                    }
                }
                // dont create instance of other schemes visual items in PreviewMode
                if (!preview || childRequestTo == requestTo)
                {
                    // The new element is passed as the logical parent, and nested library logical
                    // elements create their instances through this same method.
                    IEnumerable<ObjectM> createdInstances = Model.ElementObjectM.CreateInstances(libChild.Id, insertPoint, childRequestTo, preview, logicalElement, visualParent, childCat, activeMaster);
                    if ((createdInstances != null) && (createdInstances.Count() >= 1))
                    {
                        foreach (ObjectM createdInstance in createdInstances)
                        {
                            // A nested logical element is attached for saving, and its visual
                            // elements also become visual children of this element.
                            if (createdInstance is LogicalElementM)
                            {
                                //Attach the created instance to a parent in order to create a relation (needed for saving).                        
                                logicalElement.AttachChild(createdInstance);
                                foreach (VisualElementM acd in (createdInstance as LogicalElementM).VisualElementsM)
                                {
                                    logicalElement.AddVisualChild(acd);
                                }
                            }
                            else if (createdInstance is VisualItemM)
                            {
                                logicalElement.AddVisualChild(createdInstance as VisualItemM);
                            }
                        }
                    }
                }
            }

            // Once all children exist, each visual element nested under this element's visual
            // elements is also given to the logical child with the same InstanceId. Only the first
            // match is used, and a visual element with no match is left as it is.
            foreach (var visEl in logicalElement.VisualElementsM)
            {
                foreach (VisualElementM childOfVisElementM in visEl.ChildrenM.OfType<VisualElementM>())
                {
                    LogicalElementM logicalElementM = logicalElement.ChildrenM.OfType<LogicalElementM>().FirstOrDefault(ch => ch.InstanceId == childOfVisElementM.InstanceId);
                    if (logicalElementM != null)
                    {
                        logicalElementM.AddVisualChild(childOfVisElementM);
                    }
                }
            }
            return allCreatedInstances;
        }

        /// <summary>
        /// Add Logical Connector to Logical Element
        /// </summary>
        public void AddLogicalConnector(LibraryLogicalConnector connector)
        {
            LogicalConnectors.Add(connector);
        }

        /// <summary>
        /// Add Requirement to Logical Element
        /// </summary>
        public void AddRequirement(LibraryRequirement requirement)
        {
            Requirements.Add(requirement);
        }

        /// <summary>
        /// Add source for req to Logical Element
        /// </summary>
        public void AddResource(LibraryResource resource)
        {
            Resources.Add(resource);
        }

        /// <summary>
        /// Add configuration function for config to Logical Element
        /// </summary>
        public void AddConfigurationFunction(ConfigurationFunction function)
        {
            if (function != null)
                ConfigFunctions.Add(function);
        }

        /// <summary>
        /// Add configuration CRC function for config to Logical Element
        /// </summary>
        public void AddConfigurationCRCFunction(ConfigurationFunction function)
        {
            if (function != null)
                ConfigCRCFunctions.Add(function);
        }

        /// <summary>
        /// Add lorritor function for config to Logical Element
        /// </summary>
        public void AddLORRITORFunction(LORRITORFunction function)
        {
            if (function != null)
                LORRITORFunctions.Add(function);
        }

        /// <summary>
        /// Add lorritor function for config to Logical Element
        /// </summary>
        public void AddLORRITORMasterFunction(LORRITORFunction function)
        {
            if (function != null)
                LORRITORMasterFunctions.Add(function);
        }


        /// <summary>
        /// Add lorritor function for config to Logical Element
        /// </summary>
        public void AddLORRITOR_CRCFunction(LORRITORFunction function)
        {
            if (function != null)
                LORRITOR_CRCFunctions.Add(function);
        }

        /// <summary>
        /// This is a lazy iterator that yields the base keys, then the connector signal ids, then
        /// element property keys that start with "NETWORK_". Duplicates across these groups are not
        /// removed.
        /// </summary>
        public override IEnumerable<string> GetPropertiesNeededForConnectionsUpdate()
        {
            foreach (string prop in base.GetPropertiesNeededForConnectionsUpdate())
            {
                yield return prop;
            }

            foreach (var logicalConnector in LogicalConnectors.Where(logicalConnector => !(String.IsNullOrEmpty(logicalConnector.SignalEnumlId))))
            {
                yield return logicalConnector.SignalEnumlId;
            }

            // When ElementData or its Properties is null, only the base keys and connector ids are
            // yielded.
            if (ElementData != null && ElementData.Properties != null)
            {
                // network properties 
                foreach (var prop in ElementData.Properties.Where(prop => prop.Key.StartsWith("NETWORK_")))
                {
                    yield return prop.Key;
                } 
            }  
        }

        /// <summary>
        /// Library logical elements referenced by the canvas children
        /// </summary>
        public IEnumerable<LibraryLogicalElement> GetLogicalChildren()
        {
            // The capacity is the count of all canvas children, although only ChildCategory
            // entries are looked up.
            List<LibraryLogicalElement> logicalChildren = new List<LibraryLogicalElement>(CanvasChildren.Count);
            foreach (ChildCategory childCategory in CanvasChildren.OfType<ChildCategory>())
            {
                // An id that resolves to nothing, or to a library object of another kind, is
                // skipped.
                LibraryLogicalElement logicalChild = SafePlcApi.Current.LibraryProvider.GetLibraryObject(childCategory.LibraryObjectId) as LibraryLogicalElement;
                if (logicalChild != null)
                    logicalChildren.Add(logicalChild);
            }
            return logicalChildren;
        }

        /// <summary>
        /// Requirements of this element and of all its logical children
        /// </summary>
        public IEnumerable<LibraryRequirement> GetAllMyAndChildrenRequirements()
        {
            if (Requirements != null)
            {
                foreach (LibraryRequirement requirement in Requirements)
                {
                    yield return requirement;
                }
            }

            // Traversal is depth-first with the parent first: for a child C with requirement R2
            // under this element with R1, the order is R1 then R2.
            foreach (LibraryLogicalElement logicalChild in GetLogicalChildren())
            {
                foreach (LibraryRequirement requirement in logicalChild.GetAllMyAndChildrenRequirements())
                {
                    yield return requirement;
                }
            }
        }

        #endregion
    }
}
