/*
 * Loads the WPF resource dictionaries for a chosen culture and answers string lookups from the
 * application's resources. The constructor picks a culture, and SwitchLanguage swaps the merged
 * localization dictionaries and sets the thread culture. The static GetString family reads keys
 * through Application.Current.TryFindResource, so lookups see whatever dictionaries were merged
 * last. Files are named like Localization.de-DE.xaml and are looked for in two folders that
 * Branding returns for the flag true and false. ReloadLanguage repeats the switch when a device
 * group changes the path of the file for the flag true.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Markup;
using SafePLCBase.Interfaces;
using System.Windows.Shell;

namespace SafePLC.Core
{
    public sealed class LocalizationMgr : ILocalizationMgr
    {
        private readonly Application _app;

        public event EventHandler LanguageChangedEvent;

        public string CurrentCultureName
        {
            get { return _currentCultureName; }
            // The name is stored only after a successful switch. A culture without any file makes
            // SwitchLanguage throw CultureNotFoundException to the caller, and a false return
            // keeps the old name.
            set
            {
                if (value == _currentCultureName)
                {
                    return;
                }

                if (SwitchLanguage(value,null))
                {
                    _currentCultureName = value;
                }
            }

        }

        private string _currentCultureName;
        /// <summary>
        /// Path of the flag-true file last computed by SetLanguageResourceDictionary. It is stored
        /// even when that file does not exist, and ReloadLanguage compares against it.
        /// </summary>
        private string _currentBrandingDic;

        public LocalizationMgr(Application app, string cultureName, string defaultCultureName)
        {
            _app = app;
            // "(Default)" tries the OS culture, then defaultCultureName, and throws if neither has
            // a file. Any other name falls back to defaultCultureName but leaves the field null
            // when both are missing, which leads to the message box below instead of an exception.
            if (cultureName == "(Default)")
            {
                if (HasLocalizationFilesFor(CultureInfo.CurrentCulture.Name,null))
                {
                    _currentCultureName = CultureInfo.CurrentCulture.Name;
                }
                else if (HasLocalizationFilesFor(defaultCultureName,null))
                {
                    _currentCultureName = defaultCultureName;
                }
                else
                {
                    throw new CultureNotFoundException("Localization file for default culture doesn't exist!");
                }
            }
            else
            {
                if (HasLocalizationFilesFor(cultureName,null))
                {
                    _currentCultureName = cultureName;
                }
                else if (HasLocalizationFilesFor(defaultCultureName,null))
                {
                    _currentCultureName = defaultCultureName;
                }
            }

            if (_currentCultureName != null)
            {
                // bNotify is false, so construction raises no LanguageChangedEvent.
                SwitchLanguage(_currentCultureName,null,false);
            }
            else
            {
                SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox( "Localization file for culture " + cultureName + " doesn't exist!", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Returns null without an Application, "NULL_IDS" for a null or empty key, and any key not
        /// starting with "IDS_" (ordinal, case-sensitive) unchanged. A missing resource yields
        /// "&lt;key&gt; not found!". With isFormat the text is read as a format text without
        /// arguments, so doubled braces come back single; a text that is no valid format stays as it is.
        /// </summary>
        public static string GetString(string IDS_string, bool showDialogOnError = true, bool isFormat = false)
        {
            if (isFormat)
            {
                string formatText = GetString(IDS_string, showDialogOnError);
                try
                {
                    return formatText == null ? null : string.Format(formatText);
                }
                catch (FormatException)
                {
                    return formatText;
                }
            }

            if ( Application.Current == null)
            {
                return null;
            }

            if (string.IsNullOrEmpty(IDS_string))
            {
                return "NULL_IDS";
            }

            if (!IDS_string.StartsWith("IDS_", StringComparison.Ordinal))
            {
                return IDS_string;
            }

            // TryFindResource gives null for a missing key, and the as cast also turns a
            // non-string resource into null, so both are reported as not found.
            string text = Application.Current.TryFindResource(IDS_string) as string;

            if (text == null)
            {
                text = IDS_string + " not found!";
                if (Application.Current != null && showDialogOnError)
                {
                    SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox("Translation for " + IDS_string + " is not found in resources files for culture: " + SafePlcApi.Current.LocalizationMgr.CurrentCultureName);
                }
            }
            return text;
        }

        public string GetStringInstance(string IDS_string)
        {
            // Uses the default showDialogOnError, so a missing key shows a dialog.
            return GetString(IDS_string);
        }

        public string GetStringFormatInstance(string IDS_string, params object[] args)
        {
            return LocalizationMgr.GetStringFormat(IDS_string, args);
        }

        public static string GetStringFormat(string IDS_string, params Object [] args)
        {
            if (string.IsNullOrEmpty(IDS_string))
            {
                return "NULL_IDS";
            }

            // Without an Application the format is null and string.Format throws
            // ArgumentNullException. Too few arguments throw FormatException. Both are caught and
            // the unformatted text is returned: "{0} of {1}" with one argument comes back as "{0}
            // of {1}".
            try
            {
                string format = GetString(IDS_string);

                return string.Format(format, args);
            }
            catch (Exception)
            {
                return LocalizationMgr.GetString(IDS_string);
            }
        }

        /// <summary>
        /// Vrátí culturu, které máme k dispozici locializační soubor
        /// </summary>
        /// <returns></returns>
        public static IEnumerable<CultureInfo> GetSupportedLocalizations()
        {
            // Both folders are scanned with no device group, so group-specific files are not
            // listed.
            var path1 = Branding.GetAbsPathForResourceFolderByBrandingAndDeviceGroup(true, "Localization", null);
            var path2 = Branding.GetAbsPathForResourceFolderByBrandingAndDeviceGroup(false, "Localization", null);
            
            List<string> locDictionaries = new List<string>();

            if (Directory.Exists(path1))
            {
                locDictionaries.AddRange(Directory.GetFiles(path1, "Localization.*.xaml", SearchOption.TopDirectoryOnly));
            }

            if (Directory.Exists(path2))
            {
                locDictionaries.AddRange(Directory.GetFiles(path2, "Localization.*.xaml", SearchOption.TopDirectoryOnly));
            }

            // A HashSet keeps a culture found in both folders only once.
            var cultures = new HashSet<CultureInfo>();
            foreach (var path in locDictionaries)
            {
                // For ...\Localization.de-DE.xaml, locStart points just past the last
                // "Localization." and locEnd at ".xaml", giving "de-DE". The file filter
                // guarantees that both markers exist.
                int locStart = path.LastIndexOf("Localization.", StringComparison.Ordinal) + "Localization.".Length;
                int locEnd = path.LastIndexOf(".xaml", StringComparison.Ordinal);

                string cultureName = path.Substring(locStart, locEnd - locStart);
                
                // Names that are not valid cultures throw and are skipped without notice.
                try
                {
                    cultures.Add(CultureInfo.GetCultureInfo(cultureName));
                }
                catch (Exception)
                {
                }
            }

            return cultures;
        }

        public static string GetLocalizedConnectorType(string connectorType)
        {
            // Maps the connector type to its resource key through the library's connector table,
            // then translates that key.
            return LocalizationMgr.GetString(SafePlcApi.Current.MainVM.LibraryVM.GetAllConnectorTypes()[connectorType]);
        }

        public void ReloadLanguage(string newDeviceGroup = null)
        {
            // Only the flag-true path is compared. A device group that resolves to the same file
            // causes no reload and no event.
            string wanted = GetPathToLocFile(_currentCultureName, true, newDeviceGroup);

            if (wanted == _currentBrandingDic)
            {
                return;
            }

            // Raises LanguageChangedEvent on success. It throws CultureNotFoundException if the
            // new group has no file for the current culture.
            SwitchLanguage(_currentCultureName,newDeviceGroup);

        }

        private bool SwitchLanguage(string cultureName, string newDeviceGroup, bool bNotify = true)
        {
            if (!HasLocalizationFilesFor(cultureName,newDeviceGroup))
            {
                throw new CultureNotFoundException("Resource dictionary file doesn't exist for culture=" + cultureName);
            }

            // A false return means neither file loaded. The old localization dictionaries have
            // already been removed by then.
            if (!SetLanguageResourceDictionary(cultureName, newDeviceGroup))
            {
                return false;
            }

            // Only the calling thread is changed, and only when its CurrentCulture name differs.
            // If CurrentCulture is already "de-DE", CurrentUICulture is left untouched.
            if (!Thread.CurrentThread.CurrentCulture.Name.Equals(cultureName))
            {
                var ci = new CultureInfo(cultureName);
                Thread.CurrentThread.CurrentCulture = ci;
                Thread.CurrentThread.CurrentUICulture = ci;
            }

            //notifikace o zmene
            if (LanguageChangedEvent != null && bNotify)
            {
                LanguageChangedEvent.Invoke(this, new EventArgs());
            }

            return true;
        }

        private static bool HasLocalizationFilesFor(string cultureName, string deviceGroupName)
        {
            // Either file is enough; the flag-true file is checked first.
            return File.Exists(GetPathToLocFile(cultureName, true, deviceGroupName)) || File.Exists(GetPathToLocFile(cultureName, false, deviceGroupName));
        }

        private static string GetPathToLocFile(string cultureName, bool currentBranding, string deviceGroupName)
        {
            return Path.Combine(Branding.GetAbsPathForResourceFolderByBrandingAndDeviceGroup(currentBranding, "Localization", deviceGroupName), "Localization." + cultureName + ".xaml");
        }

        private bool SetLanguageResourceDictionary(string cultureName, string deviceGroupName)
        {
            if (!HasLocalizationFilesFor(cultureName, deviceGroupName))
            {
                return false;
            }

            // Retrieve the collection of merged resources
            var col = _app.Resources.MergedDictionaries;
            // Loop through the collection to find the language tagged
            foreach (var dict in col.ToList())
            {
                // See if the resource is a language resource
                if (dict.Contains("ResourceDictionaryName")
                    && dict["ResourceDictionaryName"].ToString().StartsWith("Localization-"))
                {
                    // Remove from the colection
                    col.Remove(dict);
                }
            }

            // Before this point, only merged dictionaries with a ResourceDictionaryName entry
            // starting with "Localization-" are removed. A loaded file without that entry stays
            // merged after later switches. success becomes true when at least one file loads.
            bool success = false;

            //vlozeni nove dictionary

            string pathMerged = GetPathToLocFile(cultureName, false, deviceGroupName);
            //fallbackovy - defaulty
            if(File.Exists(pathMerged))
            {
                try
                {
    	            var dictLoc2 = new ResourceDictionary
                    {
                        Source = new Uri(pathMerged)
                    };
                    // This dictionary is added first. The flag-true file added below comes later
                    // in MergedDictionaries, so its keys override matching keys from this one.
                    col.Add(dictLoc2);
                    success = true;
                }
                catch (XamlParseException)
                {
                    // A corrupted file is reported and skipped, and loading continues with the
                    // other file.
                    SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox("Localization file: " + pathMerged + " is corrupted!", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }


            // This path is stored before its existence is checked. The inequality test skips a
            // second load when both flags resolve to the same path.
            _currentBrandingDic = GetPathToLocFile(cultureName, true, deviceGroupName);
            //prime prislusne overeni brandingu (prepsátí defaultních)
            if (_currentBrandingDic !=pathMerged && File.Exists(_currentBrandingDic))
            {
                try
                {
                    var dictLoc2 = new ResourceDictionary
                    {
                        Source = new Uri(_currentBrandingDic)
                    };
                    col.Add(dictLoc2);
                    success = true;
                }
                catch (XamlParseException)
                {
                    SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox("Localization file: " + _currentBrandingDic + " is corrupted!","Error",MessageBoxButton.OK,MessageBoxImage.Error);
                }
            }

            // The result is false only when neither file exists or both fail to parse.
            return success;
        }
    }
}
