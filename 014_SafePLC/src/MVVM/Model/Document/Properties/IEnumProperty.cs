/*
 * Contract for a property whose value comes from a settable list of allowed strings.
 */
using System.Collections.Generic;

namespace SafePLC.MVVM.Model.Document.Properties
{
    internal interface IEnumProperty
    {
        /// <summary>
        /// Allowed values
        /// </summary>
        List<string> Values { get; set; }
    }
}
