/*
 * Loads per-culture WPF resource dictionaries named Localization.<culture>.xaml from a
 * default-branding folder and a current-branding folder, which may depend on a device group. It
 * merges them into the application's resources and resolves IDS_ keys to translated text. The
 * constructor picks a culture that has files and loads it without notifying anyone. Later changes
 * come through the CurrentCultureName setter or ReloadLanguage. Both end in SwitchLanguage, which
 * swaps the dictionaries, sets the thread culture and raises LanguageChangedEvent. The static
 * GetString and GetStringFormat read whatever dictionaries are merged at call time.
 */
using System;
using System.Windows;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Controls;
using Microsoft.Win32;
using SafePLC.Properties;
using System.Globalization;
using GalaSoft.MvvmLight.Messaging;
using SafePLC.Messages;
using SafePLC.MVVM.ViewModel.Document.Base;
using SafePLCBase.Interfaces;

namespace SafePLC.Core
{
    public sealed class LocalizationMgr : ILocalizationMgr
    {
        #region private data
        /// <summary>
        /// Application whose MergedDictionaries receive the localization files; GetString reads
        /// through Application.Current instead of this field.
        /// </summary>
        private readonly Application _app;
        private string _currentCultureName;
        /// <summary>
        /// Current-branding file path from the last SetLanguageResourceDictionary call, stored even
        /// when that file does not exist; ReloadLanguage compares against it.
        /// </summary>
        private string _currentBrandingDic;
        #endregion

        #region public events
        /// <summary>
        /// Raised by SwitchLanguage after the dictionaries are loaded, but never from the
        /// constructor, which passes bNotify as false.
        /// </summary>
        public event EventHandler LanguageChangedEvent;
        #endregion

        #region accessors
        public string CurrentCultureName
        {
            get { return _currentCultureName; }
            set
            {
                // An unchanged name returns before the selection is cleared. If SwitchLanguage
                // returns false the old name is kept. If no file exists, SwitchLanguage throws,
                // and neither the name nor the selection changes.
                if (value == _currentCultureName)
                    return;

                if (SwitchLanguage(value, null))
                    _currentCultureName = value;

                if ((SafePlcApi.Current.MainVM != null) && (SafePlcApi.Current.MainVM.DocVM != null))
				    SafePlcApi.Current.MainVM.DocVM.ClearSelSet();
            }
        }
        #endregion

        #region construction and destruction
        public LocalizationMgr(Application app, string cultureName, string defaultCultureName)
        {
            _app = app;

            // The "(Default)" setting tries the operating system culture, then defaultCultureName,
            // and throws if neither has a file. An explicit name also falls back to
            // defaultCultureName but does not throw here.
            if (cultureName == "(Default)")
            {
                if (HasLocalizationFilesFor(CultureInfo.CurrentCulture.Name))
                    _currentCultureName = CultureInfo.CurrentCulture.Name;
                else if (HasLocalizationFilesFor(defaultCultureName))
                    _currentCultureName = defaultCultureName;
                else
                    throw new CultureNotFoundException("Localization file for default culture doesn't exist!");
            }
            else if (HasLocalizationFilesFor(cultureName))
                _currentCultureName = cultureName;
            else if (HasLocalizationFilesFor(defaultCultureName))
                _currentCultureName = defaultCultureName;

            // Null only when both the explicit name and the default lack files; the user is told
            // and no dictionary is loaded.
            if (_currentCultureName != null)
            {
                SwitchLanguage(_currentCultureName, null, false);
            }
            else
            {
                SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox("Localization file for culture " + cultureName + " doesn't exist!", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        #endregion


        /// <summary>
        /// Returns null when no WPF Application runs and "NULL_IDS" for a null or empty key. Text
        /// not starting with "IDS_" is returned unchanged, so plain strings pass through; only
        /// prefixed keys are looked up.
        /// </summary>
        public static string GetString(string IDS_string, bool showDialogOnError = true)
		{
		    // do not notify user if app isn't running as WPF
		    if (Application.Current == null)
		        return null;

            if (string.IsNullOrEmpty(IDS_string))
                return "NULL_IDS";

            // it is ok to internalize English constants
            if (IDS_string.IndexOf("IDS_", StringComparison.Ordinal) != 0)
                return IDS_string;

            // TryFindResource searches the merged dictionaries, so a key in the current-branding
            // file overrides the same key in the default-branding file, which is merged before it.
            // A resource that is not a string counts as missing.
            string str = Application.Current.TryFindResource(IDS_string) as string;
            if (str == null)
            {
                // A missing "IDS_OK" yields "IDS_OK not found!", plus a message box naming the
                // current culture unless showDialogOnError is false.
                str = IDS_string + " not found!";
                if (Application.Current != null && showDialogOnError)
                {
                    SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox("Translation for " + IDS_string + " is not found in resources files for culture: " + SafePlcApi.Current.LocalizationMgr.CurrentCultureName);
                }
            }
		    return str;
		}

        public string GetStringInstance(string IDS_string)
        {
            return GetString(IDS_string);
        }

        public string GetStringFormatInstance(string IDS_string, params object[] args)
        {
            return GetStringFormat(IDS_string, args);
        }

		public static string GetStringFormat(string IDS_string, params object[] args)
		{
		    if (string.IsNullOrEmpty(IDS_string))
		        return "NULL_IDS";
			try {
				// If formatting throws, for example because the translation has more placeholders
				// than args, the unformatted translation is returned. Outside WPF GetString gives
				// null, so the fallback returns null too.
				return String.Format(GetString(IDS_string), args);
			} catch (System.Exception) {
				return GetString(IDS_string);
			}
		}

        public static IEnumerable<CultureInfo> GetSupportedLocalizations()
        {
            // Localization files could be placed in 2 directories: currentBranding and defaultBranding. Currently devices could duplicate files in these folders if need to have dictionary per device
            string dirOfCurrentBrandingLocale = Branding.GetAbsPathForResourceFolderByBrandingAndDeviceGroup(true, "Localization");
            string dirOfDefaultBrandingLocale = Branding.GetAbsPathForResourceFolderByBrandingAndDeviceGroup(false, "Localization");
            // both folders could have files with the same culture. This hashset excludes duplicates
            
            List<string> locFilePaths = new List<string>();
            if (Directory.Exists(dirOfCurrentBrandingLocale))
            {
                locFilePaths.AddRange(Directory.GetFiles(dirOfCurrentBrandingLocale, "Localization.*.xaml", SearchOption.TopDirectoryOnly));
            }
            if (Directory.Exists(dirOfDefaultBrandingLocale))
            {
                locFilePaths.AddRange(Directory.GetFiles(dirOfDefaultBrandingLocale, "Localization.*.xaml", SearchOption.TopDirectoryOnly));
            }
            HashSet<CultureInfo> hsOfDistinctCultures = new HashSet<CultureInfo>();
            foreach (string fullPath in locFilePaths)
            {
                // Takes the text between the last "Localization." and the last ".xaml", so
                // "...\Localization.de-DE.xaml" gives "de-DE".
                int startIdx = fullPath.LastIndexOf("Localization.", StringComparison.Ordinal) + "Localization.".Length;
                int endIdx = fullPath.LastIndexOf(".xaml", StringComparison.Ordinal);
                string cultureName = fullPath.Substring(startIdx, endIdx - startIdx);
                try
                {
                    // A name that is not a valid culture makes GetCultureInfo throw, and that file
                    // is skipped. A culture found in both folders is kept once.
                    hsOfDistinctCultures.Add(CultureInfo.GetCultureInfo(cultureName));
                }
                catch (Exception) { }
            }
            return hsOfDistinctCultures;
        }



        public static string GetLocalizedConnectorType(string connectorType)
        {
            // Maps connectorType to a resource key through the library's connector-type table,
            // then translates that key; MainVM and LibraryVM must already exist.
            return GetString(SafePlcApi.Current.MainVM.LibraryVM.GetAllConnectorTypes()[connectorType]);
        }

        public void ReloadLanguage(string newDeviceGroup)
        {
            // An equal path means the new device group uses the same current-branding file, so
            // dictionaries, culture and event are left untouched.
            string newBrandingDicPath = GetPathToLocFile(_currentCultureName, true, newDeviceGroup);
            if (newBrandingDicPath == _currentBrandingDic) //localization for new device group is the same
                return;
            SwitchLanguage(_currentCultureName, newDeviceGroup);
        }

        /// <summary>
        /// Throws CultureNotFoundException when neither folder has the file. Returns false when no
        /// dictionary loaded. Otherwise sets the culture, raises the event if bNotify is set, and
        /// returns true.
        /// </summary>
        private bool SwitchLanguage(string cultureName, string newDeviceGroup, bool bNotify = true)
        {
            if (!HasLocalizationFilesFor(cultureName, newDeviceGroup))
                throw new CultureNotFoundException("Resource dictionary file doesn't exist for culture=" + cultureName);

            if (!SetLanguageResourceDictionary(cultureName, newDeviceGroup))
                return false;

            // Only the calling thread's culture and UI culture change, and only when the name
            // differs.
            if (!Thread.CurrentThread.CurrentCulture.Name.Equals(cultureName))
            {
                CultureInfo newCultureInfo = new CultureInfo(cultureName);
                Thread.CurrentThread.CurrentCulture = newCultureInfo;
                Thread.CurrentThread.CurrentUICulture = newCultureInfo;
            }

            if (LanguageChangedEvent != null && bNotify)
            {
                LanguageChangedEvent(this, new EventArgs());
            }
            return true;
        }

        private static bool HasLocalizationFilesFor(string cultureName, string newDeviceGroup = null)
        {
            return File.Exists(GetPathToLocFile(cultureName, true, newDeviceGroup)) || File.Exists(GetPathToLocFile(cultureName, false, newDeviceGroup));
        }

        /// <summary>
        /// get path to xaml with localization for given culture
        /// </summary>
        /// <param name="cultureName">name of culture</param>
        /// <param name="currentBranding">
        /// if true returns path to file from current branding
        /// if false returns path to file from default branding 
        /// By default localization files are located in default branding directory
        /// </param>
        /// <param name="newDeviceGroup"></param>
        /// <returns></returns>
        private static string GetPathToLocFile(string cultureName, bool currentBranding, string newDeviceGroup)
        {
            return Path.Combine(Branding.GetAbsPathForResourceFolderByBrandingAndDeviceGroup(currentBranding, "Localization", newDeviceGroup), "Localization." + cultureName + ".xaml");
        }

        private bool SetLanguageResourceDictionary(string cultureName, string newDeviceGroup)
        {
            if (!HasLocalizationFilesFor(cultureName, newDeviceGroup))
                return false;

            var appDictionaries = _app.Resources.MergedDictionaries;
            // Iterates a copy, because removing items while enumerating MergedDictionaries itself
            // throws. Only dictionaries whose "ResourceDictionaryName" entry starts with
            // "Localization-" are removed, so localization files need that entry to be replaced on
            // the next switch.
            foreach (ResourceDictionary dictionary in appDictionaries.ToList())
            {
                if (dictionary.Contains("ResourceDictionaryName") && dictionary["ResourceDictionaryName"].ToString().StartsWith("Localization-"))
                    appDictionaries.Remove(dictionary);
            }

            bool newDicAdded = false;
            const bool defaultBranding = false;
            // The default-branding file is merged first and the current-branding file second, so
            // for keys present in both, lookups return the current-branding value.
            string filePath = GetPathToLocFile(cultureName, defaultBranding, newDeviceGroup);
            if (File.Exists(filePath))
            {
                try
                {
                    ResourceDictionary i18NDictionary = new ResourceDictionary { Source = new Uri(filePath) };
                    appDictionaries.Add(i18NDictionary);
                    newDicAdded = true;
                }
                catch (System.Windows.Markup.XamlParseException)
                {
                    // A corrupted file is reported and skipped, while the previous localization
                    // dictionaries have already been removed.
                    SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox("Localization file: " + filePath + " is corrupted!", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }

            const bool currentBranding = true;
            _currentBrandingDic = GetPathToLocFile(cultureName, currentBranding, newDeviceGroup);
            // Skipped when both brandings resolve to the same path, so one file is not merged
            // twice.
            if (_currentBrandingDic != filePath && File.Exists(_currentBrandingDic))
            {
                try
                {
                    ResourceDictionary i18NDictionary = new ResourceDictionary { Source = new Uri(_currentBrandingDic) };
                    appDictionaries.Add(i18NDictionary);
                    newDicAdded = true;
                }
                catch (System.Windows.Markup.XamlParseException)
                {
                    SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox("Localization file: " + _currentBrandingDic + " is corrupted!", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            // True if at least one of the two files loaded; false makes SwitchLanguage return
            // without touching the culture.
            return newDicAdded;
        }
    }
}
