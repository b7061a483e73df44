/*
 * Wraps one PmtExportableProperty and its owning logical element as a tree-view property.
 * Subclasses supply Name, Unit and ResetValue. Id and ExportDescription are forwarded to the
 * wrapped property, and Owner is built from the parent element. Most other inherited members
 * return null, false or true, or do nothing.
 */
using System;
using System.Windows;
using Prism.Ioc;
using SafePLC.Core;
using SafePLC.Core.Interfaces;
using SafePLC.MVVM.Model;
using SafePLC.MVVM.Model.TreeViewScheme;
using SafePmt.Application.Core;
using SafePmt.Application.Core.Pmt.Model;
using SafePmt.Application.SafePlcAdapter.ViewAdapters.Observable;
using SafePmt.Model;

namespace SafePmt.Application.SafePlcAdapter.ViewAdapters.DataView;

internal abstract class TreeViewProperty : IBaseProperty, ITreeViewBaseProperty,
    ICopyPastable, ITreeViewHierarchyItem
{
    private readonly PmtExportableProperty _pmtProperty;
    private readonly PmtExportableLogicalElement _parent;

    protected TreeViewProperty(PmtExportableProperty pmtProperty, PmtExportableLogicalElement parent)
    {
        _pmtProperty = pmtProperty;
        _parent = parent;
    }

    #region IProperty

    public string Id => _pmtProperty.Id;

    public string GetDisplayName()
    {
        return null;
    }

    public string GetMinimumCache()
    {
        return null;
    }

    public string GetMaximumCache()
    {
        return null;
    }

    public bool? GetValueBool()
    {
        return null;
    }

    public void SetIsActive(bool active)
    {
    }

    public bool IsActive()
    {
        return false;
    }

    public void SetPropertGroupName(string name)
    {
    }

    public string GetPropertGroupName()
    {
        return null;
    }

    public IBaseProperty GetClone()
    {
        return null;
    }

    public IBaseProperty GetPropertyForGroup(string propertyName)
    {
        return null;
    }

    public void SetGroupID(string key)
    {
    }

    #endregion

    #region ITreeViewBaseProperty

    private class Identifiable : IIdentifiable
    {
        public Identifiable(string name, Guid id)
        {
            Name = name;
            Id = id;
        }

        public Guid Id { get; }
        public string Name { get; }
    }

    /// <summary>
    /// The sheet sorts and orders properties by this value, which is just Name.
    /// </summary>
    public string DisplayName => Name;
    public PropertyGridCategory PropertyGridCategory { get; set; } // Don't care
    public IIdentifiable Owner
    {
        // Each read returns a new object, so callers must compare owners by Id or Name rather than
        // by reference. Guid.Parse throws a FormatException if the parent's Id is not a GUID
        // string.
        get => new Identifiable(_parent.DisplayName, Guid.Parse(_parent.Id));
        set { }
    }
    public bool IsDummy { get; set; } // Don't care
    public bool IsReadOnly { get; set; } // Don't care
    public DynamicPropertyDescriptor PropertyDescriptor { get; set; } // Don't care

    public abstract string Name { get; }
    public abstract string Unit { get; }
    public bool IsExportable => true;

    public bool IsSelectedForExport { get; set; }

    /// <summary>
    /// This returns the wrapped object itself, so changes made through ExportDescription are
    /// visible through this property.
    /// </summary>
    public PmtExportableProperty ExportDto => _pmtProperty;

    #endregion

    #region ICopyPastable

    public void OnPaste(object pasted) { }

    public object OnCopy() => null;
    #endregion

    #region ITreeViewMetadataPropertyBase

    /// <summary>
    /// This always returns false, even when the same instance is passed in.
    /// </summary>
    public bool IsEqual(ITreeViewBaseProperty treeViewBaseProperty) => false;

    public ITreeViewBaseProperty GetEmpty() => null;

    /// <summary>
    /// Subclasses define what the default value is; the sheet's reset commands call this.
    /// </summary>
    public abstract void ResetValue();

    public bool Visible() => true;

    public bool Enable() => true;

    #endregion

    #region ITreeViewHierarchyItem

    public int HierarchyNodeId { get; set; }
    public int HierarchyParentNodeId { get; set; }
    public bool IsExpanded { get; set; }

    #endregion

    #region Validation

    public string ExportDescription
    {
        get => _pmtProperty.ExportDescription;
        set => _pmtProperty.ExportDescription = value;
    }

    public string NameInput
    {
        // Name is localized on every read, and the setter ignores its value.
        get => SafePLC.Core.LocalizationMgr.GetString(Name, true);
        set { }
    }
    #endregion
}
