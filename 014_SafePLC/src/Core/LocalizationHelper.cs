using PrilaVo;
using LORRITORMergeTool;
using ProfileManagement;

namespace SafePLC.Core
{
    /// <summary>
    /// Helper class to communicate with SafePLC's 
    /// localization and localziation management classes.
    /// </summary>
    public class LocalizationHelper: IPrilaVoLocalization, IProfileManagementLocalization, IESIMergeLocalizaion
    {
        /// <summary>
        /// One lookup method serves the import, profile management and merge tool interfaces alike.
        /// </summary>
        public string getText(string IDS_string)
        {
            return LocalizationMgr.GetString(IDS_string, true);
        }
    }
}
