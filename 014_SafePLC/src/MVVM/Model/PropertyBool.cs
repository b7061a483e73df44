/*
 * Holds a nullable boolean property value for the document model: a user value overrides a cached
 * default, and false is the last fallback. Each setter returns early on an equal value; otherwise
 * it passes the old and new values and the dirty callbacks to Undo.OnChangingField before
 * assigning. The untyped Value, validation, comparison and localization all build on ValueBool.
 * ValueAdaptationFunction runs the library's adaptation function on a proposed value, may replace
 * it, and returns the text to show.
 */
using System.Runtime.Serialization;
using SafePLC.Core;
using SafePLC.Core.UndoFw;
using SafePLC.MVVM.ViewModel.Document;
using SafePLC.MVVM.ViewModel.Document.Base;
using SafePLC.Properties;

namespace SafePLC.MVVM.Model
{
    [DataContract(IsReference = false)]
    class PropertyBool : BaseProperty
    {
        /// <summary>
        /// Only the user value is a data member, so the default cache is not part of the serialized
        /// contract.
        /// </summary>
        [DataMember]
        private bool? _userBoolValue;
        private bool? _defaultValueCache;

        public bool? UserBoolValue
        {
            get { return _userBoolValue; }
            set
            {
                // Equal values return before Undo is called, so no undo call is made and no dirty
                // callbacks are passed on.
                if (_userBoolValue == value) return;
                Undo.OnChangingField(this, "_userBoolValue", _userBoolValue, value, MakeDocumentDirty, MakeCompilationDirty);
                _userBoolValue = value;
            }
        }

        public bool? DefaultValueCache
        {
            get { return _defaultValueCache; }
            set
            {
                if (_defaultValueCache == value) return;
                Undo.OnChangingField(this, "_defaultValueCache", _defaultValueCache, value, MakeDocumentDirty, MakeCompilationDirty);
                _defaultValueCache = value;
            }
        }

        /// <summary>
        /// Effective value: user value, else cached default, else false. For example, user null and
        /// cache true gives true, and both null gives false. The setter always stores a user value,
        /// even one equal to the default, so IsUsedDefaultValue turns false.
        /// </summary>
        public bool ValueBool
        {
            get
            {
                if (UserBoolValue != null)
                {
                    return UserBoolValue.Value;
                }
                else
                {
                    if (DefaultValueCache != null)
                        return DefaultValueCache.Value;
                    else
                        return (bool)DefaultDefaultValue();
                }

            }
            set
            {
                UserBoolValue = value;
            }
        }

        public override object Value
        {
            get { return ValueBool; }
            // Non-bool values are ignored silently; InputValidation reports them as EInvalidType.
            set
            {
                if (value is bool)
                {
                    ValueBool = (bool)value;
                }

            }
        }

        public override bool IsUsedDefaultValue()
        {
            return (UserBoolValue == null);
        }
        public override void ResetToDefaultValue()
        {
            UserBoolValue = null;
        }
        public override object DefaultValue()
        {
            return DefaultValueCache;
        }
        public override object DefaultDefaultValue()
        {
            return false;
        }

        /// <summary>
        /// Base checks run first and their failure wins; only then is the type checked.
        /// </summary>
        public override PropState InputValidation(object value, out string msg, PropertyToEvaluate pto)
        {
            PropState ret = base.InputValidation(value, out msg, pto);
            if (ret != PropState.EValid)
                return ret;
            if (value is bool)
                return PropState.EValid;
            else
                return PropState.EInvalidType;
        }

        /// <summary>
        /// Compares with the effective value, so with no user value the default is what is
        /// compared.
        /// </summary>
        public override bool IsEqualValue(object left)
        {
            return left != null && left is bool && (bool)left == ValueBool;
        }

        #region User friendly localized output

        public override string ValueToLocalizedValue(object value)
        {
            if (value != null && value is bool)
            {
                return LocalizationMgr.GetStringFormat(((bool)value) ? "IDS_True" : "IDS_False");
            }
            return base.ValueToLocalizedValue(value);
        }

        /// <summary>
        /// Returns null when value is not a bool, there is no adaptation function, the function
        /// gives null, or the result equals the input. Otherwise value is replaced by the result,
        /// and the function's Description output is returned, or a generated message when that
        /// output is empty.
        /// </summary>
        public override string ValueAdaptationFunction(ref object value, ElementObjectVM ownerVM)
        {
            if (value != null && value is bool)
            {
                var libraryPropertyBool = LibraryProperty as LibraryPropertyBool;
                if (libraryPropertyBool == null || libraryPropertyBool.AdaptationFunction == null)
                {
                    return null;
                }

                string errorInconsistencies = null;
                // The Inputs live on the library's function object, so each call refills them, and
                // Description is reset to empty so text from an earlier run is not reused.
                PropertyEvaluator.FillInputsForGlobalFunction(ownerVM, libraryPropertyBool.AdaptationFunction, ref errorInconsistencies);
                libraryPropertyBool.AdaptationFunction.Inputs["Value"] = value;
                libraryPropertyBool.AdaptationFunction.Inputs["Description"] = "";
                libraryPropertyBool.AdaptationFunction.Inputs["CurrentCultureName"] = SafePlcApi.Current.LocalizationMgr.CurrentCultureName;
                string argument = "";
                var ret = libraryPropertyBool.AdaptationFunction.GetBoolValue(ref argument);
                if (ret != null && ret.Value != (bool)value)
                {
                    if (libraryPropertyBool.AdaptationFunction.Inputs["Description"] != null &&
                        !string.IsNullOrEmpty((string)libraryPropertyBool.AdaptationFunction.Inputs["Description"]))
                    {
                        value = ret;
                        return (string)libraryPropertyBool.AdaptationFunction.Inputs["Description"];
                    }
                    else
                    {
                        // The message is built before value is overwritten, so with input false
                        // and result true it is formatted from the localized false and then true.
                        string description = LocalizationMgr.GetStringFormat("IDS_Value_0_was_adapted_to_1", ValueToLocalizedValue(value), ValueToLocalizedValue(ret));
                        value = ret;
                        return description;
                    }
                }

            }

            return null;
        }
        #endregion

        /// <summary>
        /// Replaces LibraryProperty with a fresh LibraryPropertyBool that carries the fields read
        /// here, so the new Id from getNewGroupId is set on the new object rather than on the
        /// earlier one. Only Description, DisplayName, PropertyGroupName and DefaultValueFunction
        /// are carried over, and the display name becomes the group name when one is set.
        /// </summary>
        public override void SetGroupID(string key)
        {
            var description = LibraryProperty.Description;
            var displayName = LibraryProperty.DisplayName;
            var propertyGroupName = LibraryProperty.PropertyGroupName;
            var id = LibraryProperty.Id;
            var valueValidation = ((LibraryPropertyBool)LibraryProperty).DefaultValueFunction;
            LibraryProperty = new LibraryPropertyBool();
            ((LibraryPropertyBool)LibraryProperty).DefaultValueFunction = valueValidation;
            LibraryProperty.Description = description;
            LibraryProperty.DisplayName = propertyGroupName ?? displayName;
            LibraryProperty.PropertyGroupName = propertyGroupName;
            LibraryProperty.Id = getNewGroupId(key, id);
        }
    }
}
