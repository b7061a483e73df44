/*
 * Holds an enumeration property as a string key into the library property's ValueToDisplayValue
 * map, whose entries are resource keys for display text. The effective value is the user key, else
 * a cached default key, else the empty string. Assigning through ValueEnum accepts only keys
 * present in the map, while UserEnumValue and the object constructor store any string. Changes
 * pass through Undo like the other property kinds, and ValueAdaptationFunction lets the library's
 * adaptation function rewrite a proposed key.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using SafePLC.Core;
using SafePLC.Core.UndoFw;
using SafePLC.MVVM.ViewModel.Document;
using SafePLC.MVVM.ViewModel.Document.Base;
using SafePLC.Properties;

namespace SafePLC.MVVM.Model
{
    [DataContract(IsReference = false)]
    class PropertyEnum : BaseProperty
    {
        /// <summary>
        /// Only the user key is serialized; the default cache is outside the data contract.
        /// </summary>
        [DataMember]
        private string _userEnumValue;
        private string _defaultValueCache;

        #region Constructors, destructors

        public PropertyEnum() : base()
        {
        }

        /// <summary>
        /// Writes the field directly, skipping Undo and the HasValue check; a non-string such as
        /// the int 3 is stored as "3".
        /// </summary>
        public PropertyEnum(object value)
            : this()
        {
            if (value is string)
            {
                _userEnumValue = value as string;
            }
            else
                _userEnumValue = value.ToString();
        }

        #endregion

        public string UserEnumValue
        {
            get => _userEnumValue;
            set
            {
                if (_userEnumValue == value) return;
                Undo.OnChangingField(this, "_userEnumValue", _userEnumValue, value, MakeDocumentDirty, MakeCompilationDirty);
                _userEnumValue = value;
            }
        }


        /// <summary>
        /// The map belongs to the LibraryPropertyEnum, so HasValue, the listings and ClearEnumInt
        /// all read or change that object's map.
        /// </summary>
        public virtual IDictionary<string, string> ValueToDisplayValue => (LibraryProperty as LibraryPropertyEnum).ValueToDisplayValue;

        public string DefaultValueCache
        {
            get => _defaultValueCache;
            set
            {
                if (_defaultValueCache == value) return;
                Undo.OnChangingField(this, "_defaultValueCache", _defaultValueCache, value, MakeDocumentDirty, MakeCompilationDirty);
                _defaultValueCache = value;
            }
        }

        public override object Value
        {
            get => ValueEnum;
            set
            {
                if (value is string)
                {
                    ValueEnum = (string)value;
                }
            }
        }

        public string ValueEnum
        {
            get
            {
                if (UserEnumValue != null)
                {
                    return UserEnumValue;
                }
                else
                {
                    if (DefaultValueCache != null)
                        return DefaultValueCache;
                    else
                        return (string)DefaultDefaultValue();
                }
            }
            // Unknown keys are dropped silently, leaving the stored value as it was;
            // InputValidation reports them as EInvalidValue.
            set
            {
                if (!HasValue(value))
                    return;
                UserEnumValue = value;
            }
        }
        public override bool IsUsedDefaultValue()
        {
            return UserEnumValue == null;
        }
        public override void ResetToDefaultValue()
        {
            UserEnumValue = null;
        }
        public override object DefaultValue()
        {
            return DefaultValueCache;
        }
        public override object DefaultDefaultValue()
        {
            return "";
        }
        /// <summary>
        /// Base checks run first. After that, a string must be a key of the map (EInvalidValue
        /// otherwise), and any other type gives EInvalidType.
        /// </summary>
        public override PropState InputValidation(object value, out string msg, PropertyToEvaluate pto)
        {
            PropState ret = base.InputValidation(value, out msg, pto);
            if (ret != PropState.EValid)
                return ret;
            if (value is string)
            {
                if (HasValue(value as string))
                    return PropState.EValid;
                else
                    return PropState.EInvalidValue;
            }
            else
                return PropState.EInvalidType;
        }

        public override bool IsEqualValue(object left)
        {
            return left is string && (string)left == this.ValueEnum;
        }

        public bool HasValue(string value)
        {
            return ValueToDisplayValue.ContainsKey(value);
        }
        /// <summary>
        /// Returns a new dictionary, so callers can change it without touching the library map.
        /// </summary>
        public Dictionary<string, string> GetAllListedValues()
        {
            var ret = new Dictionary<string, string>();
            foreach (var kvp in ValueToDisplayValue)
            {
                ret.Add(kvp.Key, kvp.Value);
            }
            return ret;
        }

        /// <summary>
        /// Same as the listing above, but each resource key is replaced by its localized text.
        /// </summary>
        public Dictionary<string, string> GetAllListedLocalizedValues()
        {
            var ret = new Dictionary<string, string>();
            foreach (var kvp in ValueToDisplayValue)
            {
                ret.Add(kvp.Key, LocalizationMgr.GetString(kvp.Value));
            }
            return ret;
        }

        /// <summary>
        /// Leaves only the key -1, mapped to IDS_None. The stored user value is not changed, so a
        /// key removed here now fails HasValue but still reads back from ValueEnum.
        /// </summary>
        public void ClearEnumInt()
        {
            ValueToDisplayValue.Clear();
            ValueToDisplayValue.Add("-1", "IDS_None");
        }

        #region User friendly localized output

        /// <summary>
        /// Known keys show their localized display text; anything else goes to the base formatting.
        /// </summary>
        public override string ValueToLocalizedValue(object value)
        {
            if (value is string && ValueToDisplayValue != null)
            {
                if (ValueToDisplayValue.ContainsKey(value as string))
                {
                    return LocalizationMgr.GetString(ValueToDisplayValue[value as string]);
                }
            }

            return base.ValueToLocalizedValue(value);
        }

        /// <summary>
        /// Unlike the bool and float kinds, a changed result with an empty Description still
        /// replaces value but returns null, so no message is produced. The function's Inputs are
        /// refilled on each call, and Description is reset to empty so an earlier run's text is not
        /// reused.
        /// </summary>
        public override string ValueAdaptationFunction(ref object value, ElementObjectVM ownerVM)
        {
            if (value is string)
            {
                var libraryPropertyEnum = LibraryProperty as LibraryPropertyEnum;
                if (libraryPropertyEnum == null || libraryPropertyEnum.AdaptationFunction == null)
                {
                    return null;
                }

                string errorInconsistencies = null;
                PropertyEvaluator.FillInputsForGlobalFunction(ownerVM, libraryPropertyEnum.AdaptationFunction, ref errorInconsistencies);
                libraryPropertyEnum.AdaptationFunction.Inputs["Value"] = value;
                libraryPropertyEnum.AdaptationFunction.Inputs["Description"] = "";
                libraryPropertyEnum.AdaptationFunction.Inputs["CurrentCultureName"] = SafePlcApi.Current.LocalizationMgr.CurrentCultureName;
                string argument = "";
                var ret = libraryPropertyEnum.AdaptationFunction.GetStringValue(ref argument);
                // Plain string comparison: a result equal to the input, such as "2" for "2",
                // leaves value as it was.
                if (ret != (string)value)
                {
                    if (libraryPropertyEnum.AdaptationFunction.Inputs["Description"] != null &&
                        !string.IsNullOrEmpty((string)libraryPropertyEnum.AdaptationFunction.Inputs["Description"]))
                    {
                        value = ret;
                        return (string)libraryPropertyEnum.AdaptationFunction.Inputs["Description"];
                    }
                    else
                    {
                        value = ret;
                        return null;
                    }
                }

            }

            return null;
        }
        #endregion

        /// <summary>
        /// Replaces LibraryProperty with a new LibraryPropertyEnum, copying
        /// ValueValidationFunction, Description, the group name and each map entry, then sets a new
        /// Id from getNewGroupId. DisplayName becomes the group name when one is set.
        /// </summary>
        public override void SetGroupID(string key)
        {
            var description = LibraryProperty.Description;
            var displayName = LibraryProperty.DisplayName;
            var propertyGroupName = LibraryProperty.PropertyGroupName;
            var id = LibraryProperty.Id;

            var valueValidation = LibraryProperty.ValueValidationFunction;
            var valueToDisplayValue = ((LibraryPropertyEnum)LibraryProperty).ValueToDisplayValue;
            LibraryProperty = new LibraryPropertyEnum();
            LibraryProperty.ValueValidationFunction = valueValidation;
            foreach (var kvp in valueToDisplayValue)
            {
                (LibraryProperty as LibraryPropertyEnum).ValueToDisplayValue.Add(kvp.Key, kvp.Value);
            }
            LibraryProperty.Description = description;
            LibraryProperty.DisplayName = propertyGroupName ?? displayName;
            LibraryProperty.PropertyGroupName = propertyGroupName;
            LibraryProperty.Id = getNewGroupId(key, id);
        }

        /// <summary>
        /// Same effect as ResetToDefaultValue, made available to derived classes.
        /// </summary>
        protected void ResetValue()
        {
            UserEnumValue = null;
        }
    }
}
