using System.ComponentModel;
using System.Runtime.Serialization;
using SafePLC.Core.Interfaces;
using SafePLC.MVVM.Model.TreeViewScheme;
using SafePmt.Model;
using SafePmt.Model.Interfaces;

namespace SafePLC.MVVM.Model
{
    /// <summary>
    /// The part of a property shown in the property tree sheets and exported to the PMT: its line
    /// in the tree (category, owner, descriptor) and the export data the user gives it.
    /// </summary>
    abstract partial class BaseProperty : ITreeViewBaseProperty, IPmtExportableProperty, INotifyPropertyChanged
    {
        /// <summary>Raised for the tree sheets' editors (min/max inputs and the like).</summary>
        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        [DataMember]
        private bool _isSelectedForExport;

        [DataMember]
        private string _userName;

        [DataMember]
        private string _exportDescription;

        [DataMember]
        private string _exportableName;

        public PropertyGridCategory PropertyGridCategory { get; set; }

        public IIdentifiable Owner { get; set; }

        public bool IsDummy { get; set; }

        public bool IsReadOnly { get; set; }

        public DynamicPropertyDescriptor PropertyDescriptor { get; set; }

        /// <summary>Where the property stands in the PMT export, from its library definition.</summary>
        public PMTExportParameter PMTExportParameter
        {
            get { return LibraryProperty != null ? LibraryProperty.PMTExportParameter : null; }
        }

        /// <summary>Offsets of the property in the PMT export (set by the export compiler).</summary>
        public PmtOffsetTable PMTOffsetTable { get; set; }

        public bool IsExportable
        {
            get { return PMTExportParameter != null; }
        }

        public bool IsSelectedForExport
        {
            get { return _isSelectedForExport; }
            set { _isSelectedForExport = value; }
        }

        /// <summary>Name the user gave this property for the PMT export.</summary>
        public string UserName
        {
            get { return _userName; }
            set { _userName = value; }
        }

        /// <summary>Description the user gave this property for the PMT export.</summary>
        public string ExportDescription
        {
            get { return _exportDescription; }
            set { _exportDescription = value; }
        }

        /// <summary>Name under which the property is exported; its display name until one is set.</summary>
        public string ExportableName
        {
            get { return _exportableName ?? DisplayName; }
            set { _exportableName = value; }
        }

        public string CategoryName
        {
            get { return PropertyGridCategory != null ? PropertyGridCategory.DisplayName : string.Empty; }
        }

        public PmtExportableProperty ExportDto
        {
            get { return new PmtExportableProperty(this); }
        }

        public bool IsEqual(ITreeViewBaseProperty treeViewBaseProperty)
        {
            return treeViewBaseProperty != null && treeViewBaseProperty.Id == Id;
        }

        public ITreeViewBaseProperty GetEmpty()
        {
            return new PropertyEmpty(Owner, PropertyGridCategory);
        }

        public void ResetValue()
        {
            ResetToDefaultValue();
        }

        /// <summary>Copy: the value; paste: the value of the copied property.</summary>
        public object OnCopy()
        {
            return Value;
        }

        public void OnPaste(object pasted)
        {
            if (!IsReadOnly && pasted != null)
                Value = pasted;
        }
    }
}
