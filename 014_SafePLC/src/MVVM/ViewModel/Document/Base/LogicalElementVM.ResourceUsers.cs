/*
 * Keeps resource bookkeeping in step with a logical element's property changes, attachment,
 * detachment and deletion. Each element works against two resource checkers: the one owned by its
 * parent master or complex device, and the one owned by the document's logical tree. Property
 * changes update resource counts, condition-driven removals, requirement counts and user
 * connections, collecting change types and resource names separately for each checker and
 * notifying each checker once at the end. OnResourcesChanged walks down the element tree,
 * refreshing local properties, re-placing dependent requirement connections and compacting slots
 * of defragmentable resources. Validation, deletion cleanup, FastChannel refresh and connector
 * migration complete the class.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using SafePLC.Core.UndoFw;
using SafePLC.MVVM.Model.ResourceChecker;
using SafePLC.Core.Utilities;
using SafePLC.Core;
using SafePLC.MVVM.Model;

namespace SafePLC.MVVM.ViewModel.Document.Base
{
    /// <summary>
    /// Логический элемент МВЛ документа. Является общим базовым классом для логического устройства и линка.
    /// </summary>
    internal abstract partial class LogicalElementVM : ElementObjectVM, IPastableVM
    {
        #region Методы

        #region Методы MVVM

        /// <summary>
        /// Runs on every dynamic property change. The name is forwarded to each logical connector
        /// first. Then, in a fixed order, it handles resources whose count property matches,
        /// resources whose condition property matches, requirements whose number or enabled
        /// property matches, and RESOURCE_/RESOURCEOWNER_ connection properties. The collected
        /// changes are announced once per checker, and the element state is refreshed last.
        /// </summary>
        protected override void OnDynamicPropertyChanged(string propertyName)
        {
            base.OnDynamicPropertyChanged(propertyName);
            foreach (LogicalConnectorVM logicalConnectorVM in LogicalConnectorsVM)
            {
                logicalConnectorVM.OnDynPropertyChangedOnMyParent(propertyName);
            }

            // Change types and resource names are kept as parallel pairs, one pair per checker, so
            // every section can append to them and each checker receives a single OnChanged call
            // afterwards; duplicate entries are not filtered out.
            var resourceCheckerResChangedMaster = new List<ResourceCheckerM.ResourceCheckerChangeType>(4);
            var resourceCheckerResChangedLogTree = new List <ResourceCheckerM.ResourceCheckerChangeType>(4);
            var changedResourcesNamesMaster = new List<string>();
            var changedResourcesNamesLogTree = new List<string>();

            // A model with no Resources skips both resource sections, but requirements and
            // connection properties below are still processed.
            if (ModelAsLogicalElementM.Resources != null)
            {
                #region OnlyForRootFogicalTree resources addition
                //Обработка ресурсов, которые могут авторизировать объект
                var relResources = ModelAsLogicalElementM.Resources.Where(res => res.NumberPropertyId == propertyName);
                // relResources is a lazy query, so Any and the foreach each re-run the filter over
                // Resources.
                if (relResources.Any())
                {
                    ResourceCheckerM resourceCheckerM;
                    ResourceCheckerM resourceCheckerMRootLogTree;
                    // Every section fetches the checkers on its own, and a false result makes that
                    // section do nothing.
                    var gotChckrs = GetResourceCheckers(out resourceCheckerM, out resourceCheckerMRootLogTree);
                    if (gotChckrs)
                    {
                        foreach (var resElem in relResources)
                        {
                            // Resources flagged OnlyForRootLogicalTree are counted in the logical
                            // tree checker and all others in the master checker; a null checker is
                            // skipped.
                            var resChecker = resElem.OnlyForRootLogicalTree ? resourceCheckerMRootLogTree : resourceCheckerM;
                            if (resChecker != null && UpdateResourceCount(resElem, resChecker))
                            {
                                // Routing is decided by reference comparison, so if both out
                                // values were the same instance the entry would land in the
                                // logical-tree lists.
                                if (resChecker == resourceCheckerMRootLogTree)
                                {
                                    // Every count update that UpdateResourceCount confirms is
                                    // reported here as AddedResources.
                                    resourceCheckerResChangedLogTree.Add(ResourceCheckerM.ResourceCheckerChangeType.AddedResources);
                                    changedResourcesNamesLogTree.Add(resElem.Name);
                                }
                                else
                                {
                                    resourceCheckerResChangedMaster.Add(ResourceCheckerM.ResourceCheckerChangeType.AddedResources);
                                    changedResourcesNamesMaster.Add(resElem.Name);
                                }
                            }
                        }
                    }
                }

                #endregion OnlyForRootFogicalTree resources addition

                #region OnlyForRootFogicalTree resources deletion
                //Обработка ресурсов на удаление, которые могут быть, и не быть авторизированы
                var delResources = ModelAsLogicalElementM.Resources.Where(res => res.ConditionPropertyId == propertyName);
                if (delResources.Any())
                {
                    // Filled by OnConditionPropertyValueChanged across all matching resources,
                    // then used once after the loop to cut visual connections of users that lost
                    // their slots.
                    var disconnectedUsers = new List<ObjectM>();
                    ResourceCheckerM resourceCheckerM;
                    ResourceCheckerM resourceCheckerMRootLogTree;
                    var gotChckrs = GetResourceCheckers(out resourceCheckerM, out resourceCheckerMRootLogTree);
                    if (gotChckrs)
                    {
                        // Non-bool property values count as additions; a bool decides directly.
                        // Example: a condition property switched to false reports RemovedResources
                        // for every affected resource.
                        var chckAdded = !(this[propertyName] is bool) || (bool)this[propertyName];
                        foreach (var resElem in delResources)
                        {
                            var resChecker = resElem.OnlyForRootLogicalTree ? resourceCheckerMRootLogTree : resourceCheckerM;
                            var res = resChecker.GetResource(resElem.Name);
                            // Only resources present in the checker whose condition handler
                            // reports a change are recorded.
                            if (res != null && res.OnConditionPropertyValueChanged(Model, resElem.ConditionPropertyId, disconnectedUsers))
                            {
                                if (resChecker == resourceCheckerMRootLogTree)
                                {
                                    resourceCheckerResChangedLogTree.Add(chckAdded ? ResourceCheckerM.ResourceCheckerChangeType.AddedResources : ResourceCheckerM.ResourceCheckerChangeType.RemovedResources);
                                    changedResourcesNamesLogTree.Add(resElem.Name);
                                }
                                else
                                {
                                    resourceCheckerResChangedMaster.Add(chckAdded ? ResourceCheckerM.ResourceCheckerChangeType.AddedResources : ResourceCheckerM.ResourceCheckerChangeType.RemovedResources);
                                    changedResourcesNamesMaster.Add(resElem.Name);
                                }
                            }
                        }

                        // Runs after every condition resource has been processed, so the users
                        // collected from all of them are handled together.
                        DeleteVisConnectionsForRequirementsDefinedByConnections(disconnectedUsers, resourceCheckerM, resourceCheckerMRootLogTree);
                    }
                }

                #endregion OnlyForRootFogicalTree resources deletion
            }

            #region Requirenments count updating
            if (ModelAsLogicalElementM.Requirements != null)
            {
                // A requirement matches when the changed property is either its count property or
                // its enabled property.
                var requirementElems = ModelAsLogicalElementM.Requirements.Where(req => req.NumberPropertyId == propertyName || req.EnabledPropertyId == propertyName);

                if (requirementElems.Any())
                {
                    ResourceCheckerM resourceCheckerM;
                    ResourceCheckerM resourceCheckerMRootLogTree;
                    var gotChckrs = GetResourceCheckers(out resourceCheckerM, out resourceCheckerMRootLogTree);
                    if (gotChckrs)
                    {
                        foreach (var reqElem in requirementElems)
                        {
                            var resChecker = reqElem.CheckOnRootLogicalTree ? resourceCheckerMRootLogTree : resourceCheckerM;
                            // The change-type list is handed to UpdateRequirementCount so it
                            // records the change type itself; this code only adds the resource
                            // name when the update reports a change.
                            if (UpdateRequirementCount(reqElem, resChecker, reqElem.CheckOnRootLogicalTree ? resourceCheckerResChangedLogTree : resourceCheckerResChangedMaster))
                            {
                                if (resChecker == resourceCheckerMRootLogTree)
                                {
                                    changedResourcesNamesLogTree.Add(reqElem.ResourceName);
                                }
                                else
                                {
                                    changedResourcesNamesMaster.Add(reqElem.ResourceName);
                                }
                            }
                        }
                    }

                    // Runs whenever a requirement matched, even if no count changed, and only for
                    // the selected element so the displayed resource properties match the new
                    // values.
                    if (IsSelected)
                    {
                        ReloadResourceProperties();

                        var rootDocument = RootDocument;
                        if (rootDocument != null)
                        {
                            rootDocument.UpdatePropertyGrid();
                        }
                    }
                }
            }
            #endregion Requirenments count updating

            #region UsersChangeResources connection
            //Обработка пользовательских подключений
            if (propertyName.StartsWith("RESOURCE_") || propertyName.StartsWith("RESOURCEOWNER_"))
            {
                // Only enumeration properties carry a resource connection; any other property type
                // with these prefixes is ignored.
                var resProp = ModelAsLogicalElementM.Property(propertyName) as PropertyEnum;
                if (resProp != null)
                {
                    // The prefixes do not overlap, because "RESOURCEOWNER_" has no underscore
                    // after "RESOURCE". Example: "RESOURCEOWNER_Bus" gives resName "Bus" with
                    // propOwnerChanged true, and "RESOURCE_Bus" gives "Bus" with false.
                    var propOwnerChanged = propertyName.StartsWith("RESOURCEOWNER_");
                    var resName = propertyName.Substring(propOwnerChanged ?
                                                         "RESOURCEOWNER_".Length :
                                                         "RESOURCE_".Length);
                    // Empty when the property name is exactly one of the prefixes.
                    if (!string.IsNullOrEmpty(resName))
                    {
                        // The first requirement with that resource name decides which checker
                        // holds the resource.
                        var resReq = ModelAsLogicalElementM.Requirements.FirstOrDefault(req => req.ResourceName == resName);
                        ResourceCheckerM resourceCheckerM;
                        ResourceCheckerM resourceCheckerMRootLogTree;

                        if (resReq != null && GetResourceCheckers(out resourceCheckerM, out resourceCheckerMRootLogTree))
                        {
                            var resChecker = resReq.CheckOnRootLogicalTree ? resourceCheckerMRootLogTree : resourceCheckerM;
                            if (resChecker != null && resChecker.ContainsResource(resName))
                            {
                                var resource = resChecker.GetResource(resName);
                                // Receives the change and name lists that belong to the
                                // requirement's checker, so its own updates are announced together
                                // with the rest.
                                ConnectUserToResourceByProperty(propOwnerChanged, resProp, resource,
                                                                                              resReq.CheckOnRootLogicalTree ? resourceCheckerResChangedLogTree : resourceCheckerResChangedMaster,
                                                                                              resReq.CheckOnRootLogicalTree ? changedResourcesNamesLogTree : changedResourcesNamesMaster);
                            }
                        }
                    }
                }
            }
            #endregion UsersChangeResources connection
            // The master device is looked up again here. If none is found, the collected master
            // changes are not announced.
            if (resourceCheckerResChangedMaster.Any())
            {
                var ld = GetParentMasterOrComplexDevice();
                if (ld != null)
                {
                    ld.ResourceChecker.OnChanged(resourceCheckerResChangedMaster, changedResourcesNamesMaster);
                }
            }
            // Logical-tree changes are announced only when a root document with a logical tree
            // view-model is reachable.
            if (resourceCheckerResChangedLogTree.Any())
            {
                var doc = RootDocument;
                if (doc != null && doc.LogicalTreeVM != null)
                {
                    doc.LogicalTreeVM.ResourceChecker.OnChanged(resourceCheckerResChangedLogTree, changedResourcesNamesLogTree);
                }
            }

            // These two properties also feed the functional output table, so it is refreshed as
            // well.
            if (propertyName == "RESOURCE_NonSafeLogicDataOutput" || propertyName == "IDP_Comment")
            {
                MainVM.Singleton.FunctionalOutputTableVM.Refresh();
            }

            // Kept last so the element state reflects every resource and requirement update made
            // above.
            RefreshState();
        }

        /// <summary>
        /// Each disconnected user model is looked up among the master device's descendants, and
        /// users not found there are skipped. A found element is refreshed. Then, for each
        /// requirement of that element defined by a connection id, every visual connector with that
        /// id is disconnected once the user no longer occupies any slot of the resource.
        /// Requirements whose checker or resource is missing are left untouched.
        /// </summary>
        private void DeleteVisConnectionsForRequirementsDefinedByConnections(IEnumerable<ObjectM> disconnectedUsersM, ResourceCheckerM resCheckerMaster, ResourceCheckerM resCheckerLogTree)
        {
            var masterLD = GetParentMasterOrComplexDevice();
            if (masterLD != null)
            {
                foreach (var userM in disconnectedUsersM)
                {
                    var userItemWasDeleted = masterLD.GetDescendantByModel(userM) as LogicalElementVM;
                    if (userItemWasDeleted != null)
                    {
                        userItemWasDeleted.RefreshState();
                        // Only requirements tied to a specific visual connector through
                        // DefinedByConnectionId are considered.
                        foreach (var reqDefByCon in userItemWasDeleted.ModelAsLogicalElementM.Requirements.Where(req => !String.IsNullOrEmpty(req.DefinedByConnectionId)))
                        {
                            var resChecker = reqDefByCon.CheckOnRootLogicalTree ? resCheckerLogTree : resCheckerMaster;
                            if (resChecker != null)
                            {
                                var res = resChecker.GetResource(reqDefByCon.ResourceName);
                                if (res != null)
                                {
                                    // Connections are kept while the user still holds at least one
                                    // slot of the resource.
                                    if (!res.IsUserConnectedToAnySlot(userM))
                                    {
                                        foreach (var visElem in userItemWasDeleted.VisualElementsVM)
                                        {
                                            // Every visual element of the user is searched,
                                            // because the same connector id can appear on several
                                            // of them.
                                            foreach (var visCon in visElem.GetAllConnectors().Where(visCon => visCon.VisualConnectorId == reqDefByCon.DefinedByConnectionId))
                                            {
                                                visCon.Disconnect();
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Обновляет пропертигрид, через корень.
        /// </summary>
        public override void UpdateMyPropertyGrid()
        {
            // A selected element refreshes through the root document. An unselected one forwards
            // the request to a LogicalElementVM parent, which repeats this until a selected
            // ancestor is reached or the parent is no longer a logical element.
            base.UpdateMyPropertyGrid();
            if (IsSelected)
            {
                var rootDocument = RootDocument;
                if (rootDocument != null)
                {
                    rootDocument.UpdatePropertyGrid();
                }
            }
            else if (ParentVM is LogicalElementVM)
            {
                ((LogicalElementVM)ParentVM).UpdateMyPropertyGrid();
            }
        }

        /// <summary>
        /// Возвращает сообщение валидации данного элемента и всех его детей в случае, когда односторонние разъемы подключены только к объектам не с таким же ResourceCheckerM.
        /// </summary>
        internal override string GetValidationResults(bool iterateOverChildren = true)
        {
            // An element in the middle of deletion reports no validation messages.
            if (IsDeletingMe)
            {
                return String.Empty;
            }
            // Builds on the base messages and appends one line per requirement in a bad state.
            var result = new StringBuilder(base.GetValidationResults(iterateOverChildren));
            if (ModelAsLogicalElementM.Requirements != null)
            {
                foreach (var req in ModelAsLogicalElementM.Requirements)
                {
                    // Three-state result: true gives the not-connected message, null gives the
                    // not-available message, and false adds nothing.
                    bool? res = ValidationUtils.IsRequirementInBadState(req, this);
                    if (res == true)
                    {
                        result.AppendLine(LocalizationMgr.GetStringFormat("IDS_Error_Resource_Not_Connected", req.TranslatedName));
                    }
                    else if (res == null)
                    {
                        result.AppendLine(LocalizationMgr.GetStringFormat("IDS_Error_Resource_Not_Available", req.TranslatedName));
                    }
                }
            }

            return result.ToString();
        }

        protected override void BeforeDelete()
        {
            base.BeforeDelete();
            // Deselection happens after the base pre-delete step so the deleted element is not
            // left as the current selection.
            if (IsSelected)
            {
                IsSelected = false;
            }
        }

        protected override void OnDeleted()
        {
            base.OnDeleted();
            // A snapshot is taken so the loop can remove items from _visualElementsVM while
            // iterating.
            foreach (var selectableElem in VisualItemsVM.ToArray())
            {
                _visualElementsVM.Remove(selectableElem);

                // Only visual items still listed among their parent's children are deleted; the
                // rest are just dropped from the list.
                if (selectableElem.ParentVM != null && selectableElem.ParentVM.ChildrenVMReadOnly.Contains(selectableElem as ObjectVM))
                {
                    selectableElem.DoDelete();
                }
            }
        }

        /// <summary>
        /// Refreshes logical elements behind the visual items two levels below the FastChannel
        /// scheme, so their state reflects changes made from another scheme.
        /// </summary>
        public void ReloadFC(DocumentVM doc)
        {
            // Applies only to elements whose LibraryId contains "FastChannel"; without a
            // FastChannel scheme child nothing happens.
            if (LibraryId.Contains("FastChannel") && !doc.ActiveScheme.GetType().Equals(SchemeTypeM.FastChannel))
            {
                var FCScheme = doc.GetSchemeChildByType(SchemeTypeM.FastChannel);
                if (FCScheme != null)
                {
                    foreach (var child in FCScheme.ChildrenVM)
                    {
                        foreach (var secondChild in child.ChildrenVM)
                        {
                            // Only VisualItemVM grandchildren carry a logical element to refresh;
                            // other children are passed over.
                            if (secondChild is VisualItemVM)
                            {
                                ((VisualItemVM)secondChild).LogicalElementVM.RefreshState();
                            }
                        }
                    }
                }
            }
        }

        #endregion Методы MVVM

        #region Подключение/отключение пользователей ресурсов

        /// <summary>
        /// Подключает пользователей  к ресурсам для автоматически созданных и авторизированных пользоватлей, согласно свойствам логического устройства.
        /// Отключает пользователей к ресурсам для удаленных авторизированных пользоватлей, согласно свойствам логического устройства.
        /// </summary>
        protected override void OnAttachedToParent()
        {
            // After attachment, the resources this element offers are registered in the checkers
            // that apply to its new position.
            base.OnAttachedToParent();
            // Nothing is registered while the document is opening.
            if (!DocumentVM.IsOpening)
            {
                var masterDevice = GetParentMasterOrComplexDevice();
                // GetMyResources receives the master device model, or null when there is none, and
                // yields pairs of resource description and owner.
                var myResources = GetMyResources(masterDevice != null ? masterDevice.ModelAsLogicalDeviceM : null);

                if (myResources.Any())
                {
                    ResourceCheckerM resourceCheckerM;
                    ResourceCheckerM resourceCheckerMRootLogTree;
                    var checkersDefined = GetResourceCheckers(out resourceCheckerM, out resourceCheckerMRootLogTree);
                    if (checkersDefined)
                    {
                        // A complex device never registers resources in the master checker.
                        var isComplexDevice = (this is LogicalDeviceVM && ((LogicalDeviceVM)this).DevType == LogicalDeviceTypeM.Complex);
                        foreach (var resTup in myResources)
                        {
                            var res = resTup.Item1;
                            var owner = resTup.Item2;
                            // A root-only resource goes to the logical tree checker when that
                            // checker exists; otherwise it falls through to the master checker
                            // branch.
                            if (res.OnlyForRootLogicalTree && resourceCheckerMRootLogTree != null)
                            {
                                resourceCheckerMRootLogTree.AddNewResource(owner, res.Name, res.Type, res.Number, res.ConditionPropertyId, res.IsMultiUser, res.SlotCanHaveOneUserPerDevice, res.DefragmentingAllowed, res.DefragSlot, res.CustomSlotNames, res.TiedToLogDevAddr, false, res.InformUnpromptedRearrangement, res.OwnerDefrag);
                            }
                            else if (resourceCheckerM != null && !isComplexDevice)
                            {
                                resourceCheckerM.AddNewResource(owner, res.Name, res.Type, res.Number, res.ConditionPropertyId, res.IsMultiUser, res.SlotCanHaveOneUserPerDevice, res.DefragmentingAllowed, res.DefragSlot, res.CustomSlotNames, res.TiedToLogDevAddr, false, res.InformUnpromptedRearrangement, res.OwnerDefrag);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// For the old parent's master checker and then for the logical tree checker, this element
        /// and all its descendants are disconnected as users and their owned resources are deleted.
        /// Notifications are suppressed and touched names collected, so each checker gets at most
        /// one OnChanged call.
        /// </summary>
        protected override void OnDetached(ObjectVM oldParent)
        {
            base.OnDetached(oldParent);

            var oldParentAsEOVM = oldParent as LogicalElementVM;
            // The master device is reached through the old parent because this element is already
            // detached; if the old parent is not a LogicalElementVM, the master part is skipped.
            var masterLD = oldParentAsEOVM != null ? oldParentAsEOVM.GetParentMasterOrComplexDevice() : null;

            var doc = oldParent.RootDocument;
            var logTree = doc != null ? doc.LogicalTreeVM : null;
            // Descendants are gathered once and reused for both checkers.
            var decesndents = GetAllDescendantsAs<LogicalElementVM>();

            if (masterLD != null && masterLD.ResourceChecker != null)
            {
                var resChecker = masterLD.ResourceChecker;
                var resChangedNames = new List<string>();

                resChecker.DisconnectUser(this.Model, callChangedNotification: false, outTouchedResNames: resChangedNames);
                resChecker.DeleteResourcesFor(this.Model, callChangedNotification: false, outTouchedResNames: resChangedNames);

                foreach (var desc in decesndents)
                {
                    resChecker.DisconnectUser(desc.Model, callChangedNotification: false, outTouchedResNames: resChangedNames);
                    resChecker.DeleteResourcesFor(desc.Model, callChangedNotification: false, outTouchedResNames: resChangedNames);
                }

                // When a terminal is detached, each LogicalItemVM under the master device is
                // disconnected by name, passing the resource names of that item's own
                // requirements.
                if (this.Model is LogicalTerminalInM || this.Model is LogicalTerminalOutM)
                {
                    //Нужно отписать клемы зависимых устройств от клемм управляющего устройства, если они удаляются как часть составного устройства, либо как часть выбранного для удаления устройства
                    foreach (var child in masterLD.ChildrenVM)
                    {
                        if (child is LogicalItemVM)
                        {
                            resChecker.DisconnectUserByName(((LogicalItemVM)child).ModelAsElementObjectM, notDeleteResourcesNames(resChecker, (LogicalItemM)((LogicalItemVM)child).ModelAsElementObjectM), callChangedNotification: false, outTouchedResNames: resChangedNames);
                        }
                    }
                }
                // Both change types are announced together whenever any resource was touched,
                // whichever of them actually occurred.
                if (resChangedNames.Any())
                {
                    resChecker.OnChanged(new[] { ResourceCheckerM.ResourceCheckerChangeType.DisconnectedUser, ResourceCheckerM.ResourceCheckerChangeType.RemovedResources }, resChangedNames);
                }
            }

            if (logTree != null && logTree.ResourceChecker != null)
            {
                var resChecker = logTree.ResourceChecker;
                var resChangedNames = new List<string>();

                resChecker.DisconnectUser(this.Model, callChangedNotification: false, outTouchedResNames: resChangedNames);
                resChecker.DeleteResourcesFor(this.Model, callChangedNotification: false, outTouchedResNames: resChangedNames);

                foreach (var desc in decesndents)
                {
                    resChecker.DisconnectUser(desc.Model, callChangedNotification: false, outTouchedResNames: resChangedNames);
                    resChecker.DeleteResourcesFor(desc.Model, callChangedNotification: false, outTouchedResNames: resChangedNames);
                }

                if (resChangedNames.Any())
                {
                    resChecker.OnChanged(new[] { ResourceCheckerM.ResourceCheckerChangeType.DisconnectedUser, ResourceCheckerM.ResourceCheckerChangeType.RemovedResources }, resChangedNames);
                }
            }
        }

        /// <summary>
        /// Returns the ResourceName of every requirement of the given model, in order and with
        /// duplicates kept.
        /// </summary>
        private List<string> notDeleteResourcesNames(ResourceCheckerM resChecker, LogicalItemM modelAsElementObjectM)
        {
            List<string> notDeletedResourceNames = new List<string>();
            foreach (var req in modelAsElementObjectM.Requirements)
            {
                notDeletedResourceNames.Add(req.ResourceName);
            }
            return notDeletedResourceNames;
        }
        #endregion Подключение/отключение пользователей ресурсов

        #region Смена ресурсов
        /// <summary>
        /// Обновляет локальные свойства в зависимости от изменения ресурсов.
        /// </summary>
        protected void OnResourcesChanged(IEnumerable<string> changedResourcesNames)
        {
            // UpdateLocalProperties runs at most once, when any flagged requirement or resource
            // names one of the changed resources.
            if (changedResourcesNames != null && changedResourcesNames.Any())
            {
                var reqs = ModelAsLogicalElementM.Requirements;
                var ress = ModelAsLogicalElementM.Resources;
                if ((reqs != null &&
                     reqs.Any(req => req.UpdateLocalPropertiesOnChange && changedResourcesNames.Contains(req.ResourceName)))

                    ||

                    (ress != null &&
                     ress.Any(res => res.UpdateLocalPropertiesOnChange && changedResourcesNames.Contains(res.Name))))
                {
                    UpdateLocalProperties();
                }
            }

            #region Разрываем соединения, если они не придерживаются требования на совместимость с пользователями ресурса, через которые, к-н из них подключен.
            // Handles requirements that may only share an owner with another requirement's
            // resource: when that resource changes, the dependent connections are dropped or moved
            // to a slot with the same owner.
            if (changedResourcesNames != null && ModelAsLogicalElementM.Requirements != null)
            {
                // Requirements bound to another requirement through
                // AllowConnectOnlyToSameOwnerAsRequirement.
                var reqsDependendent = ModelAsLogicalElementM.Requirements.Where(req => !String.IsNullOrEmpty(req.AllowConnectOnlyToSameOwnerAsRequirement));

                if (reqsDependendent.Any())
                {
                    ResourceCheckerM resourceCheckerM = null;
                    ResourceCheckerM resourceCheckerMRootLogTree = null;

                    foreach (var changedResourcesName in changedResourcesNames)
                    {
                        var changedRequirement = ModelAsLogicalElementM.Requirements.FirstOrDefault(req => req.ResourceName == changedResourcesName);
                        if (changedRequirement != null)
                        {
                            var currentDependentReqs = reqsDependendent.Where(req => req.AllowConnectOnlyToSameOwnerAsRequirement == changedRequirement.ResourceName);
                            if (currentDependentReqs.Any())
                            {
                                // Checkers are fetched lazily the first time a dependent
                                // requirement needs them; if fetching fails, the whole loop stops.
                                if (resourceCheckerM == null && resourceCheckerMRootLogTree == null && !GetResourceCheckers(out resourceCheckerM, out resourceCheckerMRootLogTree))
                                {
                                    break;
                                }

                                var resChecker = changedRequirement.CheckOnRootLogicalTree ? resourceCheckerMRootLogTree : resourceCheckerM;
                                var resource = resChecker != null ? resChecker.GetResource(changedRequirement.ResourceName) : null;

                                if (resource != null)
                                {
                                    // If this element is not connected to the main resource, its
                                    // dependent connections are dropped; otherwise they are moved
                                    // so their owner matches the main resource's owner.
                                    var isResourceUser = resource.IsUserConnectedToAnySlot(Model);
                                    foreach (var currentDependentReq in currentDependentReqs)
                                    {
                                        if (!isResourceUser)
                                        {
                                            var cd_res = resChecker.GetResource(currentDependentReq.ResourceName);
                                            if (cd_res != null && cd_res.IsUserConnectedToAnySlot(Model))
                                            {
                                                //отключение только в том случае, если были отключены связанные пользователи основного ресурса
                                                cd_res.DisconnectUser(Model);
                                            }
                                        }
                                        else
                                        {
                                            int index;
                                            // Owner of the slot this element occupies in the main
                                            // resource, which the dependent resource must match.
                                            var owner = resource.GetOwnerForPosition(resource.GetPositionOfUser(Model, out index));

                                            var res = resChecker.GetResource(currentDependentReq.ResourceName);

                                            if (res != null)
                                            {
                                                var position = res.GetPositionOfUser(Model, out index);

                                                // A negative position means the element is not yet
                                                // connected to the dependent resource; either that
                                                // or a different owner makes it reconnect.
                                                if (position < 0 || owner != res.GetOwnerForPosition(position))
                                                {
                                                    // A needed count of zero or less cannot be placed,
                                                    // so the element is disconnected instead.
                                                    var cnt = GetNeededResourceSlotsCountFromRequirement(currentDependentReq.ResourceName);
                                                    if (cnt > 0)
                                                    {
                                                        var allowedOwners = GetRequirementAllowedOwners(currentDependentReq, resChecker);

                                                        // The first free segment among the allowed owners is
                                                        // taken; with no such segment the element loses its
                                                        // dependent connection.
                                                        var seg_indxs = res.GetFreeSegmentsIndexes(cnt, Model, allowedOwners);
                                                        if (seg_indxs.Any())
                                                        {
                                                            res.ConnectUser(Model, seg_indxs.First(), cnt);
                                                        }
                                                        else
                                                        {
                                                            res.DisconnectUser(Model);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        res.DisconnectUser(Model);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            #endregion Разрываем соединения, если они не придерживаются требования на совместимость с пользователями ресурса, через которые, к-н из них подключен.

            #region Рефайнинг ресурсов

            // Compacts single-user, defragmentable resources by moving users down into the lowest
            // empty slots.
            if (changedResourcesNames != null && changedResourcesNames.Any())
            {
                ResourceCheckerM resourceCheckerM = null;
                ResourceCheckerM resourceCheckerMRootLogTree = null;
                // Returning here also skips the recursion into child elements at the end.
                if (!GetResourceCheckers(out resourceCheckerM, out resourceCheckerMRootLogTree))
                {
                    return;
                }

                foreach (var resName in changedResourcesNames)
                {
                    // A name is looked up in the master checker first, then in the logical tree
                    // checker.
                    var res = resourceCheckerM.GetResource(resName);
                    if (res == null)
                    {
                        res = resourceCheckerMRootLogTree.GetResource(resName);
                    }

                    if (res != null && res.DefragmentingAllowed && !res.IsMultiUser)
                    {
                        // Each pass scans from refinedSlotIndex, remembers the first empty slot,
                        // and moves the next occupied slot's user into it. Example: with slots [A,
                        // -, -, B], B is connected at index 1 and the next pass starts at index 2.
                        var refinedSlotIndex = 0;
                        bool doContinue;
                        var wasRefined = false;
                        do
                        {
                            var validFreePlaceIndex = -1;
                            doContinue = false;

                            for (int i = refinedSlotIndex; i < res.OwnerUserSlots.Count; i++)
                            {
                                if (res.OwnerUserSlots[i].HasAnyUser())
                                {
                                    if (validFreePlaceIndex != -1)
                                    {
                                        var userM = res.OwnerUserSlots[i].SingleUser;
                                        res.ConnectUser(userM, validFreePlaceIndex);
                                        // Every slot before the filled one was already occupied,
                                        // so the next pass can start right after it.
                                        refinedSlotIndex = validFreePlaceIndex + 1;

                                        doContinue = true;
                                        wasRefined = true;
                                        break;
                                    }
                                }
                                else if (validFreePlaceIndex == -1)
                                {
                                    validFreePlaceIndex = i;
                                }
                            }
                        }
                        while (doContinue);

                        // One notification per compacted resource, sent through that resource's
                        // own checker.
                        if (wasRefined)
                        {
                            res.ParentChecker.OnChanged(new[] { ResourceCheckerM.ResourceCheckerChangeType.DisconnectedUser, ResourceCheckerM.ResourceCheckerChangeType.ConnectedUser }, new[] { res.Name });
                        }
                    }
                }
            }
            #endregion Рефайнинг ресурсов

            // Children receive the same names so nested elements apply the same three phases.
            foreach (var child in ChildrenVMReadOnly.OfType<LogicalElementVM>())
            {
                child.OnResourcesChanged(changedResourcesNames);
            }
        }

        protected void NavigateToThisElement()
        {
            // The nearest DocumentVM ancestor performs the navigation; without one, nothing
            // happens.
            var doc = GetFirstAncestorAs<DocumentVM>();
            if (doc == null)
            {
                return;
            }
            doc.NavigateToLogElement(this);
        }
        #endregion Смена ресурсов

        #region Копирование и вставка
        /// <summary>
        /// Переопределяет метод, запрещая вставлять визуальные элементы в функциональную схему.
        /// </summary>
        protected virtual bool CanPasteVisChildToFunctionalScheme()
        {
            // Default allows pasting; subclasses override to return false.
            return true;
        }
        /// <summary>
        /// Переопределяет метод, запрещая вставлять визуальные элементы в схему FastChannel.
        /// </summary>
        protected virtual bool CanPasteVisChildToFastChannelScheme()
        {
            // Default allows pasting; subclasses override to return false.
            return true;
        }
        #endregion Копирование и вставка

        #region Перенос объекта на актуальную версию библиотеки

        /// <summary>
        /// After a successful base migration, connector names and labels are reloaded and links
        /// that no longer pass CanConnectWith are broken. If the base migration fails, false is
        /// returned and the connectors are left unchanged.
        /// </summary>
        protected override bool DoMigrate()
        {
            if (!base.DoMigrate())
                return false;

            foreach (var child in LogicalConnectorsVM)
            {
                child.ReloadName(false);
                child.ReloadLabel();

                //Если коннектор больше не может быть соединен со связанным коннектором, связь разрывается
                if (child.LinkedConnectorVM != null)
                {
                    // Checked against the reloaded connector, so a link that is valid under the
                    // current library is kept.
                    if (!child.CanConnectWith(child.LinkedConnectorVM))
                    {
                        child.Disconnect();
                    }
                }
            }
            return true;
        }

        #endregion Перенос объекта на актуальную версию библиотеки

        #endregion Методы
    }
}
