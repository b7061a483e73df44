/*
 * Resolves named user variables to doubles from the Inputs dictionary. Double, int, uint and
 * invariant-culture numeric strings are converted. For a missing name, a null value, an unparsable
 * string or any other type, a localized message is appended to Error and 0 is returned, so callers
 * check Error to tell a real 0 from a failure.
 */
using Microsoft.Extensions.Localization;
using System;
using System.Collections.Generic;
using System.Globalization;
using static IxbeNor.SafePmt.Compiler.Core.Extensions.PmtExtensionsInternal;

namespace IxbeNor.SafePmt.Compiler.Core.Services
{
    class UserVariableHolder
    {
        private readonly IStringLocalizer _loc;

        public Dictionary<string, object> Inputs { get; set; }

        /// <summary>
        /// Starts null; += treats null as empty, so messages accumulate in call order.
        /// </summary>
        public string Error { get; set; }

        /// <summary>
        /// Type checks use exact GetType equality, so long, float or decimal values get the
        /// unsupported-type message.
        /// </summary>
        public double UserVariableHandler(string name)
        {
            if (Inputs.TryGetValue(name, out object o))
            {
                if (o == null)
                {
                    Error += string.Format(_loc.L("IDS_Pmt_Compiler_Compilation_Message_11"), name);
                }
                else if (typeof(double).Equals(o.GetType()))
                {
                    return (double)o;
                }
                else if (typeof(int).Equals(o.GetType()))
                {
                    return (double)(int)o;
                }
                else if (typeof(uint).Equals(o.GetType()))
                {
                    return (double)(uint)o;
                }
                else if (typeof(string).Equals(o.GetType()))
                {
                    // With NumberStyles.Float and the invariant culture, "1.5e3" gives 1500, while
                    // "1,5" fails.
                    if (double.TryParse((string)o, NumberStyles.Float, CultureInfo.InvariantCulture, out double d))
                    {
                        return d;
                    }
                    else
                    {
                        Error += _loc.L("IDS_Pmt_Compiler_Compilation_Message_12", name, o.GetType());
                    }
                }
                else
                {
                    Error += _loc.L("IDS_Pmt_Compiler_Compilation_Message_13", name, o.GetType());
                }
            }
            else
            {
                Error += _loc.L("IDS_Pmt_Compiler_Compilation_Message_14", name);
            }

            return 0;
        }

        public UserVariableHolder(IStringLocalizer localizer) : base()
        {
            _loc = localizer;
        }
    }
}
