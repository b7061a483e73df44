/*
 * Orders a set of view-model objects so that each logical element comes after the elements that
 * provide the resources it needs. It does this by simulating the free slots of a device's resource
 * checker. The sort relies on two recursive, lazy walks over the element tree: one collects every
 * requirement of an element and its descendants, the other collects the resources they provide,
 * including the free input and output connectors of nested devices. A variant of the resource walk
 * also reports which model owns each resource. Each provided resource is kept only if
 * IsAvailableFor accepts either the device's or the element's instance logical type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalaSoft.MvvmLight.Command;
using SafePLC.MVVM.Model;
using System.Windows.Input;
using UserManagementAPI;
using Xceed.Wpf.Toolkit.PropertyGrid;
using Xceed.Wpf.Toolkit.PropertyGrid.Attributes;
using SafePLC.MVVM.Model.ResourceChecker;
using static SafePLC.MVVM.Model.ResourceChecker.ResourceCheckerM;

namespace SafePLC.MVVM.ViewModel.Document.Base
{
    /// <summary>
    /// Logical element ViewModel whith source in external libraries
    /// </summary>
    internal abstract partial class LogicalElementVM : ElementObjectVM, IPastableVM
    {
        /// <summary>
        /// Returns null when the device has no resource checker. Otherwise every input object
        /// appears exactly once in the result, placeable ones in dependency order and the rest at
        /// the end.
        /// </summary>
        public static IEnumerable<ObjectVM> SortObjectsByResourceDependencies(LogicalDeviceVM masterOrComplexDev, IEnumerable<ObjectVM> objects)
        {
            if(masterOrComplexDev.ResourceChecker == null)
            {
                return null;
            }

            // The pool starts as (name, type, free count) tuples taken from the checker. Tuples
            // are immutable, so every count change below replaces the list entry rather than
            // editing it.
            List<Tuple<string, string, int>> freeResourcesInfo = masterOrComplexDev.ResourceChecker.Resources.Select(res => 
            {
                return new Tuple<string, string, int>(res.Name, res.Type, res.GetNumberOfFreeSlots(null));
            }).ToList();

            List<ObjectVM> objectsToOrder = objects.ToList();
            List<ObjectVM> resultOrderedObjects = new List<ObjectVM>(objects.Count());

            bool continueWhile = false;
            // Each pass scans a copy of the remaining list, and passes repeat while the previous
            // one placed something. An element placed late in a pass can supply what an earlier,
            // skipped element needs. For example, if B needs 2 slots of a resource with 0 free and
            // A provides 2, pass one places only A and pass two places B.
            do
            {
                continueWhile = false;

                foreach (ObjectVM obj in objectsToOrder.ToList())
                {
                    LogicalElementVM el = obj as LogicalElementVM;
                    // Objects that are not logical elements need no resources, so they are placed
                    // at once and the pass restarts from the beginning.
                    if (el == null)
                    {
                        resultOrderedObjects.Add(obj);
                        objectsToOrder.Remove(obj);
                        continueWhile = true;
                        break;
                    }

                    string instanceLogicalType = null;
                    // For a LogicalItemVM, the requirement type is matched with
                    // ElementTypeForConnectors appended in braces, so type "A" with "B" is looked
                    // up as "A{B}". Other elements, or a null ElementTypeForConnectors, match the
                    // plain type.
                    if (el is LogicalItemVM)
                    {
                        instanceLogicalType = ((LogicalItemVM)el).ElementTypeForConnectors;
                    }
                    IEnumerable<LibraryRequirement> requirements = el.GetAllMyAndChildrenRequirements();

                    bool canBeCreated = true;
                    // Requirements that hit the same pool entry are summed here. Requirements of 3
                    // and 2 against 4 free slots fail at the second (3 + 2 > 4), even though each
                    // would fit alone.
                    Dictionary<Tuple<string, string, int>, int> requestedSlots = new Dictionary<Tuple<string, string, int>, int>();
                    foreach (LibraryRequirement requirement in requirements)
                    {
                        Tuple<string, string, int> freeRes = instanceLogicalType != null
                            ? freeResourcesInfo.FirstOrDefault(res => res.Item1 == requirement.ResourceName && res.Item2 == requirement.Type + "{" + instanceLogicalType + "}")
                            : freeResourcesInfo.FirstOrDefault(res => res.Item1 == requirement.ResourceName && res.Item2 == requirement.Type);
                        // A requirement whose name and type are absent from the pool makes the
                        // element unplaceable in this pass.
                        if (freeRes != null)
                        {
                            int alreadyRequested;
                            requestedSlots.TryGetValue(freeRes, out alreadyRequested);
                            int numFree = freeRes.Item3 - alreadyRequested;
                            if (requirement.Number <= numFree)
                            {
                                requestedSlots[freeRes] = alreadyRequested + requirement.Number;
                                continue;
                            }
                            else
                            {
                                canBeCreated = false;
                                break;
                            }
                        }
                        else
                        {
                            canBeCreated = false;
                            break;
                        }
                    }

                    if (canBeCreated)
                    {
                        // There is no break after placing, so the same pass goes on to later
                        // objects and they already see the updated pool.
                        resultOrderedObjects.Add(el);
                        objectsToOrder.Remove(el);
                        continueWhile = true;

                        using (IEnumerator<LibraryRequirement> enumerator = requirements.GetEnumerator())
                        {
                            while (enumerator.MoveNext())
                            {
                                LibraryRequirement requirement = enumerator.Current;

                                // First cannot fail here, because the same lookup succeeded during
                                // the check. Looking the entry up again for each requirement finds
                                // the tuple that the previous iteration replaced.
                                Tuple<String, string, int> freeRes = instanceLogicalType != null
                                    ? freeResourcesInfo.First(res => res.Item1 == requirement.ResourceName && res.Item2 == requirement.Type + "{" + instanceLogicalType + "}")
                                    : freeResourcesInfo.First(res => res.Item1 == requirement.ResourceName && res.Item2 == requirement.Type);

                                // Requirements are taken one at a time against the running count,
                                // e.g. two requirements of 3 and 2 on a resource with 5 free slots
                                // leave 0. The check above guards the sum of requirements, so the
                                // count does not become negative.
                                int newAmount = freeRes.Item3 - requirement.Number;
                                int index = freeResourcesInfo.IndexOf(freeRes);
                                freeResourcesInfo[index] = new Tuple<string, string, int>(freeRes.Item1, freeRes.Item2, newAmount);
                            }
                        }
                        // Resources provided by the placed element and its descendants, including
                        // free connectors of nested devices, are added to the pool. They are
                        // matched on name and plain type only, and unknown ones become new
                        // entries.
                        foreach (LibraryResource newResource in el.GetMyResourcesWithConnectors(masterOrComplexDev.ModelAsLogicalDeviceM, true))
                        {
                            Tuple<String, string, int> freeRes = freeResourcesInfo.FirstOrDefault(res => res.Item1 == newResource.Name && res.Item2 == newResource.Type);
                            if (freeRes != null)
                            {
                                int newAmount = freeRes.Item3 + newResource.Number;
                                int index = freeResourcesInfo.IndexOf(freeRes);
                                freeResourcesInfo[index] = new Tuple<string, string, int>(freeRes.Item1, freeRes.Item2, newAmount);
                            }
                            else
                            {
                                freeResourcesInfo.Add(new Tuple<string, string, int>(newResource.Name, newResource.Type, newResource.Number));
                            }
                        }
                    }
                }
            } while (continueWhile);

            // Objects that were never placed keep their relative input order at the end.
            resultOrderedObjects.AddRange(objectsToOrder);

            return resultOrderedObjects;
        }

        /// <summary>
        /// A requirement is a resource name which must be available in the device when creating a logical element.
        /// Normally a requirement is connected with a subelement that asks for these resources.
        /// If more than one subelement (i.e. one resource connector has been wired to more than one connection zone of other subelements),
        /// the number of required resources may be a multiple of the explicit number defined in the definition of the subelements.
        /// This method returns all requirements without any removal or elimination of duplicate resources
        /// </summary>
        /// <returns></returns>
        public IEnumerable<LibraryRequirement> GetAllMyAndChildrenRequirements()
        {
            // Walks the tree lazily and depth-first: own requirements first (skipped when null),
            // then each logical child's requirements recursively. Each enumeration re-walks the
            // current children, which is why the sort can enumerate the result twice.
            if (ModelAsLogicalElementM.Requirements != null)
            {
                foreach (LibraryRequirement requirement in ModelAsLogicalElementM.Requirements)
                {
                    yield return requirement;
                }
            }
            foreach (LogicalElementVM childElement in ChildrenVMReadOnly.OfType<LogicalElementVM>())
            {
                foreach (LibraryRequirement requirement in childElement.GetAllMyAndChildrenRequirements())
                {
                    yield return requirement;
                }
            }
        }

        /// <summary>
        /// Get all the resources of this element concatenated with all the device connectors defined by any child
        /// </summary>
        /// <returns></returns>
        public IEnumerable<Tuple<LibraryResource, ObjectM>> GetMyResourcesAndOwnerWithConnectors(LogicalDeviceM masterOrComplexDev, bool includeChildrenResources)
        {
            foreach (LibraryResource resource in ModelAsLogicalElementM.Resources)
            {
                // The device's instance logical type is used only when the resource sets
                // CheckAvailabilityOnDevice and a device is given. Otherwise this element's own
                // type is used.
                string logicalInstanceTypeForConditions = resource.CheckAvailabilityOnDevice && masterOrComplexDev != null
                    ? masterOrComplexDev.InstanceLogicalType
                    : InstanceLogicalType;

                if (resource.IsAvailableFor(logicalInstanceTypeForConditions))
                {
                    yield return new Tuple<LibraryResource, ObjectM>(resource, ModelAsLogicalElementM);
                }
            }

            if (includeChildrenResources)
            {
                // Child resources come from GetMyResourcesWithConnectors, so they include the
                // child's descendants and connector entries. Each one is attributed to the direct
                // child's model and filtered again against the direct child's type, even when it
                // comes from deeper in the tree.
                foreach (LogicalElementVM childElement in ChildrenVMReadOnly.OfType<LogicalElementVM>())
                {
                    foreach (LibraryResource resource in childElement.GetMyResourcesWithConnectors(masterOrComplexDev, includeChildrenResources))
                    {
                        string logicalInstanceTypeForConditions = resource.CheckAvailabilityOnDevice && masterOrComplexDev != null
                            ? masterOrComplexDev.InstanceLogicalType
                            : childElement.InstanceLogicalType;

                        if (resource.IsAvailableFor(logicalInstanceTypeForConditions))
                        {
                            yield return new Tuple<LibraryResource, ObjectM>(resource, childElement.Model);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Get all the resources of this element concatenated with all the device connectors defined by any child
        /// </summary>
        /// <param name="masterOrComplexDev"></param>
        /// <param name="includeChildrenResources"></param>
        /// <returns></returns>
        public IEnumerable<LibraryResource> GetMyResourcesWithConnectors(LogicalDeviceM masterOrComplexDev, bool includeChildrenResources)
        {
            IDictionary<string, int> virtualDeviceConsDict;
            IDictionary<string, int> virtualDeviceResDict;
            // A device exposes its free connectors as synthetic resources, one per dictionary key,
            // named InputDeviceConnectors or OutputDeviceConnectors with the dictionary value as
            // the count. These are yielded before its own resources.
            if (this is LogicalDeviceVM)
            {
                ((LogicalDeviceVM)this).GetFreeDevConnectorsDictionaries(false, out virtualDeviceConsDict, out virtualDeviceResDict);
                foreach (KeyValuePair<string, int> resource in virtualDeviceConsDict)
                {
                    yield return new LibraryResource("InputDeviceConnectors", resource.Key, resource.Value, null, null, null, false, false, false, false, false, null, false, false, false, false, false);
                }
                foreach (KeyValuePair<string, int> resource in virtualDeviceResDict)
                {
                    yield return new LibraryResource("OutputDeviceConnectors", resource.Key, resource.Value, null, null, null, false, false, false, false, false, null, false, false, false, false, false);
                }
            }

            foreach (LibraryResource resourceLoad in ModelAsLogicalElementM.Resources)
            {
                // masterOrComplexDev is dereferenced whenever a resource sets
                // CheckAvailabilityOnDevice, so callers must pass a device if any such resource is
                // present.
                string logicalInstanceTypeForConditions = resourceLoad.CheckAvailabilityOnDevice
                    ? masterOrComplexDev.InstanceLogicalType
                    : InstanceLogicalType;

                if (resourceLoad.IsAvailableFor(logicalInstanceTypeForConditions))
                {
                    yield return resourceLoad;
                }
            }

            if (includeChildrenResources)
            {
                foreach (LogicalElementVM childElement in ChildrenVMReadOnly.OfType<LogicalElementVM>())
                {
                    // The recursive call returns resources already filtered at the child's level,
                    // and this loop filters them again with the child's type. A resource from
                    // deeper descendants therefore has to pass IsAvailableFor at every
                    // intermediate level, unless it checks availability on the device.
                    foreach (LibraryResource resourceLoad in childElement.GetMyResourcesWithConnectors(masterOrComplexDev, includeChildrenResources))
                    {
                        string logicalInstanceTypeForConditions = resourceLoad.CheckAvailabilityOnDevice
                            ? masterOrComplexDev.InstanceLogicalType
                            : childElement.InstanceLogicalType;

                        if (resourceLoad.IsAvailableFor(logicalInstanceTypeForConditions))
                        {
                            yield return resourceLoad;
                        }
                    }
                }
            }
        }

    }
}
