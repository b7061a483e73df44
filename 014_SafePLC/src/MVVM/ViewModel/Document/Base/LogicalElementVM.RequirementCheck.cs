namespace SafePLC.MVVM.ViewModel.Document.Base
{
    using SafePLC.Core;
    using SafePLC.MVVM.Model;
    using SafePLC.MVVM.Model.ResourceChecker;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// BASE class for all logigal element visual models in visual tree.
    /// </summary>
    /// <remarks>This class is also represent a base class for logigal element visual models that represent non visual logical devices.</remarks>
    internal abstract partial class LogicalElementVM : ElementObjectVM, IPastableVM
    {
        /// <summary>
        /// Free device requirements defined by connection.
        /// </summary>
        internal void FreeRequirementsDefinedByConnection(List<VisualElementVM> allElementsToDisconnect)
        {
            ResourceCheckerM masterResChecker, logTreeResChecker;
            if (!this.GetResourceCheckers(out masterResChecker, out logTreeResChecker) || (masterResChecker == null))
            {
                // No available resource checkers => Don't execute further one.
                return;
            }

            // The changes collected here are never passed to OnChanged, so no refresh follows
            // these disconnects.
            List<string> touchedResourceNames = new List<string>();
            List<ResourceCheckerM.ResourceCheckerChangeType> resOwnerChanges = new List<ResourceCheckerM.ResourceCheckerChangeType>();

            // Disconnect owner from resources (if possible)...
            // Circle thru all master device resources.
            foreach (var res in masterResChecker.Resources)
            {
                // Circle thru all visual elements that are about to be disconnected.
                foreach (VisualElementVM visEl in allElementsToDisconnect)
                {
                    // Detect if just disapered element is holder of definedByConnectionID connection for tested resource ...
                    List<string> resNames = ((VisualItemM)visEl.Model).LogicalElementM.getResourceNamesWithDefinedByConnectionIdFromRequirements();
                    // Only elements whose requirements name this resource through a
                    // DefinedByConnectionId are disconnected from it.
                    if ((resNames != null) && (resNames.Contains(res.Name)))
                    {
                        if (res.DisconnectUser(((VisualItemM)visEl.Model).LogicalElementM, true, true))
                        {
                            // Add a proper change caused by actually removing resource.
                            resOwnerChanges.Add(ResourceCheckerM.ResourceCheckerChangeType.DisconnectedUser);
                            touchedResourceNames.Add(res.Name);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Updates device requirements by attaching/detaching connection whose reason is visual element just (dis)appered on some specific document.
        /// </summary>
        /// <param name="secondElement">Visual element caused updating.</param>
        void UpdateRequirementsDefinedByConnection(LogicalElementVM secondElement, SchemeTypeM schemeType, IEnumerable<VisualConnectorVM> skipConnectors = null)
        {
            // No need to handle the requirement which are defined by connection when scheme is not neither of Functional type neither Group type.
            if ((schemeType != SchemeTypeM.Functional) && (schemeType != SchemeTypeM.Groups))
            {
                return;
            }

            IEnumerable<LibraryRequirement> allDefinedByConnectionReqs = this.ModelAsLogicalElementM.Requirements.Where<LibraryRequirement>(req => !string.IsNullOrEmpty(req.DefinedByConnectionId));

            // No need to proceed if there is no requirement with 'DefinedByConnectionId' non-empty.
            if (allDefinedByConnectionReqs.Any() == false)
            {
                return;
            }

            ResourceCheckerM masterResChecker, logTreeResChecker;
            if (!this.GetResourceCheckers(out masterResChecker, out logTreeResChecker))
            {
                // No available resource checkers => Don't execute further one.
                return;
            }

            List<VisualConnectorVM> allVisConnectors = this.GetAllVisConnectors();

            List<string> touchedMasterResourceNames = new List<string>();
            List<string> touchedLogTreeResourceNames = new List<string>();

            List<ResourceCheckerM.ResourceCheckerChangeType> masterResCheckerChanges = new List<ResourceCheckerM.ResourceCheckerChangeType>();
            List<ResourceCheckerM.ResourceCheckerChangeType> logTreeResCheckerChanges = new List<ResourceCheckerM.ResourceCheckerChangeType>();

            List<VisualConnectorVM> parentAllVisConnectors = null;
            // Handle case if is placed in the logical element (not in the device - it has no parent visual connectors).
            if ((this.ParentVM is LogicalElementVM) && !(this.ParentVM is LogicalDeviceVM))
            {
                parentAllVisConnectors = ((LogicalElementVM)this.ParentVM).GetAllVisConnectors();
            }

            foreach (LibraryRequirement req in allDefinedByConnectionReqs)
            {
                // Requirements flagged CheckOnRootLogicalTree are booked in the document's logical
                // tree checker; all others use the parent master or complex device checker, either
                // of which may be null.
                ResourceCheckerM resourceParentChecker = req.CheckOnRootLogicalTree ? logTreeResChecker : masterResChecker;

                ResourceCheckerM.Resource resource = (resourceParentChecker != null) ? resourceParentChecker.GetResource(req.ResourceName) : null;
                if (resource == null)
                {
                    continue;
                }

                // Try to find the requirement's connector.
                string connectorId = req.DefinedByConnectionId;

                VisualConnectorVM connector = allVisConnectors.FirstOrDefault<VisualConnectorVM>(con => con.VisualConnectorId == connectorId);
                // An element placed inside another logical element (not a device) may use a
                // connector declared on its parent, so the parent's connectors are searched
                // second.
                if ((connector == null) && (parentAllVisConnectors != null))
                {   // If connector not found in this logical element's connectors => try to find it in parent's.
                    connector = parentAllVisConnectors.FirstOrDefault<VisualConnectorVM>(con => con.VisualConnectorId == connectorId);
                }

                if (connector == null)
                {
                    continue;
                }

                // Obtain direct slot owner => in this case it is the param logical element (secondElement).
                ObjectM slotOwner = secondElement.Model;

                // For axis-device requirements the slot owner becomes the axis owner device of the
                // nearest encoder combination ancestor; when none exists, secondElement stays the
                // owner.
                if (req.CheckConnectionResOnAxisDevice)
                {   // Handle requirement check on encoder device.
                    LogicalEncoderCombItemVM ecVM = secondElement.GetFirstAncestorAs<LogicalEncoderCombItemVM>(true, null);
                    if (ecVM != null)
                    {
                        LogicalDeviceVM ownerDeviceVM = ecVM.GetAxisOwnerDevice();
                        if (ownerDeviceVM != null)
                        {   // => Set owner to corresponding encoder device.
                            slotOwner = ownerDeviceVM.Model;
                        }
                    }
                }

                // Only resources that have slots owned by the chosen owner are touched; otherwise
                // the connection has no say over this resource.
                if (resource.HasAnySlotWith(slotOwner))
                {   // Resource's owner slot must belong to 'secondElement'.
                    // Get allowed owners based on requirement.
                    IEnumerable<ObjectM> allowedOwners = this.GetRequirementAllowedOwners(req, resourceParentChecker);
                    // A null or empty list of allowed owners places no restriction; otherwise the
                    // owner must be in the list.
                    if ((allowedOwners == null) ||
                        (allowedOwners.Any() == false) ||
                        ((allowedOwners.Any() == true) && (allowedOwners.Contains(slotOwner) == true)))
                    {   // Owners are initialized so they should contain owner of the resource in the requirement.
                        // Connect/disconnect logic ...
                        if ((connector.ConnectionVM != null) &&
                            connector.GetAllOppositeVisualElements(true, skipConnectors).Any<VisualElementVM>(visEl => visEl.LogicalElementVM == secondElement))
                        {   // => 'this' is connected to a visual element whose logical element (indirectly) is the second element (to attach) of the connection line.
                            // Connect a resource user on the opposite element side.
                            // First, condition whether the user (element represented by 'this') is already connected to resource.
                            if (resource.IsUserConnectedToAnySlot(this.Model) == false)
                            {
                                // Obtain needed slot count.
                                int nedeedSlotCount = this.GetNeededResourceSlotsCountFromRequirement(req.ResourceName);
                                if (nedeedSlotCount > 0)
                                {
                                    IList<int> freeSegSI = resource.GetFreeSegmentsIndexes(nedeedSlotCount, this.Model, new ObjectM[] { slotOwner });
                                    if (freeSegSI.Any<int>() == true)
                                    {   // Only one user of the same id can be connected to a resource.
                                        if (resource.ConnectUser(this.Model, freeSegSI.First<int>(), nedeedSlotCount))
                                        {
                                            if (req.CheckOnRootLogicalTree == true)
                                            {   // Check on logical tree => Add changes to logical tree resource checker changes.
                                                logTreeResCheckerChanges.Add(ResourceCheckerM.ResourceCheckerChangeType.ConnectedUser);
                                                touchedLogTreeResourceNames.Add(resource.Name);
                                            }
                                            else
                                            {   // Check on master device => Add changes to master resource checker changes.
                                                masterResCheckerChanges.Add(ResourceCheckerM.ResourceCheckerChangeType.ConnectedUser);
                                                touchedMasterResourceNames.Add(resource.Name);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        else if (connector.ConnectionVM == null || !resource.IsUserConnectedToAnySlot(Model) ||
                            !connector.GetAllOppositeVisualElements(true, skipConnectors).Any(visE => visE.LogicalElementVM != null && resource.GetOwnerForUser(Model) == visE.LogicalElementVM.Model)
                            )
                        {   // => 'this' is not connected to a visual element whose logical element (indirectly) is the second element (to attach) => Disconnect.
                            // Free resource on 'this' element side.
                            // Only one user of the same id can be connected to a resource.
                            if (resource.IsUserConnectedToAnySlot(this.Model) && resource.DisconnectUser(this.Model, false, true))
                            {
                                if (req.CheckOnRootLogicalTree == true)
                                {   // Check on logical tree => Add changes to logical tree resource checker changes.
                                    logTreeResCheckerChanges.Add(ResourceCheckerM.ResourceCheckerChangeType.DisconnectedUser);
                                    touchedLogTreeResourceNames.Add(resource.Name);
                                }
                                else
                                {   // Check on master device => Add changes to master resource checker changes.
                                    masterResCheckerChanges.Add(ResourceCheckerM.ResourceCheckerChangeType.DisconnectedUser);
                                    touchedMasterResourceNames.Add(resource.Name);
                                }
                            }
                        }
                    }
                }
            }

            // Update users count by actual modifications.
            bool isMasterChanged = (masterResCheckerChanges.Any<ResourceCheckerM.ResourceCheckerChangeType>() && touchedMasterResourceNames.Any<string>());
            if (isMasterChanged)
            {   // On resource checker => On resource modified => Refresh its properties from updated resources ...
                masterResChecker.OnChanged(masterResCheckerChanges, touchedMasterResourceNames);
            }

            bool isLogTreeChanged = (logTreeResCheckerChanges.Any<ResourceCheckerM.ResourceCheckerChangeType>() && touchedLogTreeResourceNames.Any<string>());
            if (isLogTreeChanged)
            {   // On resource checker => On resource modified => Refresh its properties from updated resources ...
                logTreeResChecker.OnChanged(logTreeResCheckerChanges, touchedLogTreeResourceNames);
            }

            // Then update visual.
            if (isMasterChanged || isLogTreeChanged)
            {
                this.RefreshState(true);
            }
        }

        /// <summary>
        /// Check requirements for element given in param.
        /// </summary>
        /// <param name="objWithResChecker">Object for which is checked.</param>
        /// <param name="forElement">Element for which is checked.</param>
        /// <param name="errorMessage">Output parameter, if check fails => set this to proper message.</param>
        /// <param name="forceCheckChildren">Enforced to iterate thru element's children.</param>
        /// <returns>True if requirements for element are met, false otherwise.</returns>
        public static bool CheckRequirements(IHasResourceCheckerVM objWithResChecker, LogicalElementVM forElement, out string errorMessage, bool forceCheckChildren = false)
        {
            errorMessage = null;

            string elementTypeForRequirement = null;
            {   // Get element type required for element.
                LogicalItemVM logItemVM = forElement as LogicalItemVM;
                if (logItemVM != null)
                {
                    elementTypeForRequirement = logItemVM.ElementTypeForConnectors;
                }
            }

            // While the change device group command runs, device group requirements are skipped
            // since the group membership is in flux.
            bool isChangeDevGroupCmdActive = SafePLC.Core.Commands.Commands.ChangeDevGroupCommand.IsExecuting;

            // Check each requirement of element. ...
            foreach (LibraryRequirement requirement in forElement.ModelAsLogicalElementM.Requirements.Where<LibraryRequirement>(req => (req.OnlyConsume == false)))
            {
                if ((isChangeDevGroupCmdActive == true) && (requirement.IsDevGroupRequirement == true))
                {   // Skip test dev group requirement whilst change dev group command is in action.
                    continue;
                }

                // Each requirement is checked on exactly one kind of holder: root tree
                // requirements on the LogicalTreeVM, all others on a LogicalDeviceVM.
                if ((requirement.CheckOnRootLogicalTree == true) && ((objWithResChecker is LogicalTreeVM) == false))
                {   // Skip device requirement on root logical tree.
                    continue;
                }

                if ((requirement.CheckOnRootLogicalTree == false) && ((objWithResChecker is LogicalDeviceVM) == false))
                {   // Skip device level requirement when not checked on a device.
                    continue;
                }

                LogicalDeviceVM locObjWithResChecker = objWithResChecker as LogicalDeviceVM;
                // On a master device, a non-empty OnlyForMasterLogTypes list limits the
                // requirement to the listed instance types.
                if ((requirement.OnlyForMasterLogTypes.Any() == true) && (locObjWithResChecker != null) && (locObjWithResChecker.IsMaster) && (requirement.OnlyForMasterLogTypes.Contains(locObjWithResChecker.InstanceLogicalType) == false))
                {   // Skip requirement of master if device one is not in allowed list.
                    continue;
                }

                // Get requirement's number (for resource slots)...
                int reqNum = forElement.GetNeededResourceSlotsCountFromRequirement(requirement.ResourceName);
                if (reqNum < 1)
                {   // Requirement's number less than 1 => skip.
                    continue;
                }

                ResourceCheckerM resChecker = objWithResChecker.ResourceChecker;

                // Test resource directly.
                bool resWithoutTypeExists = resChecker.ContainsResource(requirement.ResourceName, requirement.Type);
                // A typed variant of the resource, keyed as "Type{ElementType}", applies when the
                // element is a LogicalItemVM with a connector element type.
                bool resWithTypeExists = (elementTypeForRequirement == null) ? false : resChecker.ContainsResource(requirement.ResourceName, requirement.Type + "{" + elementTypeForRequirement + "}");

                if (resWithoutTypeExists || resWithTypeExists)
                {
                    ResourceCheckerM.Resource res = resChecker.GetResource(requirement.ResourceName);
                    // An element that already holds exactly the needed slot count passes without a
                    // free-slot test, which would otherwise fail against its own occupied slots.
                    if ((res != null) && (res.GetUserCapturedSlotsCount(forElement.ModelAsLogicalElementM) == reqNum))
                    {
                        // This element is already a resource user with resource full captured => Continue, no more tests are needed!
                        continue;
                    }

                    string elLibraryName = forElement.LibraryName;

                    // Free slots tests ...
                    // Fail if req. resource exists and has no defined free slot/s ...
                    if (resWithoutTypeExists && (resChecker.HasResourceFreeSlots(requirement.ResourceName, requirement.Type, reqNum, forElement.ModelAsLogicalElementM, requirement.OnlyIfResourceExists) == false))
                    {
                        errorMessage = String.IsNullOrEmpty(requirement.Type) ?
                            LocalizationMgr.GetStringFormat("IDS_Error_Resource_Checker_No_Free_Slots",
                            elLibraryName, requirement.TranslatedName)
                            :
                            LocalizationMgr.GetStringFormat("IDS_Error_Resource_Checker_No_Free_Slots_With_Type",
                            elLibraryName, requirement.TranslatedName, requirement.Type);

                        return false;
                    }

                    // Fail if req. resource with types exists and has no defined free slot/s ...
                    if (resWithTypeExists && (resChecker.HasResourceFreeSlots(requirement.ResourceName, (requirement.Type + "{" + elementTypeForRequirement + "}"), reqNum, forElement.ModelAsLogicalElementM, requirement.OnlyIfResourceExists) == false))
                    {
                        errorMessage = LocalizationMgr.GetStringFormat("IDS_Error_Resource_Checker_No_Free_Slots_With_Type",
                            elLibraryName, requirement.TranslatedName, requirement.Type + "{" + elementTypeForRequirement + "}");

                        return false;
                    }
                }
                else
                {
                    // Fail if requirement resource doesn't exist and requirement has flag to 'OnlyIfResourceExists' set to false ...
                    if (!requirement.OnlyIfResourceExists)
                    {
                        errorMessage = LocalizationMgr.GetStringFormat("IDS_Error_Resource_Checker_No_Resource_With_Name", requirement.TranslatedName);


                        return false;
                    }
                }
            }

            // Devices check their own requirements only; their children are included only when
            // forced.
            if (forceCheckChildren || (forElement is LogicalDeviceVM) == false)
            {
                // Check each child element of element
                foreach (LogicalElementVM childEl in forElement.ChildrenVMReadOnly.OfType<LogicalElementVM>())
                {
                    // A terminal out under a terminal in is the default output connection and is
                    // not checked separately.
                    if (childEl is LogicalTerminalOutVM && forElement is LogicalTerminalInVM)
                    {   // Skip to check terminal out if it's parent is terminal in (in other word default output terminals connection).
                        continue;
                    }

                    // The first failing child sets errorMessage and ends the whole check.
                    if (CheckRequirements(objWithResChecker, childEl, out errorMessage, forceCheckChildren) == false)
                    {   // One of children checks requirements failed => return false immediately!
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Update resource count.
        /// </summary>
        /// <param name="resource">Library resource object.</param>
        /// <param name="resChecker">Resource checker.</param>
        /// <returns>True in case count is updated, false if not.</returns>
        bool UpdateResourceCount(LibraryResource resource, ResourceCheckerM resChecker)
        {
            ResourceCheckerM.Resource res = resChecker.GetResource(resource.Name);
            if (res == null)
            {
                return false;
            }

            int number = LibraryResource.GetNumber(resource, this);
            // int.MaxValue is the marker for an unbounded resource; it switches the resource to
            // infinite slots instead of adding that many slot objects.
            if (number == int.MaxValue)
            {   // Just create infinite slots count if it is not yet created and
                // return.
                if (res.IsInfiniteSlotCount)
                {
                    return false;
                }
                res.EnableInfiniteSlotCount();
                return true;
            }

            // A finite number after an infinite one must turn infinite mode off before the
            // per-owner slot counts below mean anything.
            if (res.IsInfiniteSlotCount)
            {
                res.DisableInfiniteSlotCount();
            }

            bool isModified = false;
            // Only slots owned by this element are counted, so other owners' slots in the same
            // resource are left untouched.
            int currOwnerSlotCount = res.OwnerUserSlots.Count(slot => slot.Owner == this.Model);

            if (number > currOwnerSlotCount)
            {   // increase slots of owner user.
                int increaseCount = number - currOwnerSlotCount;
                string[] customNames = new string[increaseCount];

                // Get custom names if any.
                if ((resource.CustomSlotNames != null) && resource.CustomSlotNames.Any())
                {
                    string[] wholeCustomNames = resource.CustomSlotNames.ToArray();
                    int copyCount = 0;
                    // Custom names are taken from the position matching the first new slot.
                    // Example: 2 existing slots, 3 to add, 6 custom names gives names at indexes
                    // 2, 3 and 4. Missing names stay null.
                    for (int i = currOwnerSlotCount; i < wholeCustomNames.Length; i++)
                    {
                        string name = wholeCustomNames[i];

                        if (copyCount >= increaseCount)
                        {
                            break;
                        }

                        customNames[copyCount] = name;
                        copyCount++;
                    }
                }
                string defaultDesignName = null;
                if (res.HasAnySlotWith(this.Model))
                {   // Take conditionPropertyId from existing users.
                    defaultDesignName = res.OwnerUserSlots.First<ResourceCheckerM.ResourceSlot>(slot => slot.Owner == this.Model).ConditionPropertyId;
                }
                res.AddFreeSlots(this.Model, increaseCount, defaultDesignName, customNames);
                isModified = true;
            }
            else if (number < currOwnerSlotCount)
            {   // decrease slots count of owner user.
                List<ObjectM> usersToDisconnect = new List<ObjectM>();
                // Slots are removed from the end of this owner's list, so the earliest slots and
                // their users survive. Example: owner has 5 slots, new number is 3, so the last 2
                // are removed.
                foreach (ResourceCheckerM.ResourceSlot slot in res.OwnerUserSlots.Where<ResourceCheckerM.ResourceSlot>(slot => slot.Owner == this.Model).Reverse().
                                                      Take(currOwnerSlotCount - number).ToArray())  // Only taking last segments of owner on which user connectors are defined.
                {   // Remove might disconnect users connected to deleted slots so disconnect them all!
                    res.OwnerUserSlots.Remove(slot);
                    isModified = true;
                    if (slot.HasAnyUser())
                    {
                        usersToDisconnect.AddRange(slot.GetAllUsers());
                    }
                }

                foreach (ObjectM user in usersToDisconnect)
                {
                    res.DisconnectUser(user);
                }
            }
            return isModified;
        }

        /// <summary>
        /// Update requirement.
        /// </summary>
        /// <param name="requirement">Requirement to check.</param>
        /// <param name="resChecker">Resource checker instance for it.</param>
        /// <param name="resCheckerChanges">Resource checker changes to add changes to.</param>
        bool UpdateRequirementCount(LibraryRequirement requirement, ResourceCheckerM resChecker, IList<ResourceCheckerM.ResourceCheckerChangeType> resCheckerChanges = null)
        {
            if (resChecker == null)
            {   // Nothing to do there.
                return false;
            }

            // First get actually checked number of users for requirement check.
            bool isEnabled = true;
            int reqNumberVal = 0;

            if (!String.IsNullOrEmpty(requirement.EnabledPropertyId) && this.HasProperty(requirement.EnabledPropertyId) && (this[requirement.EnabledPropertyId] is Boolean))
            {   // Handling whether the requirement is enabled with connected enabled property.
                isEnabled = (Boolean)this[requirement.EnabledPropertyId];
            }

            if (isEnabled)
            {   // If enabled try to attach number of users according to property.
                // The property value is used only once it has been evaluated and holds an int;
                // otherwise the library's fixed Number applies.
                if (!String.IsNullOrEmpty(requirement.NumberPropertyId) && HasDynamicProperty(requirement.NumberPropertyId) && ModelAsElementObjectM.Property(requirement.NumberPropertyId).IsEvaluated && (this[requirement.NumberPropertyId] is int))
                {   // There is property number but engine hasn't evaluate it until now => use property number.
                    reqNumberVal = (int)this[requirement.NumberPropertyId];
                }
                else
                {   // Property has fixed value or wasn't set yet with value => Use requirement's number value!
                    reqNumberVal = requirement.Number;
                }
            }
            // else Disable the resource by sett it's user count to 0.

            if (reqNumberVal < 0)
            {
                return false;
            }

            bool isSlotInLib = false;

            // Now try to connect resource user ...
            ResourceCheckerM.Resource res = resChecker.GetResource(requirement.ResourceName);
            if (res == null)
            {
                return false;
            }

            {   // Checking the number of users.
                int oldUserSlotCount;
                int oldUserSlotIndex = res.GetPositionOfUser(this.Model, out oldUserSlotCount);

                // An unchanged slot count returns early, so no change is recorded and the caller
                // does not refresh.
                if (oldUserSlotCount == reqNumberVal)
                {   // No change was made, skip to next requirement.
                    return false;
                }

                // An index of -1 means this element holds no slot in the resource yet.
                if (oldUserSlotIndex == -1)
                {   // Not connected before, try to connect...
                    // A count of 0 for an element that is not yet a user needs no action.
                    if (reqNumberVal > 0)
                    {
                        IEnumerable<ObjectM> allowedOwners = this.GetRequirementAllowedOwners(requirement, resChecker);

                        IList<int> freeSegBeginIndexes = res.GetFreeSegmentsIndexes(reqNumberVal, this.Model, allowedOwners);
                        if (freeSegBeginIndexes.Any<int>() == true)
                        {   // Not connected before and exists one or more free segments with `reqNumberVal` slot-s => connect!
                            if (res.ConnectUser(this.Model, freeSegBeginIndexes.First<int>(), reqNumberVal))
                            {   // Resource contains checker and it has just been modified ...
                                if (resCheckerChanges != null)
                                {   // Saving the changes data.
                                    resCheckerChanges.Add(ResourceCheckerM.ResourceCheckerChangeType.ConnectedUser);
                                }
                                isSlotInLib = true;
                            }
                        }
                    }
                }
                else
                {   // Is already connected => try to (dis)connect if needed...
                    if (reqNumberVal == 0)
                    {   // Disconnect only => number is `0`.
                        if (res.DisconnectUser(this.Model))
                        {   // Resource contains required actor instance that has disconnected => change `resCheckerChanges`.
                            if (resCheckerChanges != null)
                            {   // Saving the changes data.
                                resCheckerChanges.Add(ResourceCheckerM.ResourceCheckerChangeType.DisconnectedUser);
                            }
                            isSlotInLib = true;
                        }
                    }
                    else
                    {
                        // To grow, the user is first disconnected so its own old slots count as
                        // free; it is then reconnected from the old index when a free segment of
                        // the new size starts there.
                        if (reqNumberVal > oldUserSlotCount)
                        {   //  If slot is increased simply try to occupy following slots if possible (from existing segment or create a new one near existing).
                            // Calculte all other allowed free segments existing in resource checker 'res'.
                            res.DisconnectUser(this.Model);

                            IEnumerable<ObjectM> allowedOwners = this.GetRequirementAllowedOwners(requirement, resChecker);

                            if (res.GetFreeSegmentsIndexes(reqNumberVal, this.Model, allowedOwners).Contains(oldUserSlotIndex) == true)
                            {   // Old user index is in the list of free segment indexes => try to occupy the slots from the beginning of the list, but with the new required count.
                                // This case where oldUserSlotCount == 0 is handled in first if, so this is trivial case.
                                if (res.ConnectUser(this.Model, oldUserSlotIndex, reqNumberVal, true))
                                {   // Resource contains required actor instance that has connected => change `resCheckerChanges`.
                                    if (resCheckerChanges != null)
                                    {   // Saving the changes data.
                                        resCheckerChanges.Add(ResourceCheckerM.ResourceCheckerChangeType.ConnectedUser);
                                    }
                                    isSlotInLib = true;
                                }
                            }
                            else
                            {   // Free allowed segments exists, but to merge with the old one.
                                // When no free segment of the new size starts at the old index, a
                                // connect from the old index is still tried as long as the total
                                // free count is enough; ConnectUser decides whether that placement
                                // succeeds.
                                if (res.GetFreeSegmentsCount(this.Model, allowedOwners) >= reqNumberVal)
                                {   // Connect with the requirement count starting from previous (old) index.
                                    if (res.ConnectUser(this.Model, oldUserSlotIndex, reqNumberVal, true))
                                    {   // Resource contains required actor instance that has connected => change `resCheckerChanges`.
                                        if (resCheckerChanges != null)
                                        {   // Saving the changes data.
                                            resCheckerChanges.Add(ResourceCheckerM.ResourceCheckerChangeType.ConnectedUser);
                                        }
                                        isSlotInLib = true;
                                    }
                                }
                            }
                        }
                        else
                        {   // User might be connected or not probably, maybe it was a reconnect before, try to connect...
                            // Shrinking reconnects in place from the old index with the smaller
                            // count.
                            if (res.ConnectUser(this.Model, oldUserSlotIndex, reqNumberVal, true))
                            {   // Resource contains required actor instance that has connected => change `resCheckerChanges`.
                                if (resCheckerChanges != null)
                                {   // Saving the changes data.
                                    resCheckerChanges.Add(ResourceCheckerM.ResourceCheckerChangeType.ConnectedUser);
                                }
                                isSlotInLib = true;
                            }
                        }
                    }
                }
            }

            return isSlotInLib;
        }


        /// <summary>
        /// Obtains needed count of resource slots for user defined by requirement (specified by its resource name).
        /// </summary>
        public int GetNeededResourceSlotsCountFromRequirement(string resourceName)
        {
            if (this.ModelAsLogicalElementM.Requirements == null)
            {
                return 0;
            }

            // Only the first requirement with this resource name is considered; further
            // requirements on the same resource never contribute to the slot count.
            LibraryRequirement requirement = this.ModelAsLogicalElementM.Requirements.FirstOrDefault<LibraryRequirement>(req => req.ResourceName == resourceName);
            if (requirement == null)
            {
                return 0;
            }

            // Only an explicit false disables the requirement; a missing property or a non-Boolean
            // value leaves it enabled.
            if (!String.IsNullOrEmpty(requirement.EnabledPropertyId) && this.HasProperty(requirement.EnabledPropertyId) &&
                (this[requirement.EnabledPropertyId] is Boolean) && !(Boolean)this[requirement.EnabledPropertyId])
            {   // Return 0 on explicit requirement disable condition (when 'EnabledPropertyId' is connected to a property and its value is so).
                return 0;
            }

            if (String.IsNullOrEmpty(requirement.NumberPropertyId))
            {
                return requirement.Number;
            }

            // A NumberPropertyId that names no dynamic property on this element yields 0 slots, so
            // the requirement is effectively disabled rather than falling back to Number.
            if (!this.HasDynamicProperty(requirement.NumberPropertyId))
            {
                return 0;
            }

            // The property may hold a non-int (for example an unevaluated expression); in that
            // case the count falls back to the requirement's fixed Number rather than failing.
            int slotCount = (this[requirement.NumberPropertyId] is int) ? (int)this[requirement.NumberPropertyId] : -1;

            // A value of -1 is treated the same as a non-int property value: both fall back to the
            // library's fixed Number, so a property can never request -1 slots; any other negative
            // value is returned as is.
            return (slotCount == -1) ? requirement.Number : slotCount;
        }

        /// <summary>
        /// Obtain both resource checkers for element.
        /// </summary>
        private bool GetResourceCheckers(out ResourceCheckerM masterResChecker, out ResourceCheckerM logTreeResChecker)
        {
            // Either checker may be null; the method fails only when both are missing.
            LogicalDeviceVM parentMasterDevOrComplexDev = this.GetParentMasterOrComplexDevice();
            DocumentVM myDocument = this.RootDocument;

            masterResChecker = (parentMasterDevOrComplexDev != null) ? parentMasterDevOrComplexDev.ResourceChecker : null;
            logTreeResChecker = (myDocument != null) ? myDocument.LogicalTreeVM.ResourceChecker : null;

            // This element could belong to just logical distribution or to complex device ...
            return ((logTreeResChecker != null) || (masterResChecker != null));
        }

        /// <summary>
        /// Handle dynamic properties capable of connecting resource user.
        /// </summary>
        void ConnectUserToResourceByProperty(bool isResOwnerProp, PropertyEnum propEnum, ResourceCheckerM.Resource res, IList<ResourceCheckerM.ResourceCheckerChangeType> outChanges, IList<string> touchedResNames)
        {
            // The enum value "None" means no resource is chosen, so the user is disconnected.
            if (propEnum.ValueEnum == "None")
            {   // "None" string stands for resource deletion => Disconnect user from current resource.
                if (res.DisconnectUser(this.Model, false, true))
                {   // Resource contains required actor instance that has disconnected => change `User`.
                    outChanges.Add(ResourceCheckerM.ResourceCheckerChangeType.DisconnectedUser);
                    touchedResNames.Add(res.Name);

                    if (isResOwnerProp)
                    {   // On resource owner modify => Refresh resource and resource visualization on it ...
                        this.ReloadResourceProperties();
                        // On owner change => Refresh property grid.
                        this.UpdateMyPropertyGrid();
                    }
                }
            }
            else
            {
                bool isOwnerNameOrId = isResOwnerProp;

                if (isOwnerNameOrId)
                {   // Propery refers to Owner X, where x could be Name or Id.
                    string ownerIdString = propEnum.ValueEnum;
                    if (!String.IsNullOrEmpty(ownerIdString))
                    {
                        // The enum value is parsed as a Guid for each slot; a value that is not a
                        // Guid throws a FormatException.
                        ResourceCheckerM.ResourceSlot ownerSlot = res.OwnerUserSlots.FirstOrDefault<ResourceCheckerM.ResourceSlot>(slot => (slot.Owner != null) && (slot.Owner.Id == new Guid(ownerIdString)));
                        if (ownerSlot != null)
                        {
                            int slotCount = GetNeededResourceSlotsCountFromRequirement(res.Name);
                            if (slotCount > 0)
                            {
                                ObjectM existingOwner = ownerSlot.Owner;

                                IList<int> freeSegBeginIndexes = res.GetFreeSegmentsIndexes(slotCount, this.Model, new ObjectM[] { existingOwner });
                                if (freeSegBeginIndexes.Any<int>() == true)
                                {
                                    // The connect result is ignored here; a change is reported
                                    // whenever a free segment was found.
                                    res.ConnectUser(this.Model, freeSegBeginIndexes.First<int>(), slotCount, true);

                                    // Connected new user to the required owner => change `result`.
                                    outChanges.Add(ResourceCheckerM.ResourceCheckerChangeType.ConnectedUser);
                                    touchedResNames.Add(res.Name);

                                    if (isOwnerNameOrId)
                                    {   // On resource owner modify => Refresh resource and resource visualization on it ...
                                        this.ReloadResourceProperties();
                                        // On owner change => Refresh property grid.
                                        this.UpdateMyPropertyGrid();
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {   // Index of actor resource's slot .
                    int index = 0;
                    // The index may be given as a decimal or hex number; a connect happens only if
                    // the user does not already hold the needed slots from that index.
                    if ((SafePLC.Core.Utilities.MathUtils.TryParseIntegerOrHexNumber(propEnum.ValueEnum, out index) == true) &&
                        (this.GetNeededResourceSlotsCountFromRequirement(res.Name) > 0) &&
                        (res.HasUserCapturedSlots(this.Model, index, this.GetNeededResourceSlotsCountFromRequirement(res.Name)) == false))
                    {   // Element has its resource number bigger than 0 :
                        // and there are no user slot from that index (neither any more user slots captured!).
                        // OR
                        // there are some user slots from that index but not all (not count requested).

                        LibraryRequirement requirement = this.ModelAsLogicalElementM.Requirements.First<LibraryRequirement>(req => req.ResourceName == res.Name);
                        IEnumerable<ObjectM> allowedOwners = this.GetRequirementAllowedOwners(requirement, res.ParentChecker);

                        // Connecting is done only from an index where a free segment of the needed
                        // size starts, so it never overlaps other users.
                        if (res.GetFreeSegmentsIndexes(this.GetNeededResourceSlotsCountFromRequirement(res.Name), this.Model, allowedOwners).Contains(index))
                        {   // There is already free segment with such index => connect from index has no resource conflict!
                            res.ConnectUser(this.Model, index, this.GetNeededResourceSlotsCountFromRequirement(res.Name), true);

                            // Connected new user to the required index => change `result`.
                            outChanges.Add(ResourceCheckerM.ResourceCheckerChangeType.ConnectedUser);
                            touchedResNames.Add(res.Name);
                            // Resource modified but not ownerName nor ownerIdString => shouldn't refresh master's and resource's (glyph fixing) properties.
                        }
                    }
                }
            }
        }

        #region Constant assembly functnions, should have some other place...

        /// <summary>
        /// Obtains Assembly code from LogicalObjectVM instance without empty lines and first and last whitespaces
        /// </summary>
        string GetAssemblyCode(string constantDynPropertyID)
        {
            if (HasDynamicProperty(constantDynPropertyID))
            {
                string code = this[constantDynPropertyID] as string;
                // A property value that is not a string makes code null, and Split then throws.
                string[] codeLines = code.Split(new char[] { '\n' });
                code = "";
                foreach (string codeLine in codeLines)
                {
                    string trimmed = codeLine.Trim();
                    // Lines are trimmed and blank ones dropped; each kept line ends with CRLF, so
                    // "a\n\n b \n" becomes "a\r\nb\r\n".
                    if (!String.IsNullOrEmpty(trimmed))
                        code += trimmed + "\r\n";
                }

                return code;
            }
            else
                return "";

        }

        #endregion
    }
}
