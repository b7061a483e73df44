/*
 * Wraps exportable property models in tree-view properties chosen by their runtime type: Int32?,
 * UInt32? and Double? numerics, boolean, string and enum, with null for any other type. Each
 * wrapper reads and writes the same model object. It takes the custom value when the model flags
 * one and the model's own value otherwise, so an edit in the view is an edit of the model.
 * Constructors snapshot the starting Value, and setters compare against it to drive IsUserEdited.
 * Numeric wrappers also validate each write through the ValueRelativeMinMaxValidation attribute,
 * which calls back into GetValueMinMaxValidationMessage, and report the result through
 * ErrorsChanged and GetErrors.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

using SafePLC.Core;
using SafePLC.Core.Interfaces;
using SafePLC.MVVM.Model.Document.Properties;

using SafePmt.Application.SafePlcAdapter.ViewAdapters.DataView.Validation;
using SafePmt.Application.SafePlcAdapter.ViewAdapters.Observable;
using SafePmt.Model;
using SafePmt.Model.Interfaces;

namespace SafePmt.Application.SafePlcAdapter.ViewAdapters.DataView
{
    internal class TreeViewPropertyFactory
    {
        /// <summary>
        /// Matching is on the exact closed generic type, so a numeric model over any type argument
        /// other than Int32?, UInt32? or Double? returns null, as does an unknown property kind.
        /// Callers must handle that null. The numeric wrappers use the non-nullable type, for
        /// example Int32? becomes TreeViewPropertyNumeric&lt;Int32&gt;.
        /// </summary>
        public TreeViewProperty Create(PmtExportableProperty pmtProperty, PmtExportableLogicalElement parent)
        {
            if (pmtProperty is PmtExportablePropertyNumeric<Int32?> pmtPropertyInt32)
            {
                return new TreeViewPropertyNumeric<Int32>(pmtPropertyInt32, parent);
            }

            if (pmtProperty is PmtExportablePropertyNumeric<UInt32?> pmtPropertyUInt32)
            {
                return new TreeViewPropertyNumeric<UInt32>(pmtPropertyUInt32, parent);
            }

            if (pmtProperty is PmtExportablePropertyNumeric<Double?> pmtPropertyDouble)
            {
                return new TreeViewPropertyNumeric<Double>(pmtPropertyDouble, parent);
            }

            if (pmtProperty is PmtExportablePropertyBoolean pmtPropertyBoolean)
            {
                return new TreeViewPropertyBoolean(pmtPropertyBoolean, parent);
            }
            if (pmtProperty is PmtExportablePropertyString pmtPropertyString)
            {
                return new TreeViewPropertyString(pmtPropertyString, parent);
            }

            if (pmtProperty is PmtExportablePropertyEnum pmtPropertyEnum)
            {
                return new TreeViewPropertyEnum(pmtPropertyEnum, parent);
            }

            return null;
        }

        /// <summary>
        /// Shared base for the wrappers: it supplies the display name, the edited-state tracking
        /// against a stored initial value, and property-change notification.
        /// </summary>
        private abstract class TreeViewProperty<T>
            : TreeViewProperty, ITreeViewPropertyObservable, INotifyPropertyChanged
        {
            /// <summary>
            /// Kept as the untyped model only for Name; each subclass keeps its own typed reference
            /// to the same object.
            /// </summary>
            private readonly PmtExportableProperty _pmtProperty;
            public abstract T OriginalValue { get; }
            public abstract bool HasDefaultValue { get; }

            /// <summary>
            /// Subclass constructors add the "Value" entry only after assigning their typed model
            /// field. The base constructor has already run by then, and the Value getters read that
            /// field, so reading Value any earlier would dereference a null field.
            /// </summary>
            protected Dictionary<string, object> _initialPropertyValues = new Dictionary<string, object>();

            protected TreeViewProperty(PmtExportableProperty pmtProperty, PmtExportableLogicalElement parent)
                : base(pmtProperty, parent)
            {
                _pmtProperty = pmtProperty;
            }

            public override string Name
            {
                get
                {
                    // An empty or null UserName falls back to ExportableName; for example UserName
                    // "" shows the ExportableName.
                    return string.IsNullOrEmpty(_pmtProperty.UserName) ? _pmtProperty.ExportableName : _pmtProperty.UserName;
                }
            }

            public virtual T Value { get; set; }

            public bool IsUserEdited { get; private set; }

            /// <summary>
            /// Uses object.Equals on boxed values, so moving back to the initial value clears the
            /// flag. For example, initial 5, set 7 gives true, then set 5 gives false. Names
            /// without a stored initial value leave the flag untouched.
            /// </summary>
            protected void CheckInitialValuesChanged(string propertyName, object value)
            {
                if (!_initialPropertyValues.ContainsKey(propertyName))
                {
                    return;
                }

                IsUserEdited = !Equals(value, _initialPropertyValues[propertyName]);
                // Raised on every matching call, whether or not the flag actually changed.
                NotifyPropertyChanged(nameof(IsUserEdited));
            }

            public event PropertyChangedEventHandler PropertyChanged;

            protected virtual void NotifyPropertyChanged([CallerMemberName] String propertyName = null)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// The model stores T?, while the wrapper exposes plain T, so a missing value surfaces as
        /// default(T).
        /// </summary>
        private class TreeViewPropertyNumeric<T> : TreeViewProperty<T>, ITreeViewPropertyNumericValidatable, INumericPropertyInput where T : struct
        {
            private readonly PmtExportablePropertyNumeric<T?> _pmtProperty;

            /// <summary>
            /// Keyed by property name and holding at most one result per key, because ValidateInput
            /// keeps only the first message.
            /// </summary>
            private Dictionary<string, List<ValidationResult>> _validationErrors = new Dictionary<string, List<ValidationResult>>();

            public TreeViewPropertyNumeric(PmtExportablePropertyNumeric<T?> pmtProperty, PmtExportableLogicalElement parent)
                : base(pmtProperty, parent)
            {
                _pmtProperty = pmtProperty;

                // Validating here makes a limit violation in the loaded data visible before any
                // edit. This runs before the initial value is stored.
                ValidateInput(Value, nameof(Value));

                // after initializing all values store
                _initialPropertyValues.Add(nameof(Value), Value);
            }

            [ValueRelativeMinMaxValidation]
            public override T Value
            {
                get
                {
                    // The custom value is used only when the flag is true and the custom value is
                    // non-null. Otherwise the original is used, and a null original gives
                    // default(T). For example, flag true, CustomValue null, OriginalValue null
                    // yields 0.
                    return _pmtProperty.IsCustomValueProvided == true && _pmtProperty.CustomValue != null ?
                        (T)_pmtProperty.CustomValue :
                        _pmtProperty.OriginalValue.GetValueOrDefault();
                }
                // Order: write the model, mark it custom, announce HasDefaultValue and Value,
                // validate, announce Value again so the last notification follows the error
                // update, then recompute IsUserEdited. Any assigned value is stored, including one
                // that then fails validation.
                set
                {
                    _pmtProperty.CustomValue = value;
                    _pmtProperty.IsCustomValueProvided = true;

                    NotifyPropertyChanged(nameof(HasDefaultValue));


                    NotifyPropertyChanged(nameof(Value));

                    ValidateInput(Value, nameof(Value));
                    NotifyPropertyChanged(nameof(Value));

                    CheckInitialValuesChanged(nameof(Value), Value);

                }
            }

            public override string Unit
            {
                get
                {
                    return _pmtProperty.Unit;
                }
            }

            /// <summary>
            /// Exact Equals comparison, so for Double a result such as 0.1 + 0.2 does not count as
            /// equal to an original of 0.3.
            /// </summary>
            public override bool HasDefaultValue => IsEqualValues(Value, OriginalValue);

            protected virtual bool IsEqualValues(T value, T originalValue)
            {
                return value.Equals(originalValue);
            }

            /// <summary>
            /// Like the Value getter, a missing original value becomes default(T).
            /// </summary>
            public override T OriginalValue => _pmtProperty.OriginalValue.GetValueOrDefault();

            // Without a user limit the library's limit applies.
            public bool IsDefaultMinValue => !_pmtProperty.UserMinValue.HasValue;

            public bool IsDefaultMaxValue => !_pmtProperty.UserMaxValue.HasValue;

            public string MinInput
            {
                get
                {
                    // Returns null rather than empty text when no user minimum exists. Nullable
                    // ToString formats with the current culture.
                    return _pmtProperty.UserMinValue.HasValue ? _pmtProperty.UserMinValue.ToString() : null;
                }

                set
                {

                }
            }

            public string MaxInput
            {
                get
                {
                    // Returns null when no user maximum exists, with the same formatting as
                    // MinInput.
                    return _pmtProperty.UserMaxValue.HasValue ? _pmtProperty.UserMaxValue.ToString() : null;
                }

                set
                {

                }
            }

            /// <summary>
            /// Goes through the setter, so the model stays flagged as custom with a custom value
            /// equal to the original. Validation and IsUserEdited are rerun, and Value is announced
            /// once more.
            /// </summary>
            public override void ResetValue()
            {
                Value = OriginalValue;
                NotifyPropertyChanged(nameof(Value));
            }

            public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

            protected void NotifyErrorsChanged([CallerMemberName] string propertyName = "")
            {
                ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(propertyName));
            }

            #region INotifyDataErrorInfo

            /// <summary>
            /// True when any entry exists; ValidateInput removes an entry before re-checking, so
            /// this reflects only the latest results.
            /// </summary>
            public bool HasErrors => _validationErrors.Any();

            public System.Collections.IEnumerable GetErrors(string propertyName)
            {
                // A null name yields null, and an unknown name also yields null through
                // TryGetValue's default.
                if (propertyName == null)
                {
                    return null;
                }

                _validationErrors.TryGetValue(propertyName, out var result);
                return result;
            }

            #endregion

            /// <summary>
            /// Drops the old entry, then runs the DataAnnotations attributes on the named member of
            /// this instance, which for Value is the min/max attribute. Only the first failure's
            /// message is kept, copied into a fresh ValidationResult. ErrorsChanged is raised on
            /// every call, pass or fail.
            /// </summary>
            protected void ValidateInput(object ob, string propertyName)
            {
                _validationErrors.Remove(propertyName);

                var validationResult = new List<ValidationResult>();

                var validationContext = new ValidationContext(this)
                {
                    MemberName = propertyName
                };

                if (!Validator.TryValidateProperty(ob, validationContext, validationResult)
                    && validationResult.Count > 0)
                {
                    _validationErrors.Add(
                        propertyName,
                        new List<ValidationResult>
                        {
                            new ValidationResult(validationResult[0].ErrorMessage)
                        }
                    );
                }

                NotifyErrorsChanged(propertyName);
            }

            /// <summary>
            /// Checks only the closed type this instance has, matching ExportDto to the same
            /// numeric model type. The maximum is tested before the minimum, so a value breaking
            /// both reports the maximum. Other types, or no violation, return null.
            /// </summary>
            public string GetValueMinMaxValidationMessage()
            {
                if (this is TreeViewPropertyNumeric<Int32> treeViewPropertyInt32 &&
                    treeViewPropertyInt32.ExportDto is PmtExportablePropertyNumeric<Int32?> pmtPropertyInt32)
                {
                    // Limits are strict: with a maximum of 100, a value of 150 gives the message
                    // and 100 does not. A lifted comparison against a missing limit is false.
                    if (treeViewPropertyInt32.Value > pmtPropertyInt32.UserMaxValue && pmtPropertyInt32.UserMaxValue.HasValue)
                    {
                        return $"Input integer value should be less than maximum value {pmtPropertyInt32.UserMaxValue}.";
                    }

                    if (treeViewPropertyInt32.Value < pmtPropertyInt32.UserMinValue && pmtPropertyInt32.UserMinValue.HasValue)
                    {
                        return $"Input integer value should be greater than minimum value {pmtPropertyInt32.UserMinValue}.";
                    }
                }

                if (this is TreeViewPropertyNumeric<UInt32> treeViewPropertyUInt32 &&
                    treeViewPropertyUInt32.ExportDto is PmtExportablePropertyNumeric<UInt32?> pmtPropertyUInt32)
                {
                    if (treeViewPropertyUInt32.Value > pmtPropertyUInt32.UserMaxValue && pmtPropertyUInt32.UserMaxValue.HasValue)
                    {
                        return $"Input unsigned integer value should be less than maximum value {pmtPropertyUInt32.UserMaxValue}.";
                    }

                    if (treeViewPropertyUInt32.Value < pmtPropertyUInt32.UserMinValue && pmtPropertyUInt32.UserMinValue.HasValue)
                    {
                        return $"Input unsigned integer value should be greater than minimum value {pmtPropertyUInt32.UserMinValue}.";
                    }
                }

                if (this is TreeViewPropertyNumeric<Double> treeViewPropertyDouble &&
                    treeViewPropertyDouble.ExportDto is PmtExportablePropertyNumeric<Double?> pmtPropertyDouble)
                {
                    if (treeViewPropertyDouble.Value > pmtPropertyDouble.UserMaxValue && pmtPropertyDouble.UserMaxValue.HasValue)
                    {
                        return $"Input double value should be less than maximum value {pmtPropertyDouble.UserMaxValue}.";
                    }

                    if (treeViewPropertyDouble.Value < pmtPropertyDouble.UserMinValue && pmtPropertyDouble.UserMinValue.HasValue)
                    {
                        return $"Input double value should be greater than minimum value {pmtPropertyDouble.UserMinValue}.";
                    }
                }

                return null;
            }

        }

        /// <summary>
        /// Boolean wrapper with no null handling, because the value is a plain bool; its unit is
        /// shown as "-".
        /// </summary>
        private class TreeViewPropertyBoolean : TreeViewProperty<Boolean>
        {
            private readonly PmtExportablePropertyBoolean _pmtProperty;

            public TreeViewPropertyBoolean(PmtExportablePropertyBoolean pmtProperty, PmtExportableLogicalElement parent)
                : base(pmtProperty, parent)
            {
                _pmtProperty = pmtProperty;

                // after initializing all values store
                _initialPropertyValues.Add(nameof(Value), Value);
            }

            public override Boolean Value
            {
                get
                {
                    // A flag that is not true reads the model's ValueBool, which also serves as
                    // OriginalValue.
                    return _pmtProperty.IsCustomValueProvided == true ?
                        _pmtProperty.CustomValue :
                        _pmtProperty.ValueBool;
                }
                set
                {
                    _pmtProperty.CustomValue = value;
                    _pmtProperty.IsCustomValueProvided = true;
                    NotifyPropertyChanged(nameof(Value));

                    CheckInitialValuesChanged(nameof(Value), Value);
                }
            }

            public override string Unit
            {
                get
                {
                    return "-";
                }
            }

            public override Boolean OriginalValue => _pmtProperty.ValueBool;

            public override bool HasDefaultValue => OriginalValue == Value;

            /// <summary>
            /// Uses the setter, so the model stays flagged as custom and IsUserEdited is
            /// recomputed.
            /// </summary>
            public override void ResetValue()
            {
                Value = OriginalValue;
            }
        }

        /// <summary>
        /// String wrapper with the same custom-or-original rule as the boolean one; null strings
        /// pass through unchanged.
        /// </summary>
        private class TreeViewPropertyString : TreeViewProperty<String>
        {
            private readonly PmtExportablePropertyString _pmtProperty;

            public TreeViewPropertyString(PmtExportablePropertyString pmtProperty, PmtExportableLogicalElement parent)
                : base(pmtProperty, parent)
            {
                _pmtProperty = pmtProperty;

                // after initializing all values store
                _initialPropertyValues.Add(nameof(Value), Value);
            }

            public override String Value
            {
                get
                {
                    return _pmtProperty.IsCustomValueProvided == true ?
                        _pmtProperty.CustomValue :
                        _pmtProperty.ValueString;
                }
                set
                {
                    _pmtProperty.CustomValue = value;
                    _pmtProperty.IsCustomValueProvided = true;
                    NotifyPropertyChanged(nameof(Value));

                    CheckInitialValuesChanged(nameof(Value), Value);
                }
            }

            public override string Unit
            {
                get
                {
                    return "-";
                }
            }

            public override String OriginalValue => _pmtProperty.ValueString;

            /// <summary>
            /// String == compares by ordinal content, and two nulls count as equal.
            /// </summary>
            public override bool HasDefaultValue => OriginalValue == Value;

            public override void ResetValue()
            {
                Value = OriginalValue;
            }
        }

        /// <summary>
        /// The model stores raw entries from Values, while the view shows the matching entries of
        /// the localized DisplayValues at the same index. For example, with Values ["A","B"] and
        /// DisplayValues ["Alpha","Beta"], a custom value "B" reads as "Beta", and assigning
        /// "Alpha" stores "A".
        /// </summary>
        private class TreeViewPropertyEnum : TreeViewProperty<String>, IPmtExportablePropertyEnum
        {
            private readonly PmtExportablePropertyEnum _pmtProperty;

            public TreeViewPropertyEnum(PmtExportablePropertyEnum pmtProperty, PmtExportableLogicalElement parent)
                : base(pmtProperty, parent)
            {
                _pmtProperty = pmtProperty;

                // after initializing all values store
                _initialPropertyValues.Add(nameof(Value), Value);

                NotifyPropertyChanged(nameof(HasDefaultValue));
            }

            public override String Value
            {
                get
                {
                    return _pmtProperty.IsCustomValueProvided == true ?
                        ConvertValue(Values, DisplayValues, _pmtProperty.CustomValue) :
                        ConvertValue(Values, DisplayValues, _pmtProperty.ValueEnum);
                }
                set
                {
                    // Display text that is not in DisplayValues is stored unchanged as the raw
                    // value.
                    _pmtProperty.CustomValue = ConvertValue(DisplayValues, Values, value);
                    _pmtProperty.IsCustomValueProvided = true;
                    NotifyPropertyChanged(nameof(Value));
                    // IsCustomValueProvided is announced because this wrapper exposes it as a
                    // bindable property and the setter has just changed it.
                    NotifyPropertyChanged(nameof(IsCustomValueProvided));
                    NotifyPropertyChanged(nameof(HasDefaultValue));

                    CheckInitialValuesChanged(nameof(Value), Value);
                }
            }

            /// <summary>
            /// Value is display text, so it is mapped back to the raw entry before being compared
            /// with the raw ValueEnum.
            /// </summary>
            public override bool HasDefaultValue => OriginalValue == ConvertValue(DisplayValues, Values, Value);

            public string ValueEnum
            {
                get => _pmtProperty.ValueEnum;
                set => _pmtProperty.ValueEnum = value;
            }

            public string CustomValue
            {
                get => _pmtProperty.CustomValue;
                set => _pmtProperty.CustomValue = value;
            }

            public List<string> Values
            {
                get => _pmtProperty.Values;
                set => _pmtProperty.Values = value;
            }

            public List<string> DisplayValues
            {
                // Each read builds a new list by passing every entry through
                // LocalizationMgr.GetString, and each Value read or write does this. Assignment
                // throws NotSupportedException.
                get => _pmtProperty.DisplayValues.Select(v => LocalizationMgr.GetString(v, true)).ToList();
                set => throw new NotSupportedException();
            }

            public bool? IsCustomValueProvided
            {
                get => _pmtProperty.IsCustomValueProvided;
                // Null and false both store false.
                set => _pmtProperty.IsCustomValueProvided = value == true;
            }

            public string UserName
            {
                get => _pmtProperty.UserName;
                set => _pmtProperty.UserName = value;
            }

            public string CategoryName => _pmtProperty.CategoryName;

            public string ExportableName
            {
                get => _pmtProperty.ExportableName;
                set => _pmtProperty.ExportableName = value;
            }

            public PmtOffsetTable PMTOffsetTable
            {
                get => _pmtProperty.PMTOffsetTable;
                set => _pmtProperty.PMTOffsetTable = value;
            }

            public override string OriginalValue => _pmtProperty.ValueEnum;

            public override string Unit
            {
                get
                {
                    return string.Empty;
                }
            }

            public override void ResetValue()
            {
                // The original is raw, but the setter expects display text, so it is converted to
                // display form first.
                Value = ConvertValue(Values, DisplayValues, OriginalValue);
            }

            /// <summary>
            /// Maps a value between the two parallel lists by index, taking the first match for
            /// duplicates. It returns the input unchanged when a list is null, the value is absent,
            /// or the target list is too short. For example, a value at index 2 with a two-entry
            /// target list comes back as is.
            /// </summary>
            private string ConvertValue(IList<string> from, IList<string> to, string value)
            {
                if (from == null || to == null || !from.Contains(value))
                {
                    return value;
                }
                var index = from.IndexOf(value);
                return index <= (to.Count - 1) ? to.ElementAt(index) : value;
            }
        }

    }
}
