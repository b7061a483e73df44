/*
 * Opens a dialog with named input data and returns a nullable outcome.
 */
using System.Collections.Generic;

namespace SafePLCDialogs.Interfaces
{
    public interface IDialogVM
    {
        bool? OpenDialog(IDictionary<string, object> providedData);
    }
}
