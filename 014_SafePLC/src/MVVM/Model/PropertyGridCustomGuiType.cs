/*
 * Adapts items for a WPF property grid. CustomPropertyDescriptor wraps an existing property
 * descriptor and changes its displayed name and category. It can add marker attributes for
 * placement at the end and for export, and it can force read-only. Reads go to a fixed owner view
 * model, and the other operations pass through to the wrapped descriptor.
 * PropertyInputValidationRule turns a BaseProperty's input validation state into a WPF validation
 * result with a localized message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using Xceed.Wpf.Toolkit.PropertyGrid;
using Xceed.Wpf.Toolkit.PropertyGrid.Editors;
using Xceed.Wpf.Toolkit.PropertyGrid.Attributes;
using SafePLC.MVVM.ViewModel.Document;
using Xceed.Wpf.Toolkit.PropertyGrid.Implementation.Attributes;
using SafePLC.MVVM.ViewModel.Document.Base;
using SafePLC.Core;
using Xceed.Wpf.Toolkit;
using System.Collections;

namespace SafePLC.MVVM.Model
{
    class CustomPropertyDescriptor : PropertyDescriptor
    {        
        PropertyDescriptor _propertyDescriptor;
        Attribute[] _attributeArray;
        string _category;
        string _propertyName;
        ElementObjectVM _propertyOwner;
        bool _isReadOnly;

        /// <summary>
        /// The final attribute list is built once here from the wrapped descriptor's attributes
        /// plus the optional markers, and the attribute members below return it.
        /// </summary>
        public CustomPropertyDescriptor(
           PropertyDescriptor propertyDescriptor,
           ElementObjectVM propOwner, string propertyName, string category, bool showAtTheEnd, bool isExported, bool isReadOnly)
            : base(propertyDescriptor)
        {
            _propertyOwner = propOwner;
            _propertyDescriptor = propertyDescriptor;
            _category = category;
            _propertyName = propertyName;
            _isReadOnly = isReadOnly;
            var attList = propertyDescriptor.Attributes.Cast<Attribute>().ToList();

            if (showAtTheEnd)
                attList.Add(new PropertyAtTheEndAttribute());

            if (isExported)
                attList.Add(new PropertyIsExportedAttribute());

            _attributeArray = attList.ToArray();
        }

        public override string Name
        {
            get
            {
                return _propertyName;
            }
        }

        public override string Category
        {
            get
            {
                return _category;
            }
        }

        /// <summary>
        /// ***
        /// Adding Attribute to a PropertyDescriptor
        ///
        /// This seems to be one place where the code could be improved to be more clean.
        /// There does not seem to be an easy method to dynamically add Attributes to an
        /// PropertyDescriptor unless you then re-build this Descriptor from scratch inserting
        /// all the old attributes, then your new ones. Doing this made me feel dirty and seems
        /// a bit overkill for what we are trying to do.I have instead introduced a dynamically
        /// allocated array of Attributes to be returned if requested which can be dynamically
        /// added to in cases like CategoryAttribute should other than the default Miscellaneous
        /// not be desired.
        /// ***
        /// </summary>
        #region Attribute related  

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
        /// A new collection is built on each access from the stored array.
        /// </summary>
        public override AttributeCollection Attributes
        {
            get
            {
                return new AttributeCollection(_attributeArray);
            }
        }

        protected override AttributeCollection CreateAttributeCollection()
        {
            return new AttributeCollection(_attributeArray);
        }

        /// <summary>
        /// Supplies the stored attributes in place of the base class's own attribute collection.
        /// </summary>
        protected override void FillAttributes(System.Collections.IList attributeList)
        {
            foreach (var attrib in _attributeArray)
            {
                attributeList.Add(attrib);
            }
        }
        #endregion


        #region PropertyDescriptor related

        public override bool CanResetValue(object component)
        {
            return _propertyDescriptor.CanResetValue(component);
        }

        /// <summary>
        /// The component argument is ignored; the value is always read from the owner captured in
        /// the constructor.
        /// </summary>
        public override object GetValue(object component)
        {
            return _propertyDescriptor.GetValue(_propertyOwner);
        }

        public override void ResetValue(object component)
        {
            _propertyDescriptor.ResetValue(component);
        }

        /// <summary>
        /// Writes and resets use the component supplied by the grid, not the captured owner.
        /// </summary>
        public override void SetValue(object component, object value)
        {
            _propertyDescriptor.SetValue(component, value);
        }

        public override bool ShouldSerializeValue(object component)
        {
            return _propertyDescriptor.ShouldSerializeValue(component);
        }

        public override Type ComponentType
        {
            get { return _propertyDescriptor.ComponentType; }
        }

        /// <summary>
        /// Read-only if either the wrapped descriptor or the constructor flag says so.
        /// </summary>
        public override bool IsReadOnly
        {
            get { return _propertyDescriptor.IsReadOnly || _isReadOnly; }
        }

        public override Type PropertyType
        {
            get { return _propertyDescriptor.PropertyType; }
        }
        #endregion
    }

    /// <summary>
    /// Holds the property and the evaluation argument passed on each time input is validated.
    /// </summary>
    class PropertyInputValidationRule : ValidationRule
    {
        BaseProperty _baseProperty;
        PropertyToEvaluate _pto;

        public PropertyInputValidationRule(BaseProperty baseProperty, PropertyToEvaluate pto)
        {
            _baseProperty = baseProperty;
            _pto = pto;
        }
        /// <summary>
        /// A message from InputValidation takes priority over the state. A valid state returns
        /// ValidResult, and any other state without a message maps to a localized text below.
        /// </summary>
        public override ValidationResult Validate(object value, System.Globalization.CultureInfo cultureInfo)
        {
            string errorMsg = null;
            var st = _baseProperty.InputValidation(value, out errorMsg, _pto);
            if (st != BaseProperty.PropState.EValid && !string.IsNullOrEmpty(errorMsg))
                return new ValidationResult(false, errorMsg);

            if (st == BaseProperty.PropState.EValid)
                return ValidationResult.ValidResult;

            if (!string.IsNullOrEmpty(errorMsg))
                return new ValidationResult(false, errorMsg);


            switch (st)
            {             
                case BaseProperty.PropState.EInvalidValue:
                    return new ValidationResult(false, LocalizationMgr.GetString("IDS_PropStat_InvalidValue"));

                case BaseProperty.PropState.ENullValue:
                    return new ValidationResult(false, LocalizationMgr.GetString("IDS_PropStat_NullValue"));

                case BaseProperty.PropState.EInvalidType:
                    // The invalid-type text ends with the runtime type name of the rejected value.
                    return new ValidationResult(false, LocalizationMgr.GetString("IDS_PropStat_InvalidType") + value.GetType().ToString());

                case BaseProperty.PropState.EOutOfRange:
                    return new ValidationResult(false, LocalizationMgr.GetString("IDS_PropStat_OutOfRange"));

                case BaseProperty.PropState.EInvalidRange:
                    return new ValidationResult(false, LocalizationMgr.GetString("IDS_PropStat_InvalidRange"));

                case BaseProperty.PropState.EInvalidSource:
                    return new ValidationResult(false, LocalizationMgr.GetString("IDS_PropStat_InvalidSource"));

                // States not listed here get the generic unknown message.
                default:
                    return new ValidationResult(false, LocalizationMgr.GetString("IDS_PropStat_Unknown"));
            }
        }
    }
}
