namespace SafePLC.Core.Interfaces
{
    public interface IBaseProperty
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
    }
}
