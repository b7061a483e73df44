using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using DevExpress.Xpf.Core;
using SafePLC;
using SafePLC.Core;

using SafePLCApp.MVVM.ViewModel;
using SafePLCBase.Interfaces;
using System.Diagnostics;

namespace SafePLCApp.MVVM.View
{
    public partial class AboutWindow : DXWindow
    {
        public AboutWindow()
        {            
            InitializeComponent();
            Uri resultURL;
            // If the localized string cannot be parsed as a URI, TryCreate leaves resultURL null,
            // so the hyperlink gets no target.
            Uri.TryCreate(LocalizationMgr.GetString("IDS_About_Vendor_Url", true), UriKind.RelativeOrAbsolute,out resultURL);
            tCopyrightHyperlink.NavigateUri = resultURL;    
        }
              
        private void BOkClick(object sender, RoutedEventArgs e)
        {
            Close();
        }

     

        /// <summary>
        /// The text is chosen by an exact culture-name match, so any culture other than the five
        /// listed falls through to the English text, including other regions of the same language
        /// such as de-AT.
        /// </summary>
        private void BReleaseNotesClick(object sender, RoutedEventArgs e)
        {
            string culturename = SafePlcApi.Current.LocalizationMgr.CurrentCultureName;
            if (culturename == "de-DE")
            {
				List<string> Upgrades = new List<string>
				{
					"Änderungen seit 1.7.1.7889_rev74:",
					"•  Kleinere Fehler Behebungen"
				};

				// Each entry is followed by two line breaks and the footer adds one more. With the
				// two entries the text reads "header\n\nitem\n\n\n" and then the space-padded
				// footer line.
				string McText = "";
                for(int i = 0; i < Upgrades.Count;i++)
                {
	                McText += Upgrades.ElementAt(i)+"\n"+"\n";
                }
                McText += "\n                                                     Alle Release Notes im Programm Ordner";

				// The title appends AppVersion and AppRevision directly, with no separator between
				// them.
				SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox(McText, "Was ist neu in Version " + AppInfo.AppVersion + AppInfo.AppRevision, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                
            }
            else if (culturename == "es-ES")
            {
				List<string> Upgrades = new List<string>
				{
					"Cambios desde 1.7.1.7889_rev74:",
					"•  Mejoras menores"
				};

				string McText = "";
				for (int i = 0; i < Upgrades.Count; i++)
				{
					McText += Upgrades.ElementAt(i) + "\n" + "\n";
				}
				McText += "\n                     Todas las notas de la versión en la carpeta del programa.";

				SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox(McText, "¿Qué hay de nuevo en la versión ? " + AppInfo.AppVersion + AppInfo.AppRevision, MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
            else if (culturename == "zh-CN")
            {
				List<string> Upgrades = new List<string>
				{
					"变化以来 1.7.1.7889_rev74:",
					"•  小规模改进"
				};

				string McText = "";
				for (int i = 0; i < Upgrades.Count; i++)
				{
					McText += Upgrades.ElementAt(i) + "\n" + "\n";
				}
				McText += "\n                     方案文件夹中的所有发布说明";

				SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox(McText, "版本中的新内容 " + AppInfo.AppVersion + AppInfo.AppRevision, MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
            else if (culturename == "ja-JP")
            {                
				List<string> Upgrades = new List<string>
				{
					"以降の変更点 1.7.1.7889_rev74:",
					"•  マイナーチェンジ"
				};

				string McText = "";
				for (int i = 0; i < Upgrades.Count; i++)
				{
					McText += Upgrades.ElementAt(i) + "\n" + "\n";
				}
				McText += "\n                     すべてのリリースノートがプログラムフォルダに";

				SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox(McText, "バージョンアップでの新機能 " + AppInfo.AppVersion + AppInfo.AppRevision, MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
            else if (culturename == "pt-BR")
            {
				List<string> Upgrades = new List<string>
				{
					"Mudanças desde que 1.7.1.7889_rev74:",
					"•  Pequenas melhorias"
				};

				string McText = "";
				for (int i = 0; i < Upgrades.Count; i++)
				{
					McText += Upgrades.ElementAt(i) + "\n" + "\n";
				}
				McText += "\n                     Todas as notas de lançamento na pasta do programa.";

				SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox(McText, "O que há de novo na versão " + AppInfo.AppVersion + AppInfo.AppRevision, MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
            else
            {
				List<string> Upgrades = new List<string>
				{
					"Changes since 1.7.1.7889_rev74:",
					"•   Minor improvements"
				};

				string McText = "";
				for (int i = 0; i < Upgrades.Count; i++)
				{
					McText += Upgrades.ElementAt(i) + "\n" + "\n";
				}
				McText += "\n                                                     All release notes in the application folder";

				SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox(McText, "What's new in version " + AppInfo.AppVersion + AppInfo.AppRevision, MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
        }


        private void FillData(object sender, RoutedEventArgs e)
        {
            // The version comes from the entry assembly, while the compile date below comes from
            // the executing assembly's file. The two agree only when this code runs inside the
            // entry executable.
            var Version = GetBuildVersion();
            tVersionContent.Text = string.Format("{0}.{1}", Version.Major, Version.Minor);
            tVersionLibrary.Text = SafePlcApi.Current.LibraryVersion;
            tDocVersionLibrary.Text = SafePlcApi.Current.docLibVersion;
            tBuildContent.Text = Version.ToString();
            // Removes the first four characters of AppRevision; Remove throws if the revision
            // string is shorter than four characters.
            tRevisionContent.Text = AppInfo.AppRevision.Remove(0, 4);

            // The "compile date" is the assembly file's last write time, so rewriting the file
            // changes it. "D" formats it with the current culture's long date pattern.
            var t = File.GetLastWriteTime(Assembly.GetExecutingAssembly().Location);
            tCompileDateContent.Text = t.ToString("D");
            tOSContent.Text = Environment.OSVersion.VersionString;            
        }

        private Version GetBuildVersion()
        {            
            // Look in the program asssembly's explicit version element
            Assembly assembly = Assembly.GetEntryAssembly();           
            AssemblyName assemblyName = assembly.GetName();
            return assemblyName.Version;
        }

       

        private void Hyperlink_RequestNavigate(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
        {
            // Passes the URI text to the shell, which opens it with the default handler for its
            // scheme. Marking the event handled stops any further navigation handling.
            Process.Start(e.Uri.ToString());
            e.Handled = true;
        }     
    }
}
