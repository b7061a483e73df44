/*
 * Base model for library-defined elements: it holds property data, an instance id, a version and
 * an undoable map of references to other elements' properties. Property lookups go through
 * ElementData, and a string indexer lets bindings ask for a value, a grid value with unit, a
 * validation result or a tooltip by adding a suffix to the key. The library definition is fetched
 * by id from the library provider on demand, and any parse error is logged. The definition
 * supplies display names and is used to rebind ElementData after loading. Before saving, property
 * references that no longer report valid are dropped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Windows;
using SafePLC.Core;
using SafePLC.Core.Interfaces;
using SafePLC.Core.UndoFw;
using SafePLC.Core.Utilities;
using SafePLC.MVVM.Model.Document.Properties;
using SafePLC.MVVM.ViewModel.Document;
using SafePLC.MVVM.ViewModel.Library;

namespace SafePLC.MVVM.Model
{
    [DataContract]
    internal abstract class ElementObjectM:ObjectM, IHasLibraryObject
    {
        [DataMember] private int _version;
        [DataMember] private ElementData _elementData;
        [DataMember] private string _instanceId;
        /// <summary>
        /// Null until the first reference is added; readers treat null as no references.
        /// </summary>
        [DataMember] private UndoObservableDictionary<string, PropertyReferenceM> _propertyReferencesM;

        protected ElementObjectM(int version, ElementData elementData)
            : base()
        {
            _version = version;
            _elementData = elementData;
        }

        public int Version { get { return _version; } set { _version = value; } }
        public ElementData ElementData { get { return _elementData; } }

        public string InstanceId { get { return _instanceId; } set { this.Undoable_SetField(ref _instanceId, value); } }

        private UndoObservableDictionary<string, PropertyReferenceM> PropertyReferencesM { get { return _propertyReferencesM; } set { this.Undoable_SetField(ref _propertyReferencesM, value); } }

        #region dynamically generated properties 

        /// <summary>
        /// The suffixes are tested in order: validation, tooltip, then unit, and each test strips
        /// only its own suffix from the end; e.g. "Speed_WITH_UNIT" becomes "Speed" and returns
        /// that property's grid value, while an unknown property gives null.
        /// </summary>
        [IndexerName("DynamicInstanceProperty")]
        public object this[string key]
        {
            get
            {
                bool hasValueValidation = ElementObjectM.CheckForValueValidationAndRemoveItFromKey(ref key);
                bool hasTooltip = ElementObjectM.CheckForTooltipAndRemoveItFromKey(ref key);
                bool hasUnit = ElementObjectM.CheckForUnitAndRemoveUnitFromKey(ref key);
                BaseProperty prop = Property(key);
                if (prop != null)
                {
                    // When several flags are set, unit wins over validation, and validation wins
                    // over tooltip.
                    if (hasUnit) return prop.PropertyGridValue;
                    else if (hasValueValidation) return prop.ValueValidation();
                    else if (hasTooltip) return prop.Tooltip();
                    else return prop.Value;
                }
                return null;
            }
            set
            {
                // Whatever key is used, the value goes to the grid value of the IDP_Comment
                // property; ElementAt(0) throws if ElementData has no such property.
                this.ElementData.Properties.Where(o => o.Key == "IDP_Comment").ElementAt(0).Value.PropertyGridValue = value;
                return;
            }
        }

        public string LibraryName
        {
            get
            {
                LibraryObject definition = GetDefinition();
                // Gives the literal text "NULL" when no definition can be resolved.
                return (definition != null) ? LocalizationMgr.GetString(definition.DisplayName, true) : "NULL";
            }
        }

        /// <summary>
        /// Uses the library name when Name is null or empty.
        /// </summary>
        public string NameOrLibraryName { get { return !string.IsNullOrEmpty(Name) ? Name : LibraryName; } }

        #endregion

        /// <summary>
        /// Null, not an empty sequence, while no reference has ever been added.
        /// </summary>
        public IEnumerable<PropertyReferenceM> PropertyReferencesMReadOnly { get { return (PropertyReferencesM != null) ? PropertyReferencesM.Values : null; } }


        /// <summary>
        /// Replaces the fields copied by the base clone with clones obtained from the manager; the
        /// reference map is rebuilt and keyed by each cloned reference's own Key.
        /// </summary>
        public override ICloneableObj Clone(CloneMgr mgr)
        {
            ElementObjectM clone = (ElementObjectM)base.Clone(mgr);

            clone._elementData = (ElementData)mgr.Clone(_elementData);
            if (_propertyReferencesM != null)
            {
                clone._propertyReferencesM = new UndoObservableDictionary<string, PropertyReferenceM>();
                foreach (var valuePair in _propertyReferencesM)
                {
                    PropertyReferenceM propertyReference = (PropertyReferenceM)mgr.Clone(valuePair.Value);
                    clone._propertyReferencesM.Add(propertyReference.Key, propertyReference);
                }
            }

            return clone;
        }

        /// <summary>
        /// Null when there is no data or no library id; a provider error is posted to the message
        /// window as an error, but the returned object is still handed back.
        /// </summary>
        public LibraryObject GetDefinition()
        {
            if ((ElementData != null) && (ElementData.LibraryObjectId != null))
            {
                string error = null;
                var libObj = SafePlcApi.Current.LibraryProvider.GetParsedLibraryObject(ElementData.LibraryObjectId, ref error);

                if (!string.IsNullOrEmpty(error)) SafePlcApi.Current.Main.MessageWindow.AddApplicationLine(error, AlneZo.SharedEnums.MessageKind.Error);
                return libObj;
            }
            return null;
        }

        public virtual BaseProperty Property(string key)
        {
            if ((ElementData == null) || (key == null)) return null;

            return ElementData.Property(key);
        }

        public bool HasDynamicProperty(string key)
        {
            if (Property(key) == null) return false;
            return true;
        }


        public bool AddProperty(BaseProperty prop)
        {
            if ((ElementData == null) || (prop == null)) return false;
            return ElementData.AddProperty(prop);
        }

        /// <summary>
        /// Returns null for a null category, for no new instance, or for an instance that is not an
        /// element; otherwise the child is attached, given an order number and then initialized by
        /// the category.
        /// </summary>
        public ElementObjectM AddOneItemFromChildrenArray(ChildrenArrayCategory childCategoryArray)
        {
            if (childCategoryArray == null) return null;

            ObjectM child = childCategoryArray.NewInstanceFromChildrenArray();
            if (child == null) return null;
            if (!(child is ElementObjectM)) return null;

            AttachChild(child);

            // Only children whose InstanceId equals the category's Id are counted when choosing
            // the order number.
            int index = GetNextChildIndex(childCategoryArray.Id);
            bool res = ChildCategory.AddNewProperty(child, "IDP_ChildrenArrayProp_OrderNumber", PropertyType.PropertyInt, index);

            childCategoryArray.InitializeChildIstance(child);
            return (ElementObjectM)child;
        }

        /// <summary>
        /// Missing data or a definition that is not a LibraryElement counts as success; only a
        /// failing base call returns false.
        /// </summary>
        public override bool SetReferencesToLibraryObjects()
        {
            if (!base.SetReferencesToLibraryObjects()) return false;
            if (ElementData == null) return true;
            LibraryElement libElement = GetDefinition() as LibraryElement;
            if (libElement == null) return true;
            ElementData.SetReferencesToLibraryObjects(libElement);
            return true;
        }


        #region Property reference

        public bool HasPropertyReference(ElementObjectM owner, string propertyId)
        {
            if (PropertyReferencesM == null) return false;
            string key = PropertyReferenceM.GetKey(owner, propertyId);
            return PropertyReferencesM.ContainsKey(key);
        }

        /// <summary>
        /// The key is built from owner and property id, so asking twice returns the stored
        /// reference rather than adding a duplicate; the map is created through the undoable
        /// setter.
        /// </summary>
        public PropertyReferenceM AddPropertyReference(ElementObjectM owner, string propertyId)
        {
            if (PropertyReferencesM == null) PropertyReferencesM = new UndoObservableDictionary<string, PropertyReferenceM>();
            string key = PropertyReferenceM.GetKey(owner, propertyId);
            if (PropertyReferencesM.ContainsKey(key)) return PropertyReferencesM[key];
            PropertyReferenceM displayPropertyReferenceM = new PropertyReferenceM(owner, propertyId);
            PropertyReferencesM.Add(displayPropertyReferenceM.Key, displayPropertyReferenceM);
            return displayPropertyReferenceM;
        }

        /// <summary>
        /// Does nothing for an unknown key or a missing map.
        /// </summary>
        public void RemovePropertyReference(string key)
        {
            if ((PropertyReferencesM == null) || (!PropertyReferencesM.ContainsKey(key))) return;
            PropertyReferencesM.Remove(key);
        }

        public override void BeforeSave()
        {
            base.BeforeSave();
            // ToArray takes a snapshot, so entries can be removed while the loop runs.
            if (PropertyReferencesM != null) foreach (var ppp in PropertyReferencesM.ToArray().Where(propertyReferencePair => !propertyReferencePair.Value.IsValid()))
                RemovePropertyReference(ppp.Key); // не валидные property reference удаляем
        }

        #endregion


        /// <summary>
        /// Collects the order numbers of this category's children and sorts them; if the largest
        /// equals the count, the next number is count+1, otherwise it is the first position without
        /// its number. E.g. {1,2,3} gives 4, {1,3,4} gives 2, {2,3} gives 1, and no children gives
        /// 1.
        /// </summary>
        protected int GetNextChildIndex(string childInstanceId)
        {
            List<int> childrenIndexes = new List<int>();
            foreach (ElementObjectM child in ChildrenM.OfType<ElementObjectM>())
            {
                if (childInstanceId == child.InstanceId)
                {
                    PropertyInt prop = child.Property("IDP_ChildrenArrayProp_OrderNumber") as PropertyInt;
                    if (prop != null) childrenIndexes.Add(prop.ValueInt);
                }
            }
            childrenIndexes.Sort();
            if (childrenIndexes.Any() && (childrenIndexes.LastOrDefault() == childrenIndexes.Count)) return childrenIndexes.Count + 1;

            for (int i = 0; i < childrenIndexes.Count; i++)
                if (childrenIndexes[i] != (i + 1)) return (i + 1);

            return 1;
        }

        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            if (_version == 0) _version = 1; // metod deserializes the file to version 1
        }

        #region create instance
        /// <summary>
        /// Returns null for an unknown id, for a folder, or for an object that is not fully parsed
        /// (that error text is discarded); otherwise the library object creates the instances.
        /// </summary>
        public static IEnumerable<ObjectM> CreateInstances(
            string defId,
            Point mousePoint,
            SchemeTypeM requestTo,
            bool preview = false,
            ObjectM logicalParent = null,
            ObjectM visualParent = null,
            ChildCategory childCat = null,
            LogicalDeviceVM activeMaster = null)
        {
            LibraryObject libraryObject = SafePlcApi.Current.LibraryProvider.GetLibraryObject(defId);
            if (libraryObject == null) return null;
            if (libraryObject is LibraryFolder) return null;
            string error = null;
            if (!SafePlcApi.Current.LibraryProvider.IsFullyParsed(libraryObject, ref error, true)) return null;

            return libraryObject.CreateInstances(SafePlcApi.Current.LibraryProvider, mousePoint, requestTo, preview, logicalParent, visualParent, childCat, activeMaster);
        }
        #endregion create instance


        /// <summary>
        /// The last-character test is a cheap check before EndsWith, and the cut length equals the
        /// suffix length (10 for "_WITH_UNIT"); e.g. "Speed_WITH_UNIT" becomes "Speed".
        /// </summary>
        public static bool CheckForUnitAndRemoveUnitFromKey(ref string key)
        {
            if ((!string.IsNullOrEmpty(key)) && (key[key.Length - 1] == 'T') && (key.EndsWith("_WITH_UNIT")))
            {
                key = key.Substring(0, key.Length - 10);
                return true;
            }
            return false;
        }

        public static bool CheckForValueValidationAndRemoveItFromKey(ref string key)
        {
            if ((!string.IsNullOrEmpty(key)) && (key[key.Length - 1] == 'N') && (key.EndsWith("_VALUE_VALIDATION")))
            {
                key = key.Substring(0, key.Length - 17);
                return true;
            }
            return false;
        }

        public static bool CheckForTooltipAndRemoveItFromKey(ref string key)
        {
            if ((!string.IsNullOrEmpty(key)) && (key[key.Length - 1] == 'P') && (key.EndsWith("_TOOLTIP")))
            {
                key = key.Substring(0, key.Length - 8);
                return true;
            }
            return false;
        }

        /// <summary>
        /// The indexer does not use this suffix, and CheckForDynamicProperty does not recognise it.
        /// </summary>
        public static bool CheckForValuesAndRemoveItFromKey(ref string key)
        {
            if ((!string.IsNullOrEmpty(key)) && (key[key.Length - 1] == 'S') && (key.EndsWith("_VALUES")))
            {
                key = key.Substring(0, key.Length - 7);
                return true;
            }
            return false;
        }

        /// <summary>
        /// True only for the three suffixes the indexer handles; unlike the helpers above, it
        /// leaves the key unchanged.
        /// </summary>
        public static bool CheckForDynamicProperty(string key)
        {
            if (string.IsNullOrEmpty(key)) return false;
            if ((key[key.Length - 1] == 'T') && (key.EndsWith("_WITH_UNIT"))) return true;
            if ((key[key.Length - 1] == 'N') && (key.EndsWith("_VALUE_VALIDATION"))) return true;
            if ((key[key.Length - 1] == 'P') && (key.EndsWith("_TOOLTIP"))) return true;

            return false;
        }
    }
}
