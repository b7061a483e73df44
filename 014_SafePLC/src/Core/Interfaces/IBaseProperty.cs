/*
 * Extends the common property model with a display name, cached limits, active state, group name
 * and id, cloning, and export selection.
 */
namespace SafePLC.Core.Interfaces
{
    public interface IBaseProperty : SafePLC.Common.Model.IProperty
    {
        string GetDisplayName();

        string GetMinimumCache();

        string GetMaximumCache();

        bool? GetValueBool();

        void SetIsActive(bool active);
        bool IsActive();

        void SetPropertGroupName(string name);
        string GetPropertGroupName();

        IBaseProperty GetClone();
        IBaseProperty GetPropertyForGroup(string propertyName);

        void SetGroupID(string key);

        /// <summary>Whether the property is chosen for the PMT export.</summary>
        bool IsSelectedForExport { get; set; }
    }
}
