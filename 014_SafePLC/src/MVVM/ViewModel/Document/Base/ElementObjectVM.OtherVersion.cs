/*
 * Implements the abstract view-model base for library-defined elements, whose values live in the
 * model's element data and are reached by name through a string indexer. The indexer also serves
 * dynamic member binding and the property grid. A set adapts the value, raises the changing event
 * and writes the model. It then runs the property evaluator and pushes the change to dependents
 * kept in a per-source notification table. Tree updates run in a fixed order: register
 * dependences, evaluate, optionally fix array child numbers, then apply child-category overrides.
 * Path strings such as "Parent." or "Children[...]" locate elements across the tree. Exported
 * property references, validation text and version migration build on the same lookups.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Collections.ObjectModel;
using SafePLC.MVVM.Model.Document;
using SafePLC.MVVM.ViewModel.Core;
using SafePLC.Core;
using System.Windows;
using SafePLC.Core.Utilities;
using System.Windows.Input;
using SafePLC.Core.Commands;
using SafePLC.MVVM.ViewModel.ToolBox;
using SafePLC.MVVM.ViewModel.PropertyGrid;
using System.ComponentModel;
using SafePLC.MVVM.ViewModel.Library;
using System.Text.RegularExpressions;
using SafePLC.MVVM.Model.Library.ClientData;
using SafePLC.Core.BehaviorEngine;
using SafePLC.MVVM.Model.Document.Properties;
using Xceed.Wpf.Toolkit.PropertyGrid;
using SafePLC.Core.Exceptions;
using SafePLC.Core.Services;
using Microsoft.Win32;
using SafePLC.MVVM.Model.Document.Network;
using SafePLC.MVVM.ViewModel.Document.Network;
using SafePLC.MVVM.ViewModel.Document.Properties;
using System.Windows.Forms;
using SafePLC.MVVM.Model.Library;
using SafePLC.Core.UndoFw;
using System.Xml.Linq;
using System.Dynamic;
using System.Reflection;
using System.Runtime.CompilerServices;
using SafePLC.MVVM.Model;

namespace SafePLC.MVVM.ViewModel.Document.Base
{
    /// <summary>
    /// Subclasses customise behaviour through the virtual hooks: logical dynamic properties,
    /// special property paths, property owner lookup, grid refresh and the compilation-dirty flag.
    /// </summary>
    abstract class ElementObjectVM : ObjectVM, IPropertyGridItemWrapper, IPropertyGridItem
    {

        #region Members
        /// <summary>
        /// Keyed by property reference name. It stays null until the first AddPropertyReference
        /// call, and it is replaced only through the PropertyReferencesVM setter so that undo
        /// records the change.
        /// </summary>
        UndoObservableDictionary<string, PropertyReferenceVM> _propertyReferencesVM;
        /// <summary>
        /// Maps a source property id, or a static CLR property name, to the elements that depend on
        /// it. Dead owners are pruned whenever the list is walked, and a key is removed as soon as
        /// its list becomes empty.
        /// </summary>
        UndoObservableDictionary<string, UndoObservableCollection<PropertyNotificationVM>> _propertyNofitications = new UndoObservableDictionary<string, UndoObservableCollection<PropertyNotificationVM>>();
        /// <summary>
        /// Static and shared by every instance. It is true while the value-adaptation warning box
        /// is open, so any set reached during that time does not open a second box.
        /// </summary>
        public static bool _dialogIsAlreadyShowed = false;
        #endregion

        #region Constructors/Destructors
        public ElementObjectVM(ElementObjectM model, Dictionary<ICloneableObj, IObjectVM> modelToViewModelMap, bool isPreview)
            : base(model, modelToViewModelMap, isPreview)
        {
            if (modelToViewModelMap == null)
            {
                modelToViewModelMap = new Dictionary<ICloneableObj, IObjectVM>();
                modelToViewModelMap.Add(model, this);
            }
            // Registers the notifications each library property declares for this instance, so
            // dependents are wired before any value is set.
            UpdatePropertyDependences();
        }
        #endregion

        #region Public API
        /// <summary>
        /// A getter that returns null means no reference was ever added.
        /// </summary>
        UndoObservableDictionary<string, PropertyReferenceVM> PropertyReferencesVM
        {
            get
            {
                return _propertyReferencesVM;
            }

            set
            {
                if (_propertyReferencesVM == value)
                    return;
                // Called before the assignment so undo can capture both the old and the new
                // dictionary.
                Undo.OnChangingField(this, "_propertyReferencesVM", this._propertyReferencesVM, value);
                this._propertyReferencesVM = value;
            }
        }
        /// <summary>
        /// The key is resolved in this order: suffix stripping, property reference, element data
        /// property, the subclass logical-property hook, and finally a public CLR property found by
        /// reflection. For example, a key carrying the unit suffix on a data property "X" is
        /// reduced to "X" and returns PropertyGridValue instead of Value.
        /// </summary>
        [IndexerName("DynamicInstanceProperty")]
        public virtual object this[string key]
        {
            get
            {
                // If the key ends with "ValueValidation" or "Tooltip" then removes the ending.
                bool withValueValidation = ElementObjectM.CheckForValueValidationAndRemoveItFromKey(ref key);
                // Each strip call runs in turn, so one key can carry several suffixes. The flags
                // only choose which representation is returned.
                bool withTooltip = ElementObjectM.CheckForTooltipAndRemoveItFromKey(ref key);
                bool withUnit = ElementObjectM.CheckForUnitAndRemoveUnitFromKey(ref key);
                bool withValues = ElementObjectM.CheckForValuesAndRemoveItFromKey(ref key);
                // Check for property references.
                if (PropertyReferenceVM.IsPropertyReferenceName(key))
                {
                    var propertyReference = GetPropertyReference(key);
                    // An invalid reference yields null here and does not fall through to the other
                    // lookups.
                    if (propertyReference != null && propertyReference.IsValid())
                        return propertyReference.GetValue(withUnit, withValueValidation, withTooltip);
                    return null;
                }

                // Get the property with the specified key.
                var property = ModelAsElementObjectM.ElementData.Property(key);
                object val = null;
                // The subclass hook is consulted only when the element data has no property with
                // this key.
                if (property == null && GetLogicalDynamicProperty(key, withUnit, withValueValidation, withTooltip, ref val))
                {
                    return val;
                }
                if (property != null)
                {
                    // Precedence when several suffixes were present: unit first, then value
                    // validation, then tooltip, then the enum value list.
                    if (withUnit)
                        return property.PropertyGridValue;
                    if (withValueValidation)
                        return property.ValueValidation();
                    if (withTooltip)
                        return property.Tooltip();
                    // The values request is honoured only for enum properties. Any other type
                    // falls through to the plain Value.
                    if (withValues && property is PropertyEnum)
                        return (property as PropertyEnum).GetAllListedLocalizedValues().Values;
                    return property.Value;
                }

                // The property doesn't exists, check for a normal property.
                PropertyInfo propertyInfo = GetType().GetProperty(key);
                // An unknown key yields null rather than an exception, and TryGetMember relies on
                // this.
                if (propertyInfo == null)
                    return null;
                return propertyInfo.GetValue(this, null);
            }
            // The setter path is: reference, data property (adapt, compare, raise changing,
            // compare again, write, evaluate, notify), else logical hook, else reflection.
            set
            {
                // If the key ends with "Unit" then removes the ending because the unit is a readonly property.
                ElementObjectM.CheckForUnitAndRemoveUnitFromKey(ref key);

                // Check if the key represents a property reference.
                if(PropertyReferenceVM.IsPropertyReferenceName(key))
                {
                    var propertyReference = GetPropertyReference(key);
                    // When the reference is missing or invalid, the reference name itself
                    // continues into the normal lookup below.
                    if (propertyReference != null && propertyReference.IsValid())
                    {
                        propertyReference.SetValue(value);
                        UpdateMyPropertyGrid();
                        return;
                    }
                }

                // Gets the property with the specified key.
                var prop = ModelAsElementObjectM.ElementData.Property(key);
                // If the property exists it changes it value, otherwise trys to navigate the properties with reflection.
                if (prop == null)
                {
                    // Keys that are neither logical nor CLR properties are ignored silently.
                    if (ChangeLogicalDynamicProperty(key, value))
                        return;
                    else
                    {
                        PropertyInfo property = GetType().GetProperty(key);
                        if (property == null)
                            return;
                        property.SetValue(this, value, null);
                        return;
                    }
                }

                // Adapt the value with the user function.
                string validationError = prop.ValueAdaptationFunction(ref value, this);
                // The static flag keeps the warning from being shown again while the box is open.
                if (!string.IsNullOrEmpty(validationError) && !_dialogIsAlreadyShowed)
                {
                    _dialogIsAlreadyShowed = true;
                    SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox(validationError, "IDS_Warning", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    _dialogIsAlreadyShowed = false;
                }

                // If the value is already set, do nothing.
                if (prop.IsEqualValue(value))
                {
                    if (prop.IsUsedDefaultValue())
                        prop.Value = value;
                    return;
                }

                // The changing event passes the current model value and the candidate by ref, so
                // handlers such as OnPropertyChanging below can replace the value.
                RaisePropertyChanging(key, this.ModelAsElementObjectM[key], ref value);
                
                // Check again because the value may have been changed.
                if (prop.IsEqualValue(value))
                {
                    if (prop.IsUsedDefaultValue())
                        prop.Value = value;
                    UpdateMyPropertyGrid();
                    return;
                }

                // Change the value.
                prop.Value = value;

                // Launch the dependence chains to recalculate all dependences.
                PropertyEvaluator.Current.AddPropertyToEvaluate(this, key);
                // Queues this property and evaluates it at once. FlagChanged is read afterwards to
                // decide whether the grid needs rebuilding.
                PropertyEvaluator.Current.Evaluate(this, key);

                // Properties flagged NeverLoseFocus never trigger the grid rebuild here, even when
                // flags changed.
                if (!prop.LibraryProperty.IsFlag(LibraryBaseProperty.PropertyFlags.NeverLoseFocus) && PropertyEvaluator.Current.FlagChanged)
                    UpdateMyPropertyGrid();

                // Propagates the new value to registered dependents and raises the change events
                // for the suffixed names.
                NotifyNewPropertyValue(prop);

                // UpdateLocalProperties reruns the full dependence, evaluation and override pass
                // over this subtree.
                if (prop.LibraryProperty.IsFlag(LibraryBaseProperty.PropertyFlags.UpdateLocalPropertiesOnChange))
                    UpdateLocalProperties();

                // Refreshes the grid of the whole root document, not only this element's grid.
                if (prop.LibraryProperty.IsFlag(LibraryBaseProperty.PropertyFlags.UpdatePropertyGridOnChange))
                {
                    var documentVM = RootDocument;
                    if (documentVM != null)
                    {
                        documentVM.UpdatePropertyGrid();
                    }
                }
            }
        }

        /// <summary>
        /// Dynamic member reads go through the indexer and always report success, so an unknown
        /// member yields null instead of a binder error.
        /// </summary>
        public override bool TryGetMember(GetMemberBinder binder, out object result)
        {
            result = this[binder.Name];
            return true;
        }

        /// <summary>
        /// Dynamic member writes also always succeed, and unknown names are dropped by the indexer
        /// setter.
        /// </summary>
        public override bool TrySetMember(SetMemberBinder binder, object value)
        {
            this[binder.Name] = value;
            return true;
        }

        /// <summary>
        /// Leaves value untouched and returns false when IsPropertyExist rejects the name.
        /// </summary>
        public bool GetPropertyValue(string property, ref object value)
        {
            if (IsPropertyExist(property))
            {
                value = this[property];
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// A direct cast, so a model that is not an ElementObjectM throws InvalidCastException.
        /// </summary>
        public ElementObjectM ModelAsElementObjectM
        {
            get
            {
                return (ElementObjectM)Model;
            }
        }
        /// <summary>
        /// Null when the model has no element data.
        /// </summary>
        public string LibraryId
        {
            get
            {
                if (ModelAsElementObjectM.ElementData == null)
                    return null;

                return ModelAsElementObjectM.ElementData.LibraryObjectId;
            }
        }

        /// <summary>
        /// Null when the model has no library definition.
        /// </summary>
        public override string HelpKeyword
        {
            get
            {
                var definition = ModelAsElementObjectM.GetDefinition();
                if (definition == null)
                    return null;
                
                return definition.HelpKeyword;
            }
        }

        public override string LibraryIdForBrowser
        {
            get
            {
                return LibraryId;
            }
        }

        /// <summary>
        /// Subclasses return false so that their notification collections are created without
        /// marking compilation dirty (see AddPropertyNotification).
        /// </summary>
        protected virtual bool MakeCompilationDirty
        {
            get
            {
                return true;
            }
        }
        #region Load/Save
        /// <summary>
        /// Dependences are registered before evaluation so results reach their dependents.
        /// Overrides run last, once the source values exist.
        /// </summary>
        public override void OnLoaded()
        {
            UpdatePropertyDependences();
            EvaluateProperties();
            UpdatePropertyOverrides();

            base.OnLoaded();
        }

        #endregion

        #region Properties
        /// <summary>
        /// Walks the dependents registered for prop.Id. Dead owners are collected for removal,
        /// override dependents receive the value directly, and the rest are queued, after which one
        /// evaluator run from the first entry processes the queue. Change events are then raised
        /// unless the document is opening. The exception is a document that needs encoder-children
        /// handling, which gets them even while opening.
        /// </summary>
        public virtual void NotifyNewPropertyValue(BaseProperty prop)
        {
            UndoObservableCollection<PropertyNotificationVM> notifications;
            if (_propertyNofitications.TryGetValue(prop.Id, out notifications))
            {
                // Removal is deferred until after the loop because the collection cannot be
                // modified while it is being enumerated.
                List<PropertyNotificationVM> removedList = new List<PropertyNotificationVM>();
                foreach (var notification in notifications)
                {
                    if (!notification.OwnerObjectVM.IsAlive)
                    {
                        removedList.Add(notification);
                        continue;
                    }

                    if (notification.OverridePropertyDependence)
                        notification.OverrideProperty(prop);
                    else
                        PropertyEvaluator.Current.AddPropertyToEvaluate(notification.OwnerObjectVM, notification.NameOfPropertyToNotify);
                }

                foreach (var removed in removedList)
                    notifications.Remove(removed);

                // Dropping the empty key keeps the table free of entries that have no dependents.
                if (notifications.Count() == 0)
                    _propertyNofitications.Remove(prop.Id);

                PropertyEvaluator.Current.EvaluateRunFromFirst();
                if (!prop.LibraryProperty.IsFlag(LibraryBaseProperty.PropertyFlags.NeverLoseFocus) && PropertyEvaluator.Current.FlagChanged)
                    UpdateMyPropertyGrid();
            }
            // During opening this check runs once per document, guarded by EncoderChecked, and
            // only for visual items with a logical element. A positive result switches the
            // document into raising change events while it opens.
            if (DocumentVM.IsOpening && !DocumentVM.HasEncodersChildrenRequirements && !DocumentVM.EncoderChecked && this is VisualItemVM && ((VisualItemVM)this).LogicalElementVM != null)
            {
                if (((VisualItemVM)this).LogicalElementVM.RootAsMasterDevice.HasEncodersChildrenRequirements())
                    DocumentVM.HasEncodersChildrenRequirements = true;
                DocumentVM.EncoderChecked = true;
            }
            // PropertyEvaluator.CallRaisePropertyChanged acts as a gate; while it is false,
            // nothing is raised here.
            if ((PropertyEvaluator.Current.CallRaisePropertyChanged && !DocumentVM.IsOpening) || DocumentVM.HasEncodersChildrenRequirements)
            {
                // Every suffixed alias is raised as well, so bindings to the unit, validation or
                // tooltip forms of the name refresh too.
                RaisePropertyChanged(prop.Id);
                if (prop.HasUnit)
                    RaisePropertyChanged(prop.IdWithUnit);
                if (prop.ValueValidationCache.HasValue)
                    RaisePropertyChanged(prop.IdWithValueValidation);
                RaisePropertyChanged(prop.IdWithTooltip);
            }
        }

        /// <summary>
        /// Adds the Name notification so dependents bound to the element name re-evaluate when
        /// names are re-raised.
        /// </summary>
        public override void RaiseAllNamesProperties()
        {
            base.RaiseAllNamesProperties();

            NotifyNewStaticPropertyValue("Name");
        }

        /// <summary>
        /// Works like NotifyNewPropertyValue, but for a CLR property read by reflection. Override
        /// dependents are skipped when the type has no property with that name, and NeverLoseFocus
        /// is not checked before the grid refresh.
        /// </summary>
        public virtual void NotifyNewStaticPropertyValue(string name)
        {
            UndoObservableCollection<PropertyNotificationVM> notifications;
            if (_propertyNofitications.TryGetValue(name, out notifications))
            {
                List<PropertyNotificationVM> removedList = new List<PropertyNotificationVM>();
                foreach (var notification in notifications)
                {
                    if (!notification.OwnerObjectVM.IsAlive)
                    {
                        removedList.Add(notification);
                        continue;
                    }

                    // The inner else pairs with the reflection check, while the outer else pairs
                    // with OverridePropertyDependence. Non-override dependents are always queued.
                    if (notification.OverridePropertyDependence)
                        if (GetType().GetProperty(name) != null)
                            notification.OverridePropertyWithValue(GetType().GetProperty(name).GetValue(this, null));
                        else
                            continue;
                    else
                        PropertyEvaluator.Current.AddPropertyToEvaluate(notification.OwnerObjectVM, notification.NameOfPropertyToNotify);
                }

                foreach (var removed in removedList)
                    notifications.Remove(removed);

                if (notifications.Count() == 0)
                    _propertyNofitications.Remove(name);

                PropertyEvaluator.Current.EvaluateRunFromFirst();
                if (PropertyEvaluator.Current.FlagChanged)
                    UpdateMyPropertyGrid();
            }
        }

        /// <summary>
        /// Uses the shared command instance, so Instance and PropertyName must be set immediately
        /// before Execute. Re-evaluation and notification follow, because the command changes the
        /// value outside the indexer setter.
        /// </summary>
        public void ResetPropertyToDefaultValue(BaseProperty prop)
        {
            ((ResetPropertyValueCommand)Commands.ResetPropertyValueCommand).Instance = this;
            ((ResetPropertyValueCommand)Commands.ResetPropertyValueCommand).PropertyName = prop.Id;
            Commands.ResetPropertyValueCommand.Execute(null);
            EvaluateProperty(prop.Id);
            NotifyNewPropertyValue(prop);
        }

        /// <summary>
        /// Returns null while undo or redo runs, or when the destination is dead. If a dependent
        /// with the same owner, property and override flag already exists, that instance is
        /// returned and no duplicate is added.
        /// </summary>
        public PropertyNotificationVM AddPropertyNotification(string sourceProperty, ElementObjectVM destinationObjectVM, string destinationProperty, bool overrideProperty)
        {
            if (UndoRoot.Current.IsUndoingOrRedoing)
                return null;

            if (!destinationObjectVM.IsAlive)
                return null;

            // A subclass that returns false for MakeCompilationDirty gets its table replaced by a
            // non-dirtying one. The swap only happens while the table is still empty, so no
            // registrations are lost.
            if (!this.MakeCompilationDirty && _propertyNofitications.MakeCompilationDirty && _propertyNofitications.Count == 0)
                _propertyNofitications = new UndoObservableDictionary<string, UndoObservableCollection<PropertyNotificationVM>>(true, MakeCompilationDirty);

            PropertyNotificationVM propNotVM = null;
            if (_propertyNofitications.ContainsKey(sourceProperty))
            {
                UndoObservableCollection<PropertyNotificationVM> toNofitfy = _propertyNofitications[sourceProperty];
                foreach (var existingProp in toNofitfy)
                {
                    if (existingProp.OwnerObjectVM == destinationObjectVM && existingProp.NameOfPropertyToNotify == destinationProperty && existingProp.OverridePropertyDependence == overrideProperty)
                        return existingProp;
                }
                propNotVM = new PropertyNotificationVM(destinationObjectVM, destinationProperty, overrideProperty);
                toNofitfy.Add(propNotVM);
            }
            else
            {
                // The per-source list inherits this element's compilation-dirty setting.
                var propNot = new UndoObservableCollection<PropertyNotificationVM>(true, MakeCompilationDirty);
                propNotVM = new PropertyNotificationVM(destinationObjectVM, destinationProperty, overrideProperty);
                propNot.Add(propNotVM);
                _propertyNofitications.Add(sourceProperty, propNot);
            }
            return propNotVM;
        }

        /// <summary>
        /// Strips only the validation and unit suffixes, not the tooltip suffix. It accepts either
        /// a public CLR property or a model dynamic property.
        /// </summary>
        public bool HasProperty(string propertyName)
        {
            ElementObjectM.CheckForValueValidationAndRemoveItFromKey(ref propertyName);
            ElementObjectM.CheckForUnitAndRemoveUnitFromKey(ref propertyName);

            if(PropertyReferenceVM.IsPropertyReferenceName(propertyName))
            {
                var propertyReference = GetPropertyReference(propertyName);
                return (propertyReference != null && propertyReference.HasProperty());
            }

            return GetType().GetProperty(propertyName) != null || ModelAsElementObjectM.HasDynamicProperty(propertyName);
        }

        /// <summary>
        /// Unlike HasProperty, this also strips the tooltip suffix and ignores CLR properties.
        /// </summary>
        public bool HasDynamicProperty(string propertyName)
        {
            ElementObjectM.CheckForValueValidationAndRemoveItFromKey(ref propertyName);
            ElementObjectM.CheckForTooltipAndRemoveItFromKey(ref propertyName);
            ElementObjectM.CheckForUnitAndRemoveUnitFromKey(ref propertyName);

            if (PropertyReferenceVM.IsPropertyReferenceName(propertyName))
            {
                var propertyReference = GetPropertyReference(propertyName);
                return (propertyReference != null && propertyReference.HasProperty());
            }

            return ModelAsElementObjectM.HasDynamicProperty(propertyName);
        }

        /// <summary>
        /// Returns either a PropertyInfo or the dynamic property object. Callers distinguish the
        /// two by type, as AddPropertyGridCategory does.
        /// </summary>
        public object GetProperty(string propertyName)
        {
            ElementObjectM.CheckForValueValidationAndRemoveItFromKey(ref propertyName);
            ElementObjectM.CheckForUnitAndRemoveUnitFromKey(ref propertyName);

            if (PropertyReferenceVM.IsPropertyReferenceName(propertyName))
            {
                var propertyReference = GetPropertyReference(propertyName);
                if (propertyReference != null)
                    return propertyReference.GetProperty();
            }
            // The cast to object lets the ?? operator combine a PropertyInfo with a dynamic
            // property of a different type.
            return GetType().GetProperty(propertyName) ?? (object)GetDynamicProperty(propertyName);
        }

        public object GetDynamicProperty(string propertyName)
        {
            ElementObjectM.CheckForValueValidationAndRemoveItFromKey(ref propertyName);
            ElementObjectM.CheckForTooltipAndRemoveItFromKey(ref propertyName);
            ElementObjectM.CheckForUnitAndRemoveUnitFromKey(ref propertyName);

            if (PropertyReferenceVM.IsPropertyReferenceName(propertyName))
            {
                var propertyReference = GetPropertyReference(propertyName);
                if (propertyReference != null)
                    return propertyReference.GetProperty();
            }
            return ModelAsElementObjectM.Property(propertyName);
        }

        /// <summary>
        /// Returns the first entry, in the dictionary's enumeration order, whose key matches and
        /// whose value is a T. It returns null without element data.
        /// </summary>
        public T GetDynamicProperty<T>(Predicate<string> propNameMatch)
            where T : BaseProperty
        {
            var elementData = ModelAsElementObjectM.ElementData;
            if (elementData != null)
            {
                foreach (var property in elementData.Properties)
                {
                    if (propNameMatch(property.Key) && (property.Value is T))
                        return property.Value as T;
                }
            }
            return null;
        }
        #endregion

        #region IPropertyGridItemWrapper Impl
        /// <summary>
        /// The grid edits this view-model itself, so all writes pass through the indexer.
        /// </summary>
        public object Instance
        {
            get { return this; }
        }

        object IPropertyGridItemWrapper.this[string key]
        {
            get
            {
                return this[key];
            }
            set
            {
                this[key] = value;
            }
        }

        /// <summary>
        /// First marks LockWhenImported on every property whose library definition asks for it. It
        /// then builds descriptors from the definition's grid categories, followed by one trailing
        /// category per exported reference. It returns null without element data, but an empty list
        /// when the definition is not a LibraryElement.
        /// </summary>
        public virtual List<PropertyDescriptor> GetPropertyGridProperties()
        {
            if (ModelAsElementObjectM.ElementData == null)
                return null;
            foreach (var prop in ModelAsElementObjectM.ElementData.Properties)
            {
                if (prop.Value.LibraryProperty.IsFlag(LibraryBaseProperty.PropertyFlags.LockWhenImported))
                    prop.Value.LockWhenImported = true;
            }
            var propertyDescriptors = new List<PropertyDescriptor>();
            var obj = ModelAsElementObjectM.GetDefinition() as LibraryElement;
            if (obj == null)
                return propertyDescriptors;

            foreach (var category in obj.LibraryElementData.Categories)
            {
                if (category.Value is PropertyGridCategory)
                    AddPropertyGridCategory(category.Value as PropertyGridCategory, ref propertyDescriptors);
            }
            if (PropertyReferencesVM != null)
            {
                // Iterates over a snapshot because GetPropertyReference, called during category
                // building, removes invalid references from this dictionary.
                foreach (var propertyReference in PropertyReferencesVM.ToArray())
                {
                    var propRef = propertyReference.Value;
                    var category = LocalizationMgr.GetString("IDS_Exported_Properties_Of", true) + " " + propRef.Owner.Name;
                    PropertyGridCategory pgcat = new PropertyGridCategory() { DisplayName = category };
                    pgcat.PropertiesIds.Add(new PropertyInCategory() { PropertyId = propRef.Key });
                    AddPropertyGridCategory(pgcat, ref propertyDescriptors, true);
                }
            }
            return propertyDescriptors;
        }

        /// <summary>
        /// Wraps every reflected property except the two grid-position ones. When
        /// CanChangeMyProperties is false, all of them are made read-only.
        /// </summary>
        public virtual PropertyDescriptorCollection GetStaticPropertyGridProperties()
        {
            var readOnly = !CanChangeMyProperties;
            var properties = TypeDescriptor.GetProperties(this);
            var propertyDescriptors = new List<PropertyDescriptor>();
            foreach (PropertyDescriptor property in properties)
            {
                if (property.Name == "LeftPropertyGrid" || property.Name == "TopPropertyGrid")
                    continue;
                propertyDescriptors.Add(new CustomPropertyDescriptor(property, this, property.Name, property.Category, false, false, readOnly));
            }
            return new PropertyDescriptorCollection(propertyDescriptors.ToArray());
        }

        public ICommand ExportPropertyCommand
        {
            get
            {
                return Commands.ExportPropertyCommand;
            }
        }

        public ICommand DeleteExportedProperty
        {
            get
            {
                return Commands.DeleteExportedPropertyCommand;
            }
        }


        #endregion

        /// <summary>
        /// Subclasses may redirect ownership of a property to another element. Here the answer is
        /// only this element or null.
        /// </summary>
        public virtual ElementObjectVM GetPropertyOwner(string propertyName)
        {
            if (ModelAsElementObjectM.ElementData.Properties.ContainsKey(propertyName))
                return this;
            return null;
        }

        /// <summary>
        /// Each step walks the entire subtree before the next one starts. Every element's
        /// notifications therefore exist before any evaluation, and every value is evaluated before
        /// any override copies it.
        /// </summary>
        public virtual void UpdateProperties(bool withChildrenArrayChildNumberFix)
        {
            //This must be before the UpdatePropertyOverridesInObjectTree.
            UpdatePropertyDependencesInObjectTree();

            //This must be before the UpdatePropertyOverridesInObjectTree.
            UpdatePropertiesInObjectTree();

            if (withChildrenArrayChildNumberFix)
                ChildrenArrayChildNumberFixInObjectTree();

            //This must be the last because all properties must be updated first.
            UpdatePropertyOverridesInObjectTree();
        }

        /// <summary>
        /// Covers this whole subtree, not only this element, but skips the children-array number
        /// fix.
        /// </summary>
        public virtual void UpdateLocalProperties()
        {
            UpdateProperties(false);
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Recursion continues only through ElementObjectVM children. Other child types end that
        /// branch.
        /// </summary>
        public void ChildrenArrayChildNumberFixInObjectTree()
        {
            ChildrenArrayChildNumberFix();

            foreach (ObjectVM child in this.ChildrenVM)
            {
                if (child is ElementObjectVM)
                    (child as ElementObjectVM).ChildrenArrayChildNumberFixInObjectTree();
            }
        }
        protected virtual void ChildrenArrayChildNumberFix()
        { }

        /// <summary>
        /// Queues every property without evaluating it, then evaluates the whole queue in one run.
        /// This avoids one evaluation per property.
        /// </summary>
        public void EvaluateProperties()
        {
            if (ModelAsElementObjectM.ElementData == null)
                return;
            foreach (var property in ModelAsElementObjectM.ElementData.Properties)
            {
                EvaluateProperty(property.Key, false);
            }
            PropertyEvaluator.Current.EvaluateRunFromFirst();
            if (PropertyEvaluator.Current.FlagChanged)
                UpdateMyPropertyGrid();
        }

        /// <summary>
        /// When the property is no longer in the data, a stale notification entry for it is
        /// dropped. When it is newly queued and has dependents, each live non-override dependent is
        /// evaluated recursively and dead ones are pruned.
        /// </summary>
        public void EvaluateProperty(string propertyName, bool evaluateImmediately = true)
        {
            if (!ModelAsElementObjectM.ElementData.Properties.ContainsKey(propertyName))
            {
                if (_propertyNofitications.ContainsKey(propertyName))
                    _propertyNofitications.Remove(propertyName);
                return;
            }
            if (PropertyEvaluator.Current.AddPropertyToEvaluate(this, propertyName) && _propertyNofitications.ContainsKey(propertyName))
            {
                var toNofitfy = _propertyNofitications[propertyName];
                var removedList = new List<PropertyNotificationVM>();
                // Works on a copy because the recursive evaluation below can register new
                // notifications into this same list.
                List<PropertyNotificationVM> toNotifyList = toNofitfy.ToList();
                foreach (var notification in toNotifyList)
                {
                    if (!notification.OwnerObjectVM.IsAlive)
                    {
                        removedList.Add(notification);
                        continue;
                    }

                    if (!notification.OverridePropertyDependence)
                        notification.OwnerObjectVM.EvaluateProperty(notification.NameOfPropertyToNotify, true);
                }

                // It doesn't use foreach in the toNotify to avoid "System.InvalidOperationException: Collection was modified; enumeration operation may not execute.".
                if (toNofitfy.Count > toNotifyList.Count)
                {
                    // Example: the snapshot held 3 entries and the list grew to 5 during the loop,
                    // so indices 3 and 4 are evaluated here.
                    for (int i = toNotifyList.Count; i < toNofitfy.Count; i++)
                        toNofitfy[i].OwnerObjectVM.EvaluateProperty(toNofitfy[i].NameOfPropertyToNotify, true);
                }
                
                foreach (var removed in removedList)
                    toNofitfy.Remove(removed);

                if (toNofitfy.Count() == 0)
                    _propertyNofitications.Remove(propertyName);
            }
            // With false, the property is only queued, and the caller must run the evaluator, as
            // EvaluateProperties does.
            if (evaluateImmediately)
            {
                PropertyEvaluator.Current.Evaluate(this, propertyName);
                if (PropertyEvaluator.Current.FlagChanged)
                    UpdateMyPropertyGrid();
            }
        }

        /// <summary>
        /// Evaluates this element, then recurses into each ElementObjectVM child, so parents are
        /// evaluated before their children.
        /// </summary>
        public void UpdatePropertiesInObjectTree()
        {
            EvaluateProperties();

            foreach (ObjectVM child in this.ChildrenVM)
            {
                if (child is ElementObjectVM)
                    (child as ElementObjectVM).UpdatePropertiesInObjectTree();
            }
        }

        public void UpdatePropertyDependencesInObjectTree()
        {
            this.UpdatePropertyDependences();

            foreach (ObjectVM child in ChildrenVM)
            {
                if (child is ElementObjectVM)
                    (child as ElementObjectVM).UpdatePropertyDependencesInObjectTree();
            }
        }

        public void UpdatePropertyOverridesInObjectTree()
        {
            UpdatePropertyOverrides();
            foreach (ObjectVM child in this.ChildrenVM)
            {
                if (child is ElementObjectVM)
                    (child as ElementObjectVM).UpdatePropertyOverridesInObjectTree();
            }
        }

        /// <summary>
        /// Properties with no library definition register nothing.
        /// </summary>
        public void UpdatePropertyDependences()
        {
            if (ModelAsElementObjectM.ElementData != null)
            {
                foreach (var prop in ModelAsElementObjectM.ElementData.Properties)
                {
                    if (prop.Value.LibraryProperty != null)
                    {
                        prop.Value.LibraryProperty.UpdateNofitications(this, prop.Key);
                    }
                }
            }
        }

        /// <summary>
        /// For every child category of the definition, every element child is tried. Only children
        /// whose InstanceId equals the category Id are affected.
        /// </summary>
        public void UpdatePropertyOverrides()
        {
            var obj = ModelAsElementObjectM.GetDefinition() as LibraryElement;
            if (obj == null)
                return;
            var cats = obj.GetAllChildCategories();
            foreach (var category in cats)
            {
                foreach (var child in this.ChildrenVM)
                {
                    if (child is ElementObjectVM)
                        UpdatePropertyOverridesForChildAndCategory(child as ElementObjectVM, category);
                }
            }
        }

        /// <summary>
        /// Same as UpdatePropertyOverrides, limited to one child. A null child is ignored.
        /// </summary>
        public void UpdatePropertyOverridesForChild(ElementObjectVM child)
        {
            if (child == null)
                return;
            var obj = ModelAsElementObjectM.GetDefinition() as LibraryElement;
            if (obj == null)
                return;
            var cats = obj.GetAllChildCategories();
            foreach (var category in cats)
            {
                UpdatePropertyOverridesForChildAndCategory(child, category);
            }
        }

        /// <summary>
        /// Example: a children-array child with order number 2 receives overrides with Index -1 or
        /// 2 and skips Index 1. A child without an order number keeps childNumber -1 and receives
        /// every override.
        /// </summary>
        public void UpdatePropertyOverridesForChildAndCategory(ElementObjectVM childElementObjectVM, ChildCategory childCategory)
        {
            if (childElementObjectVM.ModelAsElementObjectM.InstanceId == childCategory.Id)
            {
                int childNumber = -1;
                if (childCategory is ChildrenArrayCategory && childElementObjectVM.HasDynamicProperty("IDP_ChildrenArrayProp_OrderNumber"))
                    childNumber = (int)childElementObjectVM["IDP_ChildrenArrayProp_OrderNumber"];
                foreach (var overrideProp in childCategory.OverrideProps)
                {
                    if (childNumber < 0 || overrideProp.Index < 0 || overrideProp.Index == childNumber)
                        OverrideProperty(childElementObjectVM, overrideProp);
                }
            }
        }

        /// <summary>
        /// Re-registers notifications for a single property. Nothing happens when the element data
        /// or the property is missing.
        /// </summary>
        public void UpdatePropertyDependence(string propertyName)
        {
            BaseProperty prop;
            if (ModelAsElementObjectM.ElementData != null)
                if (ModelAsElementObjectM.ElementData.Properties.TryGetValue(propertyName, out prop))
                {
                    prop.LibraryProperty.UpdateNofitications(this, propertyName);
                }
        }

        /// <summary>
        /// Consumes one path prefix at a time, recursing into the element it names, and returns the
        /// element together with the unconsumed rest. Example: "Parent.Children[A].IDP_X" moves to
        /// the parent, then to its child with InstanceId "A", and returns that child with restPath
        /// "IDP_X".
        /// </summary>
        public virtual ElementObjectVM GetElementObjectFromPropertyPath(string path, out string restPath, bool showAssert)
        {
            // IndexOf == 0 is used as a prefix test.
            if (path.IndexOf("Parent.") == 0)
            {
                string restTempPath = path.Substring("Parent.".Length);
                if (String.IsNullOrEmpty(restTempPath))
                {
                    restPath = null;
                    return null;
                }
                ElementObjectVM parentVM = ParentVM as ElementObjectVM;
                // Logical groups are skipped, so they are transparent when navigating to a parent.
                while (parentVM != null && parentVM is LogicalGroupVM)
                {
                    parentVM = parentVM.ParentVM as ElementObjectVM;
                }
                if (parentVM == null)
                {
                    restPath = null;
                    return null;
                }
                return parentVM.GetElementObjectFromPropertyPath(restTempPath, out restPath, showAssert);
            }

            if (path.IndexOf("Children[") == 0)
            {
                string restTempPath;
                var instanceId = ExtractKeyFromPropertyPath(path, showAssert, out restTempPath);
                if (instanceId == null)
                {
                    restPath = null;
                    return null;
                }

                // Only the first child with the matching InstanceId is followed.
                var childrenVmOfLEO = from obj in ChildrenVMReadOnly where obj.Model is ElementObjectM && (obj.Model as ElementObjectM).InstanceId == instanceId select obj;
                if (childrenVmOfLEO.Count() != 0 && childrenVmOfLEO.First() is ElementObjectVM)
                    return (childrenVmOfLEO.First() as ElementObjectVM).GetElementObjectFromPropertyPath(restTempPath, out restPath, showAssert);
                else
                {
                    restPath = null;
                    return null;
                }
            }

            if (path.IndexOf("ChildrenArrayChild[") == 0)
            {
                string restTempPath;
                var instanceId = ExtractKeyFromPropertyPath(path, showAssert, out restTempPath);
                if (instanceId == null)
                {
                    restPath = null;
                    return null;
                }

                // Example: "ChildrenArrayChild[Axis,2].IDP_X" yields key "Axis" and index 2. A
                // comma that is first, last or missing makes the whole path unresolved.
                int commaIndex = instanceId.IndexOf(',');
                if (commaIndex == -1 || commaIndex == 0 || commaIndex + 1 >= instanceId.Length)
                {
                    restPath = null;
                    return null;
                }
                string key = instanceId.Substring(0, commaIndex);
                int index;
                if (!int.TryParse(instanceId.Substring(commaIndex + 1), out index))
                {
                    restPath = null;
                    return null;
                }

                // Children are matched on InstanceId and on the integer order-number property.
                // Children without that property are skipped.
                foreach (var child in from vm in this.ChildrenVM.OfType<ElementObjectVM>()
                                      where (key == vm.ModelAsElementObjectM.InstanceId)
                                      select vm)
                {
                    var order = child.ModelAsElementObjectM.Property("IDP_ChildrenArrayProp_OrderNumber") as PropertyInt;
                    if (order != null)
                    {
                        if (index == (int)order.Value)
                            return child.GetElementObjectFromPropertyPath(restTempPath, out restPath, showAssert);
                    }
                }
                restPath = null;
                return null;
            }

            //GlobalNetwork[SafetyDataRouterLib-14EF22A3-918F-4a2d-A6AE-7CF88D1685FF]
            if (path.IndexOf("GlobalNetwork[") == 0)
            {
                string restTempPath;
                // This key is a definition id, not an instance id. It is compared against the
                // direct children of the nearest LogicalTreeVM ancestor.
                var definitionId = ExtractKeyFromPropertyPath(path, showAssert, out restTempPath);
                if (definitionId == null)
                {
                    restPath = null;
                    return null;
                }

                var logicalTreeVM = GetFirstAncestorAs<LogicalTreeVM>();
                if (logicalTreeVM == null)
                {
                    restPath = null;
                    return null;
                }
                var globalNetwork = from obj in logicalTreeVM.ChildrenVMReadOnly
                                    where (obj.Model is ElementObjectM && (obj.Model as ElementObjectM).GetDefinition().Id == definitionId)
                                    select obj;
                if (globalNetwork.Count() > 0 && globalNetwork.First() is ElementObjectVM)
                    return (globalNetwork.First() as ElementObjectVM).GetElementObjectFromPropertyPath(restTempPath, out restPath, showAssert);
                else
                {
                    restPath = null;
                    return null;
                }
            }

            // With no recognised prefix, the whole path is a property name on this element.
            restPath = path;
            return this;
        }

        /// <summary>
        /// The rest of the path is used whole as the property id, so attribute selectors after a
        /// dot are not split off here.
        /// </summary>
        public virtual BaseProperty GetPropertyFromPropertyPath(string path, out ElementObjectVM owner, bool showAssert)
        {
            string restPath;
            owner = GetElementObjectFromPropertyPath(path, out restPath, showAssert);
            if (owner == null || string.IsNullOrEmpty(restPath))
                return null;
            return owner.ModelAsElementObjectM.ElementData.Property(restPath);
        }

        /// <summary>
        /// The default hook resolves nothing. Subclasses return a non-null value for paths that
        /// they handle.
        /// </summary>
        protected virtual object GetValueFromSpecialPropertyPath(string path, out ElementObjectVM owner, out string dynamicPropertyName, bool showAssert)
        {
            owner = null;
            dynamicPropertyName = null;
            return null;
        }

        /// <summary>
        /// Resolves the owner with showAssert false and splits the rest at its first dot into a
        /// property name and an optional selector. Example: "Children[A].IDP_Speed.Maximum" returns
        /// MaximumCache of IDP_Speed on child A when that property is an int, float or uint
        /// property. dynamicPropertyName reports the dynamic property used, or null.
        /// </summary>
        public virtual object GetValueFromPropertyPath(string path, out ElementObjectVM owner, out string dynamicPropertyName, bool showAssert)
        {
            string restPath;
            owner = GetElementObjectFromPropertyPath(path, out restPath, false);
            if (owner == null)
            {
                object vm = GetValueFromSpecialPropertyPath(path, out owner, out dynamicPropertyName, showAssert);
                if (vm != null)
                    return vm;

                dynamicPropertyName = null;
                return null;
            }

            string propName;
            string rest;
            var sepPropIndex = restPath.IndexOf('.');
            if (sepPropIndex != -1)
            {
                propName = restPath.Substring(0, sepPropIndex);
                rest = restPath.Substring(sepPropIndex + 1); 
            }
            else
            {
                propName = restPath;
                rest = null;
            }
            if (string.IsNullOrEmpty(propName))
            {
                owner = null;
                dynamicPropertyName = null;
                return null;
            }
            // The unit suffix only matters for a bare read with no selector, where it selects
            // PropertyGridValue.
            var wantsUnit = ElementObjectM.CheckForUnitAndRemoveUnitFromKey(ref propName);
            var dynamicProp = owner.ModelAsElementObjectM.ElementData.Property(propName);
            if (dynamicProp != null)
            {
                if (string.IsNullOrEmpty(rest))
                {
                    dynamicPropertyName = propName;
                    if (wantsUnit)
                        return dynamicProp.PropertyGridValue;
                    return dynamicProp.Value;
                }
                dynamicPropertyName = propName;
                if (rest == "Visible")
                    return dynamicProp.Visible();
                if (rest == "Enable")
                    return dynamicProp.Enable();
                if (rest == "ValueValidation")
                    return dynamicProp.ValueValidation();
                if (rest == "ValidationResult")
                    return dynamicProp.ValidationResultCache;
                if (rest == "DefaultValue")
                    return dynamicProp.DefaultValue();
                if (rest == "Minimum")
                {
                    if (dynamicProp is PropertyInt)
                        return ((PropertyInt)dynamicProp).MinimumCache;
                    if (dynamicProp is PropertyFloat)
                        return ((PropertyFloat)dynamicProp).MinimumCache;
                    if (dynamicProp is PropertyUInt)
                        return ((PropertyUInt)dynamicProp).MinimumCache;
                    return null;
                }
                if (rest == "Maximum")
                {
                    if (dynamicProp is PropertyInt)
                        return ((PropertyInt)dynamicProp).MaximumCache;
                    if (dynamicProp is PropertyFloat)
                        return ((PropertyFloat)dynamicProp).MaximumCache;
                    if (dynamicProp is PropertyUInt)
                        return ((PropertyUInt)dynamicProp).MaximumCache;
                    return null;
                }
                if (rest == "Unit")
                {
                    if (dynamicProp is PropertyInt)
                        return ((PropertyInt)dynamicProp).UnitCache;
                    if (dynamicProp is PropertyFloat)
                        return ((PropertyFloat)dynamicProp).UnitCache;
                    if (dynamicProp is PropertyUInt)
                        return ((PropertyUInt)dynamicProp).UnitCache;
                    return null;
                }
                // For RowCount, Cell or ColumnCount on a property of the wrong type, control
                // leaves this block and continues to the reflection lookup below.
                if (rest == "RowCount")
                {
                    if (dynamicProp is PropertyTable)
                        return ((PropertyTable)dynamicProp).RowCount;
                }
                else if (rest.StartsWith("Cell["))
                {
                    // Example: "Cell[3]" splits into "", "3", "". For "Cell[2,5]" the parts are
                    // "", "2", "5", "", so only the first number reaches GetCellValue.
                    var numbers = Regex.Split(rest, @"\D+"); // Split the text into numbers.
                    if (dynamicProp is PropertyTable)
                        return (dynamicProp as PropertyTable).GetCellValue(numbers[1]);
                    if (dynamicProp is PropertyTableString)
                        return (dynamicProp as PropertyTableString).GetCellValue(numbers[1]);
                }
                else if (rest == "ColumnCount")
                {
                    if (dynamicProp is PropertyTable)
                        return ((PropertyTable)dynamicProp).ColumnCount;
                }
                else if (rest == "Object")
                {
                    return dynamicProp;
                }
                else if (rest == "DisplayName")
                {
                    return LocalizationMgr.GetString(dynamicProp.LibraryProperty.DisplayName, true);
                }
                else
                {
                    return null;
                }
            }

            // CLR properties on the owner report a null dynamicPropertyName, which tells callers
            // the value is not a dynamic property.
            if (owner.GetType().GetProperty(propName) != null)
            {
                dynamicPropertyName = null;
                return owner.GetType().GetProperty(propName).GetValue(owner, null);
            }
            // The owner's own hook receives the remaining path and may replace owner through the
            // out parameter.
            object val = owner.GetValueFromSpecialPropertyPath(restPath, out owner, out dynamicPropertyName, showAssert);
            if (val != null)
                return val;

            dynamicPropertyName = null;
            return null;
        }

        #region AddPropertyReference
        public bool HasPropertyReference(string key)
        {
            return GetPropertyReference(key) != null;
        }
        public bool HasPropertyReference(ElementObjectVM propOwner, string propId)
        {
            return ModelAsElementObjectM.HasPropertyReference(propOwner.ModelAsElementObjectM, propId);
        }
        /// <summary>
        /// Creates the dictionary through the undo-aware setter on first use and strips the unit
        /// suffix. It resolves the real owner via GetPropertyOwner, falling back to propOwner. It
        /// returns true whenever the model produced a reference, even when the view-model entry
        /// already existed.
        /// </summary>
        public bool AddPropertyReference(ElementObjectVM propOwner, string propId)
        {
            if (PropertyReferencesVM == null)
                PropertyReferencesVM = new UndoObservableDictionary<string, PropertyReferenceVM>();
            
            ElementObjectM.CheckForUnitAndRemoveUnitFromKey(ref propId);
            var propOwnerVM = propOwner.GetPropertyOwner(propId);
            if (propOwnerVM == null)
                propOwnerVM = propOwner;

            var propRef = ModelAsElementObjectM.AddPropertyReference(propOwnerVM.ModelAsElementObjectM, propId);
            if (propRef != null && !PropertyReferencesVM.ContainsKey(propRef.Key))
            {
                PropertyReferenceVM propRefVM = new PropertyReferenceVM(propRef.Key, propOwnerVM, propId);
                PropertyReferencesVM.Add(propRef.Key, propRefVM);
            }
            return (propRef != null);
        }

        /// <summary>
        /// Returns false without touching the model when the key is unknown. Otherwise it removes
        /// the view-model entry and then the model entry.
        /// </summary>
        public virtual bool RemovePropertyReference(string key)
        {
            if (PropertyReferencesVM == null || !PropertyReferencesVM.ContainsKey(key))
                return false;
            var ret = PropertyReferencesVM.Remove(key);
            ModelAsElementObjectM.RemovePropertyReference(key);
            return ret;
        }

        /// <summary>
        /// Invalid references are removed lazily on lookup, so this getter can mutate the
        /// dictionary. Non-reference names always return null.
        /// </summary>
        public virtual PropertyReferenceVM GetPropertyReference(string key)
        {
            if (PropertyReferencesVM == null)
                return null;
            if (!PropertyReferenceVM.IsPropertyReferenceName(key))
                return null;

            PropertyReferenceVM val;
            if (PropertyReferencesVM.TryGetValue(key, out val) && !val.IsValid())
            {
                RemovePropertyReference(key);
                return null;
            }

            return val;
        }
        #endregion

        /// <summary>
        /// Rebuilds the view-model references from the model's references once all view-models
        /// exist. Owners not found in the root document are skipped.
        /// </summary>
        public override void ResolveViewModelReferences(Dictionary<ICloneableObj, IObjectVM> modelToViewModelMap)
        {
            base.ResolveViewModelReferences(modelToViewModelMap);
            var documentVM = RootDocument;
            var propRefs = ModelAsElementObjectM.PropertyReferencesMReadOnly;
            if (propRefs != null)
            {
                foreach (var propRef in propRefs)
                {
                    var leoVM = (ElementObjectVM)documentVM.GetDescendantByModel(propRef.Owner);
                    if (leoVM != null)
                        AddPropertyReference(leoVM, propRef.PropertyId);
                }
            }
        }

        /// <summary>
        /// Any property with a validation message marks the element bad and returns before the base
        /// call, so the base refresh, and with it any iteration over children, is skipped.
        /// </summary>
        public override void RefreshState(bool iterateOverChildren = true)
        {
            if (ModelAsElementObjectM.ElementData.Properties.Any(t => !string.IsNullOrEmpty(t.Value.ValidationResultCache)))
            {
                IsInBadState = true;
                return;
            }

            base.RefreshState(iterateOverChildren);
        }

        /// <summary>
        /// Children's messages come first, each trimmed and with empty ones dropped. This element's
        /// messages follow as lines of "DisplayName: message".
        /// </summary>
        internal virtual string GetValidationResults(bool iterateOverChildren = true)
        {
            var stringBuilder = new StringBuilder();
            if (iterateOverChildren)
            {
                var res = ChildrenVM.Where(t => t is ElementObjectVM).Select(t => ((ElementObjectVM)t).GetValidationResults().Trim()).Where(t => !string.IsNullOrEmpty(t)).ToArray();
                if (res.Any())
                    stringBuilder.AppendLine(string.Join(Environment.NewLine, res));
            }

            var result = ModelAsElementObjectM.ElementData.Properties.Where(t => !string.IsNullOrEmpty(t.Value.ValidationResultCache))
                                                                 .Select(t => String.Format("{0}: {1}", LocalizationMgr.GetString(t.Value.DisplayName, true), t.Value.ValidationResultCache)).ToArray();

            if (result.Any())
                stringBuilder.AppendLine(string.Join(Environment.NewLine, result));

            return stringBuilder.ToString();
        }

        /// <summary>
        /// A string NewValue that names a property on this element links the child's property to it
        /// as an override dependent and copies the value at once when evaluated. A string starting
        /// with "IDP_" that names no property returns false. Any other value is applied as a fixed
        /// value.
        /// </summary>
        public virtual bool OverrideProperty(ElementObjectVM childElementObjectVM, PropertyOverrideXmlData propertyOverrideXmlData)
        {
            if (childElementObjectVM == null)
                return false;
            if (childElementObjectVM.ModelAsElementObjectM.ElementData.Property(propertyOverrideXmlData.PropertyId) == null)
                return false;
            var destinationProp = childElementObjectVM.ModelAsElementObjectM.ElementData.Property(propertyOverrideXmlData.PropertyId);
            if (propertyOverrideXmlData.NewValue is string)
            {
                var sourceProp = this.ModelAsElementObjectM.ElementData.Property(propertyOverrideXmlData.NewValue as String);
                if (sourceProp != null)
                {
                    var propNot = AddPropertyNotification(sourceProp.Id, childElementObjectVM, destinationProp.Id, true);
                    if (propNot != null)
                    {
                        // The source is evaluated through its owner first, so the copy below can
                        // take place in the same call.
                        if (!sourceProp.IsEvaluated)
                        {
                            var bepk = this.GetPropertyOwner(sourceProp.Id);
                            if (bepk != null)
                                bepk.EvaluateProperty(sourceProp.Id);
                        }
                        if (sourceProp.IsEvaluated)
                            propNot.OverrideProperty(sourceProp);
                        return true;
                    }
                    return false;
                }
                else
                {
                    if ((propertyOverrideXmlData.NewValue as String).IndexOf("IDP_") == 0)
                        return false;
                }

            }
            return OverridePropertyWithFixedValue(childElementObjectVM, destinationProp, propertyOverrideXmlData.NewValue);
        }

        /// <summary>
        /// The default hook handles no names. Subclasses return true and set value for names they
        /// supply.
        /// </summary>
        protected virtual bool GetLogicalDynamicProperty(string propertyName, bool withUnit, bool valueValidation, bool tooltip, ref object value)
        {
            return false;
        }

        /// <summary>
        /// The default hook handles no names. Returning true tells the indexer setter that the
        /// write was consumed.
        /// </summary>
        protected virtual bool ChangeLogicalDynamicProperty(string propertyName, object value)
        {
            return false;
        }

        protected override bool IsPropertyExist(string propertyName)
        {
            if (HasDynamicProperty(propertyName))
                return true;
            else
                return base.IsPropertyExist(propertyName);
        }

        /// <summary>
        /// Skipped during undo or redo. Otherwise the hook fires only for names that
        /// HasDynamicProperty accepts and CheckForDynamicProperty rejects.
        /// </summary>
        protected override void OnPropertyChanged(string propertyName)
        {
            base.OnPropertyChanged(propertyName);

            if (SafePLC.Core.UndoFw.UndoRoot.Current.IsUndoingOrRedoing)
                return;

            if (HasDynamicProperty(propertyName) && !ElementObjectM.CheckForDynamicProperty(propertyName))
                OnDynamicPropertyChanged(propertyName);
        }

        protected virtual void OnDynamicPropertyChanged(string propertyName)
        {
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// The default does nothing. Callers use it whenever evaluation reports changed flags.
        /// </summary>
        public virtual void UpdateMyPropertyGrid()
        {
        }

        public LibraryObjectVM GetLibraryObjectVM()
        {
            // Looks up the library object by this element's definition id in the main library
            // view-model.
            return SafePlcApi.Current.MainVM.LibraryVM.GetLibraryObject(this.ModelAsElementObjectM.GetDefinition().Id);
        }

        protected override void OnPropertyChanging(string propertyName, object originalValue, ref object newValue)
        {
            base.OnPropertyChanging(propertyName, originalValue, ref newValue);

            // A dialog property set to the string "OpenDialog" opens its dialog helper during the
            // changing step. The value then continues through the indexer setter.
            if (ModelAsElementObjectM.ElementData.Property(propertyName) != null && ((ElementObjectM)this.Model).Property(propertyName) is PropertyDialog && (string)newValue == "OpenDialog")
            {
                PropertyDialogHelper handler = new PropertyDialogHelper(((PropertyDialog)ModelAsElementObjectM.Property(propertyName)).ProvidedDataDef, this, ModelAsElementObjectM.Property(propertyName).Id, LocalizationMgr.GetString(ModelAsElementObjectM.Property(propertyName).DisplayName,true),this.Icon);
                handler.ShowDialog();
            }
        }

        protected override void BeforeDelete()
        {
            // Cleared before the base delete runs, so a deleted element no longer reports a bad
            // state.
            IsInBadState = false;

            base.BeforeDelete();
        }

        protected override void OnDeleted()
        {
            base.OnDeleted();
            // Marked dead after the base delete. Notification walks then prune this element, and
            // AddPropertyNotification rejects it as a destination.
            IsAlive = false;
        }

        protected override bool BeforeMigrate()
        {
            // Short-circuits, so NeedsMigration is checked only when the base allows migration.
            return base.BeforeMigrate() && NeedsMigration();
        }

        protected override bool DoMigrate()
        {
            // Each property migrates from the stored old version. The version is updated only
            // afterwards, in AfterMigrate.
            foreach (var property in ModelAsElementObjectM.ElementData.Properties)
                property.Value.MigrationFunction(ModelAsElementObjectM.Version, this);

            return true;
        }

        /// <summary>
        /// Stamps the definition's version onto the model, so NeedsMigration returns false from
        /// then on.
        /// </summary>
        protected override void AfterMigrate()
        {
            base.AfterMigrate();
            var obj = ModelAsElementObjectM.GetDefinition() as LibraryElement;
            if (obj == null)
                return;

            ModelAsElementObjectM.Version = obj.Version;
        }

        /// <summary>
        /// Subcategories are handled first, so their descriptors precede this category's own in the
        /// list. Each id becomes one of three things: an exported reference, child element
        /// descriptors for logical elements, or a dynamic property descriptor.
        /// </summary>
        private void AddPropertyGridCategory(PropertyGridCategory category, ref List<PropertyDescriptor> propertyDescriptors, bool showAtTheEnd = false)
        {
            foreach (var subcat in category.SubCategories.OfType<PropertyGridCategory>())
                AddPropertyGridCategory(subcat, ref propertyDescriptors, showAtTheEnd);

            foreach (var catPr in category.PropertiesIds)
            {
                bool isReadOnly = !CanChangeMyProperties || catPr.ReadOnly;
                bool isExported = false;
                string idToUse = catPr.PropertyId;
                BaseProperty dynamicProp = null;
                ElementObjectVM propOwner = null, viewModelToUse = null;
                
                // For a reference to a CLR property, a descriptor on the owner is added directly.
                // A reference to a dynamic property becomes read-only when that property is
                // disabled.
                if (PropertyReferenceVM.IsPropertyReferenceName(idToUse))
                {
                    var propRefVM = GetPropertyReference(idToUse);
                    if (propRefVM != null)
                    {
                        isExported = true;
                        dynamicProp = propRefVM.GetProperty() as BaseProperty;
                        viewModelToUse = this;
                        propOwner = propRefVM.Owner;
                        if (dynamicProp == null)
                        {
                            var propInfo = propRefVM.GetProperty() as PropertyInfo;
                            if (propInfo != null)
                            {
                                CustomPropertyDescriptor newPropDesc = new CustomPropertyDescriptor(TypeDescriptor.GetProperties(propRefVM.Owner)[propInfo.Name], propOwner, idToUse, LocalizationMgr.GetString(category.DisplayName, true), true, isExported, isReadOnly);
                                propertyDescriptors.Add(newPropDesc);
                            }
                        }
                        else
                        {
                            isReadOnly = isReadOnly || !dynamicProp.Enable();
                        }
                    }
                }
                // Reached for ordinary ids, and for reference ids that did not resolve to a
                // reference.
                if (propOwner == null)
                {
                    propOwner = GetPropertyOwner(idToUse);
                    if (propOwner != null)
                        dynamicProp = propOwner.GetDynamicProperty(idToUse) as BaseProperty;
                }

                if (dynamicProp == null && this is LogicalElementVM)
                {
                    //Added because of the dynamic  LogicalElementVM children that works
                    //like properties of the LogicalElementVM and are not on the propsInDocVM
                    //(like ModuleVM that is a children of the NetworkVM).
                    var childVM = from obj in ChildrenVM.OfType<ElementObjectVM>() where obj.ModelAsElementObjectM.InstanceId == idToUse select obj;
                    foreach (var child in childVM)
                    {
                        propertyDescriptors.Add(new ObjectPropertyDescriptor(child, category, isReadOnly));
                    }
                }

                // Icon properties and invisible properties get no descriptor.
                if (dynamicProp != null && !(dynamicProp is PropertyIcon) && dynamicProp.Visible())
                {
                    // If the property has unit, it will be added the concatenation "_WITH_UNIT" for not confict the names of property descriptors.
                    if (idToUse == null)
                        idToUse = dynamicProp.HasUnit ? dynamicProp.IdWithUnit : dynamicProp.Id;
                    else
                        idToUse += dynamicProp.HasUnit ? "_WITH_UNIT" : "";

                    object defaultValue = null;
                    // A property with a unit uses the grid representation for its default,
                    // matching the unit-bearing value that the grid edits.
                    if (dynamicProp.HasUnit)
                    {
                        defaultValue = dynamicProp.DefaultPropertyGridValue();
                    }
                    else
                    {
                        defaultValue = dynamicProp.DefaultValue();
                        if(defaultValue == null)
                            defaultValue = dynamicProp.DefaultDefaultValue();
                    }
                    if (dynamicProp != null)
                        isReadOnly = isReadOnly || dynamicProp.LockWhenImported;


                    // The rule validates input against this property on its owner, which may
                    // differ from this element for exported references.
                    PropertyInputValidationRule rule = new PropertyInputValidationRule(dynamicProp, new PropertyToEvaluate(propOwner, dynamicProp.Id));

                    propertyDescriptors.Add(new DynamicPropertyDescriptor(propOwner, idToUse, dynamicProp, category, isReadOnly, defaultValue, rule, showAtTheEnd, isExported, viewModelToUse));
                }
            }
        }

        /// <summary>
        /// Any version difference, older or newer, counts as needing migration. A definition that
        /// is not a LibraryElement never does.
        /// </summary>
        private bool NeedsMigration()
        {
            var obj = ModelAsElementObjectM.GetDefinition() as LibraryElement;
            if (obj == null)
                return false;

            int migrationVersion = obj.Version;
            return ModelAsElementObjectM.Version != migrationVersion;
        }


        /// <summary>
        /// Example: "Children[Motor1].IDP_Speed" returns "Motor1" with rest "IDP_Speed". A path
        /// with a missing bracket, an empty key, no dot or nothing after the first dot returns
        /// null.
        /// </summary>
        public static string ExtractKeyFromPropertyPath(string path, bool showAssert, out string restTempPath)
        {
            int brackSOpen0Index = path.IndexOf("[");
            int brackEOpen0Index = path.IndexOf("]");
            int dotIndex = path.IndexOf(".");

            if (brackSOpen0Index == -1)
            {
                restTempPath = null;
                return null;
            }

            if (brackEOpen0Index == -1)
            {
                restTempPath = null;
                return null;
            }

            if (brackEOpen0Index - brackSOpen0Index - 1 <= 0)
            {
                restTempPath = null;
                return null;
            }

            if (dotIndex == -1 || dotIndex + 1 >= path.Length)
            {
                restTempPath = null;
                return null;
            }

            restTempPath = path.Substring(dotIndex + 1);
            return path.Substring(brackSOpen0Index + 1, brackEOpen0Index - brackSOpen0Index - 1);
        }

        /// <summary>
        /// Converts newValue to the destination type and assigns it through the indexer, so the
        /// full set pipeline runs. Bool strings follow Convert.ToBoolean, and float text is parsed
        /// with the invariant culture, so "1.5" means 1.5 in any locale. Other property types are
        /// not assigned and return false.
        /// </summary>
        public static bool OverridePropertyWithFixedValue(ElementObjectVM owner, BaseProperty destinationProp, object newValue)
        {
            if (destinationProp is PropertyBool)
            {
                if (newValue is bool)
                    owner[destinationProp.Id] = newValue;
                else
                    owner[destinationProp.Id] = Convert.ToBoolean(newValue.ToString());
            }
            else if (destinationProp is PropertyEnum)
            {
                (owner)[destinationProp.Id] = newValue.ToString();
            }
            else if (destinationProp is PropertyInt)
            {
                int val;
                // The parse result is not checked, so val keeps whatever the helper wrote to its
                // out parameter.
                MathUtils.TryParseIntegerOrHexNumber(newValue.ToString(), out val);
                (owner)[destinationProp.Id] = val;
            }
            else if (destinationProp is PropertyUInt)
            {
                uint val;
                MathUtils.TryParseUIntegerOrHexNumber(newValue.ToString(), out val);
                (owner)[destinationProp.Id] = val;
            }
            else if (destinationProp is PropertyFloat)
            {
                (owner)[destinationProp.Id] = double.Parse(newValue.ToString(), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture);
            }
            else if (destinationProp is PropertyString)
            {
                (owner)[destinationProp.Id] = newValue.ToString();
            }
            else
            {
                return false;
            }

            return true;
        }
        #endregion
    }
}
