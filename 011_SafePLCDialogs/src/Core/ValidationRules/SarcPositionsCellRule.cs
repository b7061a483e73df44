/*
 * Validates a position cell: the literal "Connector" or an integer from 0 to 2147483645 in the
 * current culture.
 */
using System;
using System.Windows.Controls;
using SafePLCDialogs.Core.Data;

namespace SafePLCDialogs.Core.ValidationRules
{
    public class SarcPositionsCellRule : ValidationRule
    {
        public SarcPositionsCellRule()
        {
            // Runs only on user edits, not when the source pushes a value.
            ValidatesOnTargetUpdated = false;
        }

        public override ValidationResult Validate(object value, System.Globalization.CultureInfo cultureInfo)
        {
            if (string.IsNullOrEmpty(value as string))
            {
                // The substitute "-" never parses as an int, so an empty cell is rejected.
                value = "-";
            } 
            else if (value.Equals("Connector"))
            {
                return ValidationResult.ValidResult;
            }

            var success = int.TryParse(value as string, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.CurrentCulture, out var result);

            // The upper bound is exclusive, so PositionsMaxValue itself fails, while 0 passes.
            if (!success || result < 0 || result >= Constants.PositionsMaxValue)
            {
                return new ValidationResult(false, SafePLCBase.SafePlcBaseResources.LocalizationMgr.GetStringInstance("IDS_Table_Not_Valid_Int_Format"));
            }

            return ValidationResult.ValidResult;
        }
    }
}
