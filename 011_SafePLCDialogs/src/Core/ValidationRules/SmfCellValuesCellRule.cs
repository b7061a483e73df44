/*
 * Accepts cell text that parses as a byte, 0 to 255, in the current culture.
 */
using System.Windows.Controls;

namespace SafePLCDialogs.Core.ValidationRules
{
    public class SmfCellValuesCellRule : ValidationRule
    {
        public SmfCellValuesCellRule()
        {
            // Validation also runs when the source updates the control.
            ValidatesOnTargetUpdated = true;
        }

        public override ValidationResult Validate(object value, System.Globalization.CultureInfo cultureInfo)
        {
            if (string.IsNullOrEmpty(value as string))
            {
                // Empty or non-string input counts as 0 and passes; "256" or "-1" fail the byte
                // parse.
                value = "0";
            }

            var success = byte.TryParse(value as string, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.CurrentCulture, out var result);

            if (!success)
            {
                return new ValidationResult(false, SafePLCBase.SafePlcBaseResources.LocalizationMgr.GetStringInstance("IDS_Table_Not_Valid_Byte_Format"));
            }

            return ValidationResult.ValidResult;
        }
    }
}
