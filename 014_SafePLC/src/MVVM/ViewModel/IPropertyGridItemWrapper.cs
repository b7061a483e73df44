/*
 * Extends the toolkit's IPropertyGridItem with access to dynamic properties by name. Access is
 * through a getter method and through a string indexer that can also set values.
 */
using Xceed.Wpf.Toolkit.PropertyGrid;
using Xceed.Wpf.Toolkit.PropertyGrid.Editors;

namespace SafePLC.MVVM.ViewModel
{
    /// <remarks>
    /// Source:
    /// http://wpftoolkit.codeplex.com/SourceControl/changeset/view/d43d3385c9f3#PropertyGrid%2fProperties/Editors/ValueEditor.cs
    /// (file ValueEditor.cs)
    /// 
    /// MSDN: Silverlight ValueEditor problem
    /// http://stackoverflow.com/questions/8740294/silverlight-valueeditor-problem
    /// </remarks>    
    interface IPropertyGridItemWrapper : IPropertyGridItem
    {
        object GetDynamicProperty(string propertyName);
        object this[string key] { get; set; }
    }
}
