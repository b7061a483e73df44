/*
 * Presents an arbitrary object as an expandable entry in the Xceed property grid, wrapping the
 * object itself. GetValue returns the wrapped object whatever component is passed, and
 * ComponentType and PropertyType both report its runtime type. For an ElementObjectVM, the name is
 * built from the model's instance id and the display name comes from the view model's Name; any
 * other object uses ToString for both. The only attribute set at construction is
 * ExpandableObjectAttribute. Reset works by reflection, through a DefaultValueAttribute if one is
 * in the attribute array.
 */
using SafePLC.MVVM.Model;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using Xceed.Wpf.Toolkit.PropertyGrid.Attributes;

namespace SafePLC.MVVM.Model
{
  internal class ObjectPropertyDescriptor : PropertyDescriptor
  {
    #region fields
    private object _object;
    private BaseCategory _baseCategory;
    private Attribute[] _attributeArray;
    private bool _readOnly;
    private List<EventHandler> _listEventHandlers = new List<EventHandler>();
    #endregion fields

    #region constructors/destructor
    /// <summary>
    /// The name passed to the base comes from ToString, but the overridden Name below replaces it
    /// for element view models, so the two can differ.
    /// </summary>
    public ObjectPropertyDescriptor(object objectReference, BaseCategory baseCategory, bool readOnly, object defaultValue = null)
      : base(objectReference.ToString(), new Attribute[] { })
    {
      _object = objectReference;
      _baseCategory = baseCategory;
      _readOnly = readOnly;

      List<Attribute> attributes = new List<Attribute>();
      // ExpandableObjectAttribute makes the grid list the wrapped object's own properties beneath
      // this entry.
      attributes.Add(new ExpandableObjectAttribute());

      _attributeArray = attributes.ToArray();
    }
    #endregion constructors/destructor

    #region properties
    protected override Attribute[] AttributeArray
    {
      get
      {
        return _attributeArray;
      }
      set
      {
        _attributeArray = value;
      }
    }

    public override AttributeCollection Attributes
    {
      get
      {
        return new AttributeCollection(_attributeArray);
      }
    }

    public override string Category
    {
      get
      {
        return Core.LocalizationMgr.GetString(_baseCategory.DisplayName, true);
      }
    }

    public override string Description
    {
      get
      {
        // The description is not localized. It is the fixed prefix plus the runtime type name, for
        // example "Description: String" for a string object.
        return "Description: " + _object.GetType().Name;
      }
    }

    public override bool DesignTimeOnly
    {
      get
      {
        return false;
      }
    }

    public override string DisplayName
    {
      get
      {
        if (_object is ViewModel.Document.Base.ElementObjectVM)
        {
          return (_object as ViewModel.Document.Base.ElementObjectVM).Name;
        }
        else
        {
          return _object.ToString();
        }
      }
    }

    public override bool IsBrowsable
    {
      get
      {
        return true;
      }
    }

    public override string Name
    {
      get
      {
        if (_object is ViewModel.Document.Base.ElementObjectVM)
        {
          // The name is tied to the model's instance id rather than to the display name; for
          // example, id 7 yields "Children_7".
          return "Children_" + (_object as ViewModel.Document.Base.ElementObjectVM).ModelAsElementObjectM.InstanceId;
        }
        else
        {
          return _object.ToString();
        }
      }
    }

    protected override int NameHashCode
    {
      get
      {
        // Uses the overridden Name, so element view models hash by instance id.
        return Name.GetHashCode();
      }
    }

    public override Type ComponentType
    {
      get
      {
        return _object.GetType();
      }
    }

    public override TypeConverter Converter
    {
      get
      {
        return null;
      }
    }

    public override bool IsLocalizable
    {
      get
      {
        return true;
      }
    }

    public override bool IsReadOnly
    {
      get
      {
        return _readOnly;
      }
    }

    public override Type PropertyType
    {
      get
      {
        return _object.GetType();
      }
    }

    public DesignerSerializationVisibility SerializationVisibility
    {
      get
      {
        return DesignerSerializationVisibility.Visible;
      }
    }

    public override bool SupportsChangeEvents
    {
      get
      {
        return true;
      }
    }
    #endregion properties

    #region methods
    protected override AttributeCollection CreateAttributeCollection()
    {
      return new AttributeCollection(_attributeArray);
    }

    public override bool Equals(object obj)
    {
      // Equality is by reference, which stays consistent with the name-based hash code.
      return this == obj;
    }

    protected override void FillAttributes(IList attributeList)
    {
      foreach (Attribute attribute in _attributeArray)
      {
        attributeList.Add(attribute);
      }
    }

    public override int GetHashCode()
    {
      return this.NameHashCode;
    }

    protected override object GetInvocationTarget(Type type, object instance)
    {
      return instance;
    }

    protected static ISite GetSite(object component)
    {
      return null;
    }

    public override void AddValueChanged(object component, EventHandler handler)
    {
      _listEventHandlers.Add(handler);
    }

    public override bool CanResetValue(object component)
    {
      // The grid is always told that this value cannot be reset.
      return false;
    }

    protected object CreateInstance(Type type)
    {
      return Activator.CreateInstance(type);
    }

    public override object GetEditor(Type editorBaseType)
    {
      return null;
    }

    public PropertyDescriptorCollection GetChildProperties()
    {
      return new PropertyDescriptorCollection(new PropertyDescriptor[] { });
    }

    public PropertyDescriptorCollection GetChildProperties(Attribute[] filter)
    {
      return new PropertyDescriptorCollection(new PropertyDescriptor[] { });
    }

    public PropertyDescriptorCollection GetChildProperties(object instance)
    {
      return new PropertyDescriptorCollection(new PropertyDescriptor[] { });
    }

    public override PropertyDescriptorCollection GetChildProperties(object instance, Attribute[] filter)
    {
      return new PropertyDescriptorCollection(new PropertyDescriptor[] { });
    }

    protected Type GetTypeFromName(string typeName)
    {
      return null;
    }

    public override object GetValue(object component)
    {
      return _object;
    }

    protected internal EventHandler GetValueChangedHandler(object component)
    {
      return null;
    }

    protected override void OnValueChanged(object component, EventArgs e)
    {
    }

    public override void RemoveValueChanged(object component, EventHandler handler)
    {
    }

    public override void ResetValue(object component)
    {
      // Only the first DefaultValueAttribute in the array is used. The loop stops there even when
      // the component lacks the target property.
      foreach (Attribute itemAttr in _attributeArray)
      {
        if (itemAttr is DefaultValueAttribute)
        {
          // The default is written through reflection to an indexed property named
          // DynamicInstanceProperty, with this descriptor's Name as the single index. A component
          // without that property is left unchanged.
          PropertyInfo propInfo = component.GetType().GetProperty("DynamicInstanceProperty");
          if (propInfo != null)
          {
            propInfo.SetValue(component, (itemAttr as DefaultValueAttribute).Value, new object[1] { Name });
          }
          break;
        }
      }
    }

    public override void SetValue(object component, object value)
    {
    }

    public override bool ShouldSerializeValue(object component)
    {
      return true;
    }
    #endregion methods
  }
}
