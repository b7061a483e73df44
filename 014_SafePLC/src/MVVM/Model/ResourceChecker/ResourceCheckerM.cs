/*
 * Keeps a set of named, typed resources, each an ordered list of slots that owner objects create
 * and user objects occupy, and answers whether enough free slots remain. ResourceCheckerM adds and
 * removes whole resources or an owner's slots, while each Resource connects, disconnects and moves
 * users, replacing ResourceSlot instances rather than editing their users in place. A slot is free
 * when it is unoccupied (for multi-user slots, when no user of the same logical device blocks it)
 * and its owner's condition property does not evaluate to false. Changes go out through
 * ResourceCheckerChangedEvent via OnChanged, which a Resource reaches through its ParentChecker;
 * many methods can suppress it so callers can batch work and notify once. Clone methods deep-copy
 * checker, resources and slots through a shared CloneMgr, and several setters report old values to
 * the Undo framework.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SafePLC.Core.UndoFw;
using System.Runtime.Serialization;
using SafePLC.Core;
using System.Text;
using SafePLC.MVVM.ViewModel;
using System.ComponentModel;

namespace SafePLC.MVVM.Model.ResourceChecker
{
    /// <summary>
    /// Serialized through DataContract, so only the DataMember field, the resource collection, is
    /// written; the change event is not, and handlers must subscribe again on a deserialized
    /// checker.
    /// </summary>
    [DataContract(IsReference = false)]
    class ResourceCheckerM : ICloneableObj
    {
        /// <summary>
        /// Kinds of change reported in ResourceEventArgs. One event can carry several, for example
        /// Resource.ConnectUser with disconnectBefore sends DisconnectedUser and ConnectedUser
        /// together. Since OnChanged is public, callers outside this class can raise any member.
        /// </summary>
        public enum ResourceCheckerChangeType
        {
            AddedResources,
            RemovedResources,
            ConnectedUser,
            DisconnectedUser,
            ChangedSlotsCount,
            ConditionChangedToTrue,
            ConditionChangedToFalse,
            FreeConnectorsUpdated,
            FreeSensorCombinationsUpdated,
        }

        #region Public Constants
        /// <summary>
        /// Shared resource names. Lookups here compare names with ==, which is ordinal and
        /// case-sensitive, so callers must use these constants exactly rather than text that
        /// differs in case.
        /// </summary>
        public const string ResourceName_InputDevConnectors = "InputDeviceConnectors";
        public const string ResourceName_OutputDevConnectors = "OutputDeviceConnectors";
        #endregion Public Constants

        #region Delegates and events
        /// <summary>
        /// Raised only by OnChanged, synchronously, with this checker as sender; resources reach it
        /// through their ParentChecker. MemberwiseClone in Clone copies the delegate, so a clone
        /// starts with the same subscribers.
        /// </summary>
        public event EventHandler<ResourceEventArgs> ResourceCheckerChangedEvent;
        #endregion Delegates and events

        /// <summary>
        /// The whole serialized state of the checker; Clone gives each copy its own collection, and
        /// Resources exposes the live instance.
        /// </summary>
        [DataMember]
        private UndoObservableCollection<Resource> _resources = new UndoObservableCollection<Resource>();
        /// <summary>
        /// Returns the live collection; adding or removing through it directly raises no
        /// ResourceCheckerChangedEvent, unlike AddNewResource and the delete methods.
        /// </summary>
        public UndoObservableCollection<Resource> Resources
        {
            get
            {
                return _resources;
            }
        }

        #region ICloneableObj Members
        /// <summary>
        /// Deep copy: the checker is shallow-copied and registered in mgr, then each resource is
        /// cloned through mgr; resources for which mgr returns null are left out of the copy.
        /// </summary>
        public virtual ICloneableObj Clone(CloneMgr mgr)
        {
            ResourceCheckerM manager = (ResourceCheckerM)this.MemberwiseClone();
            mgr.AddMap(this, manager);

            // Without this line the copy would share the original's collection, since
            // MemberwiseClone copies only the reference.
            manager._resources = new UndoObservableCollection<Resource>();
            foreach (Resource res in _resources)
            {
                Resource cloneRes = (Resource)mgr.Clone(res);
                if (cloneRes != null)
                {
                    manager._resources.Add(cloneRes);
                    // Resource.Clone keeps the original parent reference, so it is pointed at the
                    // copy here; the setter records the change with the Undo framework.
                    cloneRes.ParentChecker = manager;
                }
            }

            return manager;
        }
        #endregion ICloneableObj Members

        /// <summary>
        /// Adds a new resource with the given parameters. If the resource already exists, adds 
        /// the required slots for the given owner.
        /// </summary>
        /// <param name="owner">The owner object for the resource.</param>
        /// <param name="name">Resource name. Must be uniqe among all resources used together.</param>
        /// <param name="type">Resource type, specified by LEs. Only resource with such type can use this resource.</param>
        /// <param name="numberOfFreeSlots">Initial number of free slots for the resource.</param>
        /// <param name="conditionPropertyId">
        /// Property identifier of the property of the owner. The owner property value determines, 
        /// if the slot can be used by other elements (properties shell evaluate to bool).
        /// </param>
        /// <param name="isMultiUser">If true, each of the resource slot can be used by multiple elements.</param>
        /// <param name="defragmentingAllowed">True if owner wants to defrag this resource</param>
        /// <param name="defragSlot">True if owner wants to defrag this resource</param>
        /// <param name="tiedToLogDevAddr">True if the maximal number of free connectors
        /// is limited by logical device address.</param>
        /// <returns>True if succesfully added free slot/s for the resource.</returns>
        public bool AddNewResource(ObjectM owner, string name, string type, int numberOfFreeSlots,
            string conditionPropertyId = null, bool isMultiUser = false, bool canHaveOneUserPerDevice = false,
            bool defragmentingAllowed = false, bool defragSlot = false, IEnumerable<string> customSlotNames = null, bool tiedToLogDevAddr = false,
            bool callChangedNotification = true, bool informUnpromptedRearrangement = false, bool ownerDefrag = false)
        {
            // Tracks whether slots were added; it drives both the notification and the return
            // value.
            bool changed = false;
            // Name and type together identify a resource: the same name with another type gives a
            // separate resource.
            Resource res = Resources.FirstOrDefault(r => (r.Name == name && r.Type == type));
            if (res != null)
            {
                // An owner adds slots to an existing resource only once; a second call for the
                // same owner changes nothing and returns false. Only the count, condition and
                // custom names apply here, while flags such as isMultiUser or tiedToLogDevAddr
                // keep the values the resource was created with. A null owner never counts as
                // present, so it adds slots on each call.
                if (!res.HasAnySlotWith(owner))
                {
                    res.AddFreeSlots(owner, numberOfFreeSlots, conditionPropertyId, customSlotNames);
                    changed = true;
                }
            }
            else
            {
                // The new resource stores the flags and creates its first slots; a count of
                // int.MaxValue switches it to infinite mode with a single slot.
                Resources.Add(new Resource(this, owner, name, type, numberOfFreeSlots,
                    conditionPropertyId, isMultiUser, canHaveOneUserPerDevice, defragmentingAllowed,
                    defragSlot, customSlotNames, tiedToLogDevAddr, informUnpromptedRearrangement, ownerDefrag));
                changed = true;
            }

            // Passing callChangedNotification as false lets a caller batch several additions and
            // raise one event itself through OnChanged.
            if (changed && callChangedNotification)
            {
                OnChanged(new ResourceCheckerChangeType[] { ResourceCheckerChangeType.AddedResources }, new string[] { name });
            }

            return changed;
        }

        /// <summary>
        /// Deletes resources (or resource slots) all owned by the given owner.
        /// </summary>
        /// <param name="owner">The owner to delete all resources its owns.</param>
        public void DeleteResourcesFor(ObjectM owner, bool callChangedNotification = true,
            List<string> outTouchedResNames = null)
        {
            bool removed = false;
            List<string> changedResources = new List<string>();
            // ToArray takes a snapshot, because removing from Resources while enumerating it
            // directly would throw.
            foreach (Resource res in Resources.ToArray())
            {
                // Removes every slot of the owner, connected users included, without a disconnect
                // event for each user.
                if (res.RemoveSlots(owner))
                {
                    changedResources.Add(res.Name);
                    removed = true;
                    // The resource survives while other owners still have slots; e.g. with owner A
                    // holding 2 slots and owner B 3, deleting A leaves the resource with B's 3.
                    if (res.GetNumberOfAllSlots() == 0)
                    {
                        Resources.Remove(res);
                    }
                }
                else if (res.OwnerUserSlots.Count == 0 &&
                    res.CreatedByOwnerId == owner.Id)
                {
                    // Reached only when the owner has no slot here: a resource with no slots at
                    // all is still dropped if this owner created it, e.g. one added with zero
                    // slots.
                    changedResources.Add(res.Name);
                    removed = true;
                    Resources.Remove(res);
                }
            }

            // One RemovedResources event lists all touched resources.
            if (removed && callChangedNotification)
            {
                OnChanged(new ResourceCheckerChangeType[] {
                    ResourceCheckerChangeType.RemovedResources }, changedResources);
            }

            // Filled whether or not the event is raised, so a caller that suppresses it can
            // collect the names and notify once for a whole batch.
            if (outTouchedResNames != null)
            {
                outTouchedResNames.AddRange(changedResources);
            }
        }

        /// <summary>
        /// Deletes all resources of the given name (no matter the type).
        /// </summary>
        /// <param name="name">Name of the resource to delete.</param>
        public void DeleteAllResourcesWithName(string name, bool callChangedNotification = true)
        {
            // Where is lazy; the ToArray below takes a snapshot before the removals change the
            // collection.
            IEnumerable<Resource> resources = Resources.Where(res => res.Name == name);
            if (resources.Any())
            {
                foreach (Resource res in resources.ToArray())
                {
                    Resources.Remove(res);
                }
                // The event names the resource once, even when several types with this name were
                // removed.
                if (callChangedNotification)
                {
                    OnChanged(new ResourceCheckerChangeType[] {
                    ResourceCheckerChangeType.RemovedResources }, new string[] { name });
                }
            }
        }

        /// <summary>
        /// Deletes all resources that match the given condition.
        /// </summary>
        /// <param name="match">Predicate to match resident resources.</param>
        public void DeleteAll(Predicate<Resource> match = null, bool callChangedNotification = true)
        {
            // A null predicate selects every resource, which empties the checker.
            IEnumerable<Resource> resources = match != null ?
                Resources.Where(res => match(res)) : Resources;
            if (resources.Any())
            {
                // A name is added for each removed resource, so a name shared by two types appears
                // twice.
                List<string> changedResources = new List<string>();
                foreach (Resource res in resources.ToArray())
                {
                    Resources.Remove(res);
                    changedResources.Add(res.Name);
                }
                if (callChangedNotification)
                {
                    OnChanged(new ResourceCheckerChangeType[] {
                    ResourceCheckerChangeType.RemovedResources }, changedResources);
                }
            }
        }

        /// <summary>
        /// Checks if there is a resource with the given name.
        /// </summary>
        /// <param name="name">The resource name.</param>
        /// <returns>True if resource with the given name exists.</returns>
        public bool ContainsResource(string name)
        {
            // Ignores the type, so the result is true when any type uses this name.
            return Resources.Any(res => res.Name == name);
        }

        /// <summary>
        /// Checks if there is a resource with the given type and name.
        /// </summary>
        /// <param name="name">Resource name.</param>
        /// <param name="type">Resource type.</param>
        /// <returns>True if resource with the given name and type exists.</returns>
        public bool ContainsResource(string name, string type)
        {
            return Resources.Any(res => res.Name == name && res.Type == type);
        }

        /// <summary>
        /// Gets the resource checker resource with the given name.
        /// </summary>
        /// <param name="name">Resource name.</param>
        /// <returns>Found this resource manager resource, or null if not found.</returns>
        public Resource GetResource(string name)
        {
            // When several types share the name, the first in collection order is returned.
            return Resources.FirstOrDefault(res => res.Name == name);
        }
        
        /// <summary>
        /// Gets the resource checker resource with the given name and type.
        /// </summary>
        /// <param name="name">Resource name.</param>
        /// <param name="type">Resource type.</param>
        /// <returns>Found this resource manager resource, or null if not found.</returns>
        public Resource GetResource(string name, string type)
        {
            return Resources.FirstOrDefault(res => res.Name == name && res.Type == type);
        }

        /// <summary>
        /// Determines if there is the resource with the given name and type and if there is
        /// the number of free slots needed. If the resource not exist, its not determined, by
        /// 'requestedOnlyIfResourceExist' if the method returns true or false.
        /// </summary>
        /// <param name="name">Resource name.</param>
        /// <param name="type">Resource type.</param>
        /// <param name="freeSlotsNeeded">Number of free slots needed.</param>
        /// <param name="forUser">To which user is it requested regarding the CanHaveZeroFreeSlots property.</param>
        /// <param name="requestedOnlyIfResourceExist">If the resource not exists, 
        /// True means there will be no problem as resource requested only if resource exist, false means
        /// there will be the problem as the resource was not found.</param>
        /// <returns>True if the resource eixists and has at least the given number of free slots, or
        /// 'requestedOnlyIfResourceExist' if the resource was not found.</returns>
        public bool HasResourceFreeSlots(string name, string type, int freeSlotsNeeded,
            ObjectM forUser, bool requestedOnlyIfResourceExist)
        {
            //This method is using in connector and slot assignment on checking selector pass.
            //forUser may be null because of Embedded Cassettes. 
            Resource res = Resources.FirstOrDefault(r => r.Name == name && r.Type == type);
            // Trace with 2 slots needed and 1 free: the result is false, unless
            // requestedOnlyIfResourceExist is true and every slot is disabled (or the resource has
            // no slots). In that case a disabled resource counts as no problem and true is
            // returned.
            if (res != null)
            {
                // forUser matters only for slots that allow one user per device; a null user skips
                // that check.
                int freeSlots = res.GetNumberOfFreeSlots(forUser);
                if (freeSlotsNeeded > freeSlots &&
                    (!requestedOnlyIfResourceExist || !res.HasAllSlotsDisabled()))
                {
                    return false;
                }
            }
            else if (!requestedOnlyIfResourceExist)
            {
                // For a missing resource the result equals requestedOnlyIfResourceExist.
                return false;
            }
            return true;
        }

        /// <summary>
        /// Disconnects the given user from all the resources.
        /// </summary>
        /// <param name="user">The user to disconnect.</param>
        public bool DisconnectUser(ObjectM user, bool callChangedNotification = true,
            List<string> outTouchedResNames = null)
        {
            List<string> changedResources = new List<string>();
            bool changed = false;
            // Resource.DisconnectUser only replaces slots inside each resource, so Resources
            // itself can be enumerated directly. Each call suppresses its own event, and one
            // DisconnectedUser event for all touched resources follows; infinite-mode removal
            // stays at its default, so an emptied slot is removed when its owner still has a free
            // one.
            foreach (Resource res in Resources)
            {
                if (res.DisconnectUser(user, false))
                {
                    changed = true;
                    changedResources.Add(res.Name);
                }
            }

            if (changed && callChangedNotification)
            {
                OnChanged(new ResourceCheckerChangeType[] { ResourceCheckerChangeType.DisconnectedUser }, changedResources);
            }

            if (outTouchedResNames != null)
            {
                outTouchedResNames.AddRange(changedResources);
            }

            // True if the user left at least one resource.
            return changed;
        }

        /// <summary>
        /// Disconnects the given user from all resources not in the given list.
        /// </summary>
        /// <param name="user">The user to disconnect.</param>
        public bool DisconnectUserByName(ObjectM user, List<string> notDeleteResNames,
            bool callChangedNotification = true, List<string> outTouchedResNames = null)
        {
            List<string> changedResources = new List<string>();
            bool changed = false;
            foreach (Resource res in Resources)
            {
                // Resources named in notDeleteResNames keep their connection to the user; matching
                // is by name only, so every type with that name is kept.
                if (!notDeleteResNames.Contains(res.Name))
                {
                    // Same arguments as the default call in DisconnectUser: no event per resource,
                    // and infinite-mode slot removal on.
                    if (res.DisconnectUser(user, false, true))
                    {
                        changed = true;
                        changedResources.Add(res.Name);
                    }
                }
            }

            if (changed && callChangedNotification)
            {
                OnChanged(new ResourceCheckerChangeType[] { ResourceCheckerChangeType.DisconnectedUser }, changedResources);
            }

            if (outTouchedResNames != null)
            {
                outTouchedResNames.AddRange(changedResources);
            }

            return changed;
        }

        /// <summary>
        /// Used by the checker and by each Resource through ParentChecker; the enumerables are
        /// passed to handlers as given. Handlers run before the caller continues, e.g. before
        /// DeleteResourcesFor fills outTouchedResNames.
        /// </summary>
        public void OnChanged(IEnumerable<ResourceCheckerChangeType> changesTypes, IEnumerable<string> changedResourcesNames)
        {
            if (ResourceCheckerChangedEvent != null)
            {
                ResourceCheckerChangedEvent(this, new ResourceEventArgs(changesTypes, changedResourcesNames));
            }
        }

        #region ResourceSlot Class
        /// <summary>
        /// Represents one resource checker slot. It is one slot in this resource checker that can be
        /// in use by single or multiple users.
        /// </summary>
        [DataContract(IsReference = false)]
        internal class ResourceSlot : ICloneableObj, INotifyPropertyChanged
        {
            /// <summary>
            /// The owner of this slot. This object must be referencing this resource. The owner usually
            /// management all slot connections.
            /// </summary>
            [DataMember]
            private ObjectM _owner;

            /// <summary>
            /// The only user using this slot.
            /// </summary>
            [DataMember]
            private ObjectM _user;
            /// <summary>
            /// Property identifier of the property of the owner. The owner property value determines, 
            /// if the slot can be used by other elements (properties shell evaluate to bool).
            /// </summary>
            [DataMember]
            private string _conditionPropertyId;

            /// <summary>
            /// If this is a multi-user slot, this is the collection of using elements.
            /// </summary>
            [DataMember]
            private List<ObjectM> _multiUsers;

            /// <summary>
            /// True if only one user per device can use this slot.
            /// </summary>
            [DataMember]
            private bool _canHaveOneUserPerDevice;

            /// <summary>
            /// Display name of the slot, passed in from AddFreeSlots and kept when connect or
            /// disconnect rebuilds the slot; SlotToString localizes it.
            /// </summary>
            [DataMember]
            private string _customName;

            /// <summary>
            /// Empty slot. isMultiUser decides whether the user list exists, and a non-null
            /// _multiUsers is what IsSlotFree, HasUser and GetAllUsers treat as a multi-user slot.
            /// </summary>
            public ResourceSlot(ObjectM owner, bool isMultiUser, string conditionPropertyId,
                bool canHaveOneUserPerDevice, string customName)
            {
                _owner = owner;
                _user = null;
                _conditionPropertyId = conditionPropertyId;
                _canHaveOneUserPerDevice = canHaveOneUserPerDevice;
                if (isMultiUser)
                {
                    _multiUsers = new List<ObjectM>();
                }
                _customName = customName;
            }

            /// <summary>
            /// Single-user slot holding one user; _multiUsers stays null.
            /// </summary>
            public ResourceSlot(ObjectM owner, ObjectM user, string conditionPropertyId,
                bool canHaveOneUserPerDevice, string customName)
            {
                _owner = owner;
                _user = user;
                _conditionPropertyId = conditionPropertyId;
                _canHaveOneUserPerDevice = canHaveOneUserPerDevice;
                _customName = customName;
            }

            /// <summary>
            /// Multi-user slot holding users, with the list copied so later changes to the caller's
            /// list do not reach this slot. A null list gives an empty single-user slot instead,
            /// and an empty list an empty multi-user slot.
            /// </summary>
            public ResourceSlot(ObjectM owner, IList<ObjectM> users, string conditionPropertyId,
                bool canHaveOneUserPerDevice, string customName)
            {
                _owner = owner;
                _conditionPropertyId = conditionPropertyId;
                _canHaveOneUserPerDevice = canHaveOneUserPerDevice;
                if (users != null)
                {
                    _multiUsers = new List<ObjectM>(users.Count);
                    _multiUsers.AddRange(users);
                }
                _customName = customName;
            }

            /// <summary>
            /// Gets the resource slot owner object.
            /// </summary>
            public ObjectM Owner
            {
                get
                {
                    return _owner;
                }
            }

            /// <summary>
            /// Gets the single user using this slot.
            /// </summary>
            public ObjectM SingleUser
            {
                get { return _user; }
            }
            /// <summary>
            /// Gets the collection of all LEs using this slot.
            /// </summary>
            public IEnumerable<ObjectM> MultiUsers
            {
                // Null for a single-user slot, so callers must check it, as MultiUsersCount does.
                get { return _multiUsers; }
            }
            /// <summary>
            /// Gets the number of all LEs using this slot.
            /// </summary>
            public int MultiUsersCount
            {
                get { return _multiUsers != null ? _multiUsers.Count : 0; }
            }

            /// <summary>
            /// Property identifier of the property of the owner. The owner property value determines, 
            /// if the slot can be used by other elements (properties shell evaluate to bool).
            /// </summary>
            public string ConditionPropertyId
            {
                get { return _conditionPropertyId; }
                // The old and new value go to the Undo framework before the field changes. No
                // PropertyChanged is raised here, so bound views learn of the change through
                // OnConditionPropertyValueChanged.
                set
                {
                    Undo.OnChangingField(this, "_conditionPropertyId", _conditionPropertyId, value);
                    _conditionPropertyId = value;
                }
            }

            /// <summary>
            /// True if only one user per device can use this slot.
            /// </summary>
            public bool CanHaveOneUserPerDevice
            {
                get { return _canHaveOneUserPerDevice; }
            }

            public string CustomName
            {
                get { return _customName; }
                // Raises PropertyChanged only for a real change.
                set
                {
                    if (_customName == value) return;
                    // without undo framework
                    _customName = value;
                    RaisePropertyChanged("CustomName");
                }
            }

            /// <summary>
            /// Gets the value of the slot condition property.
            /// </summary>
            public bool ConditionPropertyValue
            {
                // A slot is disabled only when the owner is an ElementObjectM with this dynamic
                // property, the property is evaluated and its value is the bool false. An empty
                // id, another owner type, a missing or unevaluated property and a non-bool value
                // all count as enabled.
                get
                {
                    if (string.IsNullOrEmpty(ConditionPropertyId))
                    {
                        return true;
                    }
                    ElementObjectM elem = Owner as ElementObjectM;
                    if (elem != null && elem.HasDynamicProperty(ConditionPropertyId))
                    {
                        if (!elem.Property(ConditionPropertyId).IsEvaluated)
                        {
                            return true;
                        }
                        return !(elem[ConditionPropertyId] is bool) || (bool)elem[ConditionPropertyId];
                    }
                    else
                    {
                        return true;
                    }
                }
            }

            /// <summary>
            /// Returns the string description of the slot for debugging purposes.
            /// </summary>
            public string SlotToString
            {
                // Built on every read, so it reflects the current users and condition, e.g.
                // "Owner: X   Users: A, B   ConditionPropId: P   Value: True". Only ElementObjectM
                // users are listed by name.
                get
                {
                    StringBuilder str = new StringBuilder();
                    if (!string.IsNullOrEmpty(CustomName))
                    {
                        str.Append("Name: " + LocalizationMgr.GetString(CustomName) + "  ");
                    }

                    str.Append("Owner: ");
                    ElementObjectM ownerElem = Owner as ElementObjectM;
                    if (ownerElem != null)
                    {
                        str.Append(ownerElem.NameOrLibraryName);
                    }
                    else
                    {
                        str.Append(Owner != null ? Owner.Name : "NONE");
                    }

                    str.Append("   Users: ");
                    if (HasAnyUser())
                    {
                        foreach (ElementObjectM user in GetAllUsers().OfType<ElementObjectM>())
                        {
                            str.Append(user.NameOrLibraryName);
                            str.Append(", ");
                        }
                        // Drops the ", " after the last name.
                        if (str.Length > 2)
                        {
                            str.Remove(str.Length - 2, 2);
                        }
                    }
                    else
                    {
                        str.Append(" <EMPTY>");
                    }

                    if (!string.IsNullOrEmpty(ConditionPropertyId))
                    {
                        str.Append("   ConditionPropId: " + ConditionPropertyId);
                        str.Append("   Value: " + ConditionPropertyValue.ToString());
                    }

                    if (_canHaveOneUserPerDevice)
                    {
                        str.Append("   OneUserPerDevice: True");
                    }

                    return str.ToString();
                }
            }

            #region ICloneableObj Members
            /// <summary>
            /// A null manager gives null, which Resource.Clone skips. Owner and users are resolved
            /// through mgr, so they point to whatever mgr maps or clones for them.
            /// </summary>
            public ICloneableObj Clone(CloneMgr mgr)
            {
                if (mgr == null) { return null; }

                // MemberwiseClone would leave the copy sharing _multiUsers and the PropertyChanged
                // subscribers; the list is rebuilt below.
                ResourceSlot clone = (ResourceSlot)this.MemberwiseClone();
                mgr.AddMap(this, clone);

                clone._owner = (ObjectM)mgr.Clone(_owner);
                clone._user = (ObjectM)mgr.Clone(_user);
                if (_multiUsers != null)
                {
                    clone._multiUsers = new List<ObjectM>(_multiUsers.Count);
                    foreach (ObjectM mu in _multiUsers)
                    {
                        ObjectM muNew = (ObjectM)mgr.Clone(mu);
                        // Users for which mgr returns null are dropped from the copy.
                        if (muNew != null)
                        {
                            clone._multiUsers.Add(muNew);
                        }
                    }
                }
                else
                {
                    clone._multiUsers = null;
                }

                return clone;
            }
            #endregion ICloneableObj Members

            /// <summary>
            /// Called by Resource.OnConditionPropertyValueChanged so that bindings re-read the two
            /// values derived from the condition.
            /// </summary>
            public void OnConditionPropertyValueChanged()
            {
                RaisePropertyChanged("ConditionPropertyValue");
                RaisePropertyChanged("SlotToString");
            }

            #region PropertyChanged Event
            public event PropertyChangedEventHandler PropertyChanged;
            /// <summary>
            /// Copying the handler to a local keeps the null check and the call on the same
            /// delegate.
            /// </summary>
            private void RaisePropertyChanged(string propertyName)
            {
                PropertyChangedEventHandler handler = PropertyChanged;
                if (handler != null)
                {
                    handler(this, new PropertyChangedEventArgs(propertyName));
                }
            }
            #endregion PropertyChanged Event

            #region Comman Methods
            /// <summary>
            /// Checks if this slot can be used by the given user.
            /// </summary>
            /// <returns>True if the slot is free for the given user.</returns>
            public bool IsSlotFree(ObjectM forUser)
            {
                // A multi-user slot stays free whatever its user count; only the
                // one-user-per-device rule and the condition can block it. E.g. a slot used by an
                // element of device D is not free for another element of D, but is free for an
                // element of device E if the condition holds.
                if (_multiUsers != null)
                {
                    if (_canHaveOneUserPerDevice && forUser != null)
                    {
                        // A user with no logical device ancestor, or a null forUser, is not
                        // limited by this rule.
                        LogicalDeviceM userDev = forUser.GetFirstAncestorAs<LogicalDeviceM>(true);
                        if (userDev != null && _multiUsers.Any(u => 
                            u.GetFirstAncestorAs<LogicalDeviceM>(true) == userDev))
                        {
                            return false;
                        }
                    }
                    return ConditionPropertyValue;
                }
                else
                {
                    // A single-user slot is free only when it is empty and enabled.
                    return _user == null && ConditionPropertyValue;
                }
            }

            /// <summary>
            /// Checks if the given user is connected to this slot.
            /// </summary>
            /// <param name="user">The user.</param>
            /// <returns>False if there is no connection.</returns>
            public bool HasUser(ObjectM user)
            {
                // Null is never a user, so empty single-user slots, whose _user is null, do not
                // match it.
                if (user == null)
                {
                    return false;
                }
                else if (_user == user)
                {
                    return true;
                }
                else
                {
                    // The single user is compared by reference; the list uses Contains and
                    // therefore Equals.
                    return _multiUsers != null && _multiUsers.Contains(user);
                }
            }

            /// <summary>
            /// Gets a value that indicates, if this object have any user.
            /// </summary>
            /// <returns>True if there are any users of the slot.</returns>
            public bool HasAnyUser()
            {
                if (_user != null)
                {
                    return true;
                }
                else
                {
                    return _multiUsers != null && _multiUsers.Any();
                }
            }

            /// <summary>
            /// Gets the collection of all connected LEs.
            /// </summary>
            /// <returns>Collection of all connected LEs.</returns>
            public IEnumerable<ObjectM> GetAllUsers()
            {
                // Returns null for an empty single-user slot and the live list for a multi-user
                // slot; SlotToString calls HasAnyUser first.
                if (_user != null)
                {
                    return new[] { _user };
                }
                else
                {
                    return _multiUsers;
                }
            }

            /// <summary>
            /// For a single-user slot the index is ignored and the single user, or null, is
            /// returned; for a multi-user slot an out-of-range index gives null.
            /// </summary>
            public ObjectM GetUserForPosition(int index)
            {
                if (MultiUsers != null)
                {
                    return index >= 0 && index < _multiUsers.Count ? _multiUsers[index] : null;
                }
                else
                {
                    return SingleUser;
                }
            }
            #endregion Comman Methods
        }
        #endregion ResourceSlot Class

        #region Resource Class
        /// <summary>
        /// Represents one resource of type RCResource.
        /// </summary>
        [DataContract(IsReference = false)]
        internal class Resource : ICloneableObj
        {
            /// <summary>
            /// Back reference used to raise ResourceCheckerChangedEvent; ResourceCheckerM.Clone
            /// resets it on copies.
            /// </summary>
            [DataMember]
            private ResourceCheckerM _parentChecker;
            /// <summary>
            /// The name of the resource.
            /// </summary>
            [DataMember]
            private readonly string _name;
            /// <summary>
            /// The resource type of this resource. This identifies the resource.
            /// </summary>
            [DataMember]
            private readonly string _type;
            /// <summary>
            /// All resource segments.
            /// </summary>
            [DataMember]
            private UndoObservableCollection<ResourceSlot> _ownerUserSlots = new UndoObservableCollection<ResourceSlot>();

            #region Properties
            /// <summary>
            /// Infinite mode, entered when a count of int.MaxValue is requested: AddFreeSlots adds
            /// one slot, ConnectUser adds a new free slot after each connection, and the disconnect
            /// methods can remove an emptied slot when its owner still has a free one.
            /// </summary>
            [DataMember]
            private bool _infiniteSlotsCount;
            [DataMember]
            private bool _isMultiUser;
            /// <summary>
            /// Copied into every slot this resource creates or rebuilds.
            /// SetSlotCanHaveOneUserPerDevice changes only this field, so an existing slot takes
            /// the new value when a connect or disconnect replaces it.
            /// </summary>
            [DataMember]
            private bool _canHaveOneUserPerDevice;
            /// <summary>
            /// This flag and the two after it are only stored and exposed here; no method of this
            /// class reads them.
            /// </summary>
            [DataMember]
            private bool _defragmentingAllowed;
            [DataMember]
            private bool _defragSlot;
            [DataMember]
            private bool _ownerDefrag;
            /// <summary>
            /// Set to the initial count in the constructor; later AddFreeSlots or RemoveSlots calls
            /// do not change it, so it can differ from GetNumberOfAllSlots.
            /// </summary>
            [DataMember]
            private int _numberOfSlots;
            /// <summary>
            /// Stored and exposed through TiedToLogDevAddr; no method here limits slots by it.
            /// </summary>
            [DataMember]
            private bool _tiedToLogDevAddr;
            /// <summary>
            /// Id of the owner given to the constructor; DeleteResourcesFor uses it to drop a
            /// resource that has no slots left.
            /// </summary>
            [DataMember]
            private readonly Guid _createdByOwnerId;
            /// <summary>
            /// When disconnects all connected slots automaticaly, the ownerDefragInvoked must be invoked.
            /// </summary>
            [DataMember]
            private readonly bool _informUnpromptedRearrangement;
            #endregion Properties

            #region Constructors
            /// <summary>
            /// The flags are set before AddFreeSlots, because the new slots copy IsMultiUser and
            /// _canHaveOneUserPerDevice when they are created.
            /// </summary>
            public Resource(ResourceCheckerM parentChecker, ObjectM owner, string name, string type,
                int number, string conditionPropertyId,
                bool isMultiUser, bool canHaveOneUserPerDevice, bool defragmentingAllowed,
                bool defragSlot, IEnumerable<string> customSlotNames, bool tiedToLogDevAddr,
                bool informUnpromptedRearrangement, bool ownerDefrag)
            {
                _parentChecker = parentChecker;
                _name = name;
                _type = type;
                _isMultiUser = isMultiUser;
                _canHaveOneUserPerDevice = canHaveOneUserPerDevice;
                _defragmentingAllowed = defragmentingAllowed;
                _defragSlot = defragSlot;
                _ownerDefrag = ownerDefrag;
                _tiedToLogDevAddr = tiedToLogDevAddr;
                if (owner != null)
                {
                    _createdByOwnerId = owner.Id;
                }
                _informUnpromptedRearrangement = informUnpromptedRearrangement;

                _numberOfSlots = number;
                AddFreeSlots(owner, number, conditionPropertyId, customSlotNames);
            }
            #endregion Constructors

            public ResourceCheckerM ParentChecker
            {
                get
                {
                    return _parentChecker;
                }
                // Unchanged values are skipped, so the Undo framework is called only for real
                // changes; the private setters below follow the same pattern.
                set
                {
                    if (_parentChecker == value) return;
                    Undo.OnChangingField(this, "_parentChecker", _parentChecker, value);
                    _parentChecker = value;
                }
            }

            /// <summary>
            /// Gets the name of this resource.
            /// </summary>
            public string Name
            {
                get { return _name; }
            }
            public bool InformUnpromptedRearrangement
            {
                get { return _informUnpromptedRearrangement; }
            }

            /// <summary>
            /// Gets the resource type.
            /// </summary>
            public string Type
            {
                get { return _type; }
            }

            /// <summary>
            /// Gets all the resource slots, that where created by owner.
            /// </summary>
            public UndoObservableCollection<ResourceSlot> OwnerUserSlots
            {
                get { return _ownerUserSlots; }
            }

            public bool IsMultiUser
            {
                get
                {
                    return _isMultiUser;
                }
                private set
                {
                    if (_isMultiUser == value) return;
                    Undo.OnChangingField(this, "_isMultiUser", _isMultiUser, value);
                    _isMultiUser = value;
                }
            }

            public bool IsInfiniteSlotCount
            {
                get
                {
                    return _infiniteSlotsCount;
                }
                private set
                {
                    if (_infiniteSlotsCount == value) return;
                    Undo.OnChangingField(this, "_infiniteSlotsCount", _infiniteSlotsCount, value);
                    _infiniteSlotsCount = value;
                }
            }

            public bool DefragmentingAllowed
            {
                get
                {
                    return _defragmentingAllowed;
                }
                private set
                {
                    if (_defragmentingAllowed == value) return;
                    Undo.OnChangingField(this, "_defragmentingAllowed", _defragmentingAllowed, value);
                    _defragmentingAllowed = value;
                }
            }

            public bool DefragSlot
            {
                get
                {
                    return _defragSlot;
                }
                private set
                {
                    if (_defragSlot == value) return;
                    Undo.OnChangingField(this, "_defragSlot", _defragSlot, value);
                    _defragSlot = value;
                }
            }

            public bool OwnerDefrag
            {
                get
                {
                    return _ownerDefrag;
                }
                private set
                {
                    if (_ownerDefrag == value) return;
                    Undo.OnChangingField(this, "_ownerDefrag", _ownerDefrag, value);
                    _ownerDefrag = value;
                }
            }

            public int NumberOfSlots
            {
                get
                {
                    return _numberOfSlots;
                }
                private set
                {
                    if (_numberOfSlots == value) return;
                    Undo.OnChangingField(this, "_numberOfSlots", _numberOfSlots, value);
                    _numberOfSlots = value;
                }
            }

            /// <summary>
            /// Gets the Guid of the first owner that created this resource.
            /// </summary>
            public Guid CreatedByOwnerId
            {
                get { return _createdByOwnerId; }
            }

            /// <summary>
            /// True if the maximal number of free connectors
            /// is limited by logical device address.
            /// </summary>
            public bool TiedToLogDevAddr
            {
                get { return _tiedToLogDevAddr; }
            }

            #region ICloneableObj Members
            /// <summary>
            /// The copy keeps the original parent reference, which ResourceCheckerM.Clone then
            /// replaces; slots are cloned through mgr, and those it returns null for are left out.
            /// </summary>
            public virtual ICloneableObj Clone(CloneMgr mgr)
            {
                Resource clone = (Resource)this.MemberwiseClone();
                mgr.AddMap(this, clone);

                // A fresh collection, so the copy does not share slots with the original.
                clone._ownerUserSlots = new UndoObservableCollection<ResourceSlot>();
                foreach (ResourceSlot slot in _ownerUserSlots)
                {
                    ResourceSlot cloneSlot = (ResourceSlot)mgr.Clone(slot);
                    if (cloneSlot != null)
                    {
                        clone._ownerUserSlots.Add(cloneSlot);
                    }
                }

                return clone;
            }
            #endregion ICloneableObj Members

            #region Internal Methods
            public int GetNumberOfAllSlots(ObjectM owner = null)
            {
                // A null owner counts every slot; otherwise only that owner's slots are counted.
                return owner == null ? OwnerUserSlots.Count :
                    OwnerUserSlots.Count(rs => rs.Owner == owner);
            }

            /// <summary>
            /// Get the number of slots used by any user.
            /// </summary>
            /// <returns>The number of used slots.</returns>
            public int GetNumberOfAllUsedSlots()
            {
                // Counts slots with at least one user, however many users they have.
                return OwnerUserSlots.Count(slot => slot.HasAnyUser());
            }

            /// <summary>
            /// Get the number of free segments in this resource slot.
            /// </summary>
            /// <param name="forUser">The user the slots must be free for.</param>
            /// <returns>The number of free slot segments.</returns>
            public int GetNumberOfFreeSlots(ObjectM forUser)
            {
                // Slots the user already holds are not counted; a null forUser ignores the
                // per-device rule.
                return OwnerUserSlots.Count(slot => slot.IsSlotFree(forUser));
            }

            /// <summary>
            /// Gets the number of resource slots that are free for the given user or already
            /// used by it.
            /// </summary>
            /// <param name="forUser">Only free for the given user is counted.</param>
            /// <param name="onlyWithOwners">If not empty, only slots of these owners are counted.</param>
            /// <returns>The number of found slots.</returns>
            public int GetFreeSegmentsCount(ObjectM forUser, IEnumerable<ObjectM> onlyWithOwners)
            {
                // Unlike GetNumberOfFreeSlots, slots that forUser already holds count as free, so
                // a user being reconnected sees its own slots. A null or empty onlyWithOwners
                // counts the slots of all owners.
                int foundFree = 0;
                foreach (ResourceSlot slot in OwnerUserSlots)
                {
                    if (onlyWithOwners == null || !onlyWithOwners.Any() ||
                        onlyWithOwners.Contains(slot.Owner))
                    {
                        if (slot.IsSlotFree(forUser) || (forUser != null && slot.HasUser(forUser)))
                        {
                            foundFree++;
                        }
                    }
                }

                return foundFree;
            }
            /// <summary>
            /// Gets the number of all free resource slots. In this method the indexes, where there is
            /// a free slot with specified index, in result then has index + neededSlots-1 occupied, are
            /// also recognized as free.
            /// </summary>
            /// <param name="neededSlots">Number of needed free slots.</param>
            /// <param name="forUser">Only free for the given user is counted.</param>
            /// <returns>The list of all indexes in slots, that represent the first free slot for 
            /// neededSlots number of free slots.</returns>
            public IList<int> GetFreeSegmentsIndexes(int neededSlots, ObjectM forUser,
                IEnumerable<ObjectM> onlyWithOwners)
            {
                // Each index starts a run of neededSlots consecutive slots that are free or held
                // by forUser and belong to one owner. Trace with one owner, slots free, free,
                // used, free, free, free and 2 needed: the run reaches 2 at positions 1, 4 and 5,
                // giving 0, 3 and 4.
                List<int> indexes = new List<int>(OwnerUserSlots.Count);
                //This method is using in connector and slot assignment on checking selector pass.
                //forUser may be null because of Embedded Cassettes. 
                if (neededSlots < 1)
                {
                    // A request for zero or fewer slots gives an empty list.
                    return indexes;
                }
                // db is the absolute position of the current slot.
                int db = 0;
                int foundFree = 0;
                ObjectM prevOwner = null;
                foreach (ResourceSlot slot in OwnerUserSlots)
                {
                    // A change of owner restarts the run, so a run never spans two owners' slots;
                    // this relies on each owner's slots lying next to each other, which
                    // AddFreeSlots keeps.
                    if (prevOwner != slot.Owner)
                    {
                        foundFree = 0;
                    }
                    if (onlyWithOwners == null || !onlyWithOwners.Any() ||
                        onlyWithOwners.Contains(slot.Owner))
                    {
                        if (slot.IsSlotFree(forUser) || (forUser != null && slot.HasUser(forUser)))
                        {
                            foundFree++;
                            if (foundFree >= neededSlots)
                            {
                                indexes.Add(db - neededSlots + 1);
                            }
                        }
                        else
                        {
                            foundFree = 0;
                        }
                    }
                    else
                    {
                        // Slots of owners outside onlyWithOwners break a run just as used slots
                        // do.
                        foundFree = 0;
                    }
                    prevOwner = slot.Owner;
                    db++;
                }
                // Returned as an array, so callers get a fixed-size list.
                return indexes.ToArray();
            }

            public void AddFreeSlots(ObjectM owner, int number, string conditionPropertyId, IEnumerable<string> customSlotNames)
            {
                // The flag is only switched on here; DisableInfiniteSlotCount switches it off.
                // Once it is on, every later call adds one slot whatever the number.
                if (!IsInfiniteSlotCount)
                {
                    IsInfiniteSlotCount = number == int.MaxValue;
                }

                // New slots go right after the owner's last slot, keeping each owner's slots
                // together; an owner without slots gets index -1, and its slots are appended.
                ResourceSlot insertAfter = OwnerUserSlots.LastOrDefault(slot => (slot.Owner == owner));
                int index = insertAfter != null ? OwnerUserSlots.IndexOf(insertAfter) + 1 : -1;

                if (IsInfiniteSlotCount)
                {
                    // Since a found index is at least 1, the test only chooses between inserting
                    // in the middle and appending at the end.
                    if (index > 0 && index < OwnerUserSlots.Count)
                    {
                        OwnerUserSlots.Insert(index, new ResourceSlot(owner, IsMultiUser, conditionPropertyId, _canHaveOneUserPerDevice, null));
                    }
                    else
                    {
                        OwnerUserSlots.Add(new ResourceSlot(owner, IsMultiUser, conditionPropertyId, _canHaveOneUserPerDevice, null));
                    }
                }
                else
                {
                    // Custom names are matched by position, and missing names give null; in
                    // infinite mode the names are not used at all.
                    string[] customSlotNamesArr = customSlotNames != null ? customSlotNames.ToArray() : null;
                    // adding [slots] number of new slots
                    for (int i=0; i< number; i++)
                    {
                        string customSlotName = customSlotNamesArr != null && i < customSlotNamesArr.Length ?
                            customSlotNamesArr[i] : null;
                        // Trace: with slots A, A, B and 2 new slots for A, index starts at 2; the
                        // first new slot goes to 2 and index becomes 3, and the second goes to 3,
                        // giving A, A, A, A, B. A number of zero or less adds nothing.
                        if (index > 0 && index <= OwnerUserSlots.Count)
                        {
                            OwnerUserSlots.Insert(index, new ResourceSlot(owner, IsMultiUser, conditionPropertyId, _canHaveOneUserPerDevice, customSlotName));
                            index++;
                        }
                        else
                        {
                            OwnerUserSlots.Add(new ResourceSlot(owner, IsMultiUser, conditionPropertyId,
                                _canHaveOneUserPerDevice, customSlotName));
                        }
                    }
                }
            }

            /// <summary>
            /// Keeps at least one slot free after switching on: if none is free, a slot with the
            /// last slot's owner and condition is appended. An empty resource gets no slot, and the
            /// count ignores the per-device rule because forUser is null.
            /// </summary>
            public void EnableInfiniteSlotCount()
            {
                IsInfiniteSlotCount = true;
                if (OwnerUserSlots.Any() && GetNumberOfFreeSlots(null) <= 0)
                {
                    ResourceSlot last = OwnerUserSlots.Last();
                    OwnerUserSlots.Add(new ResourceSlot(last.Owner, IsMultiUser, last.ConditionPropertyId,
                        _canHaveOneUserPerDevice, null));
                }
            }

            public void DisableInfiniteSlotCount()
            {
                // Switching off removes no slots; it only stops ConnectUser and DisconnectUser
                // from adding and removing spare slots.
                IsInfiniteSlotCount = false;
            }

            public bool RemoveSlots(ObjectM owner)
            {
                bool result = false;
                // Snapshot, because slots are removed while iterating; users of removed slots are
                // dropped with them, and no event is raised.
                foreach (ResourceSlot slot in OwnerUserSlots.ToArray())
                {
                    if (slot.Owner == owner)
                    {
                        OwnerUserSlots.Remove(slot);
                        result = true;
                    }
                }

                return result;
            }

            public int[] GetFreeSlotsPositions(ObjectM forUser)
            {
                // Absolute positions of slots that are free for forUser or already hold it; a null
                // forUser matches only free slots.
                List<int> result = new List<int>(OwnerUserSlots.Count);
                int index = 0;
                foreach (ResourceSlot slot in OwnerUserSlots)
                {
                    if (slot.IsSlotFree(forUser) || slot.HasUser(forUser))
                    {
                        result.Add(index);
                    }
                    index++;
                }
                return result.ToArray();
            }

            /// <summary>
            /// Returns the first slot holding the user and, in capturedSlotsCount, the length of
            /// the unbroken run from there. E.g. a user in slots 2, 3 and 5 gives 2 with a count of
            /// 2; a user in no slot gives -1 and 0.
            /// </summary>
            public int GetPositionOfUser(ObjectM user, out int capturedSlotsCount)
            {
                capturedSlotsCount = 0;
                ResourceSlot slotWithUser = OwnerUserSlots.FirstOrDefault(slot => slot.HasUser(user));
                if (slotWithUser == null)
                {
                    return -1;
                }

                int result = OwnerUserSlots.IndexOf(slotWithUser);
                for (int i = result; i < OwnerUserSlots.Count; i++)
                {
                    if (OwnerUserSlots[i].HasUser(user))
                    {
                        capturedSlotsCount++;
                    }
                    else
                    {
                        break;
                    }
                }
                return result;
            }

            public int GetPositionOfOwner(ObjectM owner)
            {
                // Returns the owner's first slot, which works because each owner's slots lie
                // together.
                ResourceSlot slotWithUser = OwnerUserSlots.FirstOrDefault(slot => (slot.Owner == owner));
                return slotWithUser == null ? -1 : OwnerUserSlots.IndexOf(slotWithUser);
            }

            /// <summary>
            /// Gets the owner, which created the slots for the given user.
            /// </summary>
            /// <param name="user">User, which could be not connected.</param>
            /// <returns>Null if the user is not connected, or the owner object, if found.</returns>
            public ObjectM GetOwnerForUser(ObjectM user)
            {
                // The owner of the user's first slot; later slots under another owner are not
                // considered.
                int capturedSlotCount;
                int firstUserIndex = GetPositionOfUser(user, out capturedSlotCount);
                // not found?
                return firstUserIndex >= 0 ? GetOwnerForPosition(firstUserIndex) : null;
            }

            /// <summary>
            /// Position among the owner's own slots. E.g. with slots A, A, B, B, B and the user in
            /// absolute slot 3, the owner is B and the result is 1. capturedSlotsCount comes
            /// unchanged from GetPositionOfUser.
            /// </summary>
            public int GetRelativePositionOfUserInOwnerSlots(ObjectM user, out int capturedSlotsCount)
            {
                int firstUserIndex = GetPositionOfUser(user, out capturedSlotsCount);
                // not found?
                if (firstUserIndex != -1)
                {
                    ObjectM owner = GetOwnerForPosition(firstUserIndex);
                    List<ResourceSlot> ownerSlots = OwnerUserSlots.Where(slot => slot.Owner == owner).ToList();
                    // First cannot fail here, because the slot at firstUserIndex holds the user
                    // and belongs to that owner.
                    return ownerSlots.IndexOf(ownerSlots.First(slot => slot.HasUser(user)));
                }
                return -1;
            }

            public bool IsUserConnectedToAnySlot(ObjectM user)
            {
                return OwnerUserSlots.Any(slot => slot.HasUser(user));
            }

            /// <summary>
            /// Checks, if the given user has slots captured in provided range.
            /// </summary>
            /// <param name="user">The user to check.</param>
            /// <param name="startSlot">Start slot position.</param>
            /// <param name="slotsCount">Number of slots.</param>
            /// <returns>True if the given user captured the exact number of slots, false otherwise.</returns>
            public bool HasUserCapturedSlots(ObjectM user, int startSlot, int slotsCount)
            {
                // True only for an exact match of start and run length. A user in no slot gives -1
                // and 0, which match startSlot -1 with slotsCount 0.
                int capturedSlots;
                int firstUserIndex = GetPositionOfUser(user, out capturedSlots);
                return startSlot == firstUserIndex && capturedSlots == slotsCount;
            }

            /// <summary>
            /// Gets the number of slots captured by the given user.
            /// </summary>
            /// <param name="user">The user to check.</param>
            public int GetUserCapturedSlotsCount(ObjectM user)
            {
                int capturedSlots;
                // Only the run starting at the first slot counts, e.g. 2 for a user in slots 2, 3
                // and 5.
                GetPositionOfUser(user, out capturedSlots);
                return capturedSlots;
            }

            public bool HasAllSlotsDisabled()
            {
                // A resource with no slots counts as fully disabled, which HasResourceFreeSlots
                // relies on.
                return !OwnerUserSlots.Any() ||
                    OwnerUserSlots.All(slot => !slot.ConditionPropertyValue);
            }

            public ObjectM GetOwnerForPosition(int slotPosition)
            {
                // Out-of-range positions give null.
                return slotPosition >= 0 && slotPosition < OwnerUserSlots.Count ?
                    OwnerUserSlots[slotPosition].Owner : null;
            }
            /// <summary>
            /// Only the start position is range-checked; each of the slotCount positions is
            /// resolved by getFirstFreePosition, so a request past the end or onto a used slot
            /// lands on the nearest free one. Returns true once the start is valid, whether or not
            /// every position found a free slot.
            /// </summary>
            public bool ConnectUser(ObjectM user, int slotPosition, int slotCount = 1, bool disconnectBefore = false,
                bool callChangedNotification = true)
            {
                if (slotPosition < 0 || slotPosition >= OwnerUserSlots.Count)
                {
                    return false;
                }
                if (disconnectBefore)
                {
                    // Prior connections are removed quietly and without infinite-mode removal, so
                    // that one event covering both changes follows below.
                    DisconnectUser(user, false, false);
                }
                for (int i = slotPosition; i < slotPosition + slotCount; i++)
                {
                    int availableSlot = getFirstFreePosition(i, user);
                    // A slot the user already holds is left as it is.
                    if (availableSlot != -1 && !OwnerUserSlots[availableSlot].HasUser(user))
                    {
                        ResourceSlot oldSlot = OwnerUserSlots[availableSlot];
                        if (IsMultiUser)
                        {
                            List<ObjectM> list = oldSlot.MultiUsers.ToList();
                            list.Add(user);
                            // The slot is replaced rather than changed; subscribers to the old
                            // slot's PropertyChanged are not moved to the new instance.
                            OwnerUserSlots[availableSlot] = new ResourceSlot(oldSlot.Owner,
                                list, oldSlot.ConditionPropertyId, _canHaveOneUserPerDevice, oldSlot.CustomName);
                        }
                        else
                        {
                            OwnerUserSlots[availableSlot] = new ResourceSlot(oldSlot.Owner, user,
                                oldSlot.ConditionPropertyId, _canHaveOneUserPerDevice, oldSlot.CustomName);
                        }
                        if (_infiniteSlotsCount)
                        {
                            // Infinite mode keeps a spare: every connection adds a new free slot
                            // next to the same owner's slots.
                            AddFreeSlots(oldSlot.Owner, 1, oldSlot.ConditionPropertyId, null);
                        }
                    }
                }
                if (callChangedNotification && ParentChecker != null)
                {
                    if (disconnectBefore)
                    {
                        ParentChecker.OnChanged(new ResourceCheckerChangeType[]
                            { ResourceCheckerChangeType.DisconnectedUser, ResourceCheckerChangeType.ConnectedUser },
                            new string[] { Name });
                    }
                    else
                    {
                        ParentChecker.OnChanged(new ResourceCheckerChangeType[]
                            { ResourceCheckerChangeType.ConnectedUser }, new string[] { Name });
                    }
                }
                return true;
            }

            /// <summary>
            /// Searches from firstSlotIndex towards the end, then from firstSlotIndex down towards
            /// the start. Trace with 5 slots, start 2, slots 2 to 4 used and slot 1 free: 2, 3 and
            /// 4 fail, position 5 flips the direction, and slot 1 is returned. A start past the end
            /// is clamped for the downward part.
            /// </summary>
            private int getFirstFreePosition(int firstSlotIndex, ObjectM user)
            {
                int pos = firstSlotIndex;
                if (firstSlotIndex >= OwnerUserSlots.Count)
                {
                    firstSlotIndex = OwnerUserSlots.Count - 1;
                }
                int trials = OwnerUserSlots.Count;

                bool up = false;
                while (trials >= 0)
                {
                    if (pos >= OwnerUserSlots.Count)
                    {
                        up = true;
                        pos = firstSlotIndex;
                    }
                    else
                    {
                        if (OwnerUserSlots[pos].IsSlotFree(user))
                        {
                            return pos;
                        }
                    }
                    trials--;
                    if (up)
                    {
                        pos--;
                    }
                    else
                    {
                        pos++;
                    }
                }
                return -1;
            }

            public bool DisconnectUser(ObjectM user, bool callChangedNotification = true,
                bool removeFreeSlotInfiniteMode = true)
            {
                // Lazy; the ToArray below takes a snapshot of the matches before slots are removed
                // or replaced.
                IEnumerable<ResourceSlot> slotsWithUser = OwnerUserSlots.Where(slot => slot.HasUser(user));
                if (slotsWithUser.Any())
                {
                    foreach (ResourceSlot slotWithUser in slotsWithUser.ToArray())
                    {
                        // In infinite mode an emptied slot is removed instead of cleared when its
                        // owner still has a free slot for this user, unless it is the last slot of
                        // the resource; a multi-user slot is removed only when this user was its
                        // sole user.
                        if (_infiniteSlotsCount & removeFreeSlotInfiniteMode &&
                            HasAnyFreeSlotFor(slotWithUser.Owner, user))
                        {
                            if (!IsMultiUser || slotWithUser.MultiUsersCount == 1)
                            {
                                if (OwnerUserSlots.Count > 1)
                                {
                                    OwnerUserSlots.Remove(slotWithUser);
                                }
                                continue;
                            }
                        }
                        if (IsMultiUser)
                        {
                            List<ObjectM> list = slotWithUser.MultiUsers.ToList();
                            list.Remove(user);
                            // The user is taken out of a copy of the list and the slot is
                            // replaced, so the other users keep their place.
                            OwnerUserSlots[OwnerUserSlots.IndexOf(slotWithUser)] =
                                new ResourceSlot(slotWithUser.Owner, list, slotWithUser.ConditionPropertyId,
                                _canHaveOneUserPerDevice, slotWithUser.CustomName);
                        }
                        else
                        {
                            // An empty single-user slot replaces the old one, keeping owner,
                            // condition and custom name.
                            OwnerUserSlots[OwnerUserSlots.IndexOf(slotWithUser)] =
                                new ResourceSlot(slotWithUser.Owner, false, slotWithUser.ConditionPropertyId,
                                _canHaveOneUserPerDevice, slotWithUser.CustomName);
                        }
                    }
                    // True is returned whether or not the event is raised.
                    if (callChangedNotification && ParentChecker != null)
                    {
                        ParentChecker.OnChanged(new ResourceCheckerChangeType[]
                            { ResourceCheckerChangeType.DisconnectedUser }, new string[] { Name });
                    }
                    return true;
                }
                return false;
            }

            /// <summary>
            /// Moves other users out of the slots from fromIndex+1 to fromIndex+countSlots-1 so
            /// that the single user at fromIndex can extend over them. It first fails if the extra
            /// slots, countSlots minus originalValue, exceed the empty slots. Users taken out of
            /// that range are queued and put into the following slots, and a used slot there passes
            /// its own user on to the queue. Once the queue is empty, later users are moved into
            /// earlier empty slots. Each ConnectUser call raises its own event.
            /// </summary>
            public bool MakeSpaceForUser(int fromIndex, int countSlots, int originalValue, ref List<ObjectM> movedUsers)
            {
                // E.g. growing from 1 to 3 slots needs 2 empty slots anywhere in the resource.
                if (countSlots - originalValue > OwnerUserSlots.ToArray().Where(slot => !slot.HasAnyUser()).Count())
                {
                    return false;
                }

                Queue<ObjectM> moveUsers = new Queue<ObjectM>();
                Queue<int> freeCells = new Queue<int>();
                ObjectM singleUser = null;

                int db = 0;

                foreach (ResourceSlot slot in OwnerUserSlots.ToArray())
                {
                    // The slot at fromIndex holds the user that is growing and is not changed.
                    if (db == fromIndex)
                    {
                        singleUser = slot.SingleUser;
                        db++;
                        continue;
                    }
                    else if (db > fromIndex)
                    {
                        if (db < fromIndex + countSlots)
                        {
                            if (slot.HasAnyUser())
                            {
                                ObjectM similarUser = slot.SingleUser;
                                // Slots already held by that user stay, and an empty slot at
                                // fromIndex moves nothing. Trace with single-user slots U, V,
                                // empty, empty, fromIndex 0, countSlots 2 and originalValue 1: V
                                // is queued and slot 1 cleared, then V is connected at slot 2,
                                // giving U, empty, V, empty, so slot 1 is free for U.
                                if (singleUser != null && !singleUser.Equals(similarUser))
                                {
                                    moveUsers.Enqueue(similarUser);
                                    OwnerUserSlots[OwnerUserSlots.IndexOf(slot)] =
                                        new ResourceSlot(slot.Owner, false, slot.ConditionPropertyId, _canHaveOneUserPerDevice, slot.CustomName);
                                    movedUsers.Add(similarUser);
                                }
                            }
                        }
                        else
                        {
                            if (moveUsers.Count > 0)
                            {
                                if (!slot.HasAnyUser())
                                {
                                    // ConnectUser finds the nearest free slot from db, which here
                                    // is db itself.
                                    ConnectUser(moveUsers.Dequeue(), db, 1, false, true);
                                }
                                else
                                {
                                    // The displaced user joins the back of the queue before the
                                    // front one takes this slot, so the users shift along in
                                    // order.
                                    ObjectM notSimilarUser = slot.SingleUser;
                                    moveUsers.Enqueue(notSimilarUser);
                                    OwnerUserSlots[OwnerUserSlots.IndexOf(slot)] =
                                        new ResourceSlot(slot.Owner, false, slot.ConditionPropertyId, _canHaveOneUserPerDevice, slot.CustomName);
                                    ConnectUser(moveUsers.Dequeue(), db, 1, false, true);
                                }
                            }
                            else
                            {
                                if (!slot.HasAnyUser())
                                {
                                    // With nothing queued, empty slots are remembered so that
                                    // later users can be pulled forward into them.
                                    freeCells.Enqueue(db);
                                }
                                else if (slot.HasAnyUser() && freeCells.Count > 0)
                                {
                                    // The user moves into the earliest remembered empty slot, and
                                    // its old position becomes a free slot in turn.
                                    ObjectM similarUser = slot.SingleUser;
                                    movedUsers.Add(similarUser);
                                    OwnerUserSlots[db] =
                                        new ResourceSlot(slot.Owner, false, slot.ConditionPropertyId, _canHaveOneUserPerDevice, slot.CustomName);
                                    ConnectUser(similarUser, freeCells.Dequeue(), 1, false, true);
                                    freeCells.Enqueue(db);
                                }
                            }
                        }
                    }
                    db++;
                }

                return true;

            }

            /// <summary>
            /// Disconnects the given user from all slots, where is connected.
            /// </summary>
            /// <param name="user">The user to disconnect all its slots connections.</param>
            /// <returns>The number of sucesfull disconnections.</returns>
            public int DisconnectUserWithCount(ObjectM user)
            {
                // Like DisconnectUser, but with infinite-mode removal always on, an event always
                // raised when a slot was touched, and the number of slots the user left as the
                // result; e.g. a user in 3 slots gives 3. A null user gives 0.
                if (user == null)
                {
                    return 0;
                }

                IEnumerable<ResourceSlot> slotsWithUser = OwnerUserSlots.Where(slot => slot.HasUser(user));
                int result = 0;
                if (slotsWithUser.Any())
                {
                    foreach (ResourceSlot slotWithUser in slotsWithUser.ToArray())
                    {
                        if (_infiniteSlotsCount && HasAnyFreeSlotFor(slotWithUser.Owner, user))
                        {
                            if (!IsMultiUser || slotWithUser.MultiUsersCount == 1)
                            {
                                if (OwnerUserSlots.Count > 1)
                                {
                                    OwnerUserSlots.Remove(slotWithUser);
                                }
                                result++;
                                continue;
                            }
                        }
                        if (IsMultiUser)
                        {
                            List<ObjectM> list = slotWithUser.MultiUsers.ToList();
                            list.Remove(user);
                            OwnerUserSlots[OwnerUserSlots.IndexOf(slotWithUser)] =
                                new ResourceSlot(slotWithUser.Owner, list, slotWithUser.ConditionPropertyId,
                                _canHaveOneUserPerDevice, slotWithUser.CustomName);
                            result++;
                        }
                        else
                        {
                            OwnerUserSlots[OwnerUserSlots.IndexOf(slotWithUser)] =
                                new ResourceSlot(slotWithUser.Owner, false, slotWithUser.ConditionPropertyId,
                                _canHaveOneUserPerDevice, slotWithUser.CustomName);
                            result++;
                        }
                    }
                    if (ParentChecker != null)
                    {
                        ParentChecker.OnChanged(new ResourceCheckerChangeType[]
                            { ResourceCheckerChangeType.DisconnectedUser }, new string[] { Name });
                    }
                    return result;
                }
                return result;
            }

            public bool HasAnySlotWith(ObjectM owner)
            {
                // A null owner never matches.
                return owner != null && OwnerUserSlots.Any(slot => slot.Owner == owner);
            }

            /// <summary>
            /// Used by the disconnect methods to decide whether an emptied slot is a spare in
            /// infinite mode.
            /// </summary>
            public bool HasAnyFreeSlotFor(ObjectM owner, ObjectM forUser)
            {
                return OwnerUserSlots.Any(slot => (slot.Owner == owner) &&
                    slot.IsSlotFree(forUser));
            }

            /// <summary>
            /// Every slot of the owner gets the new id, each change going through Undo; the slots
            /// are then re-evaluated, and users of slots that are now disabled are disconnected and
            /// added to disconnectedUsers.
            /// </summary>
            public void SetNewConditionProperty(ObjectM owner, string conditionPropertyId,
                IList<ObjectM> disconnectedUsers)
            {
                foreach (ResourceSlot slot in OwnerUserSlots.Where(s => s.Owner == owner))
                {
                    slot.ConditionPropertyId = conditionPropertyId;
                }
                OnConditionPropertyValueChanged(owner, conditionPropertyId, disconnectedUsers);
            }

            /// <summary>
            /// Switching to multi-user wraps each slot's single user in a one-element list, so no
            /// connection is lost. Switching back first disconnects, from all slots of this
            /// resource, every user that is not first in some slot; the HashSet keeps each such
            /// user only once.
            /// </summary>
            public void SetMultiUser(bool isMultiUser)
            {
                if (isMultiUser == this.IsMultiUser)
                {
                    return;
                }
                IsMultiUser = isMultiUser;

                if (isMultiUser)
                {
                    for (int i = 0; i < OwnerUserSlots.Count; i++)
                    {
                        ResourceSlot slot = OwnerUserSlots[i];
                        List<ObjectM> users = new List<ObjectM>();
                        if (slot.SingleUser != null)
                        {
                            users.Add(slot.SingleUser);
                        }
                        OwnerUserSlots[i] = new ResourceSlot(slot.Owner, users, slot.ConditionPropertyId,
                            slot.CanHaveOneUserPerDevice, slot.CustomName);
                    }
                }
                else
                {
                    // first, mark all multi users connected to multiple slots
                    HashSet<ObjectM> toDisconnect = new HashSet<ObjectM>();
                    foreach (ResourceSlot slot in OwnerUserSlots)
                    {
                        if (slot.MultiUsers != null && slot.MultiUsersCount > 1)
                        {
                            foreach (ObjectM usr in slot.MultiUsers.Skip(1))
                            {
                                toDisconnect.Add(usr);
                            }
                        }
                    }
                    // second, disconnect all marked users
                    foreach (ObjectM usr in toDisconnect.Where(u => u != null))
                    {
                        DisconnectUser(usr, false, false);
                    }
                    // third update all slots
                    List<ResourceSlot> newSlots = new List<ResourceSlot>(OwnerUserSlots.Count);
                    newSlots.AddRange(OwnerUserSlots.Select(slot => new ResourceSlot(slot.Owner, false,
                        slot.ConditionPropertyId, _canHaveOneUserPerDevice, slot.CustomName)));
                    for (int i = 0; i < OwnerUserSlots.Count; i++)
                    {
                        OwnerUserSlots[i] = newSlots[i];
                    }
                }
            }

            /// <summary>
            /// When the rule is switched on for a multi-user resource, any user in a slot whose
            /// logical device already appeared earlier in that slot is disconnected from all slots.
            /// E.g. with A and B of device 1 and C of device 2 in one slot, B is disconnected.
            /// Users without a device count as sharing the null device. Switching the rule off
            /// disconnects nobody.
            /// </summary>
            public void SetSlotCanHaveOneUserPerDevice(bool canHaveOneUserPerDevice)
            {
                if (_canHaveOneUserPerDevice == canHaveOneUserPerDevice)
                {
                    return;
                }
                _canHaveOneUserPerDevice = canHaveOneUserPerDevice;

                if (_canHaveOneUserPerDevice && IsMultiUser)
                {
                    // first, mark all multi users connected to multiple slots devices
                    HashSet<ObjectM> toDisconnect = new HashSet<ObjectM>();
                    foreach (ResourceSlot slot in OwnerUserSlots)
                    {
                        if (slot.MultiUsers != null && slot.MultiUsers.Any())
                        {
                            List<LogicalDeviceM> foundDevices = new List<LogicalDeviceM>();
                            foreach (ObjectM usr in slot.MultiUsers)
                            {
                                LogicalDeviceM usrDev = usr.GetFirstAncestorAs<LogicalDeviceM>(true);
                                if (foundDevices.Contains(usrDev))
                                {
                                    toDisconnect.Add(usr);
                                }
                                else
                                {
                                    foundDevices.Add(usrDev);
                                }
                            }
                        }
                    }
                    // second, disconnect all marked users
                    foreach (ObjectM usr in toDisconnect.Where(u => u != null))
                    {
                        DisconnectUser(usr, false, false);
                    }
                }
            }

            /// <summary>
            /// Names are matched to slots by absolute position across the whole resource, and slots
            /// beyond the given names get null; each change raises PropertyChanged on its slot
            /// without going through Undo.
            /// </summary>
            public void SetCustomSlotNames(ObjectM owner, IEnumerable<string> customSlotNames)
            {
                string[] customSlotNamesArr = customSlotNames != null ? customSlotNames.ToArray() : null;
                for (int i = 0; i < OwnerUserSlots.Count; i++)
                {
                    string customSlotName = customSlotNamesArr != null && i < customSlotNamesArr.Length ?
                        customSlotNamesArr[i] : null;
                    OwnerUserSlots[i].CustomName = customSlotName;
                }
            }


            /// <summary>
            /// Handles a changed condition value for the owner's slots with this id: each such slot
            /// raises its PropertyChanged. When a slot's value is now false, its users are
            /// disconnected from every slot of the resource without an event and collected in
            /// disconnectedUsers. Returns true when any slot matched, even if nobody was
            /// disconnected.
            /// </summary>
            public bool OnConditionPropertyValueChanged(ObjectM owner, string conditionPropertyId,
                IList<ObjectM> disconnectedUsers)
            {
                bool result = false;
                // ToList takes a snapshot of the matches, because DisconnectUser replaces slots in
                // the collection during the loop; the old slot objects still hold their users for
                // the inner loop.
                foreach (ResourceSlot slot in OwnerUserSlots.Where(s => (s.Owner == owner &&
                    s.ConditionPropertyId == conditionPropertyId)).ToList())
                {
                    result = true;
                    slot.OnConditionPropertyValueChanged();
                    if (!slot.ConditionPropertyValue)
                    {
                        IEnumerable<ObjectM> users = IsMultiUser ? slot.MultiUsers : new ObjectM[] { slot.SingleUser };
                        foreach (ObjectM u in users.Where(u => u != null))
                        {
                            if (DisconnectUser(u, false, false))
                            {
                                disconnectedUsers.Add(u);
                            }
                        }
                    }
                }
                return result;
            }

            /// <summary>
            /// The name is what appears wherever the resource is turned into text, such as debug
            /// views.
            /// </summary>
            public override string ToString()
            {
                return Name;
            }
            #endregion Internal Methods
        }
        #endregion Resource Class

        #region ResourceEventArgs class
        /// <summary>
        /// Carries the change kinds and resource names from OnChanged; both are stored as given.
        /// </summary>
        public class ResourceEventArgs : EventArgs
        {
            public IEnumerable<ResourceCheckerChangeType> ChangesTypes { get; private set; }
            public IEnumerable<string> ChangedResourcesNames { get; private set; }

            public ResourceEventArgs(IEnumerable<ResourceCheckerChangeType> changesTypes, IEnumerable<string> changedResourcesNames)
            {
                ChangesTypes = changesTypes;
                ChangedResourcesNames = changedResourcesNames;
            }

            public bool ContainsChange(ResourceCheckerChangeType changeType)
            {
                // A null change list means that no change kind matches.
                return ChangesTypes != null && ChangesTypes.Contains(changeType);
            }
        }
        #endregion ResourceEventArgs class
    }
}
