namespace SafePLC.Core
{
	using System;
	using System.Collections.Generic;
	using System.Diagnostics;
	using System.IO;
	using System.Xml.Linq;
	using System.Windows;
	using System.Windows.Forms;
	using System.Windows.Input;
    using System.Windows.Media;
    using Help = System.Windows.Forms.Help;
    using MessageBox = System.Windows.MessageBox;
    using MessageBoxButton = System.Windows.MessageBoxButton;
	
	using SafePLC.Core.Interfaces;
	using SafePLC.MVVM.ViewModel;
    using MVVM.Model;

	/// <summary>
	/// This class provided the help system for the program.
	/// </summary>
	/// <remarks>
	/// http://msdn.microsoft.com/en-us/library/ms742253.aspx
	/// </remarks>
	public static class HelpProvider
	{
		#region Fields
		
		/// <summary>
		/// CHM help file keywords to Topic Id mapping
		/// </summary>
		private static readonly Dictionary<string, string> _keywordsMap = new Dictionary<string, string>();

        /// <summary>
        /// Name of file containing mapping of element keywords (found in designer) to help file topics.
        /// </summary>
        private const string keywordsMapFileName = "KeywordsMap.xml";

		#endregion

		#region XAML support logic

		/// <summary>
		/// Registers command binding and loads help file topics.
		/// </summary>
		public static void Init()
		{
			// Binding at class level gives every FrameworkElement the Help command without a
			// binding on each element.
			CommandManager.RegisterClassCommandBinding(typeof(FrameworkElement), new CommandBinding(ApplicationCommands.Help, Executed, CanExecute));

			LoadKeywordsMapFromFile();
		}

		/// <summary>
		/// Gets the keyword of the specific element.
		/// </summary>
		/// <param name="d">The DependencyObject element</param>
		/// <returns>The keyword for specified element</returns>
		public static string GetKeyword(DependencyObject d)
		{
			return (string)d.GetValue(KeywordProperty);
		}

		/// <summary>
		/// Sets the keyword of the specific element.
		/// </summary>
		/// <param name="d">The DependencyObject element</param>
		/// <param name="value">The new value of the help keyword</param>
		public static void SetKeyword(DependencyObject d, string value)
		{
			d.SetValue(KeywordProperty, value);
		}

		#endregion

		#region Methods

		/// <summary>
		/// Indicates whether the help for the specified framework element exists.
		/// </summary>
		/// <param name="sender">The source of the event <see cref="CanExecuteRoutedEventArgs"/></param>
		/// <param name="args">CanExecute event arguments</param>
		private static void CanExecute(object sender, CanExecuteRoutedEventArgs args)
		{
			if (sender is FrameworkElement)
				args.CanExecute = true;
		}

		/// <summary>
		/// Executes specific help.
		/// </summary>
		/// <param name="sender">Sender is source event</param>
		/// <param name="args">Arguments of help event</param>
		private static void Executed(object sender, ExecutedRoutedEventArgs args)
		{
			var element = args.OriginalSource as DependencyObject;

			// When a help URL is set it replaces the local help files completely, and the keyword
			// is ignored.
			if (!string.IsNullOrEmpty(AppInfo.HelpUrl))
			{
				if (SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox(LocalizationMgr.GetString("IDS_Control_Help_Info", true) + " \n" + AppInfo.HelpUrl, LocalizationMgr.GetString("IDS_Control_Help", true),
						MessageBoxButton.YesNo).ToString() == "Yes")
				{
					Process.Start(AppInfo.HelpUrl);
				}
			}
			else
			{
				// Keyword order: the command parameter first, then the element's attached keyword,
				// then the nearest ancestor in the visual tree that has one.
				var keyword = args.Parameter as string ?? GetKeyword(element) ?? GetParentKeyword(element);

				// The special keyword passes the choice to the data context. It has no effect when
				// the context does not implement IHasHelp.
				if (keyword == HELP_SPECIAL_USE_KEYWORD_OF_SELECTED_ITEM && element is FrameworkElement)
				{
					var fe = element as FrameworkElement;
					if (fe.DataContext is IHasHelp)
						keyword = (fe.DataContext as IHasHelp).HelpKeywordOfSelectedItem;
				}

				if (string.IsNullOrEmpty(keyword))
					keyword = "HELP_INDEX";

				// if we found keyword map it's topic Id
				bool useTopicId = false;
				// A mapped keyword opens by topic ID. An unmapped one is used as a file name
				// inside the help file.
				if (_keywordsMap.ContainsKey(keyword))
				{
					keyword = _keywordsMap[keyword];
					useTopicId = true;
				}

				// get help file name depending on current device group id
				string helpFileName = GetHelpFileName();

				if (helpFileName == null)
					return;

				if (!string.IsNullOrEmpty(keyword))
				{
					// The .htm suffix is added unless present, for both topic IDs and unmapped
					// keywords.
					if (!keyword.EndsWith(".htm"))
						keyword += ".htm";

					if (useTopicId)
						Help.ShowHelp(null, helpFileName, HelpNavigator.Topic, keyword);
					else
						Help.ShowHelp(null, helpFileName, keyword);
				}
				else
					Help.ShowHelp(null, helpFileName);
			}
		}

		private static string GetHelpFileName()
		{
			// check in branding resources folder first
			var absPath = Branding.GetAbsPathForResourceFolderByBrandingAndDeviceGroup(brandingSpecific: true, resourceFolderName: "Help");
			string devGroup = PropertiesProvider.DeviceGroupSetting;

			var mainVM = new ViewModelLocator().MainVmOrDefault;
			if (mainVM != null)
				devGroup = mainVM.Document.DeviceGroupId;

			// Lookup order: branded current culture, branded en-US, general current culture,
			// general en-US. Example file name: group_assembly.de-DE.chm.
			string helpFilePath = Path.Combine(absPath, devGroup + "_" + AppInfo.AssemblyName + "." + SafePlcApi.Current.LocalizationMgr.CurrentCultureName + ".chm");
            if (!File.Exists(helpFilePath))
            {
                helpFilePath = Path.Combine(absPath, devGroup + "_" + AppInfo.AssemblyName + ".en-US" + ".chm");

                if (!File.Exists(helpFilePath))
                {
                    absPath = Branding.GetAbsPathForResourceFolderByBrandingAndDeviceGroup(brandingSpecific: false, resourceFolderName: "Help");
                    helpFilePath = Path.Combine(absPath, AppInfo.AssemblyName + "." + SafePlcApi.Current.LocalizationMgr.CurrentCultureName + ".chm");

                    if (!File.Exists(helpFilePath))
                    {
                        helpFilePath = Path.Combine(absPath, AppInfo.AssemblyName + ".en-US" + ".chm");
                        if (!File.Exists(helpFilePath))
                        {
                            // The user is told only the last path tried. Null tells the caller to
                            // show nothing.
                            SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox("The Help file: \"" + helpFilePath + "\" was not found", "Error",
                                MessageBoxButton.OK, MessageBoxImage.Hand);
                            return null;
                        }
                    }
                }
            }

			return helpFilePath;
		}

		/// <summary>
		/// Gets the keyword of the element's parent.
		/// </summary>
		/// <param name="d"></param>
		/// <returns></returns>
		/// <remarks> http://msdn.microsoft.com/en-us/library/ms742253.aspx </remarks>
		private static string GetParentKeyword(DependencyObject d)
		{
			var parent = VisualTreeHelper.GetParent(d);
			// The search walks up the visual tree until a keyword is found or the root is reached.
			return parent == null ? null : GetKeyword(parent) ?? GetParentKeyword(parent);
		}

		#endregion

		/// <summary>
		/// Identifies the Keyword attached property.  This field is read-only.
		/// </summary>
		public static readonly DependencyProperty KeywordProperty = DependencyProperty.RegisterAttached("Keyword", typeof(string), typeof(HelpProvider));
		
		/// <summary>
		/// Identifies the keyword which means use special keyword of selected item in tree or document
		/// </summary>
		public const string HELP_SPECIAL_USE_KEYWORD_OF_SELECTED_ITEM = "HELP_SPECIAL_USE_KEYWORD_OF_SELECTED_ITEM";

		#region Keywords Map

		/// <summary>
		/// Loads XML file with keywords map.
		/// </summary>
		private static void LoadKeywordsMapFromFile()
		{
			// The branded folder is checked first; the general folder is the fallback. With
			// neither file present, the map stays empty.
			string absPath = Branding.GetAbsPathForResourceFolderByBrandingAndDeviceGroup(brandingSpecific: true, resourceFolderName: "Help");
			string filePath = Path.Combine(absPath, keywordsMapFileName);
			if (!File.Exists(filePath))
			{
				absPath = Branding.GetAbsPathForResourceFolderByBrandingAndDeviceGroup(brandingSpecific: false, resourceFolderName: "Help");
				filePath = Path.Combine(absPath, keywordsMapFileName);
				if (!File.Exists(filePath))
					return;
			}

			try
			{
				foreach (XElement keyword in XDocument.Load(filePath).Descendants("Keyword"))
				{
					var attrId = keyword.Attribute("Id");
					var attrTopicId = keyword.Attribute("TopicId");

					// Entries missing either attribute, or with an empty one, are skipped.
					if (attrId == null || string.IsNullOrEmpty(attrId.Value) || attrTopicId == null || string.IsNullOrEmpty(attrTopicId.Value))
						continue;

					// If an Id appears more than once, the first entry wins.
					if (!_keywordsMap.ContainsKey(attrId.Value))
						_keywordsMap.Add(attrId.Value, attrTopicId.Value);
				}
			}
			catch (Exception)
			{
				// A file that cannot be parsed stops loading but keeps the entries read so far.
				// Help then falls back to using keywords as file names.
				return;
			}
		}

		#endregion
	}
}
