using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using SafePLC.Core;
using SafePLC.MVVM.Model.Validation;
using SafePmt.Model.Interfaces;

namespace SafePLC.MVVM.Model.Document.Properties
{
    /// <summary>
    /// Baseclass for all properties with customizable min and max values.
    /// </summary>
    /// <typeparam name="T">The generic value type of the min and max values.</typeparam>
    [DataContract(IsReference = false)]
    internal abstract class NumericProperty<T> : BaseProperty, INumericPropertyValidatable, INumericPropertyInput,
        INotifyDataErrorInfo, INumericPropertyResettable, IExportablePropertyNumeric<T>, IPmtExportableProperty
    {
        // Holder for `MinInput` and `MaxInput`.
        private string _minInput;

        private string _maxInput;

        /// <summary>
        /// The minimum value input gets validated with this method.
        /// <paramref name="newValue"/> is the new value given by the user input.
        /// </summary>
        /// <param name="newValue">The user input data.</param>
        /// <param name="preventLinkedValidation">Link validation refers to MinInput and MaxInput to validate them.</param>
        /// <returns>The validation error message and the new converted value.</returns>
        public abstract (string, object) GetMinValueInputValidationError(
            string newValue,
            bool preventLinkedValidation = false);

        /// <summary>
        /// The maximum value input gets validated with this method.
        /// <paramref name="newValue"/> is the new value given by the user input.
        /// </summary>
        /// <param name="newValue">The user input data.</param>
        /// <param name="preventLinkedValidation">Link validation refers to MinInput and MaxInput to validate them.</param>
        /// <returns>The validation error message and the new converted value.</returns>
        public abstract (string, object) GetMaxValueInputValidationError(
            string newValue,
            bool preventLinkedValidation = false);

        /// <summary>
        /// Cached <see cref="BaseProperty.Unit"/>.
        /// </summary>
        public abstract string UnitCache { get; set; }

        /// <summary>
        /// If possible, the lower bound defines the minimum value of an input.
        /// </summary>
        public abstract T UserMinValue { get; set; }

        /// <summary>
        /// If possible, the upper bound defines the maximum value of an input.
        /// </summary>
        public abstract T UserMaxValue { get; set; }

        /// <summary>
        /// Global lower bound.
        /// </summary>
        public abstract T MinimumCache { get; set; }

        /// <summary>
        /// Global upper bound.
        /// </summary>
        public abstract T MaximumCache { get; set; }

        /// <summary>
        /// The original value of a property.
        /// Same as <see cref="BaseProperty.Value"/> unless user changes it at runtime.
        /// </summary>
        public abstract T OriginalValue { get; set; }

        /// <summary>
        /// The current property value which is actual if <see cref="BaseProperty.IsValueChanged"/> returns true.
        /// </summary>
        public abstract T CustomValue { get; set; }

        /// <summary>
        /// If null we use the the minimum and maximum safety controller specifications of the safety controller when user wants to export the safety controller settings.
        /// </summary>
        public abstract bool? IsCustomValueProvided { get; set; }

        /// <summary>
        /// Flags whether we use the original minimum value from the predefined library (eg. mtd.scio).
        /// If false, the user defined a custom minimum value in <see cref="MinInput"/>.
        /// </summary>
        public abstract bool IsDefaultMinValue { get; }

        /// <summary>
        /// Flags whether we use the original maximum value from the predefined library (eg. mtd.scio).
        /// If false, the user defined a custom maximum value in <see cref="MaxInput"/>.
        /// </summary>
        public abstract bool IsDefaultMaxValue { get; }

        /// <summary>
        /// Reset the minimum value input to the default value defined in library (eg. mtd.scio).
        /// </summary>
        public abstract void ResetMinValue();

        /// <summary>
        /// Reset the maximum value input to the default value defined in library (eg. mtd.scio).
        /// </summary>
        public abstract void ResetMaxValue();

        /// <summary>
        /// Returns the defined minimum value which is parsed from the predefined library (eg. mtd.scio).
        /// </summary>
        /// <returns></returns>
        protected abstract string GetDefinedMinimumValue();

        /// <summary>
        /// Returns the defined maximum value which is parsed from the predefined library (eg. mtd.scio).
        /// </summary>
        /// <returns></returns>
        protected abstract string GetDefinedMaximumValue();

        /// <summary>
        /// Shows all the inputted text for minimum.
        /// </summary>
        [ExportedPropertyMinMaxValidation]
        public string MinInput
        {
            // Falls back to the library minimum whenever the stored text is null or empty, so
            // clearing the input restores the default.
            get
            {
                // _minInput should only have a value if it has already been set.
                // This avoids .prs2 from getting polluted with data that we get from the library.
                return !string.IsNullOrEmpty(_minInput)
                    ? _minInput
                    : GetDefinedMinimumValue();
            }
            set
            {
                // The raw text is stored even if it fails validation, so the user's input stays
                // visible with its error.
                _minInput = value;
                RaisePropertyChanged(nameof(MinInput));
                (var _, object valid) = ValidateInput(value, nameof(MinInput));
                // Assumes the validator put a value of type T in the context; a null result throws
                // when T is a value type.
                UserMinValue = (T)valid;
                (var _, object valid2) = ValidateInput(MaxInput, nameof(MaxInput));
                UserMaxValue = (T)valid2;
                RaisePropertyChanged(nameof(IsDefaultMinValue));
            }
        }

        /// <summary>
        /// Shows all the inputted text for maximum.
        /// </summary>
        [ExportedPropertyMinMaxValidation]
        public string MaxInput
        {
            get
            {
                // _maxInput should only have a value if it has already been set.
                // This avoids .prs2 from getting polluted with data that we get from the library.
                return !string.IsNullOrEmpty(_maxInput)
                    ? _maxInput
                    : GetDefinedMaximumValue();
            }
            set
            {
                // Mirrors the MinInput setter: store the text, validate it, then validate Min
                // again against the new Max.
                _maxInput = value;
                RaisePropertyChanged(nameof(MaxInput));
                (var _, object valid) = ValidateInput(value, nameof(MaxInput));
                UserMaxValue = (T)valid;
                (var _, object valid2) = ValidateInput(MinInput, nameof(MinInput));
                UserMinValue = (T)valid2;
                RaisePropertyChanged(nameof(IsDefaultMaxValue));
            }
        }

        /// <summary>
        ///  The units of the property.
        /// </summary>
        public string Unit
        {
            get
            {
                // Properties without a unit return an empty string rather than a localized lookup.
                if (!HasUnit)
                {
                    return string.Empty;
                }

                return LocalizationMgr.GetString(UnitCache, true);
            }
        }


        #region ERROR PROVIDER

        #region Implementation of INotifyDataErrorInfo

        /// <summary>
        /// This event gets raised when changes are occurred.
        /// </summary>
        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

        /// <summary>
        /// Emits <see cref="ErrorsChanged"/> notification to all subscribers.
        /// </summary>
        /// <param name="propertyName">The name of the property whose errors have changed.</param>
        public void NotifyErrorsChanged([CallerMemberName] string propertyName = "")
        {
            ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Gets a value that indicates whether the entity has validation errors.
        /// </summary>
        public bool HasErrors => _validationErrors.Any();

        /// <summary>
        /// Gets the validation errors for a specified property or for the entire entity.
        /// </summary>
        /// <param name="propertyName">The name of the property to retrieve validation errors for; or null or Empty, to retrieve entity-level errors.</param>
        /// <returns>The validation errors for the property or entity.</returns>
        public IEnumerable GetErrors(string propertyName)
        {
            // Null asks for entity-level errors, which are not tracked here; an unknown property
            // name also yields null.
            if (propertyName == null)
            {
                return null; // retrieve entity-level errors not supported
            }

            _validationErrors.TryGetValue(propertyName, out var errors);
            return errors;
        }

        /// <summary>
        /// Validates the given value with all the validation logic.
        /// </summary>
        /// <param name="ob">The value to validate.</param>
        /// <param name="propertyName">The name of the property to validate for.</param>
        /// <returns>A boolean which indicates the validity of the given value, and the value to use (could be a transformation of the given value if necessary.</returns>
        protected (bool, object) ValidateInput(object ob, string propertyName)
        {
            // Remove old errors for this property before running validator again.
            _validationErrors.Remove(propertyName);

            var results = new List<ValidationResult>();
            var context = new ValidationContext(this) { MemberName = propertyName };

            // Only the first message is kept, so the UI shows at most one error per property.
            if (!Validator.TryValidateProperty(ob, context, results))
            {
                if (results.Count > 0)
                {
                    // Overwrite our own data for validation error by only using the first specific error message from the validation result.
                    _validationErrors.Add(propertyName,
                        new List<ValidationResult> { new ValidationResult(results[0].ErrorMessage) });
                }
            }

            // Because of trigger changes (like user changes Max while Min is invalid)
            // also gets validated and forced to change to a correct value (Inputted value gets overwritten).
            // With this technique it's possible to bypass the default wpf behaviour.
            object validValue = context.Items.ContainsKey(ExportedPropertyMinMaxValidationAttribute.ValidValueKey)
                ? context.Items[ExportedPropertyMinMaxValidationAttribute.ValidValueKey]
                : null;

            NotifyErrorsChanged(propertyName);

            // The flag reflects errors on every property, not just the one validated here.
            return (!_validationErrors.Any(), validValue);
        }

        /// <summary>
        /// Holds all validation errors and their related properties as key(s).
        /// </summary>
        private Dictionary<string, List<ValidationResult>> _validationErrors = new Dictionary<string, List<ValidationResult>>();

        #endregion

        #endregion

        /// <summary>
        /// A memberwise clone would share the error dictionary with the source, so the clone gets
        /// its own empty one.
        /// </summary>
        protected override void AfterMemberwiseClone()
        {
            this._validationErrors = new Dictionary<string, List<ValidationResult>>();
        }

        /// <summary>
        /// Deserialization skips field initializers, so the dictionary has to be created here or it
        /// stays null.
        /// </summary>
        [OnDeserializing]
        private void OnDeserializing(StreamingContext context)
        {
            this._validationErrors = new Dictionary<string, List<ValidationResult>>();
        }
    }
}
