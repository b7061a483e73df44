using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using SafePLC.Core;
using SafePLC.MVVM.Model;
using static SafePLC.Core.Commands.Commands;
using System.Collections;
using SafePLC.Core.Compiler;
using System.Text.RegularExpressions;
using SafePLC.MVVM.Model.ResourceChecker;

namespace SafePLC.MVVM.ViewModel.Document.Base
{
    internal abstract partial class LogicalElementVM : ElementObjectVM, IPastableVM
    {
        #region Public methods

        #region Resource and Requirement methods
        /// <summary>
        /// Brings this element's resource connections in line with its current library
        /// requirements. It runs in order: disconnect wrong connections, connect what is missing,
        /// update requirements defined by connections, then drop connections no requirement names
        /// any more.
        /// </summary>
        public void MigrateRequirementsByLibrary()
        {
            ResourceCheckerM resourceChecker, resourceCheckerOnRoot;
            // A false result means neither checker exists, so there are no slots to update or
            // disconnect.
            bool hasResourceChecker = GetResourceCheckers(out resourceChecker, out resourceCheckerOnRoot);

            if (!hasResourceChecker)
            {
                //no slot has to be updated or disconnected because they do not exist
                return;
            }

            //in case some requirements are enum (for protected segments)
            //remove those with value None, for disconnecting requirements with NOT equal to None, and adding others
            var reqEnumNone = new List<LibraryRequirement>();

            //disconnect requirements not connected correctly prior to Connect requirements
            foreach (var requirement in ModelAsLogicalElementM.Requirements)
            {
                // A requirement whose matching RESOURCE_ enum property is "None" is still checked
                // for disconnection below, but it is kept out of the later auto-connect.
                var propEnum = GetProperty("RESOURCE_" + requirement.ResourceName) as PropertyEnumDynamic;
                if (propEnum != null && propEnum.ValueEnum == "None")
                {
                    reqEnumNone.Add(requirement);
                }
                // Only requirements with a parent-only, enabled-property or defined-by-connection
                // rule can make an existing connection invalid. Requirements with none of these
                // keep their connection as it is.
                if (!requirement.AllowConnectOnlyToParentSlot
                    && string.IsNullOrEmpty(requirement.EnabledPropertyId)
                    && string.IsNullOrEmpty(requirement.DefinedByConnectionId))
                {
                    continue;
                }
                // Requirements flagged CheckOnRootLogicalTree look in the root-tree checker, and
                // all others look in the local one.
                ResourceCheckerM checkerOfRequirement = requirement.CheckOnRootLogicalTree ? resourceCheckerOnRoot : resourceChecker;
                ResourceCheckerM.Resource resource = checkerOfRequirement != null ? checkerOfRequirement.GetResource(requirement.ResourceName) : null;
                if (resource == null || !resource.IsUserConnectedToAnySlot(Model))
                {
                    continue;
                }

                bool onlyDisconnect_AllSlots = false;
                bool onlyDisconnect_ParentSlot = false;
                // The owner of the slot this element uses is the reference for both the
                // parent-only check and the defined-by-connection check.
                ObjectM slotOwner = resource.GetOwnerForUser(Model);
                //disconnect user if it is connected to slot owned by the one different than parent
                if (requirement.AllowConnectOnlyToParentSlot && slotOwner != null && slotOwner != Model.ParentM)
                {
                    // A slot owned by anything other than the parent also requires the defining
                    // connection to be cut below, so that the element is not connected straight
                    // back to that owner.
                    onlyDisconnect_AllSlots = true;
                    onlyDisconnect_ParentSlot = true;
                }
                //disconnect user if enabled property is false
                if (!string.IsNullOrEmpty(requirement.EnabledPropertyId) &&
                    HasProperty(requirement.EnabledPropertyId) &&
                    this[requirement.EnabledPropertyId] is bool &&
                    !(bool)this[requirement.EnabledPropertyId])
                {
                    // Only a property that exists and holds a bool false disables the requirement.
                    // A missing or non-bool property leaves the connection alone.
                    onlyDisconnect_AllSlots = true;
                }
                //disconnect connected to definedByConnection
                if (!string.IsNullOrEmpty(requirement.DefinedByConnectionId))
                {
                    // If the defining connector is not found or has no connection, this check
                    // leaves the slot connected.
                    var conn = GetAllVisConnectors().FirstOrDefault(con => con.VisualConnectorId == requirement.DefinedByConnectionId);
                    if (conn != null && conn.ConnectionVM != null)
                    {
                        bool isConnectedToDefinedConn = false;
                        foreach (var visEl in conn.GetAllOppositeVisualElements(true).Where(visEl => visEl.LogicalElementVM != null).Select(visEl => visEl.LogicalElementVM))
                        {
                            ObjectM oppositeElement = visEl.Model;
                            // For encoder combination items, the owner is compared with the axis
                            // owner device, when one is found, instead of with the item itself.
                            if (requirement.CheckConnectionResOnAxisDevice)
                            {
                                var encCombItem = visEl.GetFirstAncestorAs<LogicalEncoderCombItemVM>();
                                if (encCombItem != null)
                                {
                                    var axisDev = encCombItem.GetAxisOwnerDevice();
                                    if (axisDev != null)
                                    {
                                        oppositeElement = axisDev.Model;
                                    }
                                }
                            }
                            if (slotOwner == oppositeElement)
                            {
                                isConnectedToDefinedConn = true;
                                break;
                            }
                        }
                        // The slot is disconnected when no element on the other end of the
                        // defining connection owns it.
                        if (!isConnectedToDefinedConn)
                        {
                            onlyDisconnect_AllSlots = true;
                        }
                    }
                }

                if (onlyDisconnect_AllSlots)
                {
                    // This disconnects from every slot of the resource, not only from the owner's
                    // slot.
                    resource.DisconnectUser(Model, true, true);
                }
                // This runs only for a slot owned by something other than the parent. The visual
                // connection to that owner is removed so that it cannot redefine the requirement.
                if (onlyDisconnect_ParentSlot &&
                    !string.IsNullOrEmpty(requirement.DefinedByConnectionId))
                {
                    var conn = GetAllVisConnectors().FirstOrDefault(con => con.VisualConnectorId == requirement.DefinedByConnectionId);
                    if (conn != null && conn.ConnectionVM != null)
                    {
                        // This must repeat the same owner comparison as the loop above, including
                        // the axis-device substitution. Otherwise the wrong connection could be
                        // cut.
                        if (conn.GetAllOppositeVisualElements(true).Any(visEl =>
                        {
                            if (visEl.LogicalElementVM == null)
                            {
                                return false;
                            }
                            ObjectM oppositeElement = visEl.LogicalElementVM.Model;
                            if (requirement.CheckConnectionResOnAxisDevice)
                            {
                                var encCombItem = visEl.LogicalElementVM.GetFirstAncestorAs<LogicalEncoderCombItemVM>();
                                if (encCombItem != null)
                                {
                                    var axisDev = encCombItem.GetAxisOwnerDevice();
                                    if (axisDev != null)
                                    {
                                        oppositeElement = axisDev.Model;
                                    }
                                }
                            }
                            return slotOwner == oppositeElement;
                        }))
                        {
                            conn.Disconnect();
                        }
                    }
                }
            }

            //connect new requirements
            var reqWithoutAllNone = ModelAsLogicalElementM.Requirements.Except(reqEnumNone);
            // Disconnection above must come first, so that freed slots are available here. Slot
            // counts are updated, and children are not visited.
            AutoConnectRequirements(false, reqWithoutAllNone.Select(req => req.ResourceName), true, false, false);

            foreach (var requirement in ModelAsLogicalElementM.Requirements.Where(req => !string.IsNullOrEmpty(req.DefinedByConnectionId)))
            {
                ResourceCheckerM resourceCheckerOfRequirement = requirement.CheckOnRootLogicalTree ? resourceCheckerOnRoot : resourceChecker;
                // A requirement whose resource does not exist in its checker gets no update from
                // connected elements.
                if (resourceCheckerOfRequirement == null || resourceCheckerOfRequirement.GetResource(requirement.ResourceName) == null)
                {
                    //resource must first exist in order to expect adding resource to it
                    continue;
                }
                var conn = GetAllVisConnectors().FirstOrDefault(con => con.VisualConnectorId == requirement.DefinedByConnectionId);
                if (conn != null && conn.ConnectionVM != null)
                {
                    foreach (var visEl in conn.GetAllOppositeVisualElements(true).Where(visE => visE.LogicalElementVM != null))
                    {
                        var logicalEl = visEl.LogicalElementVM;
                        // Each element on the other side of the defining connection gets the
                        // chance to update this element's requirement.
                        UpdateRequirementsDefinedByConnection(logicalEl, visEl.ParentSchemeVM.SchemeType);
                    }
                }
            }

            //disconnect resources which are in slots owned by this element, but do not contain any suitable requirement
            if(resourceChecker != null)
            {
                // A connection is dropped when no requirement with the same name and the same tree
                // level (local or root) remains. A requirement of the same name on the other level
                // does not keep it.
                foreach (var rs in resourceChecker.Resources.Where(resource => resource.IsUserConnectedToAnySlot(Model) && 
                                                                   !ModelAsLogicalElementM.Requirements.Any(req => req.ResourceName == resource.Name && !req.CheckOnRootLogicalTree)))
                {
                    rs.DisconnectUser(Model, true, true);
                }
            }
            if (resourceCheckerOnRoot != null)
            {
                foreach (var rs in resourceCheckerOnRoot.Resources.Where(resource => resource.IsUserConnectedToAnySlot(Model) && 
                                                                         !ModelAsLogicalElementM.Requirements.Any(req => req.ResourceName == resource.Name && req.CheckOnRootLogicalTree)))
                {
                    rs.DisconnectUser(Model, true, true);
                }
            }
        }


        /// <summary>
        /// Remove or create new resources according to resources-library match for this element
        /// </summary>
        public void MigrateResourcesByLibrary()
        {
            // Creates library resources this element now owns, updates existing ones, and removes
            // slots for resources the library no longer gives it.
            ResourceCheckerM resourceChecker, resourceCheckerOnRoot;
            bool hasResourceChecker = GetResourceCheckers(out resourceChecker, out resourceCheckerOnRoot);
            if(!hasResourceChecker)
            {
                //no slot has to be updated or removed because they do not exist
                return;
            }
            
            var parentHardware = GetParentMasterOrComplexDevice();
            // The parent master or complex device, if any, decides which library resources apply
            // to this element.
            var myLibResources = GetMyResources(parentHardware != null ? parentHardware.ModelAsLogicalDeviceM : null).Select(tuple => tuple.Item1);
            
            foreach (var resource in myLibResources)
            {
                var rcheckerMain = resource.OnlyForRootLogicalTree ? resourceCheckerOnRoot : resourceChecker;

                // A resource whose checker is missing for its tree level is skipped.
                if (rcheckerMain == null)
                {
                    continue;
                }
                var curResource = rcheckerMain.GetResource(resource.Name);
                if (curResource == null)
                {
                    // The slot count comes from the library definition evaluated against this
                    // element.
                    var numOfSlots = LibraryResource.GetNumber(resource, this);
                    if(rcheckerMain.AddNewResource(Model, resource.Name, resource.Type, numOfSlots,
                                                resource.ConditionPropertyId, resource.IsMultiUser, resource.SlotCanHaveOneUserPerDevice, 
                                                resource.DefragmentingAllowed, resource.DefragSlot, resource.CustomSlotNames, resource.TiedToLogDevAddr, true, resource.InformUnpromptedRearrangement, resource.OwnerDefrag))
                    {
                        curResource = rcheckerMain.GetResource(resource.Name);
                    }
                }
                // If AddNewResource fails, nothing else is updated for this resource.
                if (curResource == null)
                {
                    continue;
                }

                // Counts must be updated before custom slot names. The names depend on the number
                // of slots.
                UpdateResourceCount(resource, rcheckerMain);
                //check and update all unconnected slots
                var mySlots = curResource.OwnerUserSlots.Where(slot => slot.Owner == Model);
                // The settings below are taken from this element's first owned slot. If there are
                // no owned slots, only the count above is updated.
                if (mySlots.Any())
                {
                    var oldConditionPropId = mySlots.First().ConditionPropertyId;
                    List<ObjectM> propsThatAreConditionsForSlots = new List<ObjectM>();
                    // A changed condition property is replaced. An unchanged, non-empty one is
                    // re-evaluated instead. Both calls collect condition properties into the list.
                    if (oldConditionPropId != resource.ConditionPropertyId)
                    {
                        curResource.SetNewConditionProperty(Model, resource.ConditionPropertyId, propsThatAreConditionsForSlots);
                    }
                    else if (!string.IsNullOrEmpty(oldConditionPropId))
                    {
                        curResource.OnConditionPropertyValueChanged(Model, oldConditionPropId, propsThatAreConditionsForSlots);
                    }
                    curResource.SetMultiUser(resource.IsMultiUser);
                    curResource.SetSlotCanHaveOneUserPerDevice(resource.SlotCanHaveOneUserPerDevice);
                    //custom slot names need to be updated after resource count, because amount of slots are updated in SetResource, on which depend how new names will be assigned.
                    curResource.SetCustomSlotNames(Model, resource.CustomSlotNames);

                    // Condition changes may leave defined-by-connection requirements disconnected,
                    // so their visual connections are deleted.
                    if(propsThatAreConditionsForSlots.Any())
                    {
                        //delete visConnectors for the requirements defined by connection which are disconnected
                        DeleteVisConnectionsForRequirementsDefinedByConnections(propsThatAreConditionsForSlots, resourceChecker, resourceCheckerOnRoot);
                    }
                }
            }
            
            //remove and update all unconnected slots
            //create separate array to prevent exception of changing values in collection while iterating through it
            if(resourceCheckerOnRoot != null)
            {
                // Resources are matched to the library by name and tree level. ToArray copies the
                // matches first, because Remove below changes the collection.
                foreach(var res in resourceCheckerOnRoot.Resources.Where(res => res.OwnerUserSlots.Any(slot => slot.Owner == Model) &&
                                                                         !myLibResources.Any(libReq => libReq.Name == res.Name && libReq.OnlyForRootLogicalTree)).ToArray())
                {
                    if (res.RemoveSlots(Model))
                    {
                        // The resource itself is removed only after its last slot is gone. Slots
                        // of other owners keep it alive.
                        if (res.GetNumberOfAllSlots() == 0)
                        {
                            resourceCheckerOnRoot.Resources.Remove(res);
                        }
                    }
                }
            }
            if(resourceChecker != null)
            {
                //create separate array to prevent exception of changing values in collection while iterating through it
                foreach(var res in resourceChecker.Resources.Where(res => res.OwnerUserSlots.Any(slot => slot.Owner == Model) &&
                                                                         !myLibResources.Any(libReq => libReq.Name == res.Name && !libReq.OnlyForRootLogicalTree)).ToArray())
                {
                    if (res.RemoveSlots(Model))
                    {
                        if (res.GetNumberOfAllSlots() == 0)
                        {
                            resourceChecker.Resources.Remove(res);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Try to connect all unconnected requirements of this element and update requirements with CountType AUTOSLOT or CONSUMEWIRINGSLOT, so connect more requirement slots if it is needed.
        /// </summary>
        /// <param name="onlyReqWithAutoConnectAttribute"></param>
        /// <param name="onlyRequirementsWithNames">For which requirements only connection will be done</param>
        /// <param name="updateSlotCount"></param>
        /// <param name="callOnChildren"></param>
        /// <param name="refreshState"></param>
        /// <returns>false if cannot find at least one free slot for one requirement with AllowConnectAtDrop = false in case that dev level is NOT_SET_ON_DEVICE </returns>
        public bool AutoConnectRequirements(bool onlyReqWithAutoConnectAttribute, IEnumerable<string> onlyRequirementsWithNames,
                                            bool updateSlotCount = false, bool callOnChildren = true, bool refreshState = true)
        {
            // Returns false when no checker exists, or when a MustBeConnectedAtDrop requirement
            // finds no free slot in this element or in any descendant.
            ResourceCheckerM resourceChecker, resourceCheckerOnRoot;
            bool hasResourceChecker = GetResourceCheckers(out resourceChecker, out resourceCheckerOnRoot);
            if (!hasResourceChecker)
            {
                return false;
            }

            bool isAnyRootLogTreeSlotConnected = false;
            bool isAnySlotConnected = false;

            List<string> connectedSlotsForLogTree = new List<string>();
            List<string> connectedSlotsForPlc = new List<string>();

            // A null name list means every requirement. The auto-connect flag filters only when
            // onlyReqWithAutoConnectAttribute is true.
            foreach (var requirement in ModelAsLogicalElementM.Requirements.Where(req => (onlyReqWithAutoConnectAttribute == false || req.TryToAutoConnect) &&
                                                                                        (onlyRequirementsWithNames == null || onlyRequirementsWithNames.Contains(req.ResourceName))))
            {
                // These resources are never auto-connected here.
                if (requirement.ResourceName == "InputDeviceConnectors" || requirement.ResourceName == "OutputDeviceConnectors" || requirement.ResourceName.StartsWith("ENCODER_COMBINATIONS_AXIS_"))
                {
                    //resource inaccessible, it is not calculated like this
                    continue;
                }

                ResourceCheckerM resChecker = requirement.CheckOnRootLogicalTree ? resourceCheckerOnRoot : resourceChecker;
                if (resChecker == null)
                {
                    continue;
                }
                // When no slots are needed, nothing is connected and no error is raised.
                int neededSlots = GetNeededResourceSlotsCountFromRequirement(requirement.ResourceName);

                bool resourceExists = resChecker.ContainsResource(requirement.ResourceName);
                if (!resourceExists)
                {
                    continue;
                }

                var resource = resChecker.GetResource(requirement.ResourceName);
                if (resource.IsUserConnectedToAnySlot(Model))
                {
                    //check and update required num of slots for connected user
                    if (updateSlotCount)
                    {
                        // Requirements that are already connected only have their slot count
                        // adjusted, and only when updateSlotCount is set. They are never connected
                        // again.
                        if (UpdateRequirementCount(requirement, resChecker))
                        {
                            if (resChecker == resourceChecker)
                            {
                                isAnySlotConnected = true;
                                connectedSlotsForPlc.Add(resource.Name);
                            }
                            else
                            {
                                isAnyRootLogTreeSlotConnected = true;
                                connectedSlotsForLogTree.Add(resource.Name);
                            }
                        }
                    }
                    continue;
                }

                //connect user if it is not connected
                if (neededSlots > 0)
                {
                    IEnumerable<ObjectM> ownerHM = GetRequirementAllowedOwners(requirement, resChecker);
                    // Free segments are searched only in slots whose owners this requirement
                    // allows. The first one found is used.
                    IList<int> freeSlots = resource.GetFreeSegmentsIndexes(neededSlots, Model, ownerHM);
                    if (freeSlots.Any())
                    {
                        int slotIndex = freeSlots.First();
                        resource.ConnectUser(Model, slotIndex, neededSlots);
                        if (resChecker == resourceChecker)
                        {
                            isAnySlotConnected = true;
                            connectedSlotsForPlc.Add(resource.Name);
                        }
                        else
                        {
                            isAnyRootLogTreeSlotConnected = true;
                            connectedSlotsForLogTree.Add(resource.Name);
                        }
                        continue;
                    }
                    // A missing free slot is an error only for requirements with no consume-only,
                    // parent-only, same-owner or try-to-auto-connect rule. Other requirements
                    // simply stay unconnected.
                    if (!requirement.OnlyConsume &&
                        !requirement.AllowConnectOnlyToParentSlot && 
                        string.IsNullOrEmpty(requirement.AllowConnectOnlyToSameOwnerAsRequirement) &&
                        !requirement.TryToAutoConnect)
                    {
                        //if auto connect from resource library or TryToAutoConnect is true, then it is not error
                        string errorMessage = LocalizationMgr.GetStringFormat("IDS_Error_Resource_Checker_No_Free_Slots", Name, requirement.TranslatedName);
                        // Only MustBeConnectedAtDrop stops the whole operation with a warning.
                        // Other errors skip this requirement.
                        if (requirement.MustBeConnectedAtDrop)
                        {
                            SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox(errorMessage, "IDS_Error_Adding_item", MessageBoxButton.OK, MessageBoxImage.Warning);
                            return false;
                        }
                        continue;
                    }
                }
            }

            if (callOnChildren)
            {
                // Descendants never update slot counts, and the first descendant failure stops the
                // walk and returns false.
                foreach (var logChild in GetAllDescendantsAs<LogicalElementVM>())
                {
                    if (!logChild.AutoConnectRequirements(onlyReqWithAutoConnectAttribute, onlyRequirementsWithNames, false, true, true)) 
                        return false;
                }
            }

            // Change notification and the state refresh happen only if some slot was connected or
            // its count was updated.
            if(isAnyRootLogTreeSlotConnected || isAnySlotConnected)
            {
                if (isAnySlotConnected)
                {
                    if (resourceChecker != null)
                    {
                        resourceChecker.OnChanged(new ResourceCheckerM.ResourceCheckerChangeType[] { ResourceCheckerM.ResourceCheckerChangeType.ConnectedUser }, connectedSlotsForPlc);
                    }
                }
                else if (isAnyRootLogTreeSlotConnected && resourceCheckerOnRoot != null)
                {
                    resourceCheckerOnRoot.OnChanged(new ResourceCheckerM.ResourceCheckerChangeType[] { ResourceCheckerM.ResourceCheckerChangeType.ConnectedUser }, connectedSlotsForLogTree);
                }

                if (refreshState)
                {
                    RefreshState(true);
                }
            }
            return true;
        }
        #endregion

        #region SymbolAddressGenerator
        /// <summary>
        /// Replaces the character at pos with "*". pos must lie inside the string, or Remove
        /// throws.
        /// </summary>
        private void ReplaceChar(ref string str, int pos)
        {
            str = str.Remove(pos, 1);
            str = str.Insert(pos, "*");
        }

        /// <summary>
        /// Symbol address for connectors connected to in connectors will be the same as device connectors.
        /// </summary>
        private bool AssignSymbolAddressForConnectorsConnectedToDevice()
        {
            bool isAnyAssigned = false;
            //assign symbol address for connectors connected to device
            foreach (var vCon in GetAllConnectorVMsAccordingScheme(SchemeTypeM.Wiring))
            {
                if (vCon.LogicalConnectorVM != null && vCon.LogicalConnectorVM.LinkedConnectorVM != null
                    && string.IsNullOrEmpty(vCon["IDP_Symbol_Address"] as string))
                {
                    string address = vCon.LogicalConnectorVM.LinkedConnectorVM.Name;
                    vCon["IDP_Symbol_Address"] = address;
                    if (vCon.LogicalConnectorVM.LinkedConnectorVM.VisualWiringConnectorVM != null)
                    {
                        vCon.LogicalConnectorVM.LinkedConnectorVM.VisualWiringConnectorVM["IDP_Symbol_Address"] = address;
                    }
                    isAnyAssigned = true;
                }
            }
            return isAnyAssigned;
        }

        /// <summary>
        /// Symbol address generation for all (fast channels and other) connectors which are not connected to device and assign it to connector
        /// </summary>
        private bool AssignSymbolAddressForConnectorsNotConnectedToDevice(SymbolAddressGenerator symbolAddressGenerator)
        {
            bool isAnyAssigned = false;
            //if this CFC contains valves, first assign addresses to inputs of the valves, so that valve will look connected after reopening instead of signal being connected
            List<VisualConnectorVM> cfrVMsInFunctionalScheme = new List<VisualConnectorVM>();
            cfrVMsInFunctionalScheme.AddRange(GetAllConnectorVMsAccordingScheme(SchemeTypeM.Functional));
            cfrVMsInFunctionalScheme.AddRange(GetAllConnectorVMsAccordingScheme(SchemeTypeM.Groups));
            // Functional and group connectors are handled before fast-channel connectors, so they
            // take addresses from the generator first.
            isAnyAssigned = Assign(symbolAddressGenerator, cfrVMsInFunctionalScheme, false);
            // if this CFC contains Fast channels, first assign addresses to inputs of the Fast channelss, so that Fast channels will look connected after reopening instead of signal being connected
            isAnyAssigned = Assign(symbolAddressGenerator, GetAllConnectorVMsAccordingScheme(SchemeTypeM.FastChannel), true) || isAnyAssigned;
            return isAnyAssigned;
        }

        private bool Assign(SymbolAddressGenerator symbolAddressGenerator,List<VisualConnectorVM> connectorVMsInFunctionalScheme,bool isFC)
        {
            bool isAnyAssigned = false;
            foreach (VisualConnectorVM vCon in connectorVMsInFunctionalScheme)
            {            
                //symbol address is generated for in connectors
                //except for connectors which do not accept signal (are hydraulic or pneumatic)
                //or monitored in connector which is direct user of monitored resource
                if (vCon.ConnectionType != "Digital" && vCon.ConnectionType != "Monitored" && vCon.ConnectionType != "FastChannel" && vCon.ConnectionType != "SARC")
                {
                    continue;
                }

                //symbol address is generated only for in connectors which are connected to out connectors and which does not have preset symbol address.
                if (vCon.IsInput || vCon.ConnectionVM == null || !string.IsNullOrEmpty(vCon["IDP_Symbol_Address"] as string))
                {
                    continue;
                }
                string address = "";
                // A preset address is used as it is and takes no number from the generator.
                if(vCon.HasDynamicProperty("IDP_Preset_Symbol_Address") && !string.IsNullOrEmpty(vCon["IDP_Preset_Symbol_Address"] as string))
                {
                    //if preset symbol address was not set in user program, assign address automatically
                    address = (string)vCon["IDP_Preset_Symbol_Address"];
                    foreach(var inCon in vCon.ConnectionVM.GetRealInConnectors(true))
                    {
                        inCon["IDP_Symbol_Address"] = address;
                    }
                }
                else
                {
                    address = GetNextSymbolAddress(symbolAddressGenerator, isFC);
                }
                vCon["IDP_Symbol_Address"] = address;
                // Every real in connector on the connection gets the same address as this
                // connector.
                foreach (var inCon in vCon.ConnectionVM.GetRealInConnectors(true))
                {
                    inCon["IDP_Symbol_Address"] = address;
                }
                isAnyAssigned = true;
            }
            return isAnyAssigned;
        }
        #endregion

        /// <summary>
        /// Create an element inside childrenArray in ConfigM tree and then create an element inside VM tree according to created element in M tree.
        /// </summary>
        /// <param name="owner"></param>
        /// <param name="itemM">Logical element who contains cildrenArray in its ConfigM tree and sets a function which has  to be executed when new element is created. Function is created via property RequestElementObject</param>
        /// <param name="added"></param>
        /// <param name="number">Number of elements thar will be created.</param>
        /// <param name="childCategoryArray">Category of the children array in ConfigM tree from which is searched a function which has to be executed when new element is created and created.</param>
        private void AddedItemToChildrenArray(LogicalElementVM owner, LogicalElementM itemM,
                                      ref List<ObjectVM> added, int number, ChildrenArrayCategory childCategoryArray)
        {
            for (int i = 0; i < number; i++)
            {
                //creates an item in childrenArray in ConfigM tree and create an item in childrenArray in VM tree according to created item in M tree
                ElementObjectM eM = itemM.AddOneItemFromChildrenArray(childCategoryArray); 
                // Each item gets a fresh clone map, so items created in one call do not share
                // mappings.
                Dictionary<ICloneableObj, IObjectVM> DicOnCloner = new Dictionary<ICloneableObj, IObjectVM>();
                ElementObjectVM eVM = ObjectVM.CreateInstance(eM, owner, DicOnCloner) as ElementObjectVM;
                if (eVM == null)
                {
                    continue;
                }
                owner.AttachChild(eVM);                    
                //add created item in VM tree from childrenArray to list added which is used for UndoOperation's name.
                ObjectVM objVM = eVM;
                added.Add(objVM);
                //init data of each element specified in manifest file
                eVM.UpdateProperties(true);                
            }
        }

        /// <summary>
        /// Update all dynamic properties for their element counts. They may throw an exception in Run if they are incorrectly configured.
        /// </summary>
        public void UpdateAllResourcesCountsByDynamicProperties()
        {
            // Only resources with a NumberPropertyId are recounted, each in the checker for its
            // tree level.
            var resources = ModelAsLogicalElementM.Resources;
            if (resources == null)
            {
                return;
            }
            if (resources.Any())
            {
                var resourcesWithDynamicProps = resources.Where(res => !string.IsNullOrEmpty(res.NumberPropertyId));
                ResourceCheckerM resourceChecker, resourceCheckerOnRoot;
                if (resourcesWithDynamicProps.Any() && GetResourceCheckers(out resourceChecker, out resourceCheckerOnRoot))
                {
                    foreach (var res in resourcesWithDynamicProps)
                    {
                        ResourceCheckerM resChecker = res.OnlyForRootLogicalTree ? resourceCheckerOnRoot : resourceChecker;
                        if (resChecker != null)
                        {
                            UpdateResourceCount(res, resChecker);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns a copy of resourceChanges plus one entry per disconnected resource, keyed by
        /// name followed by indexOfSlave, with the count returned by the disconnect. For example,
        /// "Res" with index 2 gives "Res2".
        /// </summary>
        public Dictionary<string, int> DisconnectUserResources(Dictionary<string, int> resourceChanges, List<string> resourcesList, LogicalDeviceVM slaveDev, int indexOfSlave)
        {
            //clone old resource changes to prevent exception caused by changinf dictionary while going through it
            var newResInfo = new Dictionary<string, int>();
            foreach (var res in resourceChanges.Keys)
            {
                // Copying into a new dictionary keeps the caller's dictionary unchanged.
                newResInfo.Add(res, resourceChanges[res]);
            }
            foreach (var resName in resourcesList)
            {
                ResourceCheckerM resourceChecker, resourceCheckerOnRoot;
                if (!GetResourceCheckers(out resourceChecker, out resourceCheckerOnRoot))
                {
                    continue;
                }
                var curResource = resourceChecker.GetResource(resName);
                if (curResource != null)
                {
                    // Dictionary.Add throws if the same name-and-index key is already present in
                    // the copy.
                    newResInfo.Add(resName + indexOfSlave.ToString(), curResource.DisconnectUserWithCount(slaveDev.ModelAsElementObjectM));
                }
            }
            return newResInfo;
        }
        
        /// <summary>
        /// Reconnects the entries written by DisconnectUserResources for this slave. The start slot
        /// is the sum of counts of the same-named entries visited before it. For example, if
        /// "Res0"=2 is visited before "Res1"=3 and indexOfSlave is 1, 3 slots are connected
        /// starting at index 2.
        /// </summary>
        public void ConnectUserResources(Dictionary<string, int> resourceChanges, LogicalDeviceVM slaveDev, int indexOfSlave)
        {
            var newInfo = new Dictionary<string, int>();
            foreach (var res in resourceChanges.Keys)
            {
                // Trailing digits are removed to get the resource name back from a key, so "Res12"
                // becomes "Res".
                string patern = @"\d+$";
                string replacement = "";
                Regex rgx = new Regex(patern);
                string result = rgx.Replace(res, replacement);

                if(!newInfo.ContainsKey(result))
                {
                    newInfo.Add(result, 0);
                }
                ResourceCheckerM resourceChecker, resourceCheckerOnRoot;
                if (res.Equals(result + indexOfSlave.ToString()) && GetResourceCheckers(out resourceChecker, out resourceCheckerOnRoot))
                {
                    int number = resourceChanges[res];
                    // Entries with a zero or negative count connect nothing, but they still add to
                    // the running offset below.
                    if (number > 0)
                    {
                        var curResource = resourceChecker.GetResource(result);
                        if (curResource != null)
                        {
                            curResource.ConnectUser(slaveDev.ModelAsElementObjectM, newInfo[result], number, false, true);
                        }
                    }   
                }
                // The offset grows for every entry, including the matched one, so later entries of
                // the same resource start after it.
                newInfo[result] = newInfo[result] + resourceChanges[res];
            }
        }
    }
        #endregion
}
