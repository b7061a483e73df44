using SafePLC.MVVM.ViewModel.Library;
using System.Collections.Generic;
using System.Windows.Controls;

namespace SafePLC.Core
{
    /// <summary>
    ///  Filter group e.g. Saftey, Inputs, ... etc.
    /// </summary>
    class FilterGroup
    {
        /// <summary>
        /// This string will be localized
        /// </summary>
        public string DisplayName { get; set; }

        /// <summary>
        /// Array of filters
        /// </summary>
        public List<Filter> Filters { get; private set; }

        /// <summary>
        /// Localized group name for GUI
        /// </summary>
        public string LocalizedName
        {
            get
            {
                // Resolved on every read, like Filter.LocalizedName.
                return LocalizationMgr.GetString(DisplayName, true);
            }
        }

        public FilterGroup()
        {
            // Created once and never replaced, so bindings to Filters stay valid; only its
            // contents change.
            Filters = new List<Filter>();
        }

    }
}
