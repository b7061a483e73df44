namespace ProfileManagement
{
    /// <summary>
    /// Text lookup that the profile management hands its texts to (like PrilaVo's and the merge
    /// tool's localization interfaces); the core's LocalizationHelper implements it.
    /// </summary>
    public interface IProfileManagementLocalization
    {
        string getText(string IDS_string);
    }
}
