/*
 * An enum property whose grid label can be overridden per instance by a serialized, undo-tracked
 * display name. While that name is null, the label inherited from PropertyEnum is shown.
 */
using System.Windows.Controls;
using System.Xml.Serialization;
using System.Xml.Schema;
using SafePLC.MVVM.ViewModel.Document.Base;
using System.Runtime.Serialization;

namespace SafePLC.MVVM.Model
{
  [DataContract(IsReference = false)]
  internal class PropertyEnumDynamicDisplayName : PropertyEnum
  {
    [DataMember]
    private string _dynamicDisplayName;
    public string DynamicDisplayName
    {
      get { return this._dynamicDisplayName; }
      set
      {
        // Undo is recorded only for an actual change, and the callbacks passed along mark the
        // document and compilation dirty.
        if (this._dynamicDisplayName == value) { return; }
        Core.UndoFw.Undo.OnChangingField(this, "_dynamicDisplayName", this._dynamicDisplayName, value, this.MakeDocumentDirty, this.MakeCompilationDirty);
        this._dynamicDisplayName = value;
      }
    }

    public override string DisplayName
    {
      get
      {
        if (DynamicDisplayName == null)
        {
          return base.DisplayName;
        }
        return DynamicDisplayName;
      }
    }

    public PropertyEnumDynamicDisplayName() : base()
    {
    }

    public PropertyEnumDynamicDisplayName(object value) : base(value)
    {
    }

  }
}
