using SafePLC.Core.Interfaces;
using SafePmt.Model;

namespace SafePLC.MVVM.Model.TreeViewScheme
{
    /// <summary>
    /// Tree-view property with export selection.
    /// </summary>
    internal interface ITreeViewBaseProperty : ICopyPastable
    {
        string Id { get; }

        string DisplayName { get; }
        
        PropertyGridCategory PropertyGridCategory { get; set; } // shared property to configure lines in tree view
        
        IIdentifiable Owner { get; set; }

        /// <summary>
        /// Dummy property is not shown in gui
        /// </summary>
        bool IsDummy { get; set; }

        bool IsReadOnly { get; set; }

        /// <summary>
        /// Compare against same type only
        /// </summary>
        bool IsEqual(ITreeViewBaseProperty treeViewBaseProperty);

        ITreeViewBaseProperty GetEmpty();

        bool Visible();

        bool Enable();
        
        DynamicPropertyDescriptor PropertyDescriptor { get; set; }

        bool IsExportable { get; }

        bool IsSelectedForExport { get; set; }

        string ExportDescription { get; set; }

        /// <summary>
        /// Export data object for this property.
        /// </summary>
        PmtExportableProperty ExportDto { get; }

        void ResetValue();
    }
}
