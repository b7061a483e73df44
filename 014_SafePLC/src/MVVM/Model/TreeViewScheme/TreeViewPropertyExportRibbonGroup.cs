/*
 * Ribbon group descriptor whose only member is a localized name, looked up again on each read.
 */
using Prism.Mvvm;
using SafePLC.Core;

namespace SafePLC.MVVM.Model.TreeViewScheme
{
    class TreeViewPropertyExportRibbonGroup : BindableBase, ITreeViewPropertyRibbonGroup
    {
        public string Name => LocalizationMgr.GetString("IDS_Export_Ribbon_Group", true);
    }
}
