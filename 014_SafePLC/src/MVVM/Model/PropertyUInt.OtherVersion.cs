/*
 * Models an unsigned integer property whose effective value is the user's value if set, otherwise
 * a cached default, otherwise 0. Only the user value is marked for serialization; the default,
 * minimum, maximum and unit caches are plain fields. Every setter records an undo step before
 * changing its field. Input may arrive as a uint or as text, which GetUIntValueFromString parses
 * while tolerating a trailing unit. InputValidation checks type and parsing before handing range
 * rules to PropertyEvaluator, and ValueAdaptationFunction runs the library's adaptation function
 * and reports how the value was changed.
 */
using System;
using System.Runtime.Serialization;

using SafePLC.Core.UndoFw;
using SafePLC.MVVM.ViewModel.Document;
using SafePLC.Core;
using SafePLC.MVVM.ViewModel.Document.Base;
using SafePLC.Core.Utilities;

namespace SafePLC.MVVM.Model
{
  [DataContract(IsReference = false)]
  class PropertyUInt : BaseProperty
  {
    [DataMember]
    private uint? _userUIntValue;

    private uint? _defaultValueCache;
    private uint? _minimumCache;
    private uint? _maximumCache;
    private string _unitCache;

    /// <summary>
    /// Null means the user made no choice. The setter skips unchanged values, so no empty undo
    /// steps are recorded.
    /// </summary>
    public uint? UserUIntValue
    {
      get { return _userUIntValue; }
      set
      {
        if (_userUIntValue == value)
          return;
        Undo.OnChangingField(this, "_userIntValue", _userUIntValue, value, this.MakeDocumentDirty, this.MakeCompilationDirty);
        _userUIntValue = value;
        GetIsGroupProperty();
      }
    }

    public uint? DefaultValueCache
    {
      get { return _defaultValueCache; }
      set
      {
        if (_defaultValueCache == value)
          return;
        Undo.OnChangingField(this, "_defaultValueCache", _defaultValueCache, value, this.MakeDocumentDirty, this.MakeCompilationDirty);
        _defaultValueCache = value;
      }
    }
    public uint? MinimumCache
    {
      get { return _minimumCache; }
      set
      {
        if (_minimumCache == value)
          return;
        Undo.OnChangingField(this, "_minimumCache", _minimumCache, value, this.MakeDocumentDirty, this.MakeCompilationDirty);
        _minimumCache = value;
      }
    }
    public uint? MaximumCache
    {
      get { return _maximumCache; }
      set
      {
        if (_maximumCache == value)
          return;
        Undo.OnChangingField(this, "_maximumCache", _maximumCache, value, this.MakeDocumentDirty, this.MakeCompilationDirty);
        _maximumCache = value;
      }
    }

    public string UnitCache
    {
      get { return _unitCache; }
      set
      {
        if (_unitCache == value)
          return;
        Undo.OnChangingField(this, "_unitCache", _unitCache, value, this.MakeDocumentDirty, this.MakeCompilationDirty);
        _unitCache = value;
      }
    }

    /// <summary>
    /// Falls back in order: user value, cached default, then 0. For example, a null user value with
    /// a default cache of 5 gives 5. The setter always writes the user value, so storing a value
    /// equal to the default still makes IsUsedDefaultValue false.
    /// </summary>
    public uint ValueInt
    {
      get
      {
        if (UserUIntValue != null) return UserUIntValue.Value;
        if (DefaultValueCache != null) return DefaultValueCache.Value;
        return (uint)DefaultDefaultValue();
      }
      set
      {
        UserUIntValue = value;
      }
    }

    public override object Value
    {
      get
      {
        return ValueInt;
      }
      // Accepts a uint or a parseable string. Any other type, or text that does not parse, leaves
      // the value unchanged without reporting an error.
      set
      {
        if (value is uint)
          ValueInt = (uint)value;
        else if (value is string)
        {
          uint intValue;
          if (GetUIntValueFromString((string)value, out intValue))
            ValueInt = intValue;
        }
      }
    }
    public override bool IsUsedDefaultValue()
    {
      return UserUIntValue == null;
    }

    public override void ResetToDefaultValue()
    {
      UserUIntValue = null;
    }

    public override object DefaultValue()
    {
      return DefaultValueCache;
    }
    public override object DefaultDefaultValue()
    {
      return (uint)0;
    }

    public override PropState InputValidation(object value, out string msg, PropertyToEvaluate pto)
    {
      if (value == null)
      {
        msg = "Invalid - missing value";
        return PropState.ENullValue;
      }
      uint inputValue = 0; 
      // These are exact type checks: a boxed int or ulong is reported as EInvalidType rather than
      // converted.
      if (value.GetType() == typeof(string))
      {
        if(!GetUIntValueFromString((string)value, out inputValue))
        {
          msg = "Cannot parse as int.";
          return PropState.EInvalidValue;
        }
      }
      else if (value.GetType() == typeof(uint))
        inputValue = (uint)value;
      else
      {
        msg = "Invalid type";
        return PropState.EInvalidType;
      }
      // Type and parse checks have passed at this point. Whether the number is acceptable is
      // decided by the evaluator for this property and context.
      if (PropertyEvaluator.Current.EvaluateInputValidationForInput(pto, this, inputValue))
      {
        msg = null;
        return PropState.EValid;
      }

      msg = "Invalid";
      return PropState.EInvalidValue;
    }

    public override bool IsEqualValue(object left)
    {
      // Compares against the effective value, so an unset property equals its cached default or 0.
      if(left is uint)
        return ((uint)left) == ValueInt;
      else
      {
        uint value;
        return left is string && GetUIntValueFromString((string)left, out value) && value == ValueInt;
      }
    }

    public override string Description
    {
      get
      {
        string minMax = string.Empty;
        // The interval text is built only when a minimum or maximum is cached. With both, it
        // reads: valid-interval text, greater-than text with the minimum and unit, the "and" text,
        // then less-than text with the maximum and unit.
        if (_minimumCache != null || _maximumCache != null)
        {
          minMax = LocalizationMgr.GetString("IDS_ValidInterval", true);
          string unit = string.IsNullOrEmpty(UnitCache) ? string.Empty : (" " + LocalizationMgr.GetString(UnitCache, true));
          if (_minimumCache != null)
          {
            minMax += string.Format(" {0} {1}", LocalizationMgr.GetStringFormat("IDS_ValidInterval_Greater", _minimumCache), unit);
            if (_maximumCache != null)
              minMax += string.Format(" {0} ", LocalizationMgr.GetString("IDS_And", true));
          }
          if (_maximumCache != null)
            minMax += string.Format(" {0} {1}", LocalizationMgr.GetStringFormat("IDS_ValidInterval_Less", _maximumCache), unit);
        }
        string desc = base.Description;
        // When there is no interval text, Trim removes the trailing separator and blank lines.
        return string.Format("{0} \r\n\r\n {1}", desc, minMax).Trim();
      }
    }

    public override object PropertyGridValue
    {
      get
      {
        // With a unit, the grid gets a string made of the value, a space and the localized unit.
        // Without one, it gets the uint itself.
        if (!string.IsNullOrEmpty(UnitCache))
          return Value.ToString() + " " + LocalizationMgr.GetString(UnitCache, true);
        return ValueInt;
      }
    }

    public override bool HasUnit
    {
      get { return !string.IsNullOrEmpty(_unitCache); }
    }

    public override object DefaultPropertyGridValue()
    {
      object defValue = base.DefaultPropertyGridValue();
      if (!string.IsNullOrEmpty(UnitCache) && defValue != null)
        return defValue.ToString() + " " + UnitCache;
      return defValue;
    }

    public override string ValueAdaptationFunction(ref object value, ElementObjectVM ownerVM)
    {
      uint intValue;
      // A parseable string is replaced through the ref parameter by its uint, even when no
      // adaptation function runs afterwards.
      if (value is string && GetUIntValueFromString((string)value, out intValue))
        value = intValue;
      if (value is uint)
      {
        var property = LibraryProperty as LibraryPropertyUInt;
        // Without a library adaptation function there is no adaptation and no message.
        if (property == null || property.AdaptationFunction == null)
          return null;
        string errorMsg = null;
        PropertyEvaluator.FillInputsForGlobalFunction(ownerVM, property.AdaptationFunction, ref errorMsg);
        property.AdaptationFunction.Inputs["Value"] = value;
        // The Inputs dictionary belongs to the library property and is reused across calls, so
        // Description is cleared each time. Otherwise, text left by an earlier run would be read
        // as this run's explanation.
        property.AdaptationFunction.Inputs["Description"] = "";
        if (HasUnit) property.AdaptationFunction.Inputs["Unit"] = LocalizationMgr.GetString(UnitCache, true);
        else property.AdaptationFunction.Inputs["Unit"] = "";
        property.AdaptationFunction.Inputs["CurrentCultureName"] = SafePlcApi.Current.LocalizationMgr.CurrentCultureName;

        string resultErrorMsg = "";
        uint result = property.AdaptationFunction.GetUIntValue(ref resultErrorMsg);
        // An error from the function is returned as the message, and value keeps the parsed input.
        if (resultErrorMsg.Length > 0)
          return resultErrorMsg;
        if (result != (uint)value)
        {
          // A non-empty Description set by the function replaces the standard message, and the
          // adapted result is still written back.
          if (property.AdaptationFunction.Inputs["Description"] != null
            && !string.IsNullOrEmpty((string)property.AdaptationFunction.Inputs["Description"]))
          {
            value = result;
            return (string)property.AdaptationFunction.Inputs["Description"];
          }
          // Otherwise a localized message names the old and new values, with the unit appended
          // when present, for example 100 ms adapted to 96 ms.
          string message;
          if(HasUnit)
            message = LocalizationMgr.GetStringFormat("IDS_Value_0_was_adapted_to_1",
              ValueToLocalizedValue(value) + " " + property.AdaptationFunction.Inputs["Unit"],
              ValueToLocalizedValue(result) + " " + property.AdaptationFunction.Inputs["Unit"]);
          else
            message = LocalizationMgr.GetStringFormat("IDS_Value_0_was_adapted_to_1",
              ValueToLocalizedValue(value),
              ValueToLocalizedValue(result));
          value = result;
          return message;
        }
      }
      // Null tells the caller that no adaptation happened: the input was not numeric, no function
      // exists, or the result equals the input.
      return null;
    }

    /// <summary>
    /// Tries the whole text first. Failing that, text whose last space is not its first character
    /// is cut at that space, so "250 ms" gives "250". Text without such a space that does not start
    /// with 0x or 0X loses its trailing non-digit characters, so "250ms" gives "250". The remainder
    /// goes to the same parser, and an empty remainder fails.
    /// </summary>
    private static bool GetUIntValueFromString(string value, out uint intValue)
    {
      if (MathUtils.TryParseIntegerOrHexNumber(value, out intValue)) return true;
      // check if value is in format Value + " " + unit, and try parse only Value part
      int lastIndexOfSpace = value.LastIndexOf(' ');
      string valuePart = null;
      if (lastIndexOfSpace != -1 && lastIndexOfSpace > 0)
        valuePart = value.Substring(0, lastIndexOfSpace);
      else if (value.IndexOf("0x") != 0 && value.IndexOf("0X") != 0)
      {
        valuePart = value;
        while (valuePart.Length > 0 && !char.IsNumber(valuePart, valuePart.Length - 1))
          valuePart = valuePart.Substring(0, valuePart.Length - 1);
      }
      if (!string.IsNullOrEmpty(valuePart) && MathUtils.TryParseIntegerOrHexNumber(valuePart, out intValue))
        return true;
      return false;
    }
  }
}
