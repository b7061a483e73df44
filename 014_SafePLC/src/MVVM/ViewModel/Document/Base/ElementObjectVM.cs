/*
 * Exposes an element model's dynamic properties, which live in the model's ElementData, as a
 * view-model that data binding, dynamic member access and a property grid can read and write by
 * string key. The string indexer is the hub. Key markers select the unit, validation, tooltip or
 * listed-values view of a property, reference keys are routed to PropertyReferenceVM objects, and
 * other keys fall back to reflection on the view-model's own CLR properties. Writes pass through
 * value adaptation, change raising and the shared PropertyEvaluator, then fan out through the
 * _propertyNofitications map to dependent properties on other elements. Tree walks refresh
 * dependences, evaluations and parent-to-child overrides in that order, and path resolution
 * follows "Parent.", "Children[...]", "ChildrenArrayChild[...]" and "GlobalNetwork[...]" prefixes
 * to reach other elements' values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Input;
using SafePLC.Core;
using SafePLC.MVVM.Model;
using SafePLC.Core.Utilities;
using SafePLC.MVVM.Model.Document.Properties;
using System.ComponentModel;
using System.Dynamic;
using GalaSoft.MvvmLight.Command;
using SafePLC.Core.Commands;
using System.Text;
using Xceed.Wpf.Toolkit.PropertyGrid.Attributes;
using Xceed.Wpf.Toolkit.PropertyGrid;
using Xceed.Wpf.Toolkit;
using SafePLC.MVVM.ViewModel.Library;
using SafePLC.Core.UndoFw;
using System.Globalization;
using SafePLC.MVVM.Model.Document;

namespace SafePLC.MVVM.ViewModel.Document.Base
{
    /// <summary>
    /// Abstract base for element view-models. Several members are hooks that do nothing, return
    /// false or return null here: GetLogicalDynamicProperty, ChangeLogicalDynamicProperty,
    /// GetValueFromSpecialPropertyPath, ChildrenArrayChildNumberFix, OnDynamicPropertyChanged and
    /// UpdateMyPropertyGrid. Subclasses override them to add keys, path forms and grid refresh
    /// behaviour on top of the shared indexer and evaluation pipeline.
    /// </summary>
    internal abstract class ElementObjectVM : ObjectVM, IPropertyGridItemWrapper, IPropertyGridItem
    {
        /// <summary>
        /// Maps a reference key to the PropertyReferenceVM that forwards to a property of another
        /// element. It stays null until the first AddPropertyReference call, so every reader checks
        /// for null before using it.
        /// </summary>
        UndoObservableDictionary<string, PropertyReferenceVM> _propertyReferencesVM; //UNDO
        /// <summary>
        /// Static, so a single flag is shared by all instances. It is set just before the warning
        /// box in the indexer setter is shown and cleared just after, so a nested write that runs
        /// while that box is up skips its own box instead of stacking a second one.
        /// </summary>
        public static bool _dialogIsAlreadyShowed = false;

        /// <summary>
        /// The base constructor runs first. UpdatePropertyDependences then lets each property's
        /// library definition register its notifications for this instance, so links to other
        /// elements exist before OnLoaded evaluates anything.
        /// </summary>
        public ElementObjectVM(ElementObjectM model, Dictionary<ICloneableObj, IObjectVM> modelToViewModelMap, bool isPreview)
            : base(model, modelToViewModelMap, isPreview)
        {
            // When the caller passes no map, a local one is built that holds only this
            // model-to-view-model pair.
            if (modelToViewModelMap == null)
            {
                modelToViewModelMap = new Dictionary<ICloneableObj, IObjectVM>();
                modelToViewModelMap.Add(model, this);
            }
            UpdatePropertyDependences();
        }

        /// <summary>
        /// Private wrapper that records replacement of the whole dictionary with the undo system.
        /// The field name string handed to Undo.OnChangingField must keep matching the backing
        /// field, or undo and redo cannot restore it.
        /// </summary>
        private UndoObservableDictionary<string, PropertyReferenceVM> PropertyReferencesVM //UNDO
        {
            get
            {
                return _propertyReferencesVM;
            }
            set
            {
                // Assigning the same instance returns early, so no undo step is recorded for a
                // no-op.
                if (_propertyReferencesVM == value) return;
                Undo.OnChangingField(this, "_propertyReferencesVM", _propertyReferencesVM, value, true, true); //UNDO
                this._propertyReferencesVM = value;
            }
        }
     
        /// <summary>
        /// Sets the indexer's metadata name to "DynamicInstanceProperty" instead of the default
        /// "Item". Reflection or binding code that looks the indexer up by name must use that name.
        /// </summary>
        [System.Runtime.CompilerServices.IndexerName("DynamicInstanceProperty")]
        public virtual object this[string key]
        {
            get
            {
                // Each Check call removes its marker from key through ref and reports whether the
                // marker was there, so after all four calls key is the bare property id. The flags
                // then choose which aspect of the property is returned.
                bool withValueValidation = ElementObjectM.CheckForValueValidationAndRemoveItFromKey(ref key);
                bool withTooltip = ElementObjectM.CheckForTooltipAndRemoveItFromKey(ref key);
                bool withUnit = ElementObjectM.CheckForUnitAndRemoveUnitFromKey(ref key);
                bool withPropertyNameOfValues = ElementObjectM.CheckForValuesAndRemoveItFromKey(ref key);

                // Reference keys never reach the own-property lookup. An unknown or invalid
                // reference yields null, and GetPropertyReference also removes an invalid
                // reference from both view-model and model as a side effect.
                if (PropertyReferenceVM.IsPropertyReferenceName(key))
                {
                    PropertyReferenceVM referenceVM = GetPropertyReference(key);
                    if (referenceVM != null && referenceVM.IsValid())
                    {
                        // A reference receives the unit, validation and tooltip flags. The
                        // listed-values flag is not forwarded.
                        return referenceVM.GetValue(withUnit, withValueValidation, withTooltip);
                    }
                    return null;
                }

                // The element's own data is searched first. When the key is absent, a subclass can
                // supply the value through GetLogicalDynamicProperty; only when that hook returns
                // false does the lookup fall through to reflection below.
                BaseProperty ownProp = ModelAsElementObjectM.ElementData.Property(key);
                if (ownProp == null)
                {
                    object valueLogic = null;
                    if (GetLogicalDynamicProperty(key, withUnit, withValueValidation, withTooltip, ref valueLogic)) return valueLogic;
                }

                if (ownProp != null)
                {
                    // Only one aspect is returned per read. The priority is unit, then validation,
                    // then tooltip, then listed values, so a key carrying both unit and tooltip
                    // markers returns the unit-formatted grid value.
                    if (withUnit)
                    {
                        return ownProp.PropertyGridValue;
                    }

                    if (withValueValidation)
                    {
                        return ownProp.ValueValidation();
                    }

                    if (withTooltip)
                    {
                        return ownProp.Tooltip();
                    }

                    // Listed values are produced only for enum properties. Any other property type
                    // carrying that marker falls through and returns its raw Value.
                    if (withPropertyNameOfValues && ownProp is PropertyEnum)
                    {
                        return (ownProp as PropertyEnum).GetAllListedLocalizedValues().Values;
                    }

                    return ownProp.Value;
                }

                //Looking for other properties
                PropertyInfo info = this.GetType().GetProperty(key);//Static property
                if (info == null) return null;
                return info.GetValue(this, null);
            }
            set
            {
                // On write only the unit marker is stripped; the value itself is passed on
                // unchanged and not unit-converted here. Whether it is interpreted as a grid value
                // is up to the property's adaptation function.
                bool withUnit = ElementObjectM.CheckForUnitAndRemoveUnitFromKey(ref key);

                // A valid reference forwards the write to the referenced property and refreshes
                // this element's grid. An invalid or unknown reference falls through to the normal
                // lookup using the reference key as the property id.
                if (PropertyReferenceVM.IsPropertyReferenceName(key))
                {
                    PropertyReferenceVM referenceVM = GetPropertyReference(key);
                    if (referenceVM != null && referenceVM.IsValid())
                    {
                        referenceVM.SetValue(value);
                        UpdateMyPropertyGrid();
                        return;
                    }
                }

                BaseProperty ownProp = ModelAsElementObjectM.ElementData.Property(key);
                if (ownProp == null)
                {
                    // For keys that are not in ElementData, the subclass hook gets the first
                    // chance, then a CLR property of the same name is set through reflection. A
                    // key matching neither is dropped silently.
                    if (ChangeLogicalDynamicProperty(key, value)) return;

                    PropertyInfo info = this.GetType().GetProperty(key);//Static property
                    if (info == null) return;
                    info.SetValue(this, value, null);
                    return;
                }

                // The adaptation function may rewrite value in place and returns a message when
                // the input was not acceptable as given. A null or empty message means the value
                // passed unchanged or was adapted silently.
                string valueIsInvalidMessage = ownProp.ValueAdaptationFunction(ref value, this);

                // An adaptation message is always shown as an information box, unless another one
                // is already up. Processing then continues with the adapted value, and stops early
                // only when that value equals the current one.
                if (!string.IsNullOrEmpty(valueIsInvalidMessage))
                {
                    if (!_dialogIsAlreadyShowed)
                    {
                        _dialogIsAlreadyShowed = true;
                        SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox(valueIsInvalidMessage, "IDS_Warning", MessageBoxButton.OK, MessageBoxImage.Information);
                        _dialogIsAlreadyShowed = false;
                    }

                    // An equal value is written again only when the property still reports that it
                    // uses its default value. Otherwise the write ends here and no changing,
                    // changed or evaluation work is done.
                    if (ownProp.IsEqualValue(value))
                    {
                        if (ownProp.IsUsedDefaultValue())
                        {

                            ownProp.Value = value;
                        }
                        return;
                    }
                }

                // This check covers the case without an adaptation message. Equal values end the
                // write before any change events are raised.
                if (ownProp.IsEqualValue(value))
                {
                    if (ownProp.IsUsedDefaultValue())
                    {
                        ownProp.Value = value;
                    }
                    return;
                }

                // The value is passed by ref, so changing handlers can replace it; this class's
                // own OnPropertyChanging can open a dialog for PropertyDialog properties. That is
                // why equality is tested again immediately afterwards.
                RaisePropertyChanging(key, this.ModelAsElementObjectM[key], ref value);

                if (ownProp.IsEqualValue(value))
                {
                    if (ownProp.IsUsedDefaultValue())
                    {
                        ownProp.Value = value;
                    }

                    // A handler that brought the value back to the current one still triggers a
                    // grid refresh, so the editor shows the kept value instead of the rejected
                    // input.
                    UpdateMyPropertyGrid();
                    return;
                }

                // The value is committed here. Every later step in this setter runs only after a
                // real change.
                ownProp.Value = value;

                // Check is any slave has set property "Use as alarm reset". In such cases warning message popup is executed and property "Use as alarm reset" is set to false.
                if (key == "IDP_Use_as_Alarm_Reset")
                {
                    if (RootDocument != null)
                    {
                        List<ObjectVM> objVMDescendants = RootDocument.CollectAllDirectAndIndirectDescendants();
                        IEnumerable<LogicalDeviceVM> slaves = objVMDescendants.OfType<LogicalDeviceVM>().Where(o => o.IsSlave);
                        foreach (LogicalDeviceVM device in slaves)
                        {
                            IEnumerable<LogicalElementVM> startResetFunction = device.ConnectedElementsVM.Where(o => o.DefaultNameIDS == "IDS_Start_Reset");
                            foreach (LogicalElementVM function in startResetFunction)
                            {
                                IEnumerable<KeyValuePair<string, BaseProperty>> useAsReset = function.ElementData.Properties.Where(o => o.Key == "IDP_Use_as_Alarm_Reset");
                                foreach (KeyValuePair<string, BaseProperty> resetProp in useAsReset)
                                {
                                    // The cast assumes the property value is a boxed bool.
                                    if ((bool)resetProp.Value.Value)
                                    {
                                        SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox(LocalizationMgr.GetString("IDS_Warning_AlarmReset_On_Slaves"), "IDS_Info", MessageBoxButton.OK, MessageBoxImage.Information);
                                        resetProp.Value.Value = false;
                                        value = false;
                                        // Forcing false goes through the same changing-event and
                                        // equality path as a normal write, so handlers can react
                                        // to the forced value. The surrounding loops keep going
                                        // and can show the message again for further slave
                                        // functions.
                                        RaisePropertyChanging(key, this.ModelAsElementObjectM[key], ref value);
                                        if (ownProp.IsEqualValue(value))
                                        {
                                            if (ownProp.IsUsedDefaultValue())
                                            {
                                                ownProp.Value = value;
                                            }
                                            UpdateMyPropertyGrid();
                                            return;
                                        }
                                        ownProp.Value = value;
                                    }
                                }
                            }
                        }
                    }
                }

                // This key is queued in the shared evaluator and evaluated at once. FlagChanged
                // tells whether the run changed something, and only then is the grid refreshed.
                PropertyEvaluator.Current.AddPropertyToEvaluate(this, key);
                PropertyEvaluator.Current.Evaluate(this, key);
                if (PropertyEvaluator.Current.FlagChanged)
                {
                    UpdateMyPropertyGrid();
                }

                // NotifyNewPropertyValue pushes the new value to registered dependents and raises
                // PropertyChanged for the id and its unit, validation and tooltip variants.
                NotifyNewPropertyValue(ownProp);
                // Library flags on the property definition decide the extra work.
                // UpdateLocalProperties re-runs dependences, evaluation and overrides over this
                // element's subtree, while the other flag refreshes the whole document's grid.
                if (ownProp.LibraryProperty.IsFlag(LibraryBaseProperty.PropertyFlags.UpdateLocalPropertiesOnChange))
                {
                    UpdateLocalProperties();
                }

                if (ownProp.LibraryProperty.IsFlag(LibraryBaseProperty.PropertyFlags.UpdatePropertyGridOnChange))
                {
                    DocumentVM docVM = RootDocument;
                    if (docVM != null)
                    {
                        docVM.UpdatePropertyGrid();
                    }
                }

                // A width change re-sorts the visual input terminals under every connector on two
                // named schemes. The order follows the localized browser name of each terminal's
                // logical input terminal, so it matches the current language.
                if (key == "IDP_Width")
                {
                    #region DFL/LOG
                    if (RootDocument != null)
                    {
                        if (RootDocument.Schemes.Count > 0)
                        {
                            // The scheme is found by comparing browser names with the localized
                            // scheme name, so the match depends on the active localization.
                            ObjectVM documentFunctionalSheetVM = RootDocument.Schemes.Where(o => o.BrowserName == LocalizationMgr.GetString("IDS_Functional_Scheme")).ElementAt(0);
                            foreach (ObjectVM connectorVM in documentFunctionalSheetVM.ChildrenVM)
                            {
                                List<VisualTerminalInVM> listVisualTerrminalIn = new List<VisualTerminalInVM>();
                                List<string> sortList = new List<string>();
                                IEnumerable<VisualTerminalInVM> visTerminalsIn = connectorVM.ChildrenVM.OfType<VisualTerminalInVM>();
                                listVisualTerrminalIn.AddRange(visTerminalsIn);
                                //do the sorting manualy, so that the localization of logic component names also works
                                for (int i = 0; i < listVisualTerrminalIn.Count; i++)
                                {
                                    sortList.Add(listVisualTerrminalIn.ElementAt(i).LogicalTerminalInVM.BrowserName);
                                }
                                // Null names sort first, and the rest use string.CompareTo, which
                                // compares by the current culture. For example, the names "B",
                                // null and "A" sort to null, "A", "B".
                                sortList.Sort(delegate (string x, string y)
                                {
                                    if (x == null && y == null) return 0;
                                    else if (x == null) return -1;
                                    else if (y == null) return 1;
                                    else return x.CompareTo(y);
                                });
                                // For sorted position i, the first remaining terminal with that
                                // name is taken and removed from the working list, so two
                                // terminals with the same name map to different objects. It is
                                // then moved to index i of ChildrenVM. Example: children [X, Tb,
                                // Ta] become [Ta, X, Tb] and then [Ta, Tb, X], so sorted terminals
                                // fill the front and other children end up after them.
                                for (int i = 0; i < sortList.Count; i++)
                                {
                                    var terminal = listVisualTerrminalIn.First(o => o.LogicalTerminalInVM.BrowserName == sortList.ElementAt(i));
                                    listVisualTerrminalIn.Remove(terminal);
                                    connectorVM.ChildrenVM.Move(connectorVM.ChildrenVM.IndexOf(terminal), i);
                                }
                            }
                        }
                        if (RootDocument.Schemes.Count > 0)
                        {
                            // The same re-sorting is applied to the groups scheme, again found by
                            // its localized browser name.
                            ObjectVM documentFunctionalSheetVM = RootDocument.Schemes.Where(o => o.BrowserName == LocalizationMgr.GetString("IDS_Groups")).ElementAt(0);
                            foreach (ObjectVM connectorVM in documentFunctionalSheetVM.ChildrenVM)
                            {
                                List<VisualTerminalInVM> listVisualTerrminalIn = new List<VisualTerminalInVM>();
                                List<string> sortList = new List<string>();
                                IEnumerable<VisualTerminalInVM> visTerminalsIn = connectorVM.ChildrenVM.OfType<VisualTerminalInVM>();
                                listVisualTerrminalIn.AddRange(visTerminalsIn);
                                //do the sorting manualy, so that the localization of logic component names also works
                                for (int i = 0; i < listVisualTerrminalIn.Count; i++)
                                {
                                    sortList.Add(listVisualTerrminalIn.ElementAt(i).LogicalTerminalInVM.BrowserName);
                                }
                                sortList.Sort(delegate (string x, string y)
                                {
                                    if (x == null && y == null) return 0;
                                    else if (x == null) return -1;
                                    else if (y == null) return 1;
                                    else return x.CompareTo(y);
                                });
                                for (int i = 0; i < sortList.Count; i++)
                                {
                                    var terminal = listVisualTerrminalIn.First(o => o.LogicalTerminalInVM.BrowserName == sortList.ElementAt(i));
                                    listVisualTerrminalIn.Remove(terminal);
                                    connectorVM.ChildrenVM.Move(connectorVM.ChildrenVM.IndexOf(terminal), i);
                                }
                            }
                        }
                    }
                    #endregion DFL/LOG
                }

                #region LOG
                // This step runs only under one specific branding name, and only when the
                // terminal-in property was written. Every logical output terminal in the document
                // that has both a linked logical input terminal and a visual terminal gets the
                // input terminal's comment copied as a string. A change is then raised on the
                // visual terminal so the displayed comment updates.
                if (AppInfo.BrandingName == "Alleza" && key == "IDP_TerminalIn")
                {
                    if (RootDocument != null)
                    {
                        List<ObjectVM> objVMDescendants = RootDocument.CollectAllDirectAndIndirectDescendants();
                        IEnumerable<LogicalTerminalOutVM> loTerminalOut = objVMDescendants.OfType<LogicalTerminalOutVM>();
                        if (loTerminalOut.Count() > 0)
                        {
                            for (int i = 0; i < loTerminalOut.Count(); i++)
                            {
                                if (loTerminalOut.ElementAt(i).LogicalTerminalInVM != null)
                                {
                                    if (loTerminalOut.ElementAt(i).VisualTerminalOut != null)
                                    {
                                        // The first "IDP_Comment" entry is read through
                                        // PropertyGridValue, so the grid-formatted value is copied
                                        // rather than the raw Value.
                                        object propValue = loTerminalOut.ElementAt(i).LogicalTerminalInVM.ElementData.Properties.Where(o => o.Key == "IDP_Comment").ElementAt(0).Value.PropertyGridValue;
                                        loTerminalOut.ElementAt(i).ElementData.Properties.Where(o => o.Key == "IDP_Comment").ElementAt(0).Value.PropertyGridValue = propValue.ToString();
                                        loTerminalOut.ElementAt(i).VisualTerminalOut.RaisePropertyChangedPublic("IDP_Comment");
                                    }
                                }
                            }
                        }
                    }
                }
                #endregion LOG
            }
        }

        /// <summary>
        /// Dynamic member access routes through the indexer. The method always returns true, so an
        /// unknown member reads as null instead of causing a binder exception.
        /// </summary>
        public override bool TryGetMember(GetMemberBinder binder, out object result)
        {
            result = this[binder.Name];
            return true;
        }

        /// <summary>
        /// Dynamic member writes take the same full setter pipeline as the indexer, and always
        /// report success even when the key was dropped.
        /// </summary>
        public override bool TrySetMember(SetMemberBinder binder, object value)
        {
            this[binder.Name] = value;
            return true;
        }

        /// <summary>
        /// value is left untouched and false is returned when IsPropertyExist rejects the name.
        /// That check looks at dynamic properties, including references, first and then at the base
        /// class.
        /// </summary>
        public bool GetPropertyValue(string property, ref object value)
        {
            if (IsPropertyExist(property))
            {
                value = this[property];
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns null when the model is not an ElementObjectM. Most members below dereference it
        /// without checking, so they assume a model of that type.
        /// </summary>
        public ElementObjectM ModelAsElementObjectM
        {
            get
            {
                return this.Model as ElementObjectM;
            }
        }

        /// <summary>
        /// Returns null when the model has no element data, otherwise the library object id stored
        /// in it.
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
        /// The help keyword comes from the model's library definition. It is null when no
        /// definition is found.
        /// </summary>
        public override string HelpKeyword
        {
            get
            {
                ElementObjectM elementObjectM = ModelAsElementObjectM;
                LibraryObject libObj = elementObjectM.GetDefinition();
                if (libObj == null)
                    return null;
                return libObj.HelpKeyword;
            }
        }

        public override string LibraryIdForBrowser
        {
            get { return LibraryId; }
        }

        /// <summary>
        /// This value is passed into the notification collections created below. A subclass
        /// returning false makes AddPropertyNotification replace a still-empty map whose flag is
        /// set with one built from this value.
        /// </summary>
        protected virtual bool MakeCompilationDirty
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Dependences are registered before evaluation so that evaluated values reach every
        /// listener. base.OnLoaded runs only after all three steps.
        /// </summary>
        public override void OnLoaded()
        {
            UpdatePropertyDependences();
            EvaluateProperties();
            UpdatePropertyOverrides();//override have to be done after properties are evluated -> otherwse variables override that depends on other variablesdon't work corretccly
            base.OnLoaded();
        }

        /// <summary>
        /// Maps a source key to the notifications that target properties on other elements. The key
        /// is a dynamic property id, or a CLR property name such as Name. Entries whose target has
        /// died are pruned lazily whenever the source notifies, and an empty list removes its key.
        /// </summary>
        UndoObservableDictionary<string, UndoObservableCollection<PropertyNotificationVM>> _propertyNofitications = new UndoObservableDictionary<string, UndoObservableCollection<PropertyNotificationVM>>();

        /// <summary>
        /// For each live notification, an override-type one copies the value straight into the
        /// target property. Any other type queues the target property in the shared evaluator. Dead
        /// targets are removed after the loop, and the evaluator then runs once from the first
        /// queued item.
        /// </summary>
        public virtual void NotifyNewPropertyValue(BaseProperty prop)
        {
            UndoObservableCollection<PropertyNotificationVM> propNotifications;
            if (_propertyNofitications.TryGetValue(prop.Id, out propNotifications))
            {
                List<PropertyNotificationVM> toRemove = new List<PropertyNotificationVM>();

                // Dead entries are collected and removed only after the loop, because removing
                // them while enumerating the collection would invalidate the enumerator.
                foreach (PropertyNotificationVM notification in propNotifications)
                {
                    if (!notification.OwnerObjectVM.IsAlive)
                    {
                        toRemove.Add(notification);
                    }
                    else
                    {
                        if (notification.OverridePropertyDependence)
                        {
                            notification.OverrideProperty(prop);
                        }
                        else
                        {
                            PropertyEvaluator.Current.AddPropertyToEvaluate(notification.OwnerObjectVM, notification.NameOfPropertyToNotify);
                        }
                    }
                }

                foreach (PropertyNotificationVM vm in toRemove)
                {
                    propNotifications.Remove(vm);
                }
                if (propNotifications.Count() == 0)
                {
                    _propertyNofitications.Remove(prop.Id);
                }

                PropertyEvaluator.Current.EvaluateRunFromFirst();
                if (PropertyEvaluator.Current.FlagChanged)
                {
                    UpdateMyPropertyGrid();
                }
            }

            // This part runs even when no notifications are registered. It is suppressed while a
            // document is opening or when the evaluator asks callers not to raise change events.
            // The unit and validation variants are raised only when they can exist.
            if (PropertyEvaluator.Current.CallRaisePropertyChanged && !DocumentVM.IsOpening)
            {
                RaisePropertyChanged(prop.Id);

                if (prop.HasUnit) RaisePropertyChanged(prop.IdWithUnit);
                if (prop.ValueValidationCache != null) RaisePropertyChanged(prop.IdWithValueValidation);
                RaisePropertyChanged(prop.IdWithTooltip);
            }
        }

        public override void RaiseAllNamesProperties()
        {
            base.RaiseAllNamesProperties();

            // A rename also reaches listeners that registered on the static "Name" key, for
            // example through override links to this element's name.
            this.NotifyNewStaticPropertyValue(nameof(Name));
        }

        /// <summary>
        /// Mirrors NotifyNewPropertyValue for CLR properties. Override targets receive the
        /// reflected value, and are skipped when the type has no such property. No PropertyChanged
        /// events are raised here.
        /// </summary>
        public virtual void NotifyNewStaticPropertyValue(string name)
        {
            UndoObservableCollection<PropertyNotificationVM> propNotifications;
            if (_propertyNofitications.TryGetValue(name, out propNotifications))
            {
                List<PropertyNotificationVM> toRemove = new List<PropertyNotificationVM>();

                foreach (PropertyNotificationVM notification in propNotifications)
                {
                    if (!notification.OwnerObjectVM.IsAlive)
                    {
                        toRemove.Add(notification);
                    }
                    else
                    {
                        if (notification.OverridePropertyDependence)
                        {
                            if (GetType().GetProperty(name) != null)
                            {
                                notification.OverridePropertyWithValue(GetType().GetProperty(name).GetValue(this, null));
                            }
                        }
                        else
                        {
                            PropertyEvaluator.Current.AddPropertyToEvaluate(notification.OwnerObjectVM, notification.NameOfPropertyToNotify);
                        }
                    }
                }

                foreach (PropertyNotificationVM vm in toRemove)
                {
                    propNotifications.Remove(vm);
                }
                if (propNotifications.Count() == 0)
                {
                    _propertyNofitications.Remove(name);
                }

                PropertyEvaluator.Current.EvaluateRunFromFirst();
                if (PropertyEvaluator.Current.FlagChanged)
                {
                    UpdateMyPropertyGrid();
                }
            }
        }



        public void ResetPropertyToDefaultValue(BaseProperty prop)
        {
            (Commands.ResetPropertyValueCommand as ResetPropertyValueCommand).Instance = this;
            (Commands.ResetPropertyValueCommand as ResetPropertyValueCommand).PropertyName = prop.Id;
            Commands.ResetPropertyValueCommand.Execute(null);

            // After the reset, the property is re-evaluated and its dependents notified, so
            // derived values follow the restored default.
            this.EvaluateProperty(prop.Id);
            this.NotifyNewPropertyValue(prop);
        }

        /// <summary>
        /// Registers a link from a source key on this element to a property on destinationObjectVM,
        /// or returns the existing one. It returns null while undoing or redoing and when the
        /// destination is not alive. A link with the same target, property and override flag is
        /// reused, so registering A.IDP_X to B.IDP_Y twice returns the same object and leaves one
        /// entry.
        /// </summary>
        public PropertyNotificationVM AddPropertyNotification(string sourceProperty, ElementObjectVM destinationObjectVM, string destinationProperty, bool overrideProperty = false)
        {
            if (UndoRoot.Current.IsUndoingOrRedoing) return null;

            if (!destinationObjectVM.IsAlive) return null;

            // When the map is still empty and its dirty flag differs from this element's
            // MakeCompilationDirty, it is recreated with the element's setting before anything is
            // added.
            if (!MakeCompilationDirty && _propertyNofitications.MakeCompilationDirty && _propertyNofitications.Count == 0) //Dirty bit was dirty in the previous version -> do a complete compilation
            {
                _propertyNofitications = new UndoObservableDictionary<string, UndoObservableCollection<PropertyNotificationVM>>(true, MakeCompilationDirty); //UNDO
            }

            PropertyNotificationVM res = null;
            if (_propertyNofitications.ContainsKey(sourceProperty))
            {
                UndoObservableCollection<PropertyNotificationVM> propNotifications = _propertyNofitications[sourceProperty];
                foreach (PropertyNotificationVM notification in propNotifications)
                {
                    if (notification.OwnerObjectVM == destinationObjectVM && notification.NameOfPropertyToNotify == destinationProperty && notification.OverridePropertyDependence == overrideProperty)
                    {
                        return notification;
                    }
                }
                res = new PropertyNotificationVM(destinationObjectVM, destinationProperty, overrideProperty);
                propNotifications.Add(res);
            }
            else
            {
                UndoObservableCollection<PropertyNotificationVM> notifications = new UndoObservableCollection<PropertyNotificationVM>(true, MakeCompilationDirty); //UNDO  
                res = new PropertyNotificationVM(destinationObjectVM, destinationProperty, overrideProperty);
                notifications.Add(res);
                _propertyNofitications.Add(sourceProperty, notifications);
            }
            return res;
        }

        /// <summary>
        /// Only the validation and unit markers are stripped here, not the tooltip marker. A
        /// reference counts only when it resolves and its target property exists. Otherwise a
        /// public CLR property or a model dynamic property with the name is enough.
        /// </summary>
        public bool HasProperty(string propertyName)
        {
            ElementObjectM.CheckForValueValidationAndRemoveItFromKey(ref propertyName);
            ElementObjectM.CheckForUnitAndRemoveUnitFromKey(ref propertyName);

            if (PropertyReferenceVM.IsPropertyReferenceName(propertyName))
            {
                PropertyReferenceVM referenceVM = GetPropertyReference(propertyName);
                return (referenceVM != null && referenceVM.HasProperty());
            }

            PropertyInfo info = this.GetType().GetProperty(propertyName);//Static property
            return (info != null) || ModelAsElementObjectM.HasDynamicProperty(propertyName);
        }

        /// <summary>
        /// Unlike HasProperty, this strips the tooltip marker too and ignores CLR properties. Only
        /// references and the model's dynamic properties count.
        /// </summary>
        public bool HasDynamicProperty(string propertyName)
        {
            ElementObjectM.CheckForValueValidationAndRemoveItFromKey(ref propertyName);
            ElementObjectM.CheckForTooltipAndRemoveItFromKey(ref propertyName);
            ElementObjectM.CheckForUnitAndRemoveUnitFromKey(ref propertyName);

            if (PropertyReferenceVM.IsPropertyReferenceName(propertyName))
            {
                PropertyReferenceVM referenceVM = GetPropertyReference(propertyName);
                return (referenceVM != null && referenceVM.HasProperty());
            }
            return ModelAsElementObjectM.HasDynamicProperty(propertyName);
        }

        /// <summary>
        /// The return type differs by case. A reference yields whatever it exposes, a CLR property
        /// yields its PropertyInfo, and anything else yields the model's BaseProperty or null.
        /// Callers must test the type, as AddPropertyGridCategory does.
        /// </summary>
        public object GetProperty(string propertyName)
        {
            ElementObjectM.CheckForValueValidationAndRemoveItFromKey(ref propertyName);
            ElementObjectM.CheckForUnitAndRemoveUnitFromKey(ref propertyName);

            if (PropertyReferenceVM.IsPropertyReferenceName(propertyName))
            {
                PropertyReferenceVM referenceVM = GetPropertyReference(propertyName);
                if (referenceVM != null)
                {
                    return referenceVM.GetProperty();
                }
            }

            PropertyInfo info = this.GetType().GetProperty(propertyName);//Static property
            return info ?? GetDynamicProperty(propertyName);
        }

        public object GetDynamicProperty(string propertyName)
        {
            ElementObjectM.CheckForValueValidationAndRemoveItFromKey(ref propertyName);
            ElementObjectM.CheckForTooltipAndRemoveItFromKey(ref propertyName);
            ElementObjectM.CheckForUnitAndRemoveUnitFromKey(ref propertyName);

            if (PropertyReferenceVM.IsPropertyReferenceName(propertyName))
            {
                PropertyReferenceVM referenceVM = GetPropertyReference(propertyName);
                if (referenceVM != null)
                {
                    return referenceVM.GetProperty();
                }
            }
            // A reference key whose reference cannot be resolved reaches this model lookup with
            // the reference key unchanged.
            return ModelAsElementObjectM.Property(propertyName);
        }

        /// <summary>
        /// Returns the first property, in the dictionary's enumeration order, whose key matches the
        /// predicate and whose type is T. It returns null when nothing matches or the element has
        /// no data.
        /// </summary>
        public T GetDynamicProperty<T>(Predicate<string> propNameMatch) where T : BaseProperty
        {
            var elementData = ModelAsElementObjectM.ElementData;
            if (elementData != null)
            {
                foreach (var property in elementData.Properties)
                {
                    if (propNameMatch.Invoke(property.Key) && property.Value is T)
                    {
                        return property.Value as T;
                    }
                }
            }
            return default(T);
        }

        /// <summary>
        /// The property grid item is this view-model itself; the grid edits it through the indexer.
        /// </summary>
        public object Instance
        {
            get
            {
                return this;
            }
        }

        /// <summary>
        /// Returns null when there is no element data, and an empty list when the definition is not
        /// a library element. Library categories are added first, each with its subcategories
        /// before its own properties. Then every exported reference gets its own category, placed
        /// at the end.
        /// </summary>
        public virtual List<PropertyDescriptor> GetPropertyGridProperties()
        {
            if (ModelAsElementObjectM.ElementData == null)
            {
                return null;
            }

            List<PropertyDescriptor> propertyDescriptors = new List<PropertyDescriptor>();

            LibraryElement libraryElement = ModelAsElementObjectM.GetDefinition() as LibraryElement;
            if(libraryElement == null)
            {
                return propertyDescriptors;
            }
            #region Catagories and Properties added via XPG
            foreach (var c in libraryElement.LibraryElementData.Categories)
            {
                if (c.Value is PropertyGridCategory)
                {
                    AddPropertyGridCategory(c.Value as PropertyGridCategory, ref propertyDescriptors);
                }
            }
            #endregion

            #region Exported Properties added via gui
            if (PropertyReferencesVM != null)
            {
                foreach (var o_ in PropertyReferencesVM.ToArray())
                {
                    var o = o_.Value;
                    // Each reference gets a separate single-property category. Two references from
                    // the same owner therefore produce two categories with the same display name.
                    string groupName = LocalizationMgr.GetString("IDS_Exported_Properties_Of") + " " + o.Owner.Name;
                    PropertyGridCategory defCat = new PropertyGridCategory()
                    {
                        DisplayName = groupName,
                    };
                    var propInGroup = new PropertyInCategory() { PropertyId = o.Key };
                    defCat.PropertiesIds.Add(propInGroup);
                    AddPropertyGridCategory(defCat, ref propertyDescriptors, true);
                }
            }
            #endregion

            return propertyDescriptors;
        }
        /// <summary>
        /// Provide the static properties for the PropertyGrid.
        /// For example: this.ModelAsElementObjectM.InstanceId
        /// </summary>
        /// <returns></returns>
        public virtual PropertyDescriptorCollection GetStaticPropertyGridProperties()
        {
            // Every public property found by TypeDescriptor is wrapped, except the two
            // grid-position properties. When CanChangeMyProperties is false, all of them become
            // read-only.
            var readOnly = !this.CanChangeMyProperties;
            var propertyDescriptferCollection = TypeDescriptor.GetProperties(this);
            var dynamicPropertyDescriptors = new List<PropertyDescriptor>();
            foreach (PropertyDescriptor propDesc in propertyDescriptferCollection)
            {
                //ignore native properties of this class that shouldn't be visilble for the user
                if (propDesc.Name == nameof(VisualElementVM.LeftPropertyGrid)) continue;
                if (propDesc.Name == nameof(VisualElementVM.TopPropertyGrid)) continue;

                dynamicPropertyDescriptors.Add(new CustomPropertyDescriptor(propDesc, this, propDesc.Name, propDesc.Category, false, false, readOnly));
            }

            return new PropertyDescriptorCollection(dynamicPropertyDescriptors.ToArray());
        }

        /// <summary>
        /// The logical type of the element (of its model's library definition); empty for
        /// elements without one. The property tree sheets filter their owners by it.
        /// </summary>
        public virtual string LogicalType
        {
            get { return (ModelAsElementObjectM as LogicalElementM)?.InstanceLogicalType ?? string.Empty; }
        }

        public ICommand ExportPropertyCommand
        {
            get
            {
                // The command objects come from the shared Commands holder and are exposed here so
                // views can bind to them on each element.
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

        /// <summary>
        /// Returns this element only when the property id is in its own data, and null otherwise.
        /// Subclasses may redirect ownership, and callers such as AddPropertyReference fall back to
        /// the original owner on null.
        /// </summary>
        public virtual ElementObjectVM GetPropertyOwner(string propertyName)
        {
            if (ModelAsElementObjectM.ElementData.Properties.ContainsKey(propertyName))
            {
                return this;
            }
            else
            {
                return null;
            }
        }


        /// <summary>
        /// Each phase runs over the whole subtree before the next one starts: dependences,
        /// evaluation, the optional children-array order fix, then overrides. So overrides see
        /// values that are already evaluated everywhere in the subtree.
        /// </summary>
        public virtual void UpdateProperties(bool withChildrenArrayChildNumberFix = false)
        {
            UpdatePropertyDependencesInObjectTree();
            UpdatePropertiesInObjectTree();
            if (withChildrenArrayChildNumberFix)
            {
                ChildrenArrayChildNumberFixInObjectTree();
            }
            UpdatePropertyOverridesInObjectTree();
        }

        /// <summary>
        /// Same sequence as UpdateProperties, but it calls the ForVis tree walk, which does the
        /// same per-node evaluation.
        /// </summary>
        public virtual void UpdatePropertiesForVis(bool withChildrenArrayChildNumberFix)
        {
            UpdatePropertyDependencesInObjectTree();
            UpdatePropertiesInObjectTreeForVis();
            if (withChildrenArrayChildNumberFix)
            {
                ChildrenArrayChildNumberFixInObjectTree();
            }
            UpdatePropertyOverridesInObjectTree();
        }

        /// <summary>
        /// Same sequence as UpdateProperties, but it calls the ForLog tree walk, which does the
        /// same per-node evaluation.
        /// </summary>
        public virtual void UpdatePropertiesForLog(bool withChildrenArrayChildNumberFix)
        {
            UpdatePropertyDependencesInObjectTree();
            UpdatePropertiesInObjectTreeForLog();
            if (withChildrenArrayChildNumberFix)
            {
                ChildrenArrayChildNumberFixInObjectTree();
            }
            UpdatePropertyOverridesInObjectTree();
        }

        /// <summary>
        /// Local means this element and its subtree, without the children-array order fix.
        /// </summary>
        public virtual void UpdateLocalProperties()
        {
            UpdateProperties(false);
        }

        public virtual void UpdateLocalPropertiesForVis()
        {
            UpdatePropertiesForVis(false);
        }

        public virtual void UpdateLocalPropertiesForLog()
        {
            UpdatePropertiesForLog(false);
        }

        /// <summary>
        /// Walks in pre-order, this element first. Only ElementObjectVM children are followed, so a
        /// child of another type cuts off its whole subtree.
        /// </summary>
        public void ChildrenArrayChildNumberFixInObjectTree()
        {
            ChildrenArrayChildNumberFix();
            foreach (var child in ChildrenVM)
            {
                if (child is ElementObjectVM)
                {
                    (child as ElementObjectVM).ChildrenArrayChildNumberFixInObjectTree();
                }
            }
        }

        /// <summary>
        /// A hook with no effect here, run for every node during the optional fix phase.
        /// </summary>
        protected virtual void ChildrenArrayChildNumberFix()
        {

        }

        /// <summary>
        /// Every property is queued without immediate evaluation, and then the evaluator runs once.
        /// The grid refreshes only when that run reports a change. An element without data returns
        /// at once.
        /// </summary>
        public void EvaluateProperties()
        {
            if (ModelAsElementObjectM.ElementData == null) return;
            foreach (var p in ModelAsElementObjectM.ElementData.Properties)
            {
                EvaluateProperty(p.Key, false);
            }
            PropertyEvaluator.Current.EvaluateRunFromFirst();
            if (PropertyEvaluator.Current.FlagChanged)
            {
                UpdateMyPropertyGrid();
            }
        }

        /// <summary>
        /// An id missing from this element's data only has its notification entry dropped, then the
        /// method returns. Otherwise the id is queued, and its non-override dependents are visited
        /// only when AddPropertyToEvaluate returns true. Each dependent's EvaluateProperty runs
        /// with its default immediate evaluation.
        /// </summary>
        public void EvaluateProperty(string propertyName, bool evaluateImmediately = true)
        {
            if (!ModelAsElementObjectM.ElementData.Properties.ContainsKey(propertyName))
            {
                //Remove all notifications pointing to this non existent property
                if (_propertyNofitications.ContainsKey(propertyName))
                {
                    _propertyNofitications.Remove(propertyName);
                }

                return;
            }

            bool addedToEvaluate = PropertyEvaluator.Current.AddPropertyToEvaluate(this, propertyName);

            if (addedToEvaluate && _propertyNofitications.ContainsKey(propertyName)) //The notifications are also added when RaisePropertyChanged is called, this avoids double notification computes
            {
                UndoObservableCollection<PropertyNotificationVM> propNotifications = _propertyNofitications[propertyName];
                List<PropertyNotificationVM> toRemove = new List<PropertyNotificationVM>();

                //collection may be changed in AddPropertyToEvaluate()-->
                //therefore evaluate only the items which were in the collection, when addedToEvaluate were set to true
                List<PropertyNotificationVM> tempCollection = propNotifications.ToList();
                foreach (PropertyNotificationVM notification in tempCollection)
                {
                    if (!notification.OwnerObjectVM.IsAlive)
                    {
                        toRemove.Add(notification);
                    }
                    else
                    {
                        if (!notification.OverridePropertyDependence)
                        {
                            // Override-type dependents are not evaluated here; they receive values
                            // through OverrideProperty when the source notifies.
                            notification.OwnerObjectVM.EvaluateProperty(notification.NameOfPropertyToNotify);
                        }
                    }
                }

                // Notifications appended during the walk are evaluated too. With 3 items in the
                // snapshot and 5 now, indices 3 and 4 are evaluated. Dead entries found in the
                // snapshot are removed only afterwards.
                if ( propNotifications.Count() > tempCollection.Count() )
                {
                    for ( int i = tempCollection.Count(); i < propNotifications.Count(); i++ )
                    {
                        propNotifications[i].OwnerObjectVM.EvaluateProperty( propNotifications[i].NameOfPropertyToNotify );
                    }
                }
     
                foreach (PropertyNotificationVM vm in toRemove)
                {
                    propNotifications.Remove(vm);
                }
                if (propNotifications.Count() == 0)
                {
                    _propertyNofitications.Remove(propertyName);
                }
            }

            // EvaluateProperties passes false so it can run the evaluator once for all queued
            // properties, instead of once per property.
            if (evaluateImmediately)
            {
                PropertyEvaluator.Current.Evaluate(this, propertyName);
                if (PropertyEvaluator.Current.FlagChanged)
                {
                    UpdateMyPropertyGrid();
                }
            }
        }

        /// <summary>
        /// Pre-order recursion over ElementObjectVM children; EvaluateProperties on each node runs
        /// its own evaluator pass.
        /// </summary>
        public void UpdatePropertiesInObjectTree()
        {
            EvaluateProperties();
            foreach (var child in ChildrenVM)
            {
                if (child is ElementObjectVM)
                {
                    (child as ElementObjectVM).UpdatePropertiesInObjectTree();
                }
            }
        }

        public void UpdatePropertiesInObjectTreeForVis()
        {
            EvaluateProperties();
            foreach (var child in ChildrenVM)
            {
                if (child is ElementObjectVM)
                {
                    (child as ElementObjectVM).UpdatePropertiesInObjectTreeForVis();
                }
            }
        }

        public void UpdatePropertiesInObjectTreeForLog()
        {
            EvaluateProperties();
            foreach (var child in ChildrenVM)
            {
                if (child is ElementObjectVM)
                {
                    (child as ElementObjectVM).UpdatePropertiesInObjectTreeForLog();
                }
            }
        }

        /// <summary>
        /// Pre-order recursion that re-registers library notifications on every element node of the
        /// subtree.
        /// </summary>
        public void UpdatePropertyDependencesInObjectTree()
        {
            UpdatePropertyDependences();
            foreach (var child in ChildrenVM)
            {
                if (child is ElementObjectVM)
                {
                    (child as ElementObjectVM).UpdatePropertyDependencesInObjectTree();
                }
            }
        }

        /// <summary>
        /// Pre-order: a parent applies overrides to its direct children before those children apply
        /// their own overrides further down.
        /// </summary>
        public void UpdatePropertyOverridesInObjectTree()
        {
            UpdatePropertyOverrides();
            foreach (var child in ChildrenVM)
            {
                if (child is ElementObjectVM)
                {
                    (child as ElementObjectVM).UpdatePropertyOverridesInObjectTree();
                }
            }
        }

        /// <summary>
        /// Each property's library definition registers this instance's notifications under the
        /// property key. Elements without data are skipped.
        /// </summary>
        public void UpdatePropertyDependences()
        {
            if (ModelAsElementObjectM.ElementData != null)
            {
                foreach (var p in ModelAsElementObjectM.ElementData.Properties)
                {
                    p.Value.LibraryProperty.UpdateNofitications(this, p.Key);
                }
            }
        }

        /// <summary>
        /// Every child category of the definition is tried against every element child; the call
        /// only acts when the child's InstanceId equals the category Id. The work grows with
        /// categories times children.
        /// </summary>
        public void UpdatePropertyOverrides()
        {
            LibraryElement libObj = ModelAsElementObjectM.GetDefinition() as LibraryElement;
            if (libObj == null) return;

            List<ChildCategory> childCategories = libObj.GetAllChildCategories();
            foreach (ChildCategory childCategory in childCategories)
            {
                foreach (var ch in ChildrenVM)
                {
                    if (ch is ElementObjectVM)
                    {
                        UpdatePropertyOverridesForChildAndCategory(ch as ElementObjectVM, childCategory);//Long lasting operation
                    }
                }
            }
        }

        /// <summary>
        /// Same as UpdatePropertyOverrides but for one child; a null child or a definition that is
        /// not a library element does nothing.
        /// </summary>
        public void UpdatePropertyOverridesForChild(ElementObjectVM child)
        {
            if (child == null) return;
            LibraryElement libObj = ModelAsElementObjectM.GetDefinition() as LibraryElement;
            if (libObj == null) return;

            List<ChildCategory> childCategories = libObj.GetAllChildCategories();
            foreach (ChildCategory childCategory in childCategories)
            {
                UpdatePropertyOverridesForChildAndCategory(child, childCategory);
            }
        }

        /// <summary>
        /// A children-array child supplies its order number, and an override applies when either
        /// index is negative or both are equal. Example: a child with order number 2 and overrides
        /// indexed -1, 1 and 2 receives the first and third. A child of a plain category keeps
        /// index -1 and receives every override.
        /// </summary>
        public void UpdatePropertyOverridesForChildAndCategory(ElementObjectVM childElementObjectVM, ChildCategory childCategory)
        {
            if (childElementObjectVM.ModelAsElementObjectM.InstanceId == childCategory.Id)
            {
                int index = -1;
                if (childCategory is ChildrenArrayCategory)
                {
                    if (childElementObjectVM.HasDynamicProperty("IDP_ChildrenArrayProp_OrderNumber"))
                    {
                        // The cast assumes the order-number property holds a boxed int.
                        index = (int)childElementObjectVM["IDP_ChildrenArrayProp_OrderNumber"];
                    }
                }
                foreach (var prop in childCategory.OverrideProps)
                {
                    if (index < 0 || prop.Index < 0 || prop.Index == index)
                    {
                        OverrideProperty(childElementObjectVM, prop);//Long lasting operation
                    }
                }
            }
        }

        /// <summary>
        /// Single-property form of UpdatePropertyDependences; an unknown name or missing data does
        /// nothing.
        /// </summary>
        public void UpdatePropertyDependence(string propertyName)
        {
            BaseProperty prop;
            if (ModelAsElementObjectM.ElementData != null && ModelAsElementObjectM.ElementData.Properties.TryGetValue(propertyName, out prop))
            {
                prop.LibraryProperty.UpdateNofitications(this, propertyName);
            }
        }

        /// <summary>
        /// Consumes one path prefix per call and recurses until no known prefix remains. Example:
        /// "Parent.Children[Motor].IDP_Speed" moves to the parent, then to its child with
        /// InstanceId "Motor", and returns that child with restPath "IDP_Speed". Any failure
        /// returns null with a null restPath.
        /// </summary>
        public virtual ElementObjectVM GetElementObjectFromPropertyPath(string path, out string restPath, bool showAssert = true)
        {
            if (path.IndexOf("Parent.") == 0)
            {
                string restTempPath = path.Substring("Parent.".Length);
                // "Parent." with nothing after it is rejected rather than resolving to the parent
                // itself.
                if (string.IsNullOrEmpty(restTempPath))
                {
                    restPath = null;
                    return null;
                }

                ElementObjectVM parent = ParentVM as ElementObjectVM;
                if (parent == null)
                {
                    restPath = null;
                    return null;
                }
                return parent.GetElementObjectFromPropertyPath(restTempPath, out restPath, showAssert);
            }
            else if (path.IndexOf("Children[") == 0)
            {
                string restTempPath;
                // The key is the text between the first "[" and "]", and the rest is everything
                // after the first ".". The child is matched by model InstanceId among the
                // read-only children.
                string key = ExtractKeyFromPropertyPath(path, showAssert, out restTempPath);
                if (key == null)
                {
                    restPath = null;
                    return null;
                }

                ObjectVM child = ChildrenVMReadOnly.FirstOrDefault(obj => obj.Model is ElementObjectM && (obj.Model as ElementObjectM).InstanceId == key);
                if (child != null && child is ElementObjectVM)
                {
                    return (child as ElementObjectVM).GetElementObjectFromPropertyPath(restTempPath, out restPath, showAssert);
                }
                else
                {
                    restPath = null;
                    return null;
                }
            }
            else if (path.IndexOf("ChildrenArrayChild[") == 0)
            {
                string restTempPath;
                string key = ExtractKeyFromPropertyPath(path, showAssert, out restTempPath);
                if (key == null)
                {
                    restPath = null;
                    return null;
                }

                // The key has the form "prefix,number". "ChildrenArrayChild[Axis,2].IDP_X" picks
                // the child with InstanceId "Axis" whose order-number property is 2. "Axis,",
                // ",2", "Axis" and a non-numeric number are all rejected.
                int sep = key.IndexOf(',');
                if (sep == -1 || sep == 0 || sep + 1 >= key.Length)
                {
                    restPath = null;
                    return null;
                }
                string prefix = key.Substring(0, sep);
                string suffix = key.Substring(sep + 1);
                int orderNumber;
                if (!int.TryParse(suffix, out orderNumber))
                {
                    restPath = null;
                    return null;
                }
                foreach (var child in ChildrenVM.OfType<ElementObjectVM>())
                {
                    if (prefix == child.ModelAsElementObjectM.InstanceId)
                    {
                        var prop = child.ModelAsElementObjectM.Property("IDP_ChildrenArrayProp_OrderNumber") as PropertyInt;
                        if (prop != null)
                        {
                            if (orderNumber == (int)prop.Value)
                            {
                                return child.GetElementObjectFromPropertyPath(restTempPath, out restPath, showAssert);
                            }
                        }
                    }
                }
                restPath = null;
                return null;
            }
            else if (path.IndexOf("GlobalNetwork[") == 0)
            {
                string restTempPath;
                string key = ExtractKeyFromPropertyPath(path, showAssert, out restTempPath);
                if (key == null)
                {
                    restPath = null;
                    return null;
                }

                // Global network paths search the nearest LogicalTreeVM ancestor's children by
                // library definition Id, not by instance id. So the first instance of that
                // definition is taken.
                LogicalTreeVM logicalTreeVM = this.GetFirstAncestorAs<LogicalTreeVM>();
                if (logicalTreeVM == null)
                {
                    restPath = null;
                    return null;
                }

                ObjectVM child = logicalTreeVM.ChildrenVMReadOnly.FirstOrDefault(obj => obj.Model is ElementObjectM && (obj.Model as ElementObjectM).GetDefinition().Id == key);
                if (child != null && child is ElementObjectVM)
                {
                    return (child as ElementObjectVM).GetElementObjectFromPropertyPath(restTempPath, out restPath, showAssert);
                }
                else
                {
                    restPath = null;
                    return null;
                }
            }
            // With no known prefix, this element is the owner and the whole path is the remaining
            // property part.
            restPath = path;
            return this;
        }

        /// <summary>
        /// Returns null when resolution fails or nothing is left after the prefixes. The remaining
        /// text is looked up in the owner's data as an exact property id, without stripping
        /// markers.
        /// </summary>
        public virtual BaseProperty GetPropertyFromPropertyPath(string path, out ElementObjectVM owner, bool showAssert)
        {
            string restTempPath;
            owner = GetElementObjectFromPropertyPath(path, out restTempPath, showAssert);
            if (owner == null || string.IsNullOrEmpty(restTempPath)) return null;
            return owner.ModelAsElementObjectM.ElementData.Property(restTempPath);
        }

        protected virtual object GetValueFromSpecialPropertyPath(string path, out ElementObjectVM owner, out string dynamicPropertyName, bool showAssert)
        {
            // A hook returning null here; subclasses add path forms the prefix resolver does not
            // know.
            owner = null;
            dynamicPropertyName = null;
            return null;
        }

        /// <summary>
        /// Do not forget to set the dynamicPropertyName out parameter when you want to provoke an evaluation when the property changes. null otherwise.
        /// </summary>
        /// <param name="path"></param>
        /// <param name="owner"></param>
        /// <param name="dynamicPropertyName"></param>
        /// <param name="showAssert"></param>
        /// <returns></returns>
        public virtual object GetValueFromPropertyPath(string path, out ElementObjectVM owner, out string dynamicPropertyName, bool showAssert = true)
        {
            string restTempPath;
            // Resolution runs with asserts off. When it fails, the whole path is offered to the
            // special-path hook. A null from that hook also clears dynamicPropertyName.
            owner = GetElementObjectFromPropertyPath(path, out restTempPath, false);
            if (owner == null)
            {
                object specialRes = GetValueFromSpecialPropertyPath(path, out owner, out dynamicPropertyName, showAssert);
                if (specialRes != null)
                {
                    return specialRes;
                }
                else
                {
                    dynamicPropertyName = null;
                    return null;
                }
            }

            // The rest is split at its first dot into a property key and an optional field.
            // "IDP_Speed.Maximum" gives key "IDP_Speed" and field "Maximum"; "IDP_Speed" alone
            // gives no field and returns the value.
            int dot = restTempPath.IndexOf('.');
            string restPathKey;
            string restPathField;

            if (dot != -1)
            {
                restPathKey = restTempPath.Substring(0, dot);
                restPathField = restTempPath.Substring(dot + 1);
            }
            else
            {
                restPathKey = restTempPath;
                restPathField = null;
            }

            if (string.IsNullOrEmpty(restPathKey))
            {
                owner = null;
                dynamicPropertyName = null;
                return null;
            }

            // Only the unit marker is recognized in paths. With it, the value returned is the
            // grid-formatted PropertyGridValue instead of Value.
            bool withUnit = ElementObjectM.CheckForUnitAndRemoveUnitFromKey(ref restPathKey);

            var prop = owner.ModelAsElementObjectM.ElementData.Property(restPathKey);
            if (prop != null)
            {
                if (string.IsNullOrEmpty(restPathField))
                {
                    // dynamicPropertyName is set for every case of a found property, even an
                    // unknown field that returns null. This lets callers register a change
                    // notification on the property.
                    dynamicPropertyName = restPathKey;
                    if (withUnit)
                    {
                        return prop.PropertyGridValue;
                    }
                    else
                    {
                        return prop.Value;
                    }
                }

                dynamicPropertyName = restPathKey;
                switch (restPathField)
                {
                    case "Visible":
                        return prop.Visible();
                    case "Enable":
                        return prop.Enable();
                    case "ValueValidation":
                        return prop.ValueValidation();
                    case "ValidationResult":
                        return prop.ValidationResultCache;
                    case "DefaultValue":
                        return prop.DefaultValue();
                    case "Minimum":
                        // Range and unit fields exist only on int, float and uint properties. For
                        // any other type they return null.
                        if (prop is PropertyInt)
                        {
                            return (prop as PropertyInt).MinimumCache;
                        }
                        if (prop is PropertyFloat)
                        {
                            return (prop as PropertyFloat).MinimumCache;
                        }
                        if (prop is PropertyUInt)
                        {
                            return (prop as PropertyUInt).MinimumCache;
                        }
                        return null;
                    case "Maximum":
                        if (prop is PropertyInt)
                        {
                            return (prop as PropertyInt).MaximumCache;
                        }
                        if (prop is PropertyFloat)
                        {
                            return (prop as PropertyFloat).MaximumCache;
                        }
                        if (prop is PropertyUInt)
                        {
                            return (prop as PropertyUInt).MaximumCache;
                        }
                        return null;
                    case "Unit":
                        if (prop is PropertyInt)
                        {
                            return (prop as PropertyInt).UnitCache;
                        }
                        if (prop is PropertyFloat)
                        {
                            return (prop as PropertyFloat).UnitCache;
                        }
                        if (prop is PropertyUInt)
                        {
                            return (prop as PropertyUInt).UnitCache;
                        }
                        return null;
                    case "RowCount":
                        if (prop is PropertyTable)
                        {
                            return (prop as PropertyTable).RowCount;
                        }
                        // For a non-table property, RowCount and ColumnCount leave the switch and
                        // continue to the CLR-property lookup below, using the property key.
                        break;
                    case "ColumnCount":
                        if (prop is PropertyTable)
                        {
                            return (prop as PropertyTable).ColumnCount;
                        }
                        break;
                    case "Object":
                        return prop;
                    case "DisplayName":
                        return LocalizationMgr.GetString(prop.LibraryProperty.DisplayName);
                    default:
                        return null;
                }
            }

            //Looking for other properties
            if (owner.GetType().GetProperty(restPathKey) != null)
            {
                dynamicPropertyName = null;
                return (owner.GetType().GetProperty(restPathKey).GetValue(owner, null));
            }
            // Last resort: the owner's special-path hook gets the remaining text. The owner out
            // value is overwritten by that hook.
            object specialNonPropRes = owner.GetValueFromSpecialPropertyPath(restTempPath, out owner, out dynamicPropertyName, showAssert);
            if (specialNonPropRes != null)
            {
                return specialNonPropRes;
            }

            dynamicPropertyName = null;
            return null;
        }

        public bool HasPropertyReference(string key)
        {
            // Looking up the key also removes an invalid reference as a side effect.
            return GetPropertyReference(key) != null;
        }

        public bool HasPropertyReference(ElementObjectVM propOwner, string propId)
        {
            // Checks the model's reference list rather than the view-model map, keyed by owner
            // model and property id.
            return ModelAsElementObjectM.HasPropertyReference(propOwner.ModelAsElementObjectM, propId);
        }


        public bool AddPropertyReference(ElementObjectVM propOwner, string propId)
        {
            // The map is created on first use through the undo-tracked setter, so creating it can
            // be undone.
            if (PropertyReferencesVM == null)
            {
                PropertyReferencesVM = new UndoObservableDictionary<string, PropertyReferenceVM>();
            }

            // The unit marker is removed so the reference always targets the bare property id.
            ElementObjectM.CheckForUnitAndRemoveUnitFromKey(ref propId);
            // The owner that actually holds the property is resolved first, falling back to
            // propOwner when it returns null.
            ElementObjectVM finalPropOwner = propOwner.GetPropertyOwner(propId);
            if (finalPropOwner == null)
            {
                finalPropOwner = propOwner;
            }
            // The model creates or returns the reference. A view-model wrapper is added only when
            // its key is new, and the result is true whenever the model gave back a reference,
            // even if the wrapper already existed.
            var propRef = ModelAsElementObjectM.AddPropertyReference(finalPropOwner.ModelAsElementObjectM, propId);
            if (propRef != null && !PropertyReferencesVM.ContainsKey(propRef.Key) )
            {
                var propRefVM = new PropertyReferenceVM(propRef.Key, finalPropOwner, propId);
                PropertyReferencesVM.Add(propRef.Key, propRefVM);
            }
            return propRef != null;
        }

        /// <summary>
        /// Removes the view-model entry, then the model reference. The model is touched only when
        /// the key was in the view-model map.
        /// </summary>
        public virtual bool RemovePropertyReference(string key)
        {
            if (PropertyReferencesVM == null) return false;

            if (!PropertyReferencesVM.ContainsKey(key)) return false;

            bool res = PropertyReferencesVM.Remove(key);
            ModelAsElementObjectM.RemovePropertyReference(key);

            return res;
        }

        /// <summary>
        /// Returns null when there is no map, the key is not a reference name, or no entry exists.
        /// An entry that is no longer valid is removed from both view-model and model, and null is
        /// returned.
        /// </summary>
        public virtual PropertyReferenceVM GetPropertyReference(string key)
        {
            if (PropertyReferencesVM == null)
                return null;

            if (!PropertyReferenceVM.IsPropertyReferenceName(key)) return null;

            PropertyReferenceVM referenceVM;
            if (PropertyReferencesVM.TryGetValue(key, out referenceVM))
            {
                if (!referenceVM.IsValid())
                {
                    RemovePropertyReference(key);
                    return null;
                }
            }
            return referenceVM;
        }

        /// <summary>
        /// After the base resolution, the model's stored references are rebuilt as view-model
        /// references. Each owner's view-model is found in the root document by its model, and
        /// owners not found are skipped.
        /// </summary>
        public override void ResolveViewModelReferences(Dictionary<ICloneableObj, IObjectVM> modelToViewModelMap)
        {
            base.ResolveViewModelReferences(modelToViewModelMap);
            // replace the "old" PropertyReferencesM with "new" PropertyReferencesVM
            var root = this.RootDocument;
            var model = ModelAsElementObjectM;
            var propertyReferencesCorrespondingToThis = model.PropertyReferencesMReadOnly;
            if (propertyReferencesCorrespondingToThis != null)
            {
                foreach (var propRefM in propertyReferencesCorrespondingToThis)
                {
                    ElementObjectVM owner = (ElementObjectVM)root.GetDescendantByModel(propRefM.Owner);
                    if (owner != null)
                    {
                        AddPropertyReference(owner, propRefM.PropertyId);
                    }
                }
            }
        }

        public override void RefreshState( bool iterateOverChildren = true )
        {
            // Any property with a non-empty validation result marks the element bad and returns
            // without the base refresh, children included. Otherwise the base class decides the
            // state.
            bool isInBadState = ModelAsElementObjectM.ElementData.Properties.Any(t => !string.IsNullOrEmpty(t.Value.ValidationResultCache));
            if (isInBadState)
            {
                IsInBadState = true;
                return;
            }

            base.RefreshState(iterateOverChildren);
        }

        /// <summary>
        /// Child results come first; each child recursion uses the default and therefore descends
        /// fully, and blank child results are dropped. This element's own lines follow as
        /// "DisplayName: message", for example "Speed: too high".
        /// </summary>
        internal virtual string GetValidationResults(bool iterateOverChildren = true)
        {
            StringBuilder b = new StringBuilder();
            if (iterateOverChildren)
            {
                var elementObjectVMs = ChildrenVM.Where(t => t is ElementObjectVM);
                var result = elementObjectVMs.Select(t => (t as ElementObjectVM).GetValidationResults().Trim()).Where(t => !string.IsNullOrEmpty(t)).ToArray();
                if (result.Any())
                {
                    b.AppendLine(string.Join(Environment.NewLine, result));
                }
            }

            var propres = ModelAsElementObjectM.ElementData.Properties.Where(t => !string.IsNullOrEmpty(t.Value.ValidationResultCache));
            var result2 = propres.Select(t => $"{ LocalizationMgr.GetString(t.Value.DisplayName) }: {t.Value.ValidationResultCache}").ToArray();
            if (result2.Any())
            {
                b.AppendLine(string.Join(Environment.NewLine, result2));
            }
            return b.ToString();
        }

        public virtual bool OverrideProperty(ElementObjectVM childElementObjectVM, PropertyOverrideXmlData propertyOverrideXmlData)
        {
            // The override target is looked up in the child's own data.
            BaseProperty destinationProp = childElementObjectVM.ModelAsElementObjectM.ElementData.Property(propertyOverrideXmlData.PropertyId);
            if (destinationProp == null)
            {
                return false; //Prop of the child element was not found (should not happen)
            }

            //Create notification of programmer overriden property's value chance
            if (propertyOverrideXmlData.NewValue is string)
            {
                BaseProperty sourceProp = ModelAsElementObjectM.ElementData.Property(propertyOverrideXmlData.NewValue as string);

                if (sourceProp != null)
                {
                    PropertyNotificationVM notification = AddPropertyNotification(sourceProp.Id, childElementObjectVM, destinationProp.Id, true);
                    if (notification != null)
                    {
                        if (!sourceProp.IsEvaluated)
                        {
                            var owner = this.GetPropertyOwner(sourceProp.Id);
                            if (owner != null)
                            {
                                owner.EvaluateProperty(sourceProp.Id);
                            }
                        }
                        if (sourceProp.IsEvaluated)
                        {
                            notification.OverrideProperty(sourceProp);
                        }
                        return true;
                    }
                    else
                    {
                        return false; //no property --> none evaluated property
                    }
                }

                // A string that starts like a property id but names no property here is rejected
                // instead of being taken as a fixed text value.
                if ((propertyOverrideXmlData.NewValue as string).IndexOf("IDP_") == 0)
                {
                    return false; //no property --> reference but not found
                }
            }

            // Any other value is written once as a fixed value, converted to the destination's
            // type.
            return OverridePropertyWithFixedValue(childElementObjectVM, destinationProp, propertyOverrideXmlData.NewValue);
        }

        protected virtual bool GetLogicalDynamicProperty(string propertyName, bool withUnit, bool valueValidation, bool tooltip, ref object value)
        {
            // A hook for subclasses to answer keys that are not in ElementData. Returning true
            // stops the indexer's fallback to reflection.
            return false;
        }

        protected virtual bool ChangeLogicalDynamicProperty(string propertyName, object value)
        {
            // A hook for subclasses to handle writes to keys that are not in ElementData.
            // Returning true stops the reflection fallback.
            return false;
        }

        protected override bool IsPropertyExist(string propertyName)
        {
            // Dynamic properties and references are checked before the base class's own check.
            if (HasDynamicProperty(propertyName)) return true;
            return base.IsPropertyExist(propertyName);
        }

        protected override void OnPropertyChanged(string propertyName)
        {
            base.OnPropertyChanged(propertyName);

            // The dynamic-property hook is skipped during undo or redo.
            if (UndoRoot.Current.IsUndoingOrRedoing) return; //UNDO

            // Only names that HasDynamicProperty accepts, and that the model's
            // CheckForDynamicProperty does not flag, reach OnDynamicPropertyChanged.
            if (HasDynamicProperty(propertyName) && !ElementObjectM.CheckForDynamicProperty(propertyName))
            {
                OnDynamicPropertyChanged(propertyName);
            }
        }

        protected virtual void OnDynamicPropertyChanged(string propertyName)
        {

        }

        /// <summary>
        /// A hook with no effect here, called after writes and evaluation runs that report a
        /// change.
        /// </summary>
        public virtual void UpdateMyPropertyGrid()
        {
        }

        public LibraryObjectVM GetLibraryObjectVM()
        {
            // Looks the element's definition up in the main library view-model by its Id, so a
            // definition must exist.
            return SafePlcApi.Current.MainVM.LibraryVM.GetLibraryObject(ModelAsElementObjectM.GetDefinition().Id);
        }

        protected override void OnPropertyChanging(string propertyName, object originalValue, ref object newValue)
        {
            base.OnPropertyChanging(propertyName, originalValue, ref newValue);

            // Dialog handling applies only to the element's own dynamic properties. Setting a
            // PropertyDialog property to the string "OpenDialog" calls ShowDialog on a helper
            // built for that property during the changing phase, before the indexer setter
            // compares and commits the value.
            bool isDynamically = ModelAsElementObjectM.ElementData.Property(propertyName) != null;
            if (isDynamically)
            {
                var prop = (Model as ElementObjectM).Property(propertyName);
                if (prop is PropertyDialog && (string)newValue == "OpenDialog")
                {
                    var data = new PropertyDialogHelper((prop as PropertyDialog).ProvidedDataDef, this, prop.Id, LocalizationMgr.GetString(prop.DisplayName), Icon);
                    data.ShowDialog();
                }
            }
        }

        protected override void BeforeDelete()
        {
            // The bad-state flag is cleared before the base deletion runs.
            IsInBadState = false;
            base.BeforeDelete();
        }

        protected override void OnDeleted()
        {
            base.OnDeleted();
            // IsAlive is cleared after deletion. Notifications that point at this element are
            // pruned the next time their source notifies or is evaluated.
            IsAlive = false;
        }

        protected override bool BeforeMigrate()
        {
            // Migration runs only when the base class agrees and the stored version differs from
            // the library's.
            return base.BeforeMigrate() && NeedsMigration();
        }

        protected override bool DoMigrate()
        {
            // Each property's migration function receives the model's stored version. This must
            // happen before AfterMigrate stamps the library version: with a stored version of 3
            // and a library version of 5, the functions see 3 and the model then holds 5.
            foreach (var p in ModelAsElementObjectM.ElementData.Properties)
            {
                p.Value.MigrationFunction(ModelAsElementObjectM.Version, this);
            }
            return true;
        }

        protected override void AfterMigrate()
        {
            base.AfterMigrate();

            LibraryElement libObj = ModelAsElementObjectM.GetDefinition() as LibraryElement;
            if (libObj == null) return;
            ModelAsElementObjectM.Version = libObj.Version;
        }

        /// <summary>
        /// Any difference counts, including a stored version higher than the library's. Without a
        /// library element, no migration is needed.
        /// </summary>
        private bool NeedsMigration()
        {
            LibraryElement libObj = ModelAsElementObjectM.GetDefinition() as LibraryElement;
            if (libObj == null) return false;
            int newVersion = libObj.Version;
            int objectVersion = ModelAsElementObjectM.Version;
            return objectVersion != newVersion;
        }

        /// <summary>
        /// Subcategories are added first, depth-first, so their descriptors come before the
        /// parent's own properties in the list. showAtTheEnd is passed down to every nested
        /// descriptor.
        /// </summary>
        internal void AddPropertyGridCategory(PropertyGridCategory category, ref List<PropertyDescriptor> propertyDescriptors, bool showAtTheEnd = false)
        {
            foreach (var c in category.SubCategories.OfType<PropertyGridCategory>())
            {
                AddPropertyGridCategory(c, ref propertyDescriptors, showAtTheEnd);
            }

            foreach (var p in category.PropertiesIds)
            {
                // A property is read-only when this element's properties cannot be changed or the
                // category entry marks it read-only. Disabled referenced properties are added to
                // that below.
                bool readOnly = !CanChangeMyProperties || p.ReadOnly;

                bool withReferences = false;
                string id = p.PropertyId;
                BaseProperty prop = null;
                ElementObjectVM propOwner = null;

                ElementObjectVM propReferenceOwner = null;
                // For a reference key, the property comes from the referenced owner, while this
                // element is kept as the reference holder for the descriptor.
                if (PropertyReferenceVM.IsPropertyReferenceName(id))
                {
                    PropertyReferenceVM referenceVM = GetPropertyReference(id);
                    if (referenceVM != null)
                    {
                        withReferences = true;
                        prop = referenceVM.GetProperty() as BaseProperty;
                        propReferenceOwner = this;
                        propOwner = referenceVM.Owner;

                        // A reference to a CLR property gets a wrapped TypeDescriptor descriptor
                        // here. prop stays null, so the entry is not added a second time below.
                        if (prop == null)
                        {
                            PropertyInfo propInfo = referenceVM.GetProperty() as PropertyInfo;
                            if (propInfo != null)
                            {
                                PropertyDescriptorCollection propertyDescriptorCollection = TypeDescriptor.GetProperties(referenceVM.Owner);//in the case of static properties
                                var originalPropDescriptor = propertyDescriptorCollection[propInfo.Name];
                                CustomPropertyDescriptor propDescriptor = new CustomPropertyDescriptor(originalPropDescriptor, propOwner, id, LocalizationMgr.GetString(category.DisplayName), true, withReferences, readOnly);//Static Property
                                propertyDescriptors.Add(propDescriptor);
                            }
                        }
                        else
                        {
                            readOnly |= !prop.Enable();
                        }
                    }
                }

                // For non-reference ids, the owner comes from GetPropertyOwner, which subclasses
                // may redirect, and the property is read from that owner.
                if (propOwner == null)
                {
                    propOwner = GetPropertyOwner(id);

                    if (propOwner != null)
                    {
                        prop = propOwner.GetDynamicProperty(id) as BaseProperty;
                    }
                }

                // For logical elements, an id that is not a property can name a child by
                // InstanceId, and that child is shown as an object entry in the category.
                if (prop == null && this is LogicalElementVM) //support for logic connections in library
                {
                    var elementObjectVM = ChildrenVM.OfType<ElementObjectVM>();
                    foreach (var child in elementObjectVM)
                    {
                        if (child.ModelAsElementObjectM.InstanceId == id)
                        {
                            propertyDescriptors.Add(new ObjectPropertyDescriptor(child, category, readOnly));
                        }
                    }
                }

                // Icon properties are skipped, and so are invisible ones.
                if (prop == null || prop is PropertyIcon) continue; //Icon properties are not displayed

                if (prop.Visible())
                {
                    // Unit-bearing properties get the unit variant of the key, so the grid binds
                    // to the unit-formatted value. For example "IDP_Speed" becomes
                    // "IDP_Speed_WITH_UNIT".
                    if (id == null)
                    {
                        id = prop.HasUnit ? prop.IdWithUnit : prop.Id;
                    }
                    else
                    {
                        id += prop.HasUnit ? "_WITH_UNIT" : "";
                    }

                    // The default shown in the grid matches the bound form: the grid-formatted
                    // default for unit properties, otherwise DefaultValue, falling back to
                    // DefaultDefaultValue when that is null.
                    object newDefaultValue = null;
                    if (prop.HasUnit)
                    {
                        newDefaultValue = prop.DefaultPropertyGridValue();
                    }
                    else
                    {
                        newDefaultValue = prop.DefaultValue();
                        if (newDefaultValue == null)
                        {
                            newDefaultValue = prop.DefaultDefaultValue();
                        }
                    }

                    // The rule validates input against the property, with the owner and id kept
                    // for evaluation.
                    PropertyInputValidationRule rule = new PropertyInputValidationRule(prop, new PropertyToEvaluate(propOwner, prop.Id));
                    PropertyDescriptor propDescriptor = new DynamicPropertyDescriptor(propOwner, id, prop, category, readOnly, newDefaultValue, rule, showAtTheEnd, withReferences, propReferenceOwner);
                    propertyDescriptors.Add(propDescriptor);
                }
            }
        }

        /// <summary>
        /// Returns the text between the first "[" and the first "]", and gives the text after the
        /// first "." as the rest. "Children[Motor].IDP_Speed" yields "Motor" and "IDP_Speed". A
        /// missing bracket, an empty key, a "]" before the "[", or a missing or final dot returns
        /// null for both.
        /// </summary>
        public static string ExtractKeyFromPropertyPath(string path, bool showAssert, out string restTempPath)
        {
            int s = path.IndexOf("[");
            int e = path.IndexOf("]");
            int d = path.IndexOf(".");

            if (s == -1)
            {
                restTempPath = null;
                return null;
            }
            if (e == -1)
            {
                restTempPath = null;
                return null;
            }
            if (e - (s + 1) <= 0)
            {
                restTempPath = null;
                return null;
            }
            if (d == -1 || d + 1 >= path.Length)
            {
                restTempPath = null;
                return null;
            }
            restTempPath = path.Substring(d + 1);
            return path.Substring(s + 1, e - (s + 1));
        }

        /// <summary>
        /// Fixed values are converted by destination type and written through the indexer, so the
        /// full setter pipeline runs: adaptation, changing events, evaluation and notifications.
        /// Unsupported property types return false without writing anything.
        /// </summary>
        public static bool OverridePropertyWithFixedValue(ElementObjectVM owner, BaseProperty destinationProp, object newValue)
        {
            if (destinationProp is PropertyBool)
            {
                if (newValue is bool)
                {
                    owner[destinationProp.Id] = (bool)newValue;
                }
                else
                {
                    // Non-bool input is converted from its text with Convert.ToBoolean, which
                    // accepts "True" or "false" in any letter case and throws a FormatException
                    // for other text.
                    owner[destinationProp.Id] = Convert.ToBoolean(newValue.ToString());
                }
            }
            else if (destinationProp is PropertyEnum)
            {
                owner[destinationProp.Id] = newValue.ToString();
            }
            else if (destinationProp is PropertyInt)
            {
                int temp_Value;
                // The parse result is not checked; whatever the helper leaves in temp_Value is
                // written.
                MathUtils.TryParseIntegerOrHexNumber(newValue.ToString(), out temp_Value);
                owner[destinationProp.Id] = temp_Value;
            }
            else if (destinationProp is PropertyUInt)
            {
                uint temp_Value;
                MathUtils.TryParseUIntegerOrHexNumber(newValue.ToString(), out temp_Value);
                owner[destinationProp.Id] = temp_Value;
            }
            else if (destinationProp is PropertyFloat)
            {
                // Invariant culture makes "1.5" parse the same under every UI culture. Text that
                // cannot be parsed throws a FormatException.
                owner[destinationProp.Id] = Double.Parse(newValue.ToString(), NumberStyles.Float, CultureInfo.InvariantCulture);
            }
            else if (destinationProp is PropertyString)
            {
                owner[destinationProp.Id] = newValue.ToString();
            }
            else
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// The explicit interface indexer forwards to the public one, so the grid wrapper gets the
        /// same read and write pipeline.
        /// </summary>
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
        /// Parses "Name[Key,3].Rest" into key "Key", index 3 and rest "Rest". Without any comma, it
        /// defers to ExtractKeyFromPropertyPath and uses index 1. Every failure path also reports
        /// index 1.
        /// </summary>
        public static string ExtractKeyAndIndexFromPropertyPath(string path, bool showAssert, out string restTempPath, out int index)
        {
            int brackSOpen0Index = path.IndexOf("[");
            int commaIndex = path.IndexOf(",");
            int brackEOpen0Index = path.IndexOf("]");
            int dotIndex = path.IndexOf(".");

            if (commaIndex == -1)
            {
                index = 1;
                return ExtractKeyFromPropertyPath(path, showAssert, out restTempPath);
            }

            if (brackSOpen0Index == -1)
            {
                restTempPath = null;
                index = 1;
                return null;
            }

            if (brackEOpen0Index == -1)
            {
                restTempPath = null;
                index = 1;
                return null;
            }

            if (commaIndex - brackSOpen0Index - 1 <= 0)
            {
                restTempPath = null;
                index = 1;
                return null;
            }

            if (dotIndex == -1 || dotIndex + 1 >= path.Length)
            {
                restTempPath = null;
                index = 1;
                return null;
            }

            restTempPath = path.Substring(dotIndex + 1);
            // A failed parse leaves index at 0, which is then clamped like any value below 1. So
            // "[Key,0]" and "[Key,x]" both give index 1.
            int.TryParse(path.Substring(commaIndex + 1, brackEOpen0Index - commaIndex - 1), out index);
            if (index < 1)
                index = 1;
            return path.Substring(brackSOpen0Index + 1, commaIndex - brackSOpen0Index - 1);
        }
    }
}
