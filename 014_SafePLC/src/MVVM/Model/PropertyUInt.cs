/*
 * Model of an unsigned integer property. A serialized user value overrides a cached default, and
 * the effective value falls back to zero when neither is set. The cached minimum, maximum and unit
 * feed the description and display text. GetUIntValueFromString turns text such as "12" or "12 ms"
 * into a uint for the Value setter, validation, equality and adaptation. Every change to the user
 * value or a cache goes through the undo framework with the property's dirty flags.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using SafePLC.Core.Utilities;

namespace SafePLC.MVVM.Model
{
    [DataContract]
    internal class PropertyUInt : BaseProperty
    {
        [DataMember]
        private uint? _userUIntValue;

        /// <summary>
        /// Caches of the default, bounds and unit; this class only reads them and stores them
        /// through undoable setters.
        /// </summary>
        private uint? _defaultValueCache;
        private uint? _minimumCache;
        private uint? _maximumCache;
        private string _unitCache;

        public uint? UserUIntValue
        {
            get { return _userUIntValue; }
            set
            {
                if (_userUIntValue == value)
                    return;

                // Passes the old and new values to the undo framework together with the property's
                // MakeDocumentDirty and MakeCompilationDirty settings before the field is
                // assigned.
                Core.UndoFw.Undo.OnChangingField(this, "_userUIntValue", _userUIntValue, value, MakeDocumentDirty, MakeCompilationDirty);
                _userUIntValue = value;
            }
        }

        public uint? DefaultValueCache
        {
            get { return _defaultValueCache; }
            set
            {
                if (_defaultValueCache == value)
                    return;

                // Cache changes are undoable like the user value, so undo can bring back an
                // earlier default.
                Core.UndoFw.Undo.OnChangingField(this, "_defaultValueCache", _defaultValueCache, value, MakeDocumentDirty, MakeCompilationDirty);
                _defaultValueCache = value;
            }

        }

        public uint? MinimumCache
        {
            get { return _minimumCache; }
            set
            {
                if (_minimumCache == value)
                    return;

                Core.UndoFw.Undo.OnChangingField(this, "_minimumCache", _minimumCache, value, MakeDocumentDirty, MakeCompilationDirty);
                _minimumCache = value;
            }
        }


        public uint? MaximumCache
        {
            get { return _maximumCache; }
            set
            {
                if (_maximumCache == value)
                    return;

                Core.UndoFw.Undo.OnChangingField(this, "_maximumCache", _maximumCache, value, MakeDocumentDirty, MakeCompilationDirty);
                _maximumCache = value;
            }
        }

        public string UnitCache
        {
            get { return _unitCache; }
            set
            {
                if (_unitCache == value)
                    return;

                Core.UndoFw.Undo.OnChangingField(this, "_unitCache", _unitCache, value, MakeDocumentDirty, MakeCompilationDirty);
                _unitCache = value;
            }
        }

        public uint ValueUInt
        {
            // Resolution order is user value, then cached default, then 0. Example: a null user
            // value with a cache of 5 gives 5; both null gives 0.
            get
            {
                if (UserUIntValue.HasValue)
                    return UserUIntValue.Value;

                if (DefaultValueCache.HasValue)
                    return DefaultValueCache.Value;

                return (uint)DefaultDefaultValue();
            }
            set
            {
                // Setting always stores a user value, even one equal to the default, so
                // IsUsedDefaultValue then returns false.
                UserUIntValue = value;
            }
        }

        public override object Value
        {
            get { return ValueUInt; }
            // Accepts a uint or parseable text; any other input, such as a boxed int or "abc", is
            // ignored and the value stays unchanged.
            set
            {
                if (value is uint)
                    ValueUInt = (uint)value;
                else if ((value is string) && GetUIntValueFromString(value as string, out var Ivalue))
                    ValueUInt = Ivalue;
            }
        }

        public override bool IsUsedDefaultValue()
        {
            return !UserUIntValue.HasValue;
        }

        public override void ResetToDefaultValue()
        {
            // Clearing the user value through the undoable setter makes ValueUInt fall back to the
            // default again.
            UserUIntValue = null;
        }

        public override object DefaultValue()
        {
            // May be null when no default is cached, whereas ValueUInt then yields 0.
            return DefaultValueCache;
        }

        public override object DefaultDefaultValue()
        {
            return 0u;
        }

        /// <summary>
        /// Checks run in this order: null gives ENullValue; the value must then be exactly a string
        /// or a uint (a boxed int gives EInvalidType); text must parse; finally PropertyEvaluator
        /// decides on the parsed number.
        /// </summary>
        public override PropState InputValidation(object value, out string msg, ViewModel.Document.PropertyToEvaluate pto)
        {
            if (value == null)
            {
                msg = "Invalid - missing value";
                return PropState.ENullValue;
            }
            else
            {
                uint validvalue = 0;
                if (value.GetType() == typeof(string))
                {
                    if (!GetUIntValueFromString((string)value, out validvalue))
                    {
                        msg = "Cannot parse as int.";
                        return PropState.EInvalidValue;
                    }
                }
                else if (value.GetType() == typeof(uint))
                {
                    validvalue = (uint)value;
                }
                else
                {
                    msg = "Invalid type";
                    return PropState.EInvalidType;
                }

                // The evaluator receives the parsed uint, not the original text, so "7 ms" is
                // checked as 7.
                if (ViewModel.Document.PropertyEvaluator.Current.EvaluateInputValidationForInput(pto, this, validvalue))
                {
                    msg = null;
                    return PropState.EValid;
                }
                else
                {
                    msg = "Invalid";
                    return PropState.EInvalidValue;
                }
            }
        }

        public override bool IsEqualValue(object left)
        {
            // Compares against the effective value, so a property that uses its default equals
            // that default; text is parsed by the same rules as input.
            if (left is uint)
                return (uint)left == ValueUInt;

            if ((left is string) && GetUIntValueFromString((string)left, out var value))
                return value == ValueUInt;

            return false;
        }

        public override string Description
        {
            get
            {
                // Get interval
                var interval = string.Empty;
                // The interval text is built only when at least one bound is cached. Example with
                // minimum 1 and maximum 10: the valid-interval text, then greater-than 1 with the
                // unit, the word for and, then less-than 10 with the unit.
                if (_minimumCache.HasValue || _maximumCache.HasValue)
                {
                    interval = Core.LocalizationMgr.GetString("IDS_ValidInterval");

                    // UnitCache is a localization key; an empty key adds nothing.
                    var unit = string.IsNullOrEmpty(UnitCache) ? string.Empty : " " + Core.LocalizationMgr.GetString(UnitCache);
                    if (_minimumCache.HasValue)
                    {
                        interval += $" {Core.LocalizationMgr.GetStringFormat("IDS_ValidInterval_Greater", _minimumCache)} {unit}";

                        if (_maximumCache.HasValue)
                            interval += $" {Core.LocalizationMgr.GetString("IDS_And")} ";
                    }

                    if (_maximumCache.HasValue)
                        interval += $" {Core.LocalizationMgr.GetStringFormat("IDS_ValidInterval_Less", _maximumCache)} {unit}";
                }

                // Concatenate all
                var baseDesc = base.Description;
                var desc = $"{baseDesc} \r\n\r\n {interval}";
                // Trim removes the blank separator lines when there is no interval text.
                return desc.Trim();
            }
        }

        public override object PropertyGridValue
        {
            get
            {
                // With a unit, the grid shows text such as "5 V" built from the localized unit;
                // without one, the raw uint is returned.
                if (!string.IsNullOrEmpty(UnitCache))
                    return Value.ToString() + " " + Core.LocalizationMgr.GetString(UnitCache);
                else
                    return Value;
            }
        }

        public override bool HasUnit
        {
            get
            {
                return !string.IsNullOrEmpty(_unitCache);
            }
        }

        public override object DefaultPropertyGridValue()
        {
            var defaultValue = base.DefaultPropertyGridValue();
            // The unit is appended only when a default display value exists.
            if (!string.IsNullOrEmpty(UnitCache) && defaultValue != null)
                return defaultValue.ToString() + " " + UnitCache;
            else
                return defaultValue;
        }

        /// <summary>
        /// Runs the library's adaptation function on a proposed value. Returns null when nothing
        /// applies or the value is kept, an error text when the function reports one, and otherwise
        /// a message explaining the change after value has been replaced by the adapted number.
        /// </summary>
        public override string ValueAdaptationFunction(ref object value, ViewModel.Document.Base.ElementObjectVM ownerVM)
        {
            // Convert from string to int if possible
            if ((value is string) && GetUIntValueFromString((string)value, out var intValue))
                value = intValue;

            if (value is uint)
            {
                // Without a LibraryPropertyUInt or its adaptation function there is nothing to
                // adapt.
                var libProp = LibraryProperty as LibraryPropertyUInt;
                if (libProp == null)
                    return null;

                if (libProp.AdaptationFunction == null)
                    return null;

                string errMessage = null;
                ViewModel.Document.PropertyEvaluator.FillInputsForGlobalFunction(ownerVM, libProp.AdaptationFunction, ref errMessage);
                libProp.AdaptationFunction.Inputs["Value"] = value;

                // Description is cleared first, so a message set by the function can be told apart
                // from one left over from an earlier call on the same shared Inputs.
                libProp.AdaptationFunction.Inputs["Description"] = "";
                if (HasUnit)
                    libProp.AdaptationFunction.Inputs["Unit"] = Core.LocalizationMgr.GetString(UnitCache);
                else
                    libProp.AdaptationFunction.Inputs["Unit"] = "";
                libProp.AdaptationFunction.Inputs["CurrentCultureName"] = SafePlcApi.Current.LocalizationMgr.CurrentCultureName;

                var errMsg = "";
                var newValue = libProp.AdaptationFunction.GetUIntValue(ref errMsg);

                // Any non-empty errMsg is returned as it is, and value is left unchanged.
                var error = errMsg.Length > 0;
                if (error)
                    return errMsg;

                // Example: value 15 adapted to 10 with unit V and no description gives the
                // adapted-from-to message with the localized 15 V and 10 V.
                if (newValue != (uint)value)
                {
                    if (libProp.AdaptationFunction.Inputs["Description"] != null && !string.IsNullOrEmpty((string)libProp.AdaptationFunction.Inputs["Description"]))
                    {
                        // A description supplied by the function takes precedence over the
                        // generated message.
                        value = newValue;
                        return (string)libProp.AdaptationFunction.Inputs["Description"];
                    }
                    else
                    {
                        string msg;
                        if (HasUnit)
                            msg = Core.LocalizationMgr.GetStringFormat(
                                "IDS_Value_0_was_adapted_to_1", ValueToLocalizedValue(value) + " " + libProp.AdaptationFunction.Inputs["Unit"],
                                ValueToLocalizedValue(newValue) + " " + libProp.AdaptationFunction.Inputs["Unit"]);
                        else
                            msg = Core.LocalizationMgr.GetStringFormat(
                                "IDS_Value_0_was_adapted_to_1", ValueToLocalizedValue(value), ValueToLocalizedValue(newValue));

                        value = newValue;

                        return msg;
                    }
                }
            }

            return null;
        }

        private static bool GetIntValueFromString(string value, out uint intValue)
        {
            // 1. Can be parsed as an integer
            if (MathUtils.TryParseUIntegerOrHexNumber(value, out intValue))
                return true;

            // 2. Is in format "value unit" then parse as value
            var spaceIndex = value.LastIndexOf(' ');
            string valueStr = null;
            if (spaceIndex != -1 && spaceIndex > 0)
            {
                valueStr = value.Substring(0, spaceIndex);
            }
            else if (!(value.IndexOf("0x") == 0 || value.IndexOf("0X") == 0)) // hack : Japonia ignorace
            {
                valueStr = value;
                while (valueStr.Length > 0 && !char.IsNumber(valueStr, valueStr.Length - 1))
                    valueStr = valueStr.Substring(0, valueStr.Length - 1);
            }

            if (!string.IsNullOrEmpty(valueStr) && MathUtils.TryParseUIntegerOrHexNumber(valueStr, out intValue))
                return true;

            // Not uint
            return false;
        }

        /// <summary>
        /// Parses text as a uint in up to two steps. It tries the whole string first. If that
        /// fails, it tries the part before the last space ("12 ms" gives "12"), or, when there is
        /// no space after the first character, the string with trailing non-digit characters
        /// removed ("12V" gives "12"). Text that starts with 0x or 0X, has no such space and failed
        /// the first step is rejected.
        /// </summary>
        private static bool GetUIntValueFromString(string value, out uint intValue)
        {
            // 1. Can be parsed as an integer
            if (MathUtils.TryParseUIntegerOrHexNumber(value, out intValue))
                return true;

            // 2. Is in format "value unit" then parse as value
            var spaceIndex = value.LastIndexOf(' ');
            string valueStr = null;
            if (spaceIndex != -1 && spaceIndex > 0)
            {
                valueStr = value.Substring(0, spaceIndex);
            }
            else if (!(value.IndexOf("0x") == 0 || value.IndexOf("0X") == 0)) // hack : Japonia ignorace
            {
                valueStr = value;
                // Trailing characters are removed one at a time until the last one is a number;
                // "abc" shrinks to empty and fails.
                while (valueStr.Length > 0 && !char.IsNumber(valueStr, valueStr.Length - 1))
                    valueStr = valueStr.Substring(0, valueStr.Length - 1);
            }

            if (!string.IsNullOrEmpty(valueStr) && MathUtils.TryParseUIntegerOrHexNumber(valueStr, out intValue))
                return true;

            // Not int.
            return false;
        }
    }
}
