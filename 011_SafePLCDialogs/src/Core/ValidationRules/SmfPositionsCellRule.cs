/*
 * Accepts position text that parses as an integer from 1 to 2147483645.
 */
using System.Windows.Controls;
using SafePLCDialogs.Core.Data;

namespace SafePLCDialogs.Core.ValidationRules
{
    public class SmfPositionsCellRule : ValidationRule
    {
        public SmfPositionsCellRule()
        {
            // Checked only on user edits.
            ValidatesOnTargetUpdated = false;
        }

        public override ValidationResult Validate(object value, System.Globalization.CultureInfo cultureInfo)
        {
            if (string.IsNullOrEmpty(value as string))
            {
                // The substitute 0 fails the lower bound below, so an empty cell is rejected.
                value = "0";
            }

            var success = int.TryParse(value as string, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.CurrentCulture, out var result);

            // Unlike the SARC rule, zero is excluded here.
            if (!success || result <= 0 || result >= Constants.PositionsMaxValue)
            {
                return new ValidationResult(false, SafePLCBase.SafePlcBaseResources.LocalizationMgr.GetStringInstance("IDS_Table_Not_Valid_Int_Format"));
            }

            return ValidationResult.ValidResult;
        }
    }
}
