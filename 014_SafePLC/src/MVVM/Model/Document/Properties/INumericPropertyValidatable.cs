/*
 * Validates proposed min and max input strings for a numeric property that also reports errors
 * through INotifyDataErrorInfo. Each check returns an error message plus a linked object;
 * preventLinkedValidation defaults to false.
 */
using System.ComponentModel;

namespace SafePLC.MVVM.Model.Document.Properties
{
    public interface INumericPropertyValidatable : INumericPropertyInput, INotifyDataErrorInfo
    {
        (string 
        ErrorMessage, 
        object LinkedObject) 
        GetMinValueInputValidationError(string newValue, bool preventLinkedValidation = false);

        (string 
        ErrorMessage, 
        object LinkedObject) 
        GetMaxValueInputValidationError(string newValue, bool preventLinkedValidation = false);
    }
}
