/*
 * Reads a library's LibraryInfo XML into branding, version, default theme and a branding-key flag.
 * It checks the library branding against the application's and stores theme and key in
 * MainSettings, and it checks a document's branding and version against its library. Messages for
 * failed checks are appended to an error string passed by reference. SimpleLog appends lines of
 * text to a file.
 */
using SafePLC.Core.Settings;
using System;
using System.IO;
using System.Xml;
using SafePLC.MVVM.ViewModel;
using SafePLC.MVVM.ViewModel.Document;
using Diagnosis;
using Ionic.Zip;

namespace SafePLC.Core.Utilities
{
    public static class PublicUtils
    {

        public static String GetLibraryDescriptionXamlText(String rootPath, ref String error)
        {
            // Zip archives and plain folders are read by different readers, both given the current
            // culture name and "en-us".
            if(LibraryZipSystem.IsZipFile(rootPath))
                return LibraryZipSystem.GetLibraryDescriptionXamlText(rootPath, SafePlcApi.Current.LocalizationMgr.CurrentCultureName, "en-us", ref error);

            return LibraryFileSystem.GetLibraryDescriptionXamlText(rootPath, SafePlcApi.Current.LocalizationMgr.CurrentCultureName, "en-us", ref error);
        }

        public static void ParseLibraryInfo(String rootPath, String relPath, out String branding, out String version, out String DefaultTheme, out Boolean BrandingKey, ref String error)
        {
            // Defaults are set before loading so every out value is defined when the XML can't be
            // loaded.
            branding = version = null;
            DefaultTheme = "Office2010Black";
            BrandingKey = true;
            XmlElement root = XmlExtension.LoadXmlWithVersionCheck(rootPath, relPath, ref error, "LibraryInfo");
            if (root == null)
                return;
            XmlElement brandingNode = root["Branding"];
            XmlElement versionNode = root["Version"];
            XmlElement themeNode = root["DefaultTheme"];
            XmlElement brandingKeyNode = root["BrandingKey"];
            XmlElement libVersionNode = root["LibVersion"];
            // Sets the global LibraryVersion as a side effect, to null when the element is absent.
            SafePlcApi.Current.LibraryVersion = libVersionNode != null ? libVersionNode.InnerText : null;

            branding = brandingNode != null ? brandingNode.InnerText : null;
            version = versionNode != null ? versionNode.InnerText : null;
            DefaultTheme = themeNode != null ? themeNode.InnerText : "Office2010Black";
            // Only the exact text "Deactive" turns the key off; a missing element or any other
            // text keeps it on.
            BrandingKey = brandingKeyNode != null ? !brandingKeyNode.InnerText.Equals("Deactive") : true;
        }


        public static Boolean ValidateLibraryBranding(String rootPath, ref String error)
        {
            Boolean brandingKey;
            String libBranding, libVersion, theme;
            ParseLibraryInfo(rootPath, PropertiesProvider.LibraryInfoPath, out libBranding, out libVersion, out theme, out brandingKey, ref error);

            // A library without a Branding element is rejected before MainSettings are touched.
            if (libBranding == null)
                return false;

            Boolean validLibBranding = String.Equals(AppInfo.BrandingName, libBranding, StringComparison.InvariantCultureIgnoreCase);
            if (AppInfo.BrandingName == "")
                validLibBranding = true;

            // Theme and key are stored even when the branding doesn't match.
            MainSettings.DefaultTheme = theme;
            MainSettings.BrandingKey = brandingKey;

            // A null error string suppresses the message but not the false result.
            if (error != null && !validLibBranding)
                error += LocalizationMgr.GetStringFormat("IDS_Library_Ids_Error_Branding", libBranding, AppInfo.BrandingNameOrDefault) + Environment.NewLine;

            return validLibBranding;
        }


        public static Boolean ValidateDocumentBrandingAndVersion(String docBranding, String docVersion, String libBranding, String libVersion, ref String error)
        {
            
            // Compared case-insensitively; an empty library branding accepts every document, and
            // docBranding must not be null.
            Boolean validDocBranding = docBranding.ToLowerInvariant() == libBranding.ToLowerInvariant();
            if (libBranding == "")
                validDocBranding = true;
            if (!validDocBranding)
                error += LocalizationMgr.GetStringFormat("IDS_Document_Ids_Error_Branding", docBranding, libBranding) + Environment.NewLine;

            
            // Both texts must parse as System.Version, or the constructor throws; parts compare
            // numerically, so document 1.2 passes against library 1.10.
            var parsedDocVersion = new Version(docVersion);
            var parsedLibVersion = new Version(libVersion);
            Boolean validDocVersion = parsedDocVersion <= parsedLibVersion;
            // Added only while error is still empty, so a branding message hides the version
            // message, though the result still reflects both checks.
            if (String.IsNullOrEmpty(error) && !validDocVersion)
                error += LocalizationMgr.GetStringFormat("IDS_Document_Created_With_Newer_Library_Version", docVersion, libVersion) + Environment.NewLine;

            return validDocBranding && validDocVersion;
        }
    }

    public class SimpleLog
    {
        private string _filename;

        public SimpleLog(string filename)
        {
            _filename = filename;
        }

        public void Log(string text)
        {
            // Opens, appends and closes the file on every call, creating it when missing.
            using (StreamWriter w = File.AppendText(_filename))
            {
                w.WriteLine(text);
            }
        }

        public static void Log(string filename, string text)
        {
            using (StreamWriter w = File.AppendText(filename))
            {
                w.WriteLine(text);
            }
        }
    }
}
