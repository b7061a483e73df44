/*
 * Holds a numeric (double) property with a user value, a cached default, and a cached minimum,
 * maximum and unit that are used for display. Values may arrive as doubles or as text, and text
 * may carry a unit after its last space, which GetDoubleValueFromString drops before parsing. This
 * lets the unit-suffixed strings from PropertyGridValue be read back. Range checking is left to
 * PropertyEvaluator through InputValidation, while Description only describes the interval.
 * ValueAdaptationFunction sends the value and localized unit to the library's adaptation function
 * and may replace the value with its result.
 */
using System;
using System.Globalization;
using System.Runtime.Serialization;
using SafePLC.Core;
using SafePLC.Core.UndoFw;
using SafePLC.MVVM.ViewModel.Document;
using SafePLC.MVVM.ViewModel.Document.Base;
using SafePLC.Properties;

namespace SafePLC.MVVM.Model
{
    [DataContract(IsReference = false)]
    class PropertyFloat : BaseProperty
    {
        /// <summary>
        /// Only the user value is serialized; the default, limit and unit caches are outside the
        /// data contract.
        /// </summary>
        [DataMember]
        private double? _userDoubleValue;
        private double? _defaultValueCache;
        private double? _minimumCache;
        private double? _maximumCache;
        private string _unitCache;

        public double? UserDoubleValue
        {
            get { return _userDoubleValue; }
            set
            {
                // Nullable double equality: equal values skip Undo, and null versus a number
                // counts as a change. NaN never equals itself, so assigning NaN always goes
                // through Undo.
                if (_userDoubleValue == value) return;
                Undo.OnChangingField(this, "_userDoubleValue", _userDoubleValue, value, MakeDocumentDirty, MakeCompilationDirty);
                _userDoubleValue = value;
            }
        }

        public double? DefaultValueCache
        {
            get { return _defaultValueCache; }
            set
            {
                if (_defaultValueCache == value) return;
                Undo.OnChangingField(this, "_defaultValueCache", _defaultValueCache, value, MakeDocumentDirty, MakeCompilationDirty);
                _defaultValueCache = value;
            }
        }

        public double? MinimumCache
        {
            get { return _minimumCache; }
            set
            {
                if (_minimumCache == value) return;
                Undo.OnChangingField(this, "_minimumCache", _minimumCache, value, MakeDocumentDirty, MakeCompilationDirty);
                _minimumCache = value;
            }
        }

        public double? MaximumCache
        {
            get { return _maximumCache; }
            set
            {
                if (_maximumCache == value) return;
                Undo.OnChangingField(this, "_maximumCache", _maximumCache, value, MakeDocumentDirty, MakeCompilationDirty);
                _maximumCache = value;
            }
        }

        public string UnitCache
        {
            get { return _unitCache; }
            set
            {
                if (_unitCache == value) return;
                Undo.OnChangingField(this, "_unitCache", _unitCache, value, MakeDocumentDirty, MakeCompilationDirty);
                _unitCache = value;
            }
        }
        #region Value

        /// <summary>
        /// Effective value: user value, else cached default, else 0.0; for example, user null and
        /// default 2.5 gives 2.5. The setter always stores a user value, so IsUsedDefaultValue
        /// turns false even when the value equals the default.
        /// </summary>
        public double ValueDouble
        {
            get
            {
                if (UserDoubleValue != null)
                {
                    return UserDoubleValue.Value;
                }
                else
                {
                    if (DefaultValueCache != null)
                        return DefaultValueCache.Value;
                    else
                        return (double)DefaultDefaultValue();
                }

            }
            set
            {
                UserDoubleValue = value;
            }
        }

        public override object Value
        {
            get { return ValueDouble; }
            set
            {
                if (value is double)
                {
                    ValueDouble = (double)value;
                    return;
                }
                // Text is parsed in the current culture, with an optional unit after the last
                // space; text that fails to parse is ignored and the value stays unchanged.
                if (value is string)
                {
                    double valueConverted;
                    if (GetDoubleValueFromString((string)value, out valueConverted))
                    {
                        ValueDouble = valueConverted;
                    }
                }

            }
        }

        #endregion
        public override bool IsUsedDefaultValue()
        {
            return (UserDoubleValue == null);
        }
        public override void ResetToDefaultValue()
        {
            UserDoubleValue = null;
        }
        public override object DefaultValue()
        {
            return DefaultValueCache;
        }
        public override object DefaultDefaultValue()
        {
            return 0.0;
        }

        /// <summary>
        /// Does not call the base checks. Null gives ENullValue, and the runtime type must be
        /// exactly string or double, so a boxed int or float gives EInvalidType. The parsed number
        /// is then judged by PropertyEvaluator.Current.EvaluateInputValidationForInput.
        /// </summary>
        public override PropState InputValidation(object value, out string msg, PropertyToEvaluate pto)
        {
            if (value == null)
            {
                msg = "Invalid - missing value";
                return PropState.ENullValue;
            }
            double valueDouble = 0;
            if (value.GetType() == typeof(string))			// accepts values from string
            {
                if (!GetDoubleValueFromString((string)value, out valueDouble, false))
                {
                    msg = "Cannot parse as double.";
                    return PropState.EInvalidValue;
                }
            }
            else if (value.GetType() == typeof(double))
            {
                valueDouble = (double)value;
            }
            else
            {
                msg = "Invalid type";
                return PropState.EInvalidType;
            }

            if (PropertyEvaluator.Current.EvaluateInputValidationForInput(pto, this, valueDouble))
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

        public override bool IsEqualValue(object left)
        {
            // Doubles match within 1e-8, so 1.000000001 equals 1.0. Text is parsed the same way as
            // for Value but then compared exactly.
            if (left is double)
                return Math.Abs((double)left - ValueDouble) < 0.00000001;
            else
            {
                double doubleValue;
                if (left is string && GetDoubleValueFromString((string)left, out doubleValue))
                {
                    return doubleValue == ValueDouble;
                }
            }
            return false;
        }

        #region Property grid values

        /// <summary>
        /// When a minimum or maximum is cached, the valid interval is appended after a blank line.
        /// It consists of the interval title, the greater-than part with the unit, a lower-cased
        /// "and" when both limits exist, and the less-than part. With no limits the result is the
        /// base description, trimmed.
        /// </summary>
        public override string Description
        {
            get
            {
                string minMaxString = string.Empty;
                if (MinimumCache != null || MaximumCache != null)
                {
                    minMaxString = LocalizationMgr.GetString("IDS_ValidInterval");
                    // The unit cache holds a resource key, localized here and prefixed with a
                    // space.
                    string localizedUnit = string.IsNullOrEmpty(UnitCache) ? string.Empty : " " + LocalizationMgr.GetString(UnitCache);
                    if (MinimumCache != null)
                    {
                        minMaxString += $" {LocalizationMgr.GetStringFormat("IDS_ValidInterval_Greater", MinimumCache)} {localizedUnit}";
                        if (MaximumCache != null)
                            minMaxString += $" {LocalizationMgr.GetString("IDS_And").ToLower()} ";
                    }
                    if (MaximumCache != null)
                    {
                        minMaxString += $" {LocalizationMgr.GetStringFormat("IDS_ValidInterval_Less", MaximumCache)} {localizedUnit}";
                    }
                }
                var oldDescription = base.Description;
                return $"{oldDescription} \r\n\r\n {minMaxString}".Trim();
            }
        }

        /// <summary>
        /// With a unit, the grid gets a string made of the value's current-culture ToString, a
        /// space and the localized unit; without one, it gets the raw double.
        /// </summary>
        public override object PropertyGridValue
        {
            get
            {
                if (!string.IsNullOrEmpty(UnitCache))
                {
                    return Value.ToString() + " " + LocalizationMgr.GetString(UnitCache);
                }
                return Value;
            }
        }

        public override bool HasUnit => !string.IsNullOrEmpty(UnitCache);

        public override object DefaultPropertyGridValue()
        {
            object defaultValue = base.DefaultPropertyGridValue();
            if (!string.IsNullOrEmpty(UnitCache) && defaultValue != null)
            {
                return defaultValue.ToString() + " " + LocalizationMgr.GetString(UnitCache);
            }

            return defaultValue;
        }

        #endregion

        #region User friendly localized output

        /// <summary>
        /// Accepts text as well, converting it to a double first. Returns null when there is no
        /// adaptation function or the result equals the input. Returns the function's argument text
        /// as soon as it is non-empty, leaving value untouched. Otherwise value is replaced with
        /// the result, and the function's Description or a generated message is returned.
        /// </summary>
        public override string ValueAdaptationFunction(ref object value, ElementObjectVM ownerVM)
        {
            double valueConverted;
            if (value is string && GetDoubleValueFromString((string)value, out valueConverted))
            {
                value = valueConverted;
            }
            if (value is double)
            {
                var libraryPropertyFloat = LibraryProperty as LibraryPropertyFloat;
                if (libraryPropertyFloat == null || libraryPropertyFloat.AdaptationFunction == null)
                {
                    return null;
                }

                string errorInconsistencies = null;
                PropertyEvaluator.FillInputsForGlobalFunction(ownerVM, libraryPropertyFloat.AdaptationFunction, ref errorInconsistencies);
                libraryPropertyFloat.AdaptationFunction.Inputs["Value"] = value;
                libraryPropertyFloat.AdaptationFunction.Inputs["Description"] = "";
                if (this.HasUnit)
                {
                    // Unit is always set, to the localized unit or to empty, so a value left in
                    // the function's Inputs by a previous call is overwritten.
                    libraryPropertyFloat.AdaptationFunction.Inputs["Unit"] = LocalizationMgr.GetString(this.UnitCache);
                }
                else
                {
                    libraryPropertyFloat.AdaptationFunction.Inputs["Unit"] = "";
                }
                libraryPropertyFloat.AdaptationFunction.Inputs["CurrentCultureName"] = SafePlcApi.Current.LocalizationMgr.CurrentCultureName;
                string argument = "";
                var ret = libraryPropertyFloat.AdaptationFunction.GetDoubleValue(ref argument);
                if (argument.Length > 0)
                    return argument;

                // Exact comparison, unlike IsEqualValue's tolerance, so any difference in the
                // result counts as an adaptation.
                if (ret != (double)value)
                {
                    if (libraryPropertyFloat.AdaptationFunction.Inputs["Description"] != null &&
                        !string.IsNullOrEmpty((string)libraryPropertyFloat.AdaptationFunction.Inputs["Description"]))
                    {
                        value = ret;
                        return (string)libraryPropertyFloat.AdaptationFunction.Inputs["Description"];
                    }
                    else
                    {
                        string description;
                        if (this.HasUnit)
                        {
                            // The message is built before value is overwritten, so it shows the
                            // original and the adapted value, each followed by the localized unit.
                            description = LocalizationMgr.GetStringFormat("IDS_Value_0_was_adapted_to_1", ValueToLocalizedValue(value) + " " + libraryPropertyFloat.AdaptationFunction.Inputs["Unit"]?.ToString(), ValueToLocalizedValue(ret) + " " + libraryPropertyFloat.AdaptationFunction.Inputs["Unit"]?.ToString());
                        }
                        else
                        {
                            description = LocalizationMgr.GetStringFormat("IDS_Value_0_was_adapted_to_1", ValueToLocalizedValue(value), ValueToLocalizedValue(ret));
                        }
                        value = ret;
                        return description;
                    }
                }
            }

            return null;
        }
        #endregion

        #region Private methods

        /// <summary>
        /// Parses with NumberStyles.Float in the current culture; on failure, the text after the
        /// last space is dropped and the rest is parsed once more. For example, in a culture using
        /// a dot, "12.5 mm" fails, then "12.5" parses to 12.5. No space, or only a space at index
        /// 0, gives false.
        /// </summary>
        static bool GetDoubleValueFromString(string value, out double doubleValue, bool showAssert = true)
        {
            if (Double.TryParse(value, NumberStyles.Float, CultureInfo.CurrentCulture, out doubleValue))
            {
                return true;
            }
            else
            {
                int indexLastSpace = value.LastIndexOf(' ');
                string valueWithoutUnit = null;
                if (indexLastSpace != -1 && indexLastSpace > 0)
                {
                    valueWithoutUnit = value.Substring(0, indexLastSpace);
                }
                if (!string.IsNullOrEmpty(valueWithoutUnit))
                {
                    if (Double.TryParse(valueWithoutUnit, NumberStyles.Float, CultureInfo.CurrentCulture, out doubleValue))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        #endregion

    }
}
