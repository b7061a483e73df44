/*
 * Validation attribute for the MinInput and MaxInput members of an INumericPropertyValidatable
 * object. It passes the entered text to the matching min or max check and stores the value that
 * check returns under ValidValueKey in the context's Items. A non-empty error text from the check
 * becomes a failed result.
 */
using System;
using System.ComponentModel.DataAnnotations;
using SafePLC.MVVM.Model.Document.Properties;

namespace SafePLC.MVVM.Model.Validation
{
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false)]
    class ExportedPropertyMinMaxValidationAttribute : ValidationAttribute
    {
        public static string ValidValueKey = "ValidValueKey";
        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            // Non-string values become null and are still handed to the check.
            var data = value as string;
            
            if (!(validationContext.ObjectInstance is INumericPropertyValidatable validatedProperty))
            {
                return new ValidationResult("Wrong validation object passed.");
            }

            if (validationContext.MemberName == "MinInput")
            {
                (string error, object minValueWithCoef) = validatedProperty.GetMinValueInputValidationError(data, false);
                // Stored before the error test, so the value is available even when validation
                // fails. Because this uses Add, a context that already holds the key makes the
                // call throw.
                validationContext.Items.Add(ValidValueKey, minValueWithCoef);
                if (!string.IsNullOrEmpty(error))
                {
                    return new ValidationResult(error);
                }
            }
            else if (validationContext.MemberName == "MaxInput")
            {
                (string error, object maxValueWithCoef) = validatedProperty.GetMaxValueInputValidationError(data, false);
                validationContext.Items.Add(ValidValueKey, maxValueWithCoef);
                if (!string.IsNullOrEmpty(error))
                {
                    return new ValidationResult(error);
                }
            }
            else
            {
                // Any member other than MinInput or MaxInput throws instead of passing validation.
                throw new ArgumentOutOfRangeException(nameof(validationContext.MemberName));
            }

            return ValidationResult.Success;
        }
    }
}
