/*
 * Accepts cell text that parses in the current culture as a number of at least one.
 */
using System.Windows.Controls;

namespace SafePLCDialogs.Core.ValidationRules
{
    public class EqualOrGreaterThanOneRule : ValidationRule
    {
        public EqualOrGreaterThanOneRule()
        {
            // Also validates when a source value reaches the control, not only on user edits.
            ValidatesOnTargetUpdated = true;
        }

        public override ValidationResult Validate(object value, System.Globalization.CultureInfo cultureInfo)
        {
            if (string.IsNullOrEmpty(value as string))
            {
                // Empty or non-string input is treated as 1 and therefore passes.
                value = "1";
            }

            var success = double.TryParse(value as string, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.CurrentCulture, out var result);

            // The negated comparison also rejects NaN, which fails every ordering test.
            if (!success || !(result >= 1))
            {
                return new ValidationResult(false, SafePLCBase.SafePlcBaseResources.LocalizationMgr.GetStringInstance("IDS_Invalid_Parameters_Equal_Or_Greater_Than_One"));
            }

            return ValidationResult.ValidResult;
        }
    }
}
