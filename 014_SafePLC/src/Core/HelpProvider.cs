/*
 * Shows context help from compiled HTML help files whenever the Help command runs on a framework
 * element. Init registers one class-wide command binding and loads a keyword-to-topic map from
 * XML. Executed then picks a keyword from the command parameter, from the attached Keyword
 * property on the source or its visual ancestors, or from the selected item's view model, and
 * falls back to an index keyword. Mapped keywords open as topic ids and others as plain keywords,
 * in a help file chosen by device group and culture. The static map is only ever added to, so a
 * key keeps its first topic id.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Media;
using System.Xml.Linq;
using SafePLC.MVVM.ViewModel;
using CommandBinding = System.Windows.Input.CommandBinding;
using MessageBoxButton = System.Windows.MessageBoxButton;
using MessageBoxImage = System.Windows.MessageBoxImage;

namespace SafePLC.Core
{
    public static class HelpProvider
    {
        /// <summary>
        /// Marker value: an element whose keyword equals this text asks its DataContext, if it
        /// implements IHasHelp, for the selected item's keyword.
        /// </summary>
        public const string HELP_SPECIAL_USE_KEYWORD_OF_SELECTED_ITEM = "HELP_SPECIAL_USE_KEYWORD_OF_SELECTED_ITEM";

        // Attached dependency property
        public static readonly DependencyProperty KeywordProperty = DependencyProperty.RegisterAttached(
          "Keyword", typeof(string), typeof(HelpProvider));

        // Dictionary to map help keywords to topic ids
        private static readonly Dictionary<string, string> _keywordsMap = new Dictionary<string, string>();
        private const string keywordsMapFileName = "KeywordsMap.xml";

        /// <summary>
        /// Must run before help is requested, or elements have no Help handler and the map stays
        /// empty; a second call adds another binding and cannot overwrite map keys.
        /// </summary>
        public static void Init()
        {
            // Create binding for all FrameworkElements
            CommandManager.RegisterClassCommandBinding(typeof(FrameworkElement),
               new CommandBinding(ApplicationCommands.Help, Executed, CanExecute));
            LoadKeywordsMapFromFile();
        }

        /// <summary>
        /// Gets the Keyword property
        /// </summary>
        public static string GetKeyword(DependencyObject d)
        {
            return (string)d.GetValue(KeywordProperty);
        }

        /// <summary>
        /// Sets the Keyword property
        /// </summary>
        public static void SetKeyword(DependencyObject d, string value)
        {
            d.SetValue(KeywordProperty, value);
        }

        /// <summary>
        /// Any FrameworkElement sender enables Help; other senders leave CanExecute at its default.
        /// </summary>
        private static void CanExecute(object sender, CanExecuteRoutedEventArgs args)
        {
            FrameworkElement element = sender as FrameworkElement;
            if (element != null) args.CanExecute = true;
        }

        private static void Executed(object sender, ExecutedRoutedEventArgs args)
        {
            DependencyObject source = args.OriginalSource as DependencyObject;
            // A string command parameter takes precedence over the attached property on the
            // original source.
            string contextKeyword = args.Parameter as string ?? GetKeyword(source);
            if (contextKeyword == null)
            {
                // Searches visual ancestors upward for the nearest element that sets a keyword.
                contextKeyword = GetParentKeyword(source);
            }
            string keyword = contextKeyword;
            if ((keyword == HELP_SPECIAL_USE_KEYWORD_OF_SELECTED_ITEM) && (source is FrameworkElement))
            {
                object selVm = ((FrameworkElement)source).DataContext;
                var hasHelpVm = selVm as Interfaces.IHasHelp;
                if (hasHelpVm != null) keyword = hasHelpVm.HelpKeywordOfSelectedItem;
            }
            // An empty result falls back to the document view model's selected item, then to
            // "HELP_INDEX".
            if (string.IsNullOrEmpty(keyword)) keyword = getHelpKeywordOfSelectedItem();
            if (string.IsNullOrEmpty(keyword)) keyword = "HELP_INDEX";
            // Convert Keyword to To topic id if exists in mapping
            bool useTopic = false;
            // Example: "Motor" mapped to "m_01" opens "m_01.htm" through HelpNavigator.Topic,
            // while an unmapped "Motor" is passed as the keyword "Motor.htm".
            if (_keywordsMap.ContainsKey(keyword))
            {
                keyword = _keywordsMap[keyword];
                useTopic = true;
            }
            // Get help file path/name
            string helpFile = GetHelpFileName();
            if (helpFile != null)
            {
                if (!string.IsNullOrEmpty(keyword))
                {
                    if (!keyword.EndsWith(".htm"))
                        keyword = keyword + ".htm";
                    if (useTopic)
                        Help.ShowHelp(null, helpFile, HelpNavigator.Topic, keyword);
                    else
                        Help.ShowHelp(null, helpFile, keyword);
                }
                else
                {
                    Help.ShowHelp(null, helpFile);
                }
            }
        }

        /// <summary>
        /// Tries four files in order: with device group "DG1" and culture "de-DE",
        /// DG1_SafePLC2.de-DE.chm and DG1_SafePLC2.en-US.chm in the Help folder resolved with true,
        /// then SafePLC2.de-DE.chm and SafePLC2.en-US.chm in the folder resolved with false. On
        /// failure it reports the last candidate and returns null, so Executed shows nothing.
        /// </summary>
        private static string GetHelpFileName()
        {
            string path = Branding.GetAbsPathForResourceFolderByBrandingAndDeviceGroup(true, "Help");
            string deviceGroupId = PropertiesProvider.DeviceGroupSetting;
            // An open document's device group overrides the stored setting.
            MVVM.ViewModel.MainVM mainVM = new ViewModelLocator().MainVmOrDefault;
            if (mainVM != null)
            {
                deviceGroupId = mainVM.Document.DeviceGroupId;
            }
            string helpFileName = Path.Combine(path, deviceGroupId + "_SafePLC2." + SafePlcApi.Current.LocalizationMgr.CurrentCultureName + ".chm");
            if (File.Exists(helpFileName)) return helpFileName;
            helpFileName = Path.Combine(path, deviceGroupId + "_SafePLC2.en-US.chm");
            if (File.Exists(helpFileName)) return helpFileName;
            path = Branding.GetAbsPathForResourceFolderByBrandingAndDeviceGroup(false, "Help");
            helpFileName = Path.Combine(path, "SafePLC2." + SafePlcApi.Current.LocalizationMgr.CurrentCultureName + ".chm");
            if (File.Exists(helpFileName)) return helpFileName;
            helpFileName = Path.Combine(path, "SafePLC2.en-US.chm");
            if (File.Exists(helpFileName)) return helpFileName;
            SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox("The Help file: \"" + helpFileName + "\" was not found", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            return null;
        }

        /// <summary>
        /// Returns null when no main view model exists yet.
        /// </summary>
        private static string getHelpKeywordOfSelectedItem()
        {
            var mainVM = new ViewModelLocator().MainVmOrDefault;
            if (mainVM == null) return null;
            return mainVM.DocVM.HelpKeywordOfSelectedItem;
        }

        /// <summary>
        /// Recursive walk: the first ancestor with a non-null keyword wins, and an empty string
        /// counts as set; reaching the root gives null.
        /// </summary>
        private static string GetParentKeyword(DependencyObject d)
        {
            DependencyObject parent = VisualTreeHelper.GetParent(d);
            if (parent != null)
            {
                string keyword = GetKeyword(parent);
                if (keyword != null)
                    return keyword;
                else
                    return GetParentKeyword(parent);
            }
            else return null;
        }

        /// <summary>
        /// Looks for the culture-specific map in the device-group Help folder, then
        /// KeywordsMap.en-US.xml and KeywordsMap.xml in the other folder; with none present the map
        /// stays empty. Any load or parse exception is swallowed and leaves whatever entries were
        /// already added.
        /// </summary>
        private static void LoadKeywordsMapFromFile()
        {
            string path = Branding.GetAbsPathForResourceFolderByBrandingAndDeviceGroup(true, "Help");
            string filename = Path.Combine(path, "KeywordsMap." + SafePlcApi.Current.LocalizationMgr.CurrentCultureName + ".xml");
            if (!File.Exists(filename))
            {
                path = Branding.GetAbsPathForResourceFolderByBrandingAndDeviceGroup(false, "Help");
                filename = Path.Combine(path, "KeywordsMap.en-US.xml");
                if (!File.Exists(filename))
                {
                    filename = Path.Combine(path, keywordsMapFileName);
                    if (!File.Exists(filename)) return;
                }
            }
            try
            {
                var doc = XDocument.Load(filename);
                var keywordsNodes = doc.Descendants("Keyword");
                foreach (var keywordNode in keywordsNodes)
                {
                    var idAttr = keywordNode.Attribute("Id");
                    var topicAttr = keywordNode.Attribute("TopicId");
                    // Keyword elements with a missing or empty Id or TopicId are skipped, and a
                    // repeated Id keeps its first TopicId.
                    if ((idAttr != null) && (!string.IsNullOrEmpty(idAttr.Value)) &&
                      (topicAttr != null) && (!string.IsNullOrEmpty(topicAttr.Value)) &&
                      (!_keywordsMap.ContainsKey(idAttr.Value)))
                    {
                        _keywordsMap.Add(idAttr.Value, topicAttr.Value);
                    }
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
