/*
 * A top-level folder that keeps its base's child building but takes its id from the caller. Its
 * display name and icon key come from the first exportable sheet of the data, and both are null
 * when there is no sheet.
 */
using SafePmt.Application.Core.ShellInterfaces;
using SafePmt.Model;
using SafePmt.Model.Interfaces;
using SafePLC.LibraryProvider.Model.Descriptors.PmtExport;
using System.Linq;

namespace SafePmt.Application.Views.Browser
{
    internal class BrowserViewModelMasterFolderNode : BrowserViewModelFolderNode , IAssociatedBrowserNode
    {
        private readonly string _id;
        private readonly PmtExportableSheet _sheet;

        public override string Id => _id;

        public BrowserViewModelMasterFolderNode(string id, PmtExportNode node, IPmtData pmtData, IIconProvider iconProvider, string associatedLogicalElementId) : base(node, pmtData, iconProvider)
        {
            // The first sheet is read once here, so the name and icon key reflect the sheets
            // present at construction.
            _sheet = pmtData.ExportableSheets.FirstOrDefault();
            _id = id;
            AssociatedLogicalElementId = associatedLogicalElementId;
        }

        public override string DisplayName => _sheet?.Name;
        public override string IconKey => _sheet?.NodeId;
        public override string DefaultIconKey => "library_folder-16x16.png"; 

        public string AssociatedLogicalElementId { get; }
    }
}
