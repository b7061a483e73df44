using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using SelectionMode = System.Windows.Controls.SelectionMode;

namespace SafePLCBase.Core.Utilities
{
    /// <summary>
    /// Enum of document file extensions that SafePlc2+ supports.
    /// </summary>
    public enum DocumentFileExtension
    {
        unknown,
        spl2,
        spl2l,
        spl2x,
        pdf,
        xml,
        xml2,  //Backend xml
        gz,
        k2s, //Export file for k2s software
        pmt, //Project management file

        // The names the document commands use. The lower-case names above are the extension
        // texts; a name below that stands for the same file type has the same value, so
        // ToString of such a value may give either name: take an extension text by nameof.
        SP2 = spl2,            //document (opened without library)
        SafePLC2 = spl2,       //document saved with the profiles the library does not know
        SP2_S = spl2l,         //document with its library
        SafePLC3 = spl2l,      //document saved with every profile of the library
        Xml = xml,             //formatted xml
        CompactXml = xml2,     //compact xml
        XML = xml2,
        GzXml = gz,
        Pdf = pdf,
        K2S = k2s,
        K2S4 = pmt,            //opened as the project of a SafePMT file
        PMT = pmt,
        Self,                  //files of the program itself, kept out of the recent files
        LibA                   //library archive, kept out of the recent files
    }

    /// <summary>
    /// Enum of library file extensions that SafePlc2+ supports.
    /// </summary>
    public enum LibraryFileExtension
    {
        splib,
        xml,
        zip,
        Pak,
        Cfg, //exported library
        sfl, //library structure file (its folder is the library)
        slp  //library package
    }

    /// <summary>
    /// Enum to choose the save method for a spl2 file
    /// </summary>
    public enum SaveDocumentSetting
    {
        NoLibrary, //save only the document - no library
        EntireLibrary, //save the spl2 file as .spl2l
        EmbeddedLibrary, //embed the selected library into the document
        SafePMT,
        None, //not chosen yet: the document only
        Default, //the document only
        WithLibrary, //the document with its library
        WithLibraryOnlyUnknownProfiles, //the library profiles the receiver does not know
        WithLibraryEvenKnownProfiles, //every profile of the library
        WithLibraryWithoutKnownProfiles, //the project document, without the known profiles
        Project, //project of a SafePMT file
        ByDocId //as the open document was saved
    }

    /// <summary>
    /// provides helper methods
    /// </summary>
    public static class Utils
    {
        /// <summary>
        /// return all values of the given enumeration type
        /// </summary>
        /// <typeparam name="TEnumType">the enumeration type</typeparam>
        /// <returns>list of all values of the given type</returns>
        public static IEnumerable<TEnumType> GetValuesOfEnum<TEnumType>()
        {
            var enumType = typeof(TEnumType);

            if (!enumType.IsEnum)
                throw new ArgumentException("Type '" + enumType.Name + "' is not an enum");

            // Enum constants are the public static literal fields; Where(IsLiteral) excludes the
            // value__ instance field, and values come back in field declaration order.
            return enumType.GetFields().Where(field => field.IsLiteral)
                .Select(field => field.GetValue(enumType))
                .Select(value => (TEnumType)value);
        }


        /// <summary>
        /// Throws if src is null, and also throws if src has no public instance property named
        /// propName, because GetProperty then returns null.
        /// </summary>
        public static object GetValueOfProperty<T>(this T src, string propName) where T : class
        {
            Type type = src.GetType();
            PropertyInfo pi = type.GetProperty(propName);
            object val = pi.GetValue(src, null);

            return val;
        }

        public static string GetExportLibraryFilterString(bool includeXml)
        {
            var filterString = GetExportLibraryLabelAndExtension(LibraryFileExtension.splib);

            if (includeXml)
            {
                // An open-file dialog filter is a run of label|pattern pairs joined by "|", so
                // this adds the xml entry as a second option.
                filterString = $"{filterString}|{GetExportLibraryLabelAndExtension(LibraryFileExtension.xml)}";
            }

            return filterString;
        }

        public static string GetImportPatchFilterString(bool includeXml)
        {
            // With includeXml true the Pak entry appears twice.
            var filterString = GetExportLibraryLabelAndExtension(LibraryFileExtension.Pak);

            if (includeXml)
            {
                filterString = $"{filterString}|{GetExportLibraryLabelAndExtension(LibraryFileExtension.Pak)}";
            }

            return filterString;
        }

        public static string GetExportLibraryLabelAndExtension(LibraryFileExtension ext)
        {
            switch (ext)
            {
                case LibraryFileExtension.splib:
                    // The pattern comes from the enum name, so renaming an enum member also
                    // changes the file extension that is offered.
                    return $"{SafePlcBaseResources.LocalizationMgr.GetStringInstance("IDS_SafePLC2_Library")}|*." +
                           $"{LibraryFileExtension.splib}";
                case LibraryFileExtension.xml:
                    return
                        $"{SafePlcBaseResources.LocalizationMgr.GetStringInstance("IDS_SafePLC2_Library_Info")}|*." +
                        $"{LibraryFileExtension.xml}";
                case LibraryFileExtension.zip:
                    return $"ZIP - Debug only - library as zip file" +
                           $"|*.{LibraryFileExtension.zip}";
                case LibraryFileExtension.Pak:
                    return $"Pak - Patch file" +
                           $"|*.{LibraryFileExtension.Pak}";
                default:
                    throw new NotSupportedException("Other types not supported at the moment!");
            }
        }


        /// <summary>
        /// this function returns the name of this assembly (www.codeproject.com/Articles/20702/Some-Reflection)
        /// </summary>
        /// <returns>the name of this base assembly</returns>
        public static string GetAssemblyName()
        {
            // ResourceAssembly is the entry application's assembly, so this gives that assembly's
            // name, not this library's.
            return Application.ResourceAssembly.GetName().Name;
        }

        /// <summary>
        /// save a stream to file
        /// </summary>
        /// <param name="sourceStream">file stream as source</param>
        /// <param name="targetPath">path to target file</param>
        /// creates all directories if they don't exist
        ///  - http://stackoverflow.com/questions/6126534/c-sharp-file-write-creates-a-folder-and-file-if-they-dont-exist
        public static void CopyStreamToFile(Stream sourceStream, string targetPath)
        {
            var dir = Path.GetDirectoryName(targetPath);

            // GetDirectoryName returns null for a root path such as C:\, and it throws on a null
            // path before this check is reached.
            if (dir == null)
            {
                throw new ArgumentNullException($"{nameof(targetPath)}", "Target directory must not be null!");
            }
            if (!Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }

            // The source stream is disposed here, so callers must not use it after this call.
            using (sourceStream)
            using (FileStream fileStream = new FileStream(targetPath, FileMode.CreateNew, FileAccess.Write))
            {
                // Rewinding copies the whole stream whatever its current position; a non-seekable
                // stream throws here.
                sourceStream.Position = 0;
                sourceStream.CopyTo(fileStream);
            }
        }
    }
}
