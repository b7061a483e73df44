/*
 * Validation attribute that ignores the value handed to it and instead asks the object under
 * validation for its min/max message. A non-empty message becomes a failure.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace SafePmt.Application.SafePlcAdapter.ViewAdapters.DataView.Validation
{
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false)]
    class ValueRelativeMinMaxValidationAttribute : ValidationAttribute
    {
        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            // Objects that don't implement ITreeViewPropertyNumericValidatable, and an empty or
            // null message, always pass.
            if(validationContext.ObjectInstance is ITreeViewPropertyNumericValidatable validatable)
            {
                string str = validatable.GetValueMinMaxValidationMessage();
                if (!string.IsNullOrEmpty(str))
                {
                    return new ValidationResult(str);
                }
                return ValidationResult.Success;
            }

            return ValidationResult.Success;
        }
    }
}
