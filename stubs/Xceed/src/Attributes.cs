// Stand-in for Xceed's WPF toolkit: the attributes a property descriptor carries to tell the property
// grid how to show the property. They keep what they are given; PropertyGrid reads them back.
using System;
using System.Collections.Generic;
using System.Windows.Controls;

namespace Xceed.Wpf.Toolkit.PropertyGrid.Attributes
{
    /// <summary>The property's value is shown with its own properties below it.</summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Class)]
    public class ExpandableObjectAttribute : Attribute
    {
    }
}

namespace Xceed.Wpf.Toolkit.PropertyGrid.Implementation.Attributes
{
    /// <summary>The property was exported; the grid offers to delete the export.</summary>
    public class PropertyIsExportedAttribute : Attribute { }

    /// <summary>The property is shown after all others.</summary>
    public class PropertyAtTheEndAttribute : Attribute { }

    /// <summary>The property is shown but cannot be edited.</summary>
    public class PropertyIsDisabledAttribute : Attribute { }

    /// <summary>The property's value is validated by its owner.</summary>
    public class PropertyValueValidationAttribute : Attribute { }

    /// <summary>The editor keeps the focus while its input is invalid.</summary>
    public class PropertyNeverLoseFocusAttribute : Attribute { }

    /// <summary>The text editor takes several lines.</summary>
    public class PropertyAcceptsReturnAttribute : Attribute { }

    /// <summary>The text must be a MAC address, six hex bytes apart by ':' or '-'.</summary>
    public class PropertyIsMacAddressAttribute : Attribute { }

    /// <summary>The value is written back on every change, not when the editor loses focus.</summary>
    public class PropertyUpdateSourceOnPropChangedAttribute : Attribute { }

    /// <summary>The value is edited in a dialog of its own.</summary>
    public class PropertyDialogAttribute : Attribute { }

    /// <summary>Steps of the numeric editor.</summary>
    public class PropertyIncrementAttribute : Attribute
    {
        public PropertyIncrementAttribute(double increment)
        {
            Increment = increment;
        }

        public double Increment { get; }
    }

    /// <summary>The values to choose from, each with the text shown for it.</summary>
    public class PropertyEnumAttribute : Attribute
    {
        public PropertyEnumAttribute(Dictionary<string, string> valueToDisplayValue)
        {
            ValueToDisplayValue = valueToDisplayValue;
        }

        public Dictionary<string, string> ValueToDisplayValue { get; }
    }

    /// <summary>The rule that checks the input before it is written back.</summary>
    public class PropertyValidationRuleAttribute : Attribute
    {
        public PropertyValidationRuleAttribute(ValidationRule validationRule)
        {
            ValidationRule = validationRule;
        }

        public ValidationRule ValidationRule { get; }
    }
}
