/*
 * Placeholder property that has an owner and a grid category but no value. It is hidden and
 * disabled, and copy, paste and reset do nothing. Each instance gets a fresh GUID as its Id, and
 * that text also serves as its display and export name. TreeViewPropertyGroup replaces instances
 * it finds in its list with GetEmpty copies of the first property of another type.
 */
using System;
using SafePLC.Core.Interfaces;
using SafePLC.MVVM.Model.TreeViewScheme;
using SafePmt.Model;
using SafePmt.Model.Interfaces;

namespace SafePLC.MVVM.Model
{
    sealed class PropertyEmpty : ITreeViewBaseProperty, ICopyPastable, IPmtExportableProperty
    {
        private string _id;
        public string Id
        {
            get { return _id; }  
        }
        public string DisplayName
        {
            get { return Id.ToString(); }
        }
        public PropertyGridCategory PropertyGridCategory { get; set; }
        public IIdentifiable Owner { get; set; }
        public bool IsDummy { get; set; }
        public bool IsReadOnly { get; set; }
        public DynamicPropertyDescriptor PropertyDescriptor { get; set; }
        /// <summary>
        /// Always reports not exportable; IsSelectedForExport is a separate settable flag that this
        /// value does not consult.
        /// </summary>
        public bool IsExportable => false;
        public bool IsSelectedForExport { get; set; }
        public PmtOffsetTable PMTOffsetTable { get; set; }
        public string Description { get; set; }
        public string CategoryName =>
            PropertyGridCategory != null ? PropertyGridCategory.DisplayName : string.Empty;

        public PmtExportableProperty ExportDto => new PmtExportableProperty(this);

        public string UserName { get; set; }
        public string ExportableName
        {
            get { return DisplayName; }
            set { throw new NotImplementedException(); }
        }

        public string ExportDescription { get; set; }


        public PropertyEmpty(IIdentifiable owner, PropertyGridCategory category)
        {
            // A new GUID per instance means two PropertyEmpty objects never compare equal through
            // IsEqual. Only the same instance, or a property carrying this exact Id, matches.
            _id = Guid.NewGuid().ToString();
            PropertyGridCategory = category;
            Owner = owner;
        }

        public bool IsEqual(ITreeViewBaseProperty treeViewBaseProperty)
        {
            return treeViewBaseProperty.Id == Id;
        }

        public ITreeViewBaseProperty GetEmpty()
        {
            // The copy gets its own new Id, so it does not compare equal to this instance.
            return new PropertyEmpty(Owner, PropertyGridCategory);
        }

        public void OnPaste(object pasted)
        {

        }

        public object OnCopy()
        {
            return null;
        }

        public bool Visible()
        {
            // Hidden, and disabled below, unlike PropertyName, which reports true for both.
            return false;
        }

        public bool Enable()
        {
            return false;
        }

        public void ResetValue()
        {
        }
    }
}
