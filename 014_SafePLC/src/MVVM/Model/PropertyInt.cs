/*
 * Holds an integer property whose effective value is the user value if set, else the cached
 * default, else 0, with optional minimum, maximum and unit used in descriptions and grid display.
 * The user-value setter and each cache setter record the change through Undo before assigning.
 * Text from the UI is parsed by GetIntValueFromString, which accepts decimal or hex and strips a
 * trailing unit. ValueAdaptationFunction passes the value to the library property's adaptation
 * function and, when the result differs, replaces the value and returns a message explaining the
 * change.
 */
using System;
using System.Text;
using System.Windows;
using System.Xml.Serialization;
using System.Runtime.Serialization;
using SafePLC.MVVM.ViewModel.Document;
using SafePLC.MVVM.ViewModel.Document.Base;
using SafePLC.Core;
using SafePLC.Core.UndoFw;
using SafePLC.Core.Utilities;


namespace SafePLC.MVVM.Model
{
	[DataContract(IsReference = false)]
	internal class PropertyInt : BaseProperty
	{
		/// <summary>
		/// User defined value
		/// </summary>
		[DataMember]
		private int? _userIntValue;
		/// <summary>
		/// Unlike _userIntValue, these caches carry no DataMember attribute, so the data contract
		/// serializer does not write them.
		/// </summary>
		private int? _defaultValueCache;
		private int? _minimumCache;
		private int? _maximumCache;
		private string _unitCache;

		// Public access
		public int? UserIntValue { 
			get { return _userIntValue; }
            set {
				if (_userIntValue != value)
				{
					Undo.OnChangingField(this, "_userIntValue", _userIntValue, value, MakeDocumentDirty, MakeCompilationDirty);
					_userIntValue = value;
					GetIsGroupProperty();	// This call will work with the value changed not with the old one (That is why it is called here)
				}
            }
		}

		// Initial value
		public int? DefaultValueCache
		{
			get { return _defaultValueCache; }
			set { if (_defaultValueCache != value) { Undo.OnChangingField(this, "_defaultValueCache", _defaultValueCache, value, MakeDocumentDirty, MakeCompilationDirty); _defaultValueCache = value; } }
		}

		// Minimum
		public int? MinimumCache
		{
			get { return _minimumCache; }
			set { if (_minimumCache != value) { Undo.OnChangingField(this, "_minimumCache", _minimumCache, value, MakeDocumentDirty, MakeCompilationDirty); _minimumCache = value; } }
		}

		// Maximum
		public int? MaximumCache
		{
			get { return _maximumCache; }
			set { if (_maximumCache != value) { Undo.OnChangingField(this, "_maximumCache", _maximumCache, value, MakeDocumentDirty, MakeCompilationDirty); _maximumCache = value; } }
		}

		// Unit
		public string UnitCache
		{
			get { return _unitCache; }
			set { if (_unitCache != value) { Undo.OnChangingField(this, "_unitCache", _unitCache, value, MakeDocumentDirty, MakeCompilationDirty); _unitCache = value; } }
		}

		// Overloaded
		public int ValueInt
		{
			get
			{
				// Example: with UserIntValue null and DefaultValueCache 5 this returns 5; with
				// both null it returns 0 from DefaultDefaultValue.
				if (UserIntValue != null)
					return (int)UserIntValue;

				if (DefaultValueCache != null)
					return (int)DefaultValueCache;

				return (int)DefaultDefaultValue();
			}

			set
			{
				UserIntValue = value;
			}
		}

		public override object Value
		{
			get
			{
				return ValueInt;
			}

			set
			{
				// Values of other types are ignored, and a string that fails to parse leaves the
				// value unchanged.
				if(value is int)
					ValueInt = (int)value;
				else if(value is string)
				{
					int intValue = 0;
					if(GetIntValueFromString((string)value, out intValue))
						ValueInt = intValue;
				}
			}
		}

		public override bool IsUsedDefaultValue()
		{
			// A user value equal to the default still counts as set; only null means the default
			// is in use.
			return UserIntValue == null;
		}

		public override void ResetToDefaultValue()
		{
			// Setting null goes through the UserIntValue setter, so the reset is undoable and
			// ValueInt falls back to the default chain.
			UserIntValue = null;
		}

		public override object DefaultValue()
		{
			return DefaultValueCache;
		}

		public override object DefaultDefaultValue()
		{
			return 0;
		}

		public override PropState InputValidation(object value, out string msg, PropertyToEvaluate pto)
		{
			if (value == null)
			{
				msg = "Invalid - missing value";
				return PropState.ENullValue;
			}

			int intValue = 0;
			// Type checks are exact, so a boxed long or short is rejected as EInvalidType even
			// when it would fit in an int.
			if (value.GetType() == typeof(string))
			{
                if (!GetIntValueFromString((string)value, out intValue))
				{
					msg = "Cannot parse as int.";
					return PropState.EInvalidValue;
				}
			}
			else if (value.GetType() == typeof(int))
				intValue = (int)value;
			else
			{
				msg = "Invalid type";
				return PropState.EInvalidType;
			}

			// Parsing alone does not make input valid; the parsed integer is then checked by
			// PropertyEvaluator against the rules for this property.
			if (PropertyEvaluator.Current.EvaluateInputValidationForInput(pto, this, intValue))
			{
				msg = null;
				return PropState.EValid;
			}

			msg = "Invalid";
			return PropState.EInvalidValue;
		}

		public override bool IsEqualValue(object left)
		{
			if (left is int)
			{
				int intValue = (int)left;
				return intValue == this.ValueInt;
			}
			else if (left is string)
			{
				int intValue = 0;
				if (GetIntValueFromString((string)left, out intValue))
					return intValue == this.ValueInt;
			}
			// Unparseable strings and values of other types never compare equal.
			return false;
		}

		public override string Description
		{
			get
			{
				var res = string.Empty;
				// With both bounds set, the text is the interval heading, then the minimum clause
				// with the unit, the localized "and", then the maximum clause with the unit; with
				// one bound only that clause follows.
				if (_minimumCache.HasValue || _maximumCache.HasValue)
				{					
					res = LocalizationMgr.GetString("IDS_ValidInterval");					
					var unit = string.IsNullOrEmpty(UnitCache) ? string.Empty : " " + LocalizationMgr.GetString(UnitCache);
					if (_minimumCache.HasValue)
					{
						res += string.Format(" {0} {1}", LocalizationMgr.GetStringFormat("IDS_ValidInterval_Greater", _minimumCache), unit);
						if (_maximumCache.HasValue)
							res += string.Format(" {0} ", LocalizationMgr.GetString("IDS_And"));
					}

					if (_maximumCache.HasValue)					
						res += string.Format(" {0} {1}", LocalizationMgr.GetStringFormat("IDS_ValidInterval_Less", _maximumCache), unit);					
					
				}

				// Trim removes the line breaks and spaces when the interval part is empty, so a
				// property without bounds shows only the base description.
				return string.Format("{0} \r\n\r\n {1}", base.Description, res).Trim();
			}
		}

		/// <summary>
		/// Primarily used to display in the property grid
		/// </summary>
		public override object PropertyGridValue
		{
			get
			{
				// UnitCache is used as a localization key here; a value of 5 is shown as "5"
				// followed by a space and the localized unit text.
				if (!string.IsNullOrEmpty(UnitCache))
					return Value.ToString() + " " + LocalizationMgr.GetString(UnitCache);
				else
					return Value;
			}
		}

		public override bool HasUnit
		{
			get { return !string.IsNullOrEmpty(_unitCache); }
		}

		public override object DefaultPropertyGridValue()
		{
			object defValue = base.DefaultPropertyGridValue();
			// Unlike PropertyGridValue, this appends the raw UnitCache without looking it up in
			// LocalizationMgr.
			if (!string.IsNullOrEmpty(UnitCache) && defValue != null)
				return defValue.ToString() + " " + UnitCache;

			return defValue;
		}

		public override string ValueAdaptationFunction(ref object value, ElementObjectVM ownerVM)
		{
			// At first parse value from string
			int newIntValue;
			// A parsable string is replaced by its int through the ref parameter even when no
			// adaptation function exists.
			if (value is string && GetIntValueFromString((string)value, out newIntValue))
				value = newIntValue;

			if (value is int)
			{
				LibraryPropertyInt libraryInt = this.LibraryProperty as LibraryPropertyInt;
				// Without an int library property or an adaptation function nothing is adapted,
				// and null means no message.
				if (libraryInt == null || libraryInt.AdaptationFunction == null)
					return null;

				string errorPropId = null;
				// Inputs are filled from the owner view model first, so the Value, Description,
				// Unit and culture entries set below take precedence.
				PropertyEvaluator.FillInputsForGlobalFunction(ownerVM, libraryInt.AdaptationFunction, ref errorPropId);
				libraryInt.AdaptationFunction.Inputs["Value"] = (int)value;
				// Description is cleared before every run, so any text read back afterwards was
				// written by this run.
				libraryInt.AdaptationFunction.Inputs["Description"] = "";
				if (HasUnit)
					libraryInt.AdaptationFunction.Inputs["Unit"] = LocalizationMgr.GetString(UnitCache);
				else
					libraryInt.AdaptationFunction.Inputs["Unit"] = "";
				libraryInt.AdaptationFunction.Inputs["CurrentCultureName"] = SafePlcApi.Current.LocalizationMgr.CurrentCultureName;

				string funcError = "";
				int result = libraryInt.AdaptationFunction.GetIntValue(ref funcError);
				// A non-empty error from the function is returned as the message, and value keeps
				// the parsed input.
				if (funcError.Length > 0)
					return funcError;

				// Example: the user enters 7 and the function returns 8; value becomes 8 and the
				// message reports 7 adapted to 8, with the unit after both numbers when the
				// property has one.
				if (result != (int)value)
				{
					// The Description field of the adaptation function overrides the StringFormat from PropertyValueAdaptationFormat
					if (libraryInt.AdaptationFunction.Inputs["Description"] != null && !string.IsNullOrEmpty((string)libraryInt.AdaptationFunction.Inputs["Description"]))
					{
						value = result;
						return (string)libraryInt.AdaptationFunction.Inputs["Description"];
					}

					string retMessage;
					if (HasUnit)
						retMessage = LocalizationMgr.GetStringFormat("IDS_Value_0_was_adapted_to_1", ValueToLocalizedValue(value) + " " + libraryInt.AdaptationFunction.Inputs["Unit"], ValueToLocalizedValue(result) + " " + libraryInt.AdaptationFunction.Inputs["Unit"]);
					else
						retMessage = LocalizationMgr.GetStringFormat("IDS_Value_0_was_adapted_to_1", ValueToLocalizedValue(value), ValueToLocalizedValue(result));	
					value = result;
					return retMessage;
				}
			}

			// Null is returned when no adaptation applies or the function gives back the same
			// number.
			return null;
		}

		// Helper function to obtain int value from classic string
		static bool GetIntValueFromString(string value, out int intValue)
		{
			// Firstly try to obtain Int from hx/decimal string
			if (MathUtils.TryParseIntegerOrHexNumber(value, out intValue))
				return true;

			// Get string without unit, if it exists
			int unitPos = value.LastIndexOf(' ');
            string valueWithoutUnit = null;
			// Example: "250 ms" fails the first parse, the last space is at index 3 and "250" is
			// parsed; a space at index 0 is not taken as a unit separator.
			if (unitPos != -1 && unitPos > 0) // space cannot be at the begining
				valueWithoutUnit = value.Substring(0, unitPos);
			else if(value.IndexOf("0x") != 0 && value.IndexOf("0X") != 0) // cannot be started by 0x (hex number)
			{
				// Unit can be without space
				valueWithoutUnit = value;
				// Trailing non-digit characters are cut one at a time, so "250ms" becomes "250".
				// Text starting with 0x or 0X skips this branch, because cutting would remove its
				// hex letters; valueWithoutUnit then stays null and the method returns false.
				while (valueWithoutUnit.Length > 0 && !char.IsNumber(valueWithoutUnit, valueWithoutUnit.Length - 1))
					valueWithoutUnit = valueWithoutUnit.Substring(0, valueWithoutUnit.Length - 1);
			}

			if (!string.IsNullOrEmpty(valueWithoutUnit) && MathUtils.TryParseIntegerOrHexNumber(valueWithoutUnit, out intValue))
				return true;

			return false;
		}
	}
}
