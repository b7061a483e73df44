using SafePLC.MVVM.ViewModel.Library;
using System.Collections.Generic;
using System.Windows.Controls;

namespace SafePLC.Core
{
    /// <summary>
    /// E.g. filter title to show,...
    /// </summary>
    class Filter
    {
        /// <summary>
        /// This string will be localized
        /// </summary>
        public string DisplayName { get; set; }

        /// <summary>
        /// Filter Id
        /// </summary>
        public string Id { get; private set; }

        /// <summary>
        /// Array of relevant element types
        /// </summary>
        public List<FilterType> Types { get; private set; }

        /// <summary>
        /// Resource key for the brush used to draw this filter.
        /// </summary>
        public string BrushKey { get; set; }

        /// <summary>
        /// Localized name for GUI
        /// (used when visualizing filter links)
        /// </summary>
        public string LocalizedName
        {
            get
            {
                // The DisplayName is looked up on every read, so it follows changes of language.
                return LocalizationMgr.GetString(DisplayName, true);
            }
        }

        public Filter()
        {
            // Each instance gets a fresh unique Id, so two filters created with the same settings
            // still differ; the Id cannot be set from outside.
            Id = System.Guid.NewGuid().ToString();
            Types = new List<FilterType>();
        }
    }
}
