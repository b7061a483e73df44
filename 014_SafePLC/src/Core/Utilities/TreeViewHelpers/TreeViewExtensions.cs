/*
 * Extension helpers that turn the selected view-model objects into the property tree view's data
 * and keep its sheets informed. Selected objects are first narrowed to property owners, either
 * themselves or their direct element children, filtered by exact type and by having supported,
 * visible, categorised properties. Those properties are then grouped into rows with one cell per
 * owner. Owner lifecycle changes are broadcast to every sheet linked to that owner. Descriptor
 * owners are assigned while properties are collected, so later grouping by owner depends on that
 * step.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Messaging;
using SafePLC.Core.Interfaces;
using SafePLC.MVVM.Messages;
using SafePLC.MVVM.Model;
using SafePLC.MVVM.Model.TreeViewScheme;
using SafePLC.MVVM.ViewModel;
using SafePLC.MVVM.ViewModel.Browser;
using SafePLC.MVVM.ViewModel.Document;
using SafePLC.MVVM.ViewModel.Document.Base;
using SafePLC.MVVM.ViewModel.TreeViewScheme;

namespace SafePLC.Core.Utilities.TreeViewHelpers {
  static class TreeViewExtensions {
    /// <summary>
    /// Property types left out of the tree view. Matching compares exact runtime types, so a
    /// subclass of a listed type is kept.
    /// </summary>
    static readonly List<Type> _unsupportedProperties = new List<Type>() {
      typeof(PropertyIcon),
      typeof(PropertyContent),
      typeof(PropertyDialog),
      typeof(PropertyTable),
      typeof(PropertyTableString),
      typeof(ElementData)
    };

    /// <summary>
    /// Element types that never own tree-view properties, again matched by exact runtime type
    /// rather than by inheritance.
    /// </summary>
    static readonly List<Type> _treeViewNotPropertyOwnerTypes = new List<Type>() {
      typeof(VisualConnectorVM),
      typeof(VisualTextItemVM),
      typeof(LogicalTerminalInVM),
      typeof(LogicalTerminalOutVM),
      typeof(VisualTerminalInVM),
      typeof(VisualTerminalOutVM)
    };

    /// <summary>
    /// Builds one row per distinct property, with a cell for each remaining element source object,
    /// and puts the group named IDS_Name first. Example: sources A and B with properties A.Speed
    /// and B.Name gives B no non-name property, so B is dropped; the single Speed group then gets
    /// one cell for A.
    /// </summary>
    public static IEnumerable<ITreeViewPropertyGroup>
      ToTreeViewPropertyGroups(this IList<ITreeViewBaseProperty> properties, IEnumerable<ObjectVM> sourceObjects) {
      // Each source is checked on a thread-pool task, and WaitAll blocks until every check has
      // finished before any result is read.
      var emptyPropertyTasks = new List<Task<ObjectVM>>();
      foreach(var sourceObject in sourceObjects) {
        emptyPropertyTasks.Add(Task.Run(() => WithEmptyPropertiesOrDefault(properties, sourceObject)));
      }

      var emptyPropertyTasksArray = emptyPropertyTasks.ToArray();
      Task.WaitAll(emptyPropertyTasksArray);

      // A non-null result marks a source that owns no property other than a name property; those
      // sources get no column.
      var emptyPropertyObjects = emptyPropertyTasks.Select(d => d.Result).Where(d => d != null);
      var treeViewPropertyGroups = new List<ITreeViewPropertyGroup>();
      var sourceObjectsToList = emptyPropertyObjects.Any()
        ? sourceObjects.Where(f => emptyPropertyObjects.All(d => d != f))
        : sourceObjects;

      // If every source was dropped, an empty list is returned rather than rows made only of
      // placeholders.
      if (!sourceObjectsToList.Any()) {
        return treeViewPropertyGroups;
      }

      // Only visible properties are grouped, and the comparer decides which properties from
      // different owners share one row.
      foreach (var group in properties
        .Where(a => a.Visible())
        .ToList()
        .GroupBy(o => o, new PropertyEqualityComparer())) {
        var properties2 = new List<ITreeViewBaseProperty>();
        var propertiesWithCategoryIdentifier = from f in @group select f;
        if (propertiesWithCategoryIdentifier.Any()) {
          // The first property's category is reused for any placeholder cells in this row.
          var propertyGridCategory = propertiesWithCategoryIdentifier.First().PropertyGridCategory;

          foreach (var objectVm in sourceObjectsToList)
            if (objectVm is ElementObjectVM) {
              var elementObjectVM = objectVm as ElementObjectVM;
              // Each row holds at most one cell per owner, and SingleOrDefault throws if two
              // properties in the group share an owner Id. An owner lacking this property gets a
              // PropertyEmpty cell, so every row has the same columns in source order.
              var property = propertiesWithCategoryIdentifier.SingleOrDefault(f => f.Owner.Id == elementObjectVM.Id) ??
                             new PropertyEmpty(elementObjectVM, propertyGridCategory);
              properties2.Add(property);
            }

          treeViewPropertyGroups.Add(new TreeViewPropertyGroup(group.Key.DisplayName, properties2));
        }
      }

      // SingleOrDefault throws if more than one group carries this name.
      var nameProperty =
        treeViewPropertyGroups.SingleOrDefault(f => f.Name == "IDS_Name");
      if (nameProperty != null) {
        treeViewPropertyGroups.Remove(nameProperty);
        treeViewPropertyGroups.Insert(0, nameProperty);
      }

      return
        treeViewPropertyGroups;
    }

    /// <summary>
    /// Returns null when some property other than a PropertyName is owned by vm. Otherwise it
    /// returns vm, meaning vm has nothing to show beyond its name.
    /// </summary>
    static ObjectVM WithEmptyPropertiesOrDefault(IList<ITreeViewBaseProperty> properties, ObjectVM vm) {
      return !properties
          .Where(d => !(d is PropertyName))
          .All(f => f.Owner != vm)
        ? null
        : vm;
    }

    /// <summary>
    /// Objects with children contribute only their direct ElementObjectVM children and not
    /// themselves. Plain elements are added as they are, and any other object is ignored.
    /// </summary>
    public static IEnumerable<ElementObjectVM> ToElementObjectVMChildren(this IEnumerable<ObjectVM> objectVMs) {
      var children = new List<ElementObjectVM>();
      foreach (var objectVm in objectVMs) {
        if (objectVm is IHasChildren parent)
          children.AddRange(
            parent.ChildrenVM.OfType<ElementObjectVM>());
        else if (objectVm is ElementObjectVM elementObjectVM) children.Add(elementObjectVM);
      }

      return children;
    }

    /// <summary>
    /// Maps a visual item to its logical element, and returns any other object unchanged.
    /// </summary>
    public static ObjectVM ToLogical(this ObjectVM objectVM) {
      return objectVM is VisualItemVM ? (objectVM as VisualItemVM).LogicalElementVM : objectVM;
    }

    /// <summary>
    /// Both checks must pass, so an allowed type with no supported, visible, categorised property
    /// is not an owner.
    /// </summary>
    public static bool IsTreeViewPropertyOwner(this ElementObjectVM elementObjectVM) {
      return elementObjectVM.IsTreeViewPropertyOwnerType() && elementObjectVM.HasProperties();
    }

    /// <summary>
    /// The underlying collection also assigns this element as the owner of each descriptor's
    /// property.
    /// </summary>
    public static bool HasProperties(this ElementObjectVM elementObjectVM) {
      return GetProperties(new List<ElementObjectVM> {elementObjectVM}).Any();
    }

    public static bool IsTreeViewPropertyOwnerType(this ElementObjectVM elementObjectVM) {
      return !_treeViewNotPropertyOwnerTypes.Any(t => t == elementObjectVM.GetType());
    }

    /// <summary>
    /// Writes only to a key already present in the owner's element data and returns false
    /// otherwise. No new key is ever added, and a non-element owner is always rejected.
    /// </summary>
    public static bool SetPropertyValue(this ITreeViewBaseProperty treeViewBaseProperty, object value) {
      ElementObjectVM elementObjectVM = treeViewBaseProperty.Owner as ElementObjectVM;
      if (elementObjectVM != null && elementObjectVM.ModelAsElementObjectM.ElementData.Properties.ContainsKey(treeViewBaseProperty.Id))
      {
        elementObjectVM[treeViewBaseProperty.Id] = value;
        return true;
      }

      return false;
    }

    /// <summary>
    /// Checks run in this order and stop at the first match. A sheet whose owner is not a logical
    /// device falls through to the remaining checks, and an unmatched object yields null.
    /// </summary>
    public static LogicalDeviceVM GetParentLogicalDevice(this object objectVM) {
      if (objectVM is LogicalDeviceVM deviceVM)
        return deviceVM;
      if (objectVM is SimpleBrowserFolderVM vm)
        return vm.ParentDeviceVM;

      if (objectVM is SheetVM sheetVM) {
        if (sheetVM.Owner is LogicalDeviceVM logicalDeviceVM)
          return logicalDeviceVM;
      }

      if (objectVM is VisualItemVM visualItemVM)
        return visualItemVM.LogicalElementVM.ParentDeviceVM;
      if (objectVM is LogicalItemVM itemVM)
        return itemVM.ParentDeviceVM;
      return null;
    }

    public static IEnumerable<ITreeViewBaseProperty> GetProperties(
      this IEnumerable<ElementObjectVM> elementObjectVMs) {
      var properties = new List<ITreeViewBaseProperty>();
      foreach (var elementObjectVM in elementObjectVMs) properties.AddRange(GetProperties(elementObjectVM));
      return properties;
    }

    /// <summary>
    /// For logical items, devices and networks that have visual representations, the descriptors
    /// come from the first visual item instead of the element itself. In every case only
    /// descriptors with a category are kept, and a null descriptor list becomes an empty sequence.
    /// </summary>
    public static IEnumerable<DynamicPropertyDescriptor> GetDynamicPropertyDescriptors(
      this ElementObjectVM elementObjectVM) {
      switch (elementObjectVM) {
        case LogicalItemVM itemVM:
        {
          if (itemVM.VisualItemsVM.Any()) return itemVM.VisualItemsVM.ElementAt(0).GetPropertyGridProperties().OfType<DynamicPropertyDescriptor>().Where(d => d.PropertyGridCategory != null);
          break;
        }
        case LogicalDeviceVM deviceVM:
        {
          if (deviceVM.VisualItemsVM.Any()) return deviceVM.VisualItemsVM.ElementAt(0).GetPropertyGridProperties().OfType<DynamicPropertyDescriptor>().Where(d => d.PropertyGridCategory != null);
          break;
        }
        case NetworkVM networkVM:
        {
          if (networkVM.VisualItemsVM.Any()) return networkVM.VisualItemsVM.ElementAt(0).GetPropertyGridProperties().OfType<DynamicPropertyDescriptor>().Where(d => d.PropertyGridCategory != null);
          break;
        }
      }
       
      return elementObjectVM.GetPropertyGridProperties()
        ?.OfType<DynamicPropertyDescriptor>()
        .Where(d => d.PropertyGridCategory != null) ?? Enumerable.Empty<DynamicPropertyDescriptor>();
    }

    public static IEnumerable<ITreeViewBaseProperty> RemoveUnsupportedProperties(
      this IEnumerable<ITreeViewBaseProperty> treeViewBaseProperties) {
      return
        treeViewBaseProperties.Where(p => _unsupportedProperties.All(d => d != p.GetType()));
    }

    public static IEnumerable<ITreeViewBaseProperty> RemoveInvisibleProperties(
      this IEnumerable<ITreeViewBaseProperty> treeViewBaseProperties) {
      return
        treeViewBaseProperties.Where(p => p.Visible());
    }

    /// <summary>
    /// ThisObjects and MasterDeviceAllChildrenProperties filter the selection in the same way.
    /// ThisObjectsChildren first expands containers into their direct children, and an unknown
    /// strategy returns an empty list.
    /// </summary>
    public static IEnumerable<ElementObjectVM> GetPropertiesOwners(this IEnumerable<ObjectVM> selectedSourceObjectVMs, TreeViewBrowserSelectionStrategy treeViewBrowserSelectionStrategy) {
      switch (treeViewBrowserSelectionStrategy) {
        case TreeViewBrowserSelectionStrategy.ThisObjects:
          return selectedSourceObjectVMs.OfType<ElementObjectVM>().Where(f => f.IsTreeViewPropertyOwner());
        case TreeViewBrowserSelectionStrategy.ThisObjectsChildren:
          return selectedSourceObjectVMs.ToElementObjectVMChildren().Where(f => f.IsTreeViewPropertyOwner());
        case TreeViewBrowserSelectionStrategy.MasterDeviceAllChildrenProperties:
          return selectedSourceObjectVMs.OfType<ElementObjectVM>().Where(f => f.IsTreeViewPropertyOwner());
        default:
          return new List<ElementObjectVM>();
      }
    }

    /// <summary>
    /// The null message is sent before the owner's message, so the grid is cleared and then shown
    /// this owner again.
    /// </summary>
    public static void UpdatePropertyGrid(this ITreeViewBaseProperty treeViewBaseProperty){
      ElementObjectVM source = treeViewBaseProperty.Owner as ElementObjectVM;
      if (source != null){
        Messenger.Default.Send(new ShowInPropertyGridMessage((ElementObjectVM)null){Identifier = "showComponentInPropertyGrid"});
        Messenger.Default.Send(new ShowInPropertyGridMessage(source){Identifier = "showComponentInPropertyGrid"});
      }
    }

    public static void
      NotifyTreeViewSheetsPropertyOwnerChildAttached(this ITreeViewPropertyHolder propertyOwner,
        ObjectVM attachedChild) {
      // Sheets are copied before iterating, so a handler that links or unlinks sheets does not
      // break the loop. The same pattern is used in each notifier below.
      var treeViewSheets = new List<ITreeViewSheet>(propertyOwner.LinkedTreeViewSheets);
      foreach (var treeViewSheet in treeViewSheets) {
        treeViewSheet.OnPropertyOwnerChildAttached(propertyOwner, attachedChild);
      }
    }

    public static void
      NotifyTreeViewSheetsPropertyOwnerChildDetached(this ITreeViewPropertyHolder propertyOwner,
        ObjectVM detachedChild) {
      var treeViewSheets = new List<ITreeViewSheet>(propertyOwner.LinkedTreeViewSheets);
      foreach (var treeViewSheet in treeViewSheets) {
        treeViewSheet.OnPropertyOwnerChildDetached(propertyOwner, detachedChild);
      }
    }

    public static void
      NotifyTreeViewSheetsPropertyOwnerAttachedToParent(this ITreeViewPropertyHolder propertyOwner) {
      var treeViewSheets = new List<ITreeViewSheet>(propertyOwner.LinkedTreeViewSheets);
      foreach (var treeViewSheet in treeViewSheets) {
        treeViewSheet.OnPropertyOwnerAttachedToParent(propertyOwner);
      }
    }

    public static void
      NotifyTreeViewSheetsPropertyOwnerDetached(this ITreeViewPropertyHolder propertyOwner,
        ObjectVM oldParent) {
      var treeViewSheets = new List<ITreeViewSheet>(propertyOwner.LinkedTreeViewSheets);
      foreach (var treeViewSheet in treeViewSheets) {
        treeViewSheet.OnPropertyOwnerDetached(propertyOwner, oldParent);
      }
    }

    public static void
      NotifyTreeViewSheetsPropertyOwnerDeleted(this ITreeViewPropertyHolder propertyOwner) {
      var treeViewSheets = new List<ITreeViewSheet>(propertyOwner.LinkedTreeViewSheets);
      foreach (var treeViewSheet in treeViewSheets) {
        treeViewSheet.OnPropertyOwnerDeleted(propertyOwner);
      }
    }

    public static void NotifyTreeViewSheetsPropertyParametersUpdated(
      this ITreeViewPropertyHolder propertyOwner) {
      var treeViewSheets = new List<ITreeViewSheet>(propertyOwner.LinkedTreeViewSheets);
      foreach (var treeViewSheet in treeViewSheets) {
        treeViewSheet.OnPropertyOwnerParametersUpdated();
      }
    }

    /// <summary>
    /// Reorders groups to follow the owners list. A group whose owner is absent from the list is
    /// dropped.
    /// </summary>
    public static IEnumerable<ITreeViewHierarchyPropertyGroup> OrderByOwners(
      this IEnumerable<ITreeViewHierarchyPropertyGroup> groups, IList<ElementObjectVM> owners) {
      return OrderBySequence<ITreeViewHierarchyPropertyGroup, IIdentifiable>(groups, owners, d => d.Owner);
    }

    /// <summary>
    /// Lazily yields source items in the order of order. Example: source keyed {B, A} with order
    /// [A, C, B] yields A then B, skipping C. ToDictionary throws if two source items share a key.
    /// </summary>
    static IEnumerable<T> OrderBySequence<T, TId>(this IEnumerable<T> source, IEnumerable<TId> order, Func<T, TId> selectorById) {
      var lookup = source.ToDictionary(selectorById, t=> t);
      foreach (var id in order) {
        if (lookup.ContainsKey(id))
          yield return lookup[id];
      }
    }

    /// <summary>
    /// The query is deferred, so each enumeration, including the loop below and the returned
    /// sequence, calls GetPropertyGridProperties again.
    /// </summary>
    static IEnumerable<ITreeViewBaseProperty> GetProperties(this ElementObjectVM obj) {
      var dynamicProperties =
        obj.GetPropertyGridProperties()
          .OfType<DynamicPropertyDescriptor>()
          .Where(d => d.PropertyGridCategory != null).Select(d => d.TreeViewBaseProperty);

      // Stamps obj as the owner, which ToTreeViewPropertyGroups later uses to match cells and
      // detect sources without properties.
      foreach (var treeViewBaseProperty in dynamicProperties)
        treeViewBaseProperty.Owner = obj;
      return dynamicProperties.RemoveUnsupportedProperties().RemoveInvisibleProperties();
    }

    /// <summary>
    /// Hashing by Id alone means properties that IsEqual treats as equal must share an Id to land
    /// in the same group.
    /// </summary>
    class PropertyEqualityComparer : IEqualityComparer<ITreeViewBaseProperty> {
      public bool Equals(ITreeViewBaseProperty x, ITreeViewBaseProperty y) {
        return x.IsEqual(y);
      }

      public int GetHashCode(ITreeViewBaseProperty property) {
        return property.Id.GetHashCode();
      }
    }
  }
}
