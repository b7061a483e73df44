using System.Collections.Generic;
using System.Resources;
using System.Windows;
using SafePLCBase.Core.Utilities;
using SafePLCDialogs.Dialogs;

namespace SafePLCDialogs
{
    /// <summary>
    /// Entry point for opening the dialogs; each Open method builds a fresh view model per call and
    /// returns its dialog result.
    /// </summary>
    public static class SafePlcDialogsAdapter
    {
        private static ResourceManager _resMgr;
        /// <summary>
        /// Parsed once on first access and reused, so styles handed out by GetStyle are shared by
        /// every caller.
        /// </summary>
        private static ResourceDictionary _styles;
        private static ResourceDictionary Styles
        {
            // ReSharper disable once ConstantNullCoalescingCondition
            get { return _styles ?? (_styles = GetResource("Styles") as ResourceDictionary); }
        }

        /// <summary>
        /// Looks up a XAML string resource by name and parses it into an object; throws
        /// XamlParseException when the resource is missing or the parser reports any error.
        /// </summary>
        internal static object GetResource(string resourceName)
        {
            // The resource manager is created lazily on the first lookup and kept for the process
            // lifetime.
            if (_resMgr == null)
            {
                var executingAssembly = System.Reflection.Assembly.GetExecutingAssembly();

                _resMgr = new ResourceManager("SafePLCDialogs.Properties.Resources", executingAssembly);
            }

            string error;
            var resourceObject = XamlParser.GetObjectFromXamlText(_resMgr.GetObject(resourceName) as string, out error);
            // A non-empty error fails the call even when an object was produced, so partial parses
            // never reach callers.
            if (resourceObject == null || error != "")
                throw new System.Xaml.XamlParseException(string.Format("Could not find or parse resource {0}, error: {1}", resourceName, error));

            return resourceObject;
        }

        /// <summary>
        /// Returns null when the key is absent or the entry is not a Style.
        /// </summary>
        internal static Style GetStyle(string styleName)
        {
            return Styles[styleName] as Style;
        }

        /// <summary>
        /// Function that prepares and opens dialog for positions, CMR, Min., Max. and Connector
        /// </summary>
        /// <param name="providedData">
        /// Keys: DataToDisplay & CanEnterCmr
        /// Values: DataToDisplay: IList<IList<ISci8SignedN11_4Unit>>; CanEnterCmr: bool</param>
        /// <returns>dialogResult (true = OK; false = Cancel)</returns>
        public static bool? OpenSmfPositionsDialog(IDictionary<string, object> providedData)
        {
            var vm = new SmfPositionsDialogVM();
            return vm.OpenDialog(providedData);
        }

        /// <summary>
        /// Function that prepares and opens dialog for Cell values
        /// </summary>
        /// <param name="providedData">
        /// Keys: DataToDisplay & CanEnterCmr
        /// Values: DataToDisplay: DataTable; CanEnterCmr: bool
        /// </param>
        /// <returns>dialogResult (true = OK; false = Cancel)</returns>
        public static bool? OpenSmfCellValuesDialog(IDictionary<string, object> providedData)
        {
            var vm = new SmfCellValuesDialogVM();
            return vm.OpenDialog(providedData);
        }

        public static bool? OpenSarcCellValuesDialog(IDictionary<string, object> providedData)
        {
            var vm = new SarcCellValuesDialogVM();
            return vm.OpenDialog(providedData);
        }

        /// <summary>
        /// Function that prepares and opens resolution dialog
        /// </summary>
        /// <param name="providedData">
        /// Keys: CanEnterCmr
        /// Values: CanEnterCmr: bool
        /// </param>
        /// <returns>dialogResult (true = OK; false = Cancel)</returns>
        public static bool? OpenResolutionCalculationDialog(IDictionary<string, object> providedData)
        {
            var vm = new ResolutionSelectionDialogVM();
            return vm.OpenDialog(providedData);
        }

        /// <summary>
        /// Function that prepares and opens offset calculation dialog
        /// </summary>
        public static bool? OpenOffsetCalculationDialog(IDictionary<string, object> providedData)
        {
            var vm = new OffsetCalculationDialogVM();
            return vm.OpenDialog(providedData);
        }

        public static bool? OpenDcsCalculationDialog(IDictionary<string, object> providedData)
        {
            var vm = new DcsDialogVM();
            return vm.OpenDialog(providedData);
        }

        public static bool? OpenDcsImageDialog(IDictionary<string, object> providedData)
        {
            var vm = new DcsImage();
            return vm.OpenDialog(providedData);
        }

        public static bool? OpenResolverCalculationDialog(IDictionary<string, object> providedData)
        {
            var vm = new ResolverResolutionDialogVM();
            return vm.OpenDialog(providedData);
        }

        public static bool? OpenPrilaVoDialog(IDictionary<string, object> providedData)
        {
            var vm = new PrilaVoDialogVM();
            return vm.OpenDialog(providedData);
        }
    }
}
