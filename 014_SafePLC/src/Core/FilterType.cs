using System;

namespace SafePLC.Core
{
    /// <summary>
    /// Filter (string) that identifies given element type along with type of filtering.
    /// </summary>
    class FilterType
    {
        /// <summary>
        /// String that identifies the element type; Kind decides how it is matched.
        /// </summary>
        public string Type { get; set; }
        public FilterKind Kind { get; set; }
    }
}
