/*
 * An enum property whose allowed values and their display texts are filled in at run time through
 * AddEnum and Clear. The list lives in an undo-aware dictionary that is not a data member. It is
 * therefore rebuilt after deserialization, and Clone copies it into a new dictionary rather than
 * sharing it.
 */
using SafePLC.Core.UndoFw;
using System.Collections.Generic;
using System.Runtime.Serialization;


namespace SafePLC.MVVM.Model
{
  [DataContract(IsReference = false)]
  internal class PropertyEnumDynamic : PropertyEnum
  {
    #region fields

    private UndoObservableDictionary<string, string> _valueToDisplayValue = new UndoObservableDictionary<string, string>(false, false);

    #endregion fields

    #region constructors/destructor

    public PropertyEnumDynamic()
    {
    }

    public PropertyEnumDynamic(object value, Dictionary<string, string> listedValueDisplayValue)
      : base(value)
    {
      if (listedValueDisplayValue != null)
      {
        foreach (KeyValuePair<string, string> item in listedValueDisplayValue)
        {
          _valueToDisplayValue.Add(item.Key, item.Value);
        }
      }
    }

    #endregion constructors/destructor

    #region properties

    public override IDictionary<string, string> ValueToDisplayValue
    {
      get
      {
        return _valueToDisplayValue;
      }
    }

    #endregion properties

    #region methods

    public override Core.ICloneableObj Clone(Core.CloneMgr mgr)
    {
      PropertyEnumDynamic newProp = (PropertyEnumDynamic)base.Clone(mgr);
      newProp._valueToDisplayValue = new UndoObservableDictionary<string, string>(false, false);
      foreach (var item in _valueToDisplayValue)
      {
        newProp._valueToDisplayValue.Add(item.Key, item.Value);
      }
      return newProp;
    }

    /// <summary>
    /// With resetValue false, the current value is kept although every entry, including its own, is
    /// removed.
    /// </summary>
    public void Clear(bool resetValue = true)
    {
      if (resetValue)
      {
        ResetValue();
      }
      _valueToDisplayValue.Clear();
    }

    public void AddEnum(string value, string displayValue)
    {
      _valueToDisplayValue.Add(value, displayValue);
    }

    #endregion methods

    #region private methods

    [OnDeserialized]
    private void OnDeserialized(StreamingContext context)
    {
      // Deserialization runs no field initializers, which would leave this field null. The rebuilt
      // list holds only the current value shown as itself; for example, a stored value On yields
      // the single entry On mapped to On.
      _valueToDisplayValue = new UndoObservableDictionary<string, string>(false, false);
      _valueToDisplayValue.Add(ValueEnum, ValueEnum);
    }

    #endregion private methods
  }
}
