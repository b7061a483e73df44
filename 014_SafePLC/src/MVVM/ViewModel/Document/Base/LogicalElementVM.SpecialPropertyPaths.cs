/*
 * Resolves keyword-prefixed property paths such as "ResourceSlots[Name]" into values taken from
 * the two resource checkers, from slot owners and users, from logical connectors or from the
 * hardlock. Some keywords pick another element and hand the rest of the path to that element's
 * GetValueFromPropertyPath. The file also reacts to a changed visual connection by updating
 * requirements and local properties. ReloadResourceProperties rebuilds the choices of the dynamic
 * enum properties keyed RESOURCEOWNER_, RESOURCE_ and USED_RESOURCE_ from the checkers and writes
 * the current slot back through the indexer, then recurses into logical child items.
 * GetResourceByResourceName is the shared lookup: useGlobalResourceChecker false means the root
 * checker and true means the document checker.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using SafePLC.MVVM.Model;
using SafePLC.MVVM.Model.ResourceChecker;
using GalaSoft.MvvmLight;
using SafePLC.Core;
using SafePLC.Core.Observers;
using System.Globalization;
using SafePLC.MVVM.Converters;

namespace SafePLC.MVVM.ViewModel.Document.Base
{
    internal abstract partial class LogicalElementVM : ElementObjectVM, IPastableVM
    {

        #region Property-Pfade parsen

        /// <summary>
        /// Each branch matches on a prefix test (IndexOf(...) == 0), and the opening bracket makes
        /// the prefix exact. So "ResourceSlotCount[" does not catch
        /// "ResourceSlotCountForCurrentOwner[", and "GlobalResourceSlotOwner[" does not catch the
        /// MasterAddress variant. Only "DongleSerialNumber" has no bracket, so any path beginning
        /// with it matches. Unknown prefixes and every failed lookup return null.
        /// </summary>
        protected override object GetValueFromSpecialPropertyPath(string path, out ElementObjectVM owner, out string dynamicPropertyName, bool showAssert)
        {
            // Cleared first so every early null return leaves both outputs null. Only the branches
            // that forward to another element's GetValueFromPropertyPath fill them.
            owner = null;
            dynamicPropertyName = null;

            #region GlobalResourceAbsoluteFirstSlotIndex
            // The argument is the text between the keyword and the first ']', e.g.
            // "GlobalResourceAbsoluteFirstSlotIndex[PU]" gives "PU".
            if (path.IndexOf("GlobalResourceAbsoluteFirstSlotIndex[") == 0)
            {
                // The final true selects the document checker (docResources) instead of the root
                // checker.
                ResourceCheckerM.Resource res = GetResourceFromPropertyPath(path, "GlobalResourceAbsoluteFirstSlotIndex[", showAssert, true);
                if (res == null)
                    return null;
                int index;
                // The position is absolute across all of the resource's slots. A negative result
                // means this Model uses no slot of the resource, which yields null rather than a
                // number.
                int firstSlotIndex = res.GetPositionOfUser(Model, out index);// Erste Position im User-Bereich
                if (firstSlotIndex < 0)
                    return null;
                return firstSlotIndex;
            }
            #endregion
            #region GlobalResourceRelativeFirstSlotIndex
            else if (path.IndexOf("GlobalResourceRelativeFirstSlotIndex[") == 0)
            {
                ResourceCheckerM.Resource res = GetResourceFromPropertyPath(path, "GlobalResourceRelativeFirstSlotIndex[", showAssert, true);
                if (res == null)
                    return null;
                int index;

                // Same resource lookup as above, but the position is counted within the slots of
                // the owner that holds this user, not across the whole resource.
                int firstSlotIndex = res.GetRelativePositionOfUserInOwnerSlots(this.Model, out index);// Relative erste Position bezogen auf Eigentümer
                if (firstSlotIndex < 0)
                    return null;
                return firstSlotIndex;
            }
            #endregion
            #region GlobalResourceSlotOwnerLogicalMasterAddress
            else if (path.IndexOf("GlobalResourceSlotOwnerLogicalMasterAddress[") == 0)
            {
                // Follows the chain user position, then the slot owner at that position, then that
                // owner's parent device, and returns the parent's IDP_LogSMMCMasterAddr value
                // unchanged.
                ResourceCheckerM.Resource res = GetResourceFromPropertyPath(path, "GlobalResourceSlotOwnerLogicalMasterAddress[", showAssert, true);
                if (res == null)
                    return null;
                int index;
                int pos = res.GetPositionOfUser(this.Model, out index); // Erste Position im User-Bereich
                if (pos < 0)
                    return null;
                ObjectM slotOwner = res.GetOwnerForPosition(pos);
                // Null is returned unless the owner exists and its ParentM is a LogicalDeviceM, so
                // the cast below cannot fail.
                if (slotOwner == null || slotOwner.ParentM == null || !(slotOwner.ParentM is LogicalDeviceM))
                    return null;
                var parentDev = (LogicalDeviceM)slotOwner.ParentM;
                // A device without this dynamic property yields null instead of an indexer lookup
                // on a missing key.
                if (!parentDev.HasDynamicProperty("IDP_LogSMMCMasterAddr"))
                    return null;
                return parentDev["IDP_LogSMMCMasterAddr"];
            }
            #endregion
            #region GlobalResourceSlotOwner (der Pfad wird an der VM des Eigentümers weiter ausgewertet)
            else if (path.IndexOf("GlobalResourceSlotOwner[") == 0)
            {
                string propPath;
                // The bracketed key is used as the resource name, and propPath receives the
                // remainder, which is later evaluated on the owner's element.
                string resName = ExtractKeyFromPropertyPath(path, showAssert, out propPath);
                if (resName == null)
                    return null;
                // Uses the document checker, like the other Global* keywords.
                ResourceCheckerM.Resource res = GetResourceByResourceName(resName, showAssert, true);
                if (res == null)
                    return null;
                int index;
                int pos = res.GetPositionOfUser(this.Model, out index); // Erste Position im User-Bereich
                if (pos < 0)
                    return null;
                ObjectM slotOwner = res.GetOwnerForPosition(pos);
                if (slotOwner == null)
                    return null;
                // Maps the owner model back to its element in the logical tree. Only
                // ElementObjectVM instances can evaluate the remaining path.
                ObjectVM ownerVM = RootDocument.LogicalTreeVM.GetDescendantByModel(slotOwner);
                if (ownerVM == null)
                    return null;

                if (!(ownerVM is ElementObjectVM))
                    return null;
                // Forwarding: owner and dynamicPropertyName now come from the owner's evaluation
                // of propPath.
                return (ownerVM as ElementObjectVM).GetValueFromPropertyPath(propPath, out owner, out dynamicPropertyName, showAssert);
            }
            #endregion
            #region ResourceSlots
            else if (path.IndexOf("ResourceSlots[") == 0)
            {
                // Same result as GlobalResourceAbsoluteFirstSlotIndex, except that false makes the
                // lookup use the root checker.
                ResourceCheckerM.Resource res = GetResourceFromPropertyPath(path, "ResourceSlots[", showAssert, false);
                if (res == null)
                    return null;
                int index;
                int firstIndex = res.GetPositionOfUser(Model, out index);// Erste Position im User-Bereich
                if (firstIndex < 0)
                    return null;
                return firstIndex;
            }
            #endregion
            #region ResourceSlotCount
            else if (path.IndexOf("ResourceSlotCount[") == 0)
            {
                ResourceCheckerM.Resource res = GetResourceFromPropertyPath(path, "ResourceSlotCount[", showAssert, false);
                if (res == null)
                    return null;
                // Passes null where the ForCurrentOwner variant below passes Model. That argument
                // is the only difference between the two counts.
                return res.GetNumberOfAllSlots(null);
            }
            #endregion
            #region ResourceSlotCountForCurrentOwner
            else if (path.IndexOf("ResourceSlotCountForCurrentOwner[") == 0)
            {
                ResourceCheckerM.Resource res = GetResourceFromPropertyPath(path, "ResourceSlotCountForCurrentOwner[", showAssert, false);
                if (res == null)
                    return null;
                return res.GetNumberOfAllSlots(Model);
            }
            #endregion
            #region ResourceUsedSlotCount
            else if (path.IndexOf("ResourceUsedSlotCount[") == 0)
            {
                ResourceCheckerM.Resource res = GetResourceFromPropertyPath(path, "ResourceUsedSlotCount[", showAssert, false);
                if (res == null)
                    return null;
                // Counts the used slots of the whole resource and takes no element argument.
                return res.GetNumberOfAllUsedSlots();// Alle genutzten Plaetze
            }
            #endregion
            #region ResourceSlotOwner (der Pfad wird an der VM des Eigentümers weiter ausgewertet)
            else if (path.IndexOf("ResourceSlotOwner[") == 0) // Zeigt, welchen Ressource zugeordnet ist (USER Slots)
            {
                ResourceCheckerM.Resource res = GetResourceFromPropertyPath(path, "ResourceSlotOwner[", showAssert, false);
                if (res == null)
                    return null;
                // The +2 skips the ']' and one separator. For "ResourceSlotOwner[R].Name" the ']'
                // is at 19, so the rest starts at 21 and is "Name". "ResourceSlotOwner[R]" or
                // "ResourceSlotOwner[R]." leaves nothing after it and returns null.
                int ownKeyStart = path.IndexOf("]") + 2;
                if (ownKeyStart >= path.Length)
                    return null;
                string ownPropPath = path.Substring(ownKeyStart);

                int index;
                int firstIndex = res.GetPositionOfUser(Model, out index);// Erste Position im User-Bereich
                if (firstIndex < 0)
                    return null;
                // The owner of this element's first slot is the one whose element evaluates
                // ownPropPath.
                ObjectM slotOwner = res.GetOwnerForPosition(firstIndex);
                if (slotOwner == null)
                    return null;

                if (RootDocument == null)
                    return null;
                // The descendant is cast straight to ElementObjectVM here, while the Global
                // variant tests the type first.
                ElementObjectVM ownerVM = (ElementObjectVM)RootDocument.LogicalTreeVM.GetDescendantByModel(slotOwner);
                if (ownerVM == null)
                    return null;
                return ownerVM.GetValueFromPropertyPath(ownPropPath, out owner, out dynamicPropertyName, showAssert);
            }
            #endregion
            #region ResourceSlotUser (der Pfad wird an der VM eines Nutzers weiter ausgewertet)
            else if (path.IndexOf("ResourceSlotUser[") == 0)
            {
                string userPropPath;
                // The key has the form "name,slot[,user]". For "ResourceSlotUser[IO,3,1].Name" the
                // name is "IO", the slot index 3 and the user index 1. Without a third part the
                // user index stays 0.
                string resName = ExtractKeyFromPropertyPath(path, showAssert, out userPropPath);
                if (resName == null)
                    return null;
                // Parameter in Array umwandeln
                string[] split = resName.Split(",".ToCharArray());
                if (split.Count() == 0)
                    return null;
                // A key without a comma has no slot index and yields null.
                if (split.Count() == 1)
                    return null;
                string name = split[0];
                int slotIdx = 0;
                int userIdx = 0;
                if (!int.TryParse(split[1], out slotIdx))
                    return null;
                // A third part that is present but not an integer yields null. A missing third
                // part keeps userIdx at 0.
                if (split.Count() > 2 && !int.TryParse(split[2], out userIdx))
                    return null;
                // Auswerten
                ResourceCheckerM.Resource res = GetResourceByResourceName(name, false, false);
                if (res == null)
                    return null;
                if (slotIdx < 0 || slotIdx >= res.OwnerUserSlots.Count)
                    return null;
                ResourceCheckerM.ResourceSlot slot = res.OwnerUserSlots[slotIdx];
                if (slot == null)
                    return null;
                // GetUserForPosition picks the user inside the chosen slot. That user's element
                // evaluates the remaining path.
                ObjectM user = slot.GetUserForPosition(userIdx);
                if (user == null)
                    return null;
                if (RootDocument == null)
                    return null;
                ElementObjectVM userVM = (ElementObjectVM)RootDocument.LogicalTreeVM.GetDescendantByModel(user);
                if (userVM == null)
                    return null;
                return userVM.GetValueFromPropertyPath(userPropPath, out owner, out dynamicPropertyName, showAssert);
            }
            #endregion
            #region ResourceSlotCustomName, ResourceSlotCustomNameForOwner (Custom Name des Ressourcenslots)
            else if (path.IndexOf("ResourceSlotCustomName[") == 0 || path.IndexOf("ResourceSlotCustomNameForOwner[") == 0)
            {
                // Both keywords share this branch. forOwner only decides whether this Model is
                // located as an owner or as a user.
                bool forOwner = path.IndexOf("ResourceSlotCustomNameForOwner[") == 0;
                int foundIndex = -1;
                string paraStr = null;

                // The argument is taken between the first '[' and the first ']' and must be at
                // least one character long. "ResourceSlotCustomName[]" therefore yields null.
                int indexParaStart = path.IndexOf("[");
                int indexParaEnd = path.IndexOf("]");
                if (indexParaStart > 0 && indexParaEnd > indexParaStart + 1)
                {
                    paraStr = path.Substring(indexParaStart + 1, indexParaEnd - indexParaStart - 1);
                }
                if (paraStr == null)
                    return null;
                // Parameter in Array umwandeln
                string[] split = paraStr.Split(",".ToCharArray());
                if (!split.Any())
                    return null;
                if (split.Count() == 1)
                    return null;
                string name = split[0];
                int offset = 0;
                // The offset may be negative, e.g. "-1" selects the slot before this element's own
                // slot.
                if (!int.TryParse(split[1], out offset))
                    return null;
                // Auswerten
                ResourceCheckerM.Resource res = GetResourceByResourceName(name, false, false);// Wenn nicht in den Eigentümern gefunden, dann erst Globale Ressourcen prüfen
                if (res == null)
                {
                    // Falls back to the document checker only when the root checker has no
                    // resource of that name.
                    res = GetResourceByResourceName(name, false, true);
                    if (res == null)
                        return null;
                }

                int resInternalSlotIndex;
                foundIndex = forOwner ? res.GetPositionOfOwner(this.Model) : res.GetPositionOfUser(this.Model, out resInternalSlotIndex);
                if (foundIndex < 0)
                    return null;

                // Example: with this user at position 5 and offset 2, slot 7 is read. Results
                // outside 0..Count-1 fall through to null.
                int slotIdx = foundIndex + offset;
                if (slotIdx >= 0 && slotIdx < res.OwnerUserSlots.Count)
                {
                    return res.OwnerUserSlots[slotIdx].CustomName;
                }

                return null;
            }
            #endregion

            #region LogicalConnectors
            else if (path.IndexOf("LogicalConnectors[") == 0)
            {
                // The connector id is the text between the first '[' and the following ']'. It is
                // matched against LibraryId of the direct LogicalConnectorVM children.
                int idxStart = path.IndexOf("[");
                int idxEnd = path.IndexOf("]", idxStart);
                if (idxStart == -1 || idxEnd == -1 || idxStart > idxEnd) return null;

                string connectorId = path.Substring(idxStart + 1, idxEnd - idxStart - 1);
                IEnumerable<LogicalConnectorVM> cons = ChildrenVM.OfType<LogicalConnectorVM>().Where(con => con.LibraryId == connectorId);

                // Exactly one match is required. Both no match and several matches give null.
                if (cons.Count() == 0)
                    return null;

                if (cons.Count() > 1)
                    return null; // Diese case ist nicht vorgesehen

                // +2 skips "]." so "LogicalConnectors[C1].LinkedConnector.LogicalParent.Name"
                // continues with "LinkedConnector.LogicalParent.Name".
                path = path.Substring(idxEnd + 2);
                if (string.IsNullOrEmpty(path))
                    return null;

                // After LinkedConnector the path can move on to the linked connector's
                // LogicalParent or VisualWiringConnector. Otherwise it is read as a plain property
                // name of the linked connector.
                if (path.IndexOf("LinkedConnector.") == 0)
                {
                    LogicalConnectorVM linkedCon = cons.First().LinkedConnectorVM;
                    if (linkedCon == null)
                        return null;
                    path = path.Substring("LinkedConnector.".Length);

                    if (string.IsNullOrEmpty(path))
                        return null;

                    if (path.IndexOf("LogicalParent.") == 0)
                    {
                        path = path.Substring("LogicalParent.".Length);

                        if (string.IsNullOrEmpty(path))
                            return null;

                        if (linkedCon.ParentLogicalElementVM == null)
                            return null;

                        // The parent logical element evaluates the rest, so outputs are filled by
                        // that call.
                        return linkedCon.ParentLogicalElementVM.GetValueFromPropertyPath(path, out owner, out dynamicPropertyName, showAssert);
                    }
                    else if (path.IndexOf("VisualWiringConnector.") == 0)
                    {
                        path = path.Substring("VisualWiringConnector.".Length);

                        if (string.IsNullOrEmpty(path))
                            return null;

                        if (linkedCon.VisualWiringConnectorVM == null)
                            return null;

                        return linkedCon.VisualWiringConnectorVM.GetValueFromPropertyPath(path, out owner, out dynamicPropertyName, showAssert);
                    }
                    // Else
                    if (linkedCon.GetType().GetProperty(path) != null)
                        return linkedCon.GetType().GetProperty(path).GetValue(linkedCon, null);
                    return null;
                }
                else if (path.IndexOf("VisualWiringConnector.") == 0)
                {
                    path = path.Substring("VisualWiringConnector.".Length);

                    if (string.IsNullOrEmpty(path))
                        return null;

                    // The connector's own wiring connector is used here, not the linked one.
                    if (cons.First().VisualWiringConnectorVM == null)
                        return null;

                    return cons.First().VisualWiringConnectorVM.GetValueFromPropertyPath(path, out owner, out dynamicPropertyName, showAssert);

                }
                // Else
                if (cons.First().GetType().GetProperty(path) != null)
                    return cons.First().GetType().GetProperty(path).GetValue(cons.First(), null);
            }
            #endregion

            #region FreeLogicalConnectors
            else if (path.IndexOf("FreeLogicalConnectorsCount[") == 0)
            {
                int idxStart = path.IndexOf("[");
                int idxEnd = path.IndexOf("]", idxStart);
                if (idxStart == -1 || idxEnd == -1 || idxStart > idxEnd) return null;

                // The bracket text is compared with each connector's SignalType.
                string signalType = path.Substring(idxStart + 1, idxEnd - idxStart - 1);

                // Counts direct connector children with that signal type that have no linked
                // connector. Elements that are not LogicalDeviceVM get null.
                if (this is LogicalDeviceVM)
                    return (this as LogicalDeviceVM).ChildrenVM.OfType<LogicalConnectorVM>().Where(con => con.SignalType == signalType && con.LinkedConnectorVM == null).Count();
            }
            #endregion

            #region Dongle Properties
            else if (path.IndexOf("DongleSerialNumber") == 0)
            {
                int id;
                // The lock id is returned when GetLockID succeeds, and 0 otherwise, so this
                // keyword never yields null.
                if (SafePlcApi.Current.Hardlock.GetLockID(out id))
                    return id;
                else
                    return 0;
            }
            #endregion
            return null;
        }
        #endregion

        /// <summary>
        /// Has two independent parts. Requirement updates run only while the element IsAlive. The
        /// property update in the second part runs regardless of IsAlive.
        /// </summary>
        void OnRealVisualConnectionChanged(LogicalElementVM secondElement, bool connected, SchemeTypeM schemeType, VisualConnectorVM changedVisConnectorVM, HashSet<LogicalElementVM> outLogElWithUpdatedProps)
        {
            if (this.IsAlive)
            {
                // On disconnect the changed connector is passed as a one-element array. On connect
                // null is passed. The same argument goes to this element and to each direct
                // LogicalElementVM child.
                UpdateRequirementsDefinedByConnection(secondElement, schemeType, !connected ? new VisualConnectorVM[] { changedVisConnectorVM } : null);

                foreach (ObjectVM child in ChildrenVM)
                {
                    if (child is LogicalElementVM)
                    {
                        (child as LogicalElementVM).UpdateRequirementsDefinedByConnection(secondElement, schemeType, !connected ? new VisualConnectorVM[] { changedVisConnectorVM } : null);
                    }
                }
            }

            // Betroffene Elemente aktualisieren, wenn der Updater gerade nicht ausgeführt wird
            if (!VisualItemUpdaterObserver.IsExecuting)
            {
                // Taktanforderungen werden von Funktionspfad oder Kanalzuordnungen beeinflusst
                if (schemeType == SchemeTypeM.Functional || schemeType == SchemeTypeM.Groups || schemeType == SchemeTypeM.FastChannel)
                {
                    // Skipped while VisualItemUpdaterObserver is executing. Only the Functional,
                    // Groups and FastChannel scheme types trigger it.
                    UpdateLocalProperties();

                    // The caller may pass a set to collect each element whose local properties
                    // were recomputed. Null means no collecting.
                    if (outLogElWithUpdatedProps != null)
                        outLogElWithUpdatedProps.Add(this);

                    if (secondElement != null)
                    {
                        // The other end of the connection is refreshed as well, when there is one.
                        secondElement.UpdateLocalProperties();
                        if (outLogElWithUpdatedProps != null)
                            outLogElWithUpdatedProps.Add(secondElement);
                    }
                }
            }
        }



        #region Resourcen anpassen für LogEl und LogDev

        /// <summary>
        /// Precondition: path starts with pathKeyWord, which every caller has checked. The name
        /// runs from the end of the keyword to the first ']'. For "ResourceSlots[PU]" the keyword
        /// is 14 chars long and ']' is at 16, so the name is "PU".
        /// </summary>
        private ResourceCheckerM.Resource GetResourceFromPropertyPath(string path, string pathKeyWord, bool showAssert, bool useGlobalResourceChecker)
        {
            int bracketPos = path.IndexOf(']');
            if (bracketPos == -1)
                return null;
            string resourceName = path.Substring(pathKeyWord.Length, bracketPos - pathKeyWord.Length);

            // An empty bracket such as "ResourceSlots[]" yields null without a checker lookup.
            if (string.IsNullOrEmpty(resourceName))
                return null;

            return GetResourceByResourceName(resourceName, showAssert, useGlobalResourceChecker);
        }


        /// <summary>
        /// Returns null when the checkers cannot be obtained, when the selected checker is null, or
        /// when it has no resource of that name.
        /// </summary>
        private ResourceCheckerM.Resource GetResourceByResourceName(string resourceName, bool showAssert, bool useGlobalResourceChecker)
        {
            ResourceCheckerM rootResources, docResources;
            if (!GetResourceCheckers(out rootResources, out docResources))
            {
                return null;
            }
            // false selects rootResources and true selects docResources. The Global* path keywords
            // pass true.
            ResourceCheckerM resourceChecker = useGlobalResourceChecker ? docResources : rootResources;
            if (resourceChecker == null)
                return null;

            ResourceCheckerM.Resource resource = resourceChecker.GetResource(resourceName);
            if (resource == null)
                return null;

            return resource;
        }

        /// <summary>
        /// Returns this element when it is itself a Master or Complex device. Otherwise it walks up
        /// the ParentDeviceVM chain recursively and returns the first Master or Complex device, or
        /// null when the chain ends.
        /// </summary>
        public LogicalDeviceVM GetParentMasterOrComplexDevice()
        {
            if (this is LogicalDeviceVM)
            {
                if ((this as LogicalDeviceVM).DevType == LogicalDeviceTypeM.Master || (this as LogicalDeviceVM).DevType == LogicalDeviceTypeM.Complex)
                    return (this as LogicalDeviceVM);
            }
            if (ParentDeviceVM == null)
                return null;
            if (ParentDeviceVM.DevType == LogicalDeviceTypeM.Master || ParentDeviceVM.DevType == LogicalDeviceTypeM.Complex)
                return ParentDeviceVM;
            return ParentDeviceVM.GetParentMasterOrComplexDevice();
        }

        /// <summary>
        /// Rebuilds the choice lists of resource enum properties and sets their current values,
        /// then does the same for logical child items. Needs ElementData and a parent element.
        /// Without them nothing is done, not even for children.
        /// </summary>
        protected void ReloadResourceProperties()
        {
            if (ModelAsLogicalElementM.ElementData == null)
                return;
            if (ParentVM == null)
                return;
            ResourceCheckerM rootResources, docResources;
            if (GetResourceCheckers(out rootResources, out docResources))
            {
                // The Concat puts every RESOURCEOWNER_ property before the RESOURCE_ ones. A
                // RESOURCE_ property reads its RESOURCEOWNER_ counterpart further down, and by
                // then that counterpart has already been refreshed in this same loop.
                foreach (KeyValuePair<string, BaseProperty> propPair in ModelAsLogicalElementM.ElementData.Properties.Where(propPair => propPair.Key.StartsWith("RESOURCEOWNER_")).Concat(ModelAsLogicalElementM.ElementData.Properties.Where(propPair => propPair.Key.StartsWith("RESOURCE_"))))
                {
                    if (propPair.Value is PropertyEnumDynamic && (propPair.Key.StartsWith("RESOURCE_") || propPair.Key.StartsWith("RESOURCEOWNER_")))
                    {
                        bool resourceOwner = propPair.Key.StartsWith("RESOURCEOWNER_");
                        // The resource name is the key minus its prefix, e.g. "RESOURCE_PU" gives
                        // "PU".
                        string resName = propPair.Key.Substring(resourceOwner ? "RESOURCEOWNER_".Length : "RESOURCE_".Length);
                        if (string.IsNullOrEmpty(resName))// Darf nie passieren, trotzdem absichern
                            continue;
                        // Properties without a requirement for the same resource name are left
                        // unchanged.
                        LibraryRequirement requirement = ModelAsLogicalElementM.Requirements.FirstOrDefault(req => req.ResourceName == resName);
                        if (requirement == null)
                            continue;

                        // CheckOnRootLogicalTree true selects docResources, false selects
                        // rootResources.
                        var targetChecker = requirement.CheckOnRootLogicalTree ? docResources : rootResources;
                        if (targetChecker == null)
                            continue;
                        if (!targetChecker.ContainsResource(resName)) // Z.B. Projekt ohne 'PU'-Bits (IO-8-Lib) 
                        {
                            // A resource missing from the chosen checker leaves only "None" to
                            // choose, and the value is forced to "None".
                            var dynEnum = (PropertyEnumDynamic)propPair.Value;
                            dynEnum.Clear(false);
                            dynEnum.AddEnum("None", "IDS_None");
                            this[propPair.Key] = "None";
                            continue;
                        }

                        var resource = targetChecker.GetResource(resName);
                        // Wert in der Property auf geeignete Objekte überprüfen
                        var prop = (PropertyEnumDynamic)propPair.Value;
                        // The flag changes only the numbers shown in labels. Enum keys are always
                        // the raw zero-based start positions.
                        bool zeroBased = prop.LibraryProperty.IsFlag(LibraryBaseProperty.PropertyFlags.ZeroBasedResourceIndexing);
                        prop.Clear(resetValue: false);
                        string curValue = "None";
                        prop.AddEnum("None", "IDS_None");
                        // With zero or fewer needed slots no positions are offered. Only "None"
                        // remains, but the current value is still computed below.
                        int numberOfNeededSlots = GetNeededResourceSlotsCountFromRequirement(resName);// dynamische Anzahl aus Ressourcen

                        if (numberOfNeededSlots > 0) // Sinn: Nur Ressourcen die belegt werden können
                        {
                            IEnumerable<ObjectM> onlyForOwners = GetRequirementAllowedOwners(requirement, targetChecker);

                            bool owner_None = false;
                            // Wenn es eigene Eigentümer Properties gibt, nutze diese um den Eigentümer zu überprüfen
                            if (!resourceOwner && HasDynamicProperty("RESOURCEOWNER_" + resName))
                            {
                                string forOwnerString = this["RESOURCEOWNER_" + resName] as string;
                                if (forOwnerString == "None")
                                {
                                    owner_None = true;
                                }
                                else if (!string.IsNullOrEmpty(forOwnerString))
                                {
                                    var ownSlot = resource.OwnerUserSlots.FirstOrDefault(slot => (slot.Owner != null && slot.Owner.Id == new Guid(forOwnerString)));
                                    if (ownSlot != null)
                                        onlyForOwners = new ObjectM[] { ownSlot.Owner };
                                }
                            }

                            if (!owner_None)
                            {
                                // freeSegs holds the start position of each free run of
                                // numberOfNeededSlots slots. usableSlots lists the slots of the
                                // allowed owners in order and is used for numbering relative to
                                // the owner.
                                var freeSegs = resource.GetFreeSegmentsIndexes(numberOfNeededSlots, Model, onlyForOwners);
                                var usableSlots = resource.OwnerUserSlots.Where(slot => onlyForOwners.Contains(slot.Owner)).ToList();
                                foreach (int startOfFreePosition in freeSegs)
                                {
                                    ObjectM resourceOwner2 = resource.GetOwnerForPosition(startOfFreePosition);

                                    ObjectVM ownerVM = null;
                                    Guid resourceOwnerId = resourceOwner2.Id;
                                    // Eigentümer, die bereits in der Auswahl stehen, nicht erneut hinzufügen
                                    if (resourceOwner && prop.HasValue(resourceOwnerId.ToString()))
                                        continue;
                                    // The owner's element is searched first under the enclosing
                                    // Master or Complex device, then in the whole logical tree.
                                    // Owners found in neither place get no entry.
                                    var deviceOfElestw = GetParentMasterOrComplexDevice();
                                    if (deviceOfElestw != null)
                                    {
                                        if (deviceOfElestw.Model == resourceOwner2)
                                            ownerVM = deviceOfElestw;
                                        else
                                            ownerVM = deviceOfElestw.GetDescendantByModel(resourceOwner2);
                                    }
                                    // Sonst im gesamten logischen Baum suchen
                                    if (ownerVM == null)
                                        ownerVM = RootDocument.LogicalTreeVM.GetDescendantByModel(resourceOwner2);
                                    if (ownerVM != null)
                                    {
                                        var ownLogEl = ownerVM as LogicalElementVM;
                                        // A device name is prefixed only for the document checker,
                                        // and only when that device is not the owner itself.
                                        var deviceOfOwnerVM = targetChecker == docResources && ownLogEl != null ? ownLogEl.GetParentMasterOrComplexDevice() : null;// Device des Eigentümers hinzufügen
                                        if (resourceOwner)
                                        {
                                            string deviceName = (deviceOfOwnerVM != null && deviceOfOwnerVM != ownerVM) ? deviceOfOwnerVM.Name + " - " : "";
                                            string desc = deviceName + (ownerVM == null ? "NULL" : ownerVM.Name);
                                            prop.AddEnum(resourceOwnerId.ToString(), desc);
                                        }
                                        else if (onlyForOwners.Any())
                                        {
                                            // Label example: not zero-based, start 4, two slots
                                            // needed. The label shows "5-6" unless the slots have
                                            // custom names, and the key is "4". With
                                            // ShowRelativeSlotPosInOwner the first number is
                                            // instead the slot's place in usableSlots.
                                            int index = startOfFreePosition + (zeroBased ? 0 : 1);
                                            var l = resource.OwnerUserSlots[startOfFreePosition];
                                            if (requirement.ShowRelativeSlotPosInOwner)
                                            {
                                                index = usableSlots.IndexOf(l) + (zeroBased ? 0 : 1);// Relative Position zum Eigentümer
                                            }
                                            int lastUSerSlotIndex = index + numberOfNeededSlots - 1;
                                            ResourceCheckerM.ResourceSlot r = lastUSerSlotIndex < resource.OwnerUserSlots.Count ? resource.OwnerUserSlots[lastUSerSlotIndex] : l;
                                            // Custom slot names are localized and replace the
                                            // numbers. The "-last" part appears only when more
                                            // than one slot is needed.
                                            string desc = (string.IsNullOrEmpty(l.CustomName) ? index.ToString() : LocalizationMgr.GetString(l.CustomName, true)) + (numberOfNeededSlots > 1 ? "-" + (string.IsNullOrEmpty(r.CustomName) ? lastUSerSlotIndex.ToString() : LocalizationMgr.GetString(r.CustomName, true)) : "");
                                            prop.AddEnum(startOfFreePosition.ToString(CultureInfo.InvariantCulture), desc);
                                        }
                                        else
                                        {
                                            // Used when no allowed owners are known. The label
                                            // also names the owner, and its device when different,
                                            // e.g. "5-6 - Device - Owner".
                                            int index = startOfFreePosition + (zeroBased ? 0 : 1);
                                            var l = resource.OwnerUserSlots[startOfFreePosition];
                                            int lastUSerSlotIndex = index + numberOfNeededSlots - 1;
                                            ResourceCheckerM.ResourceSlot r = lastUSerSlotIndex <= resource.OwnerUserSlots.Count ? resource.OwnerUserSlots[lastUSerSlotIndex - 1] : l;
                                            string str = (string.IsNullOrEmpty(l.CustomName) ? index.ToString() : LocalizationMgr.GetString(l.CustomName, true)) + (numberOfNeededSlots > 1 ? "-" + (string.IsNullOrEmpty(r.CustomName) ? lastUSerSlotIndex.ToString() : LocalizationMgr.GetString(r.CustomName, true)) : "") + " - " + (deviceOfOwnerVM != null && deviceOfOwnerVM != ownerVM ? deviceOfOwnerVM.Name + " - " : "") + ownerVM.Name;
                                            prop.AddEnum(startOfFreePosition.ToString(CultureInfo.InvariantCulture), str);
                                        }
                                    }
                                }
                            }
                        }
                        // Current value: for an owner property, the Id of the owner of this
                        // element's first slot. For a user property, that position as an invariant
                        // string. "None" when this element uses no slot.
                        int resIntUserSlotIdx;
                        int resourceIdx = resource.GetPositionOfUser(Model, out resIntUserSlotIdx);
                        if (resourceIdx >= 0)
                        {
                            if (resourceOwner)
                            {
                                curValue = resource.GetOwnerForPosition(resourceIdx).Id.ToString();
                            }
                            else
                            {
                                curValue = resourceIdx.ToString(CultureInfo.InvariantCulture);
                            }
                        }

                        // An offered value is always written. An unoffered one is written only
                        // when the stored value is non-null and differs from it.
                        if (prop.HasValue(curValue))
                        {
                            this[propPair.Key] = curValue;
                        }
                        else
                        {
                            if (this[propPair.Key] != null && !this[propPair.Key].Equals(curValue))
                            {
                                this[propPair.Key] = curValue;
                            }
                        }
                    }
                }
                // The second pass handles USED_RESOURCE_ properties, which list slots that already
                // have a user, not free ones.
                foreach (KeyValuePair<string, BaseProperty> propPair in ModelAsLogicalElementM.ElementData.Properties.Where(propPair => propPair.Key.StartsWith("USED_RESOURCE_")))
                {
                    if (propPair.Key.StartsWith("USED_RESOURCE_") && propPair.Value is PropertyEnumDynamic)
                    {
                        // A property returned by Property() that is not a PropertyEnumDynamic
                        // takes the else branch, which leaves only "None".
                        PropertyEnumDynamic dynEnum = ModelAsLogicalElementM.Property(propPair.Key) as PropertyEnumDynamic;
                        if (dynEnum != null)
                        {
                            // The old value is kept before the rebuild, so it can be checked
                            // against the new keys afterwards.
                            object curValue = dynEnum.Value;

                            // Delete all enum values EXCEPT none
                            dynEnum.ClearEnumInt();

                            // Alle möglichen Resourcen anzeigen
                            string resName = propPair.Key.Substring("USED_RESOURCE_".Length);
                            if (string.IsNullOrEmpty(resName))// Darf nie passieren, trotzdem absichern
                                continue;

                            // An empty or missing checker in the near scope falls back to the document
                            // checker.
                            var checker = rootResources == null || rootResources.Resources.Count == 0 ? docResources : rootResources;
                            if (checker != null && checker.ContainsResource(resName))
                            {
                                var resource = checker.GetResource(resName);
                                int index = 0;
                                // index counts every slot, including empty ones, so keys are
                                // absolute slot positions. With slots 0 and 2 used, the keys are
                                // "0" and "2", labelled e.g. "A (0)" and "B (2)".
                                foreach (var slot in resource.OwnerUserSlots)
                                {
                                    if (slot.HasAnyUser())
                                    {
                                        // Only the slot's SingleUser names the entry, even when
                                        // HasAnyUser is true.
                                        ElementObjectM user = (ElementObjectM)slot.SingleUser;
                                        dynEnum.AddEnum(index.ToString(), user.NameOrLibraryName + " (" + index + ")");
                                    }
                                    index++;
                                }
                            }
                            // A previous value that is no longer among the keys falls back to the
                            // property's default.
                            if (!dynEnum.ValueToDisplayValue.ContainsKey(curValue.ToString()))
                            {
                                dynEnum.ResetToDefaultValue();
                            }
                        }
                        else
                        {
                            // Same reset as for a missing resource: only "None" is offered and the
                            // value becomes "None".
                            var dynEnum2 = (PropertyEnumDynamic)propPair.Value;
                            dynEnum2.Clear(false);
                            dynEnum2.AddEnum("None", "IDS_None");
                            this[propPair.Key] = "None";
                        }
                    }
                }
            }


            // Sub items aktualisieren
            foreach (LogicalItemVM item in ChildrenVMReadOnly.OfType<LogicalItemVM>().Where(item => item.IsLogicalChild))
            {
                // Recursion: each child applies the same preconditions and reload to itself and
                // its own logical children.
                item.ReloadResourceProperties();
            }
        }
        #endregion
    }
}
