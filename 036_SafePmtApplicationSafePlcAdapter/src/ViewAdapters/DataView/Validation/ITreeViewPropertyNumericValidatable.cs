/*
 * Contract for numeric wrappers: error notification plus a current min/max violation message,
 * where null or empty means valid.
 */
using System.ComponentModel;

namespace SafePmt.Application.SafePlcAdapter.ViewAdapters.DataView.Validation
{
    interface ITreeViewPropertyNumericValidatable : INotifyDataErrorInfo
    {
        string GetValueMinMaxValidationMessage();
    }
}
