namespace SafePLC.Core.Interfaces
{
    public interface IUserSettings
    {
        bool IsAutoArrange { get; set; }
    }
}
