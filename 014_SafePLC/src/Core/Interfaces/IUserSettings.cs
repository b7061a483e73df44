namespace SafePLC.Core.Interfaces
{
    public interface IUserSettings
    {
        /// <summary>
        /// Auto-arrange setting, which IMainVM carries through this interface.
        /// </summary>
        bool IsAutoArrange { get; set; }

        /// <summary>Whether a compile also writes the TOC structure file beside the project.</summary>
        bool IsGenerateTocStructureFile { get; set; }
    }
}
