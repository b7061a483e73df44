/*
 * Describes one BaseProperty of an element view model to the Xceed property grid as a
 * PropertyDescriptor. The constructor turns the property's type, its library flags and the
 * supplied options (default value, validation rule, position, export state) into a fixed attribute
 * array, and every attribute accessor returns that array. Values are read straight from the
 * property's PropertyGridValue, whatever component is passed. A reset goes through the owning view
 * model, and for an exported property the exporting owner's grid is refreshed afterwards. Display
 * names and categories pass through LocalizationMgr.
 */
using SafePLC.Core;
using SafePLC.MVVM.Model;
using SafePLC.MVVM.ViewModel.Document.Base;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Xceed.Wpf.Toolkit.PropertyGrid.Attributes;
using Xceed.Wpf.Toolkit.PropertyGrid.Implementation.Attributes;

namespace SafePLC.MVVM.Model
{
  internal class DynamicPropertyDescriptor : PropertyDescriptor
  {
    #region fields

    /// <summary>
    /// _owner carries out resets. _ownerOfExportedProp is only asked to refresh its grid, and only
    /// when _isExported is true.
    /// </summary>
    private ElementObjectVM _owner;
    private ElementObjectVM _ownerOfExportedProp;
    private BaseProperty _baseProperty;
    private BaseCategory _category;
    private Attribute[] _attributeArray;
    private bool _readOnly;
    private readonly bool _isExported;

    private List<EventHandler> _listEventHandlers = new List<EventHandler>();
    #endregion fields

    /// <summary>The category of the property grid the property stands in (null for other categories).</summary>
    public PropertyGridCategory PropertyGridCategory
    {
      get { return _category as PropertyGridCategory; }
    }

    /// <summary>The described property as a line of the property tree sheets.</summary>
    public TreeViewScheme.ITreeViewBaseProperty TreeViewBaseProperty
    {
      get { return _baseProperty; }
    }

    #region constructors/destructor

    /// <summary>
    /// Attributes are computed once here. Later changes to the property's flags or enabled state do
    /// not reach this descriptor until a new one is built.
    /// </summary>
    public DynamicPropertyDescriptor(ElementObjectVM owner, string propertyName, BaseProperty baseProperty, BaseCategory category, bool readOnly, object defaultValue, PropertyInputValidationRule inputValidationRule, bool showAtTheEnd, bool isExported, ElementObjectVM ownerOfExportedProp) 
      : base(propertyName, new Attribute[] { })
    {
      _owner = owner;
      _baseProperty = baseProperty;
      _category = category;
      _readOnly = readOnly;
      _ownerOfExportedProp = ownerOfExportedProp;
      _isExported = isExported;

      List<Attribute> attributes = new List<Attribute>();

      //if this is dynamic enum display value for every option
      if (_baseProperty is PropertyEnum)
      {
        // Keys stay as raw values while display texts are localized, so each raw value maps to its
        // localized text.
        Dictionary<string, string> valueLocalized = new Dictionary<string, string>();
        foreach (KeyValuePair<string, string> keyVal in ((_baseProperty as PropertyEnum).ValueToDisplayValue))
        {
          valueLocalized.Add(keyVal.Key, Core.LocalizationMgr.GetString(keyVal.Value, true));
        }
        attributes.Add(new PropertyEnumAttribute(valueLocalized));
      }

      //this is valid everywhere
      if (defaultValue != null && _baseProperty.PropertyGridValue != null && defaultValue.GetType() == _baseProperty.PropertyGridValue.GetType())
      {
        attributes.Add(new DefaultValueAttribute(defaultValue));
      }
      if (inputValidationRule != null)
      {
        attributes.Add(new PropertyValidationRuleAttribute(inputValidationRule));
      }
      if (_baseProperty.LibraryProperty.IsFlag(LibraryBaseProperty.PropertyFlags.NeverLoseFocus))
      {
        attributes.Add(new PropertyNeverLoseFocusAttribute());
      }
      if (_baseProperty is PropertyString)
      {
        if (_baseProperty.LibraryProperty.IsFlag(LibraryBaseProperty.PropertyFlags.AcceptsReturn))
        {
          attributes.Add(new PropertyAcceptsReturnAttribute());
        }
        if (_baseProperty.LibraryProperty.IsFlag(LibraryBaseProperty.PropertyFlags.IsMacAddress))
        {
          attributes.Add(new PropertyIsMacAddressAttribute());
        }
      }
      if (_baseProperty.LibraryProperty.IsFlag(LibraryBaseProperty.PropertyFlags.UpdateSourceOnPropChange))
      {
        attributes.Add(new PropertyUpdateSourceOnPropChangedAttribute());
      }
      if (_baseProperty is PropertyDialog)
      {
        attributes.Add(new PropertyDialogAttribute());
      }
      if (showAtTheEnd)
      {
        attributes.Add(new PropertyAtTheEndAttribute());
      }
      if (isExported)
      {
        attributes.Add(new PropertyIsExportedAttribute());
      }
      // Evaluated once, so a property that becomes enabled later keeps the disabled attribute on
      // this descriptor.
      if (_baseProperty.Enable() != true)
      {
        attributes.Add(new PropertyIsDisabledAttribute());
      }

      // Ids are matched exactly and case-sensitively; width and height both get an increment step
      // of 60.
      if (_baseProperty.Id == "IDP_Width")
      {
        attributes.Add(new PropertyIncrementAttribute(60));
      }
      if (baseProperty.Id == "IDP_Height")
      {
        attributes.Add(new PropertyIncrementAttribute(60));
      }
      if (_baseProperty.ValueValidationCache != null)
      {
        attributes.Add(new PropertyValueValidationAttribute());
      }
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

    /// <summary>
    /// Each read wraps the array in a new AttributeCollection, so callers share the attribute
    /// objects but not the collection.
    /// </summary>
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
        // _category must be non-null here, because its DisplayName is read without a check.
        return Core.LocalizationMgr.GetString(_category.DisplayName, true);
      }
    }

    public override string Description
    {
      get
      {
        return _baseProperty.Description;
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
        return Core.LocalizationMgr.GetString(_baseProperty.DisplayName, true);
      }
    }

    public override bool IsBrowsable
    {
      get
      {
        return true;
      }
    }

    /// <summary>
    /// The hash is built from the descriptor name, and GetHashCode below returns the same value.
    /// </summary>
    protected override int NameHashCode
    {
      get
      {
        return Name.GetHashCode();
      }
    }

    public override Type ComponentType
    {
      get
      {
        return _baseProperty.GetType();
      }
    }

    public override TypeConverter Converter
    {
      get
      {
        // String and numeric properties are edited as text through StringConverter; every other
        // kind gets no converter.
        if (_baseProperty is PropertyString || _baseProperty is PropertyInt || _baseProperty is PropertyUInt || _baseProperty is PropertyFloat)
          return new StringConverter();
        else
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
        // A null value is reported as string, so the grid still has a type to choose an editor
        // for.
        if (_baseProperty.PropertyGridValue == null)
        {
          return typeof(string);
        }
        return _baseProperty.PropertyGridValue.GetType();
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
      // Equality is by reference. Two descriptors with the same name are unequal but share a hash
      // code, which keeps Equals and GetHashCode consistent.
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
      return NameHashCode;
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
      // A reset is offered only while the property is not using its default value.
      return _baseProperty.IsUsedDefaultValue() ? false : true;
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
      // The component argument is ignored; the value always comes from the BaseProperty captured
      // at construction.
      return _baseProperty.PropertyGridValue;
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
      // The reset is delegated to the owner view model. For an exported property, the exporting
      // owner's grid is then rebuilt so it shows the reset value.
      _owner.ResetPropertyToDefaultValue(_baseProperty);
      if (_isExported && _ownerOfExportedProp != null)
      {
        _ownerOfExportedProp.UpdateMyPropertyGrid();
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
