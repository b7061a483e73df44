using SafePLCBase.Interfaces;

namespace SafePLCBase
{
    /// <summary>
    /// Provides (static) access to resource files where the Base-specific string resources are included
    /// </summary>
    public static class SafePlcBaseResources
    {
        public static ILocalizationMgr LocalizationMgr { get; private set; }

        public static ISimpleDialogPublic SimpleDialog { get; private set; }


        /// <summary>
        /// Must run before any caller reads LocalizationMgr or SimpleDialog; until then both are
        /// null, and a second call replaces both values.
        /// </summary>
        public static void Initialize(ILocalizationMgr locMgr, ISimpleDialogPublic simpleDialog)
        {
            LocalizationMgr = locMgr;

            SimpleDialog = simpleDialog;
        }

    }
}
