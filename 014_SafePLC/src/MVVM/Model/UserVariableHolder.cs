/*
 * Callback for an expression parser that turns a variable name into a double looked up in the
 * inputs dictionary, which must be assigned before any call. Bad data does not cause a throw here.
 * Missing names, null values, strings that do not parse and unsupported types all yield 0 and
 * append a line to Error, which keeps accumulating across calls.
 */
using System.Collections.Generic;
using System.Globalization;

namespace SafePLC.MVVM.Model
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;

	class UserVariableHolder
	{
		public Dictionary<string, object> inputs
		{
			get;
			set;
		}

		public string Error
		{
			get;
			set;
		}

		public double UserVariableHandler(String name)
		{
            if (inputs.ContainsKey(name))
            {
                object value = inputs[name];
			    if (value == null)
			    {
			        Error += "Expression Parser: Variable has null value. Using 0 instead null. Variable name: " + name + "\r\n";
			    }
			    else
			    {
				    // The type match is exact: only double and int are converted, while float,
				    // long, bool and any other type go to the unsupported branch.
				    if (value.GetType() == typeof(double))
				    {
					    return (double) value;
				    }
				    else if (value.GetType() == typeof(int))
				    {
					    return (int)value;
				    }
                    else if (value.GetType() == typeof(string))
				    {
                        double outD;
                        // Parsed with the invariant culture, so "1.5" gives 1.5, while "1,5" fails
                        // and yields 0.
                        if (double.TryParse((string)value, NumberStyles.Float, CultureInfo.InvariantCulture, out outD))
					    {
						    return outD;
					    }
                        else
                        {
                            Error += "Expression Parser: Cannot parse value to double. Using 0 as replacement. Variable name: " + name + " Value: " + value.ToString() + "\r\n";
                        }
				    }
                    else
                    {
                        Error += "Expression Parser: Variable has not supported type. Using 0 as replacement. Variable name: " + name + " Type: " + value.GetType().ToString() + "\r\n";
                    }
			    }
            }
            else
            {
                Error += "Expression Parser: Missing variable in inputs. Using 0 as replacement. Variable name: " + name + "\r\n";
            }

			return 0;
		}
	}
}
