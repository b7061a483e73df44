using SafePLC.MVVM.Model;

namespace SafePLC.Core.Interfaces
{
    public interface IDocumentVM
    {
        ISchemeVM ActiveScheme { get; }

        /// <summary>The document's schemes, as they are added and removed (the property tree scheme among them).</summary>
        System.Collections.Specialized.INotifyCollectionChanged ChangeableSchemes { get; }
        /// <summary>
        /// The two dirty flags are separate: an edit can mark the document unsaved and the
        /// compilation out of date independently.
        /// </summary>
        bool IsDocumentDirty { get; set; }
        bool IsCompilationDirty { get; set; }
        string Title { get; }
        bool IsLocked { get; }
        bool HasPassword { get; }
        string DeveloperName { get; set; }
        string Comment { get; set; }
        IDeviceInterfaceVM ActiveDeviceInterface { get; }
        IDocumentProperties DocumentProperties { get; }
        ILogicalTree LogicalTree { get; }
        string DeviceGroupId { get; }     //on old device group is not serialized and can stay null
    }
}
