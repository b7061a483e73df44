using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using System.Xml;
using SafePLC.MVVM.Model;
using SafePLC.MVVM.ViewModel.Document.Base;
using SafePLC.MVVM.ViewModel.Document.Export;
using BaseUtils = SafePLCBase.Core.Utilities.Utils;
using DocumentFileExtension = SafePLCBase.Core.Utilities.DocumentFileExtension;
using SaveDocumentSetting = SafePLCBase.Core.Utilities.SaveDocumentSetting;

namespace SafePLC.Core.Utilities
{
    /// <summary>
    /// Helpers of the core used across the model, view models and commands: conversions of texts
    /// read from library and document files, images, property creation, resource keys and small
    /// dialogs. The general helpers of SafePLCBase's Utils are offered here too, so callers that
    /// see both classes use this one.
    /// </summary>
    internal static class Utils
    {
        private static readonly Dictionary<string, int> MovingTextOffsets = new Dictionary<string, int>();
        private const int MovingTextLength = 30;

        #region From SafePLCBase

        public static List<TEnumType> GetValuesOfEnum<TEnumType>()
        {
            return BaseUtils.GetValuesOfEnum<TEnumType>().ToList();
        }

        public static string GetAssemblyName()
        {
            return BaseUtils.GetAssemblyName();
        }

        public static void CopyStreamToFile(this Stream sourceStream, string targetPath)
        {
            BaseUtils.CopyStreamToFile(sourceStream, targetPath);
        }

        #endregion

        #region Conversions

        /// <summary>
        /// An identifier made of the text: every character that is not a letter, digit or '_'
        /// becomes '_', so "Group_Speed!A" gives "Group_Speed_A".
        /// </summary>
        public static string StringToId(string text)
        {
            if (text == null)
                return null;

            StringBuilder id = new StringBuilder(text.Length);
            foreach (char ch in text)
                id.Append(char.IsLetterOrDigit(ch) || ch == '_' ? ch : '_');
            return id.ToString();
        }

        /// <summary>
        /// "true"/"false" in any case, or "1"/"0"; null for any other text.
        /// </summary>
        public static bool? StringToBool(string text)
        {
            if (text == null)
                return null;

            string trimmed = text.Trim();
            if (trimmed == "1" || string.Equals(trimmed, "true", StringComparison.OrdinalIgnoreCase))
                return true;
            if (trimmed == "0" || string.Equals(trimmed, "false", StringComparison.OrdinalIgnoreCase))
                return false;
            return null;
        }

        /// <summary>
        /// The orientation of that name in any case; None for an empty or unknown name.
        /// </summary>
        public static Orientation StringToOrientation(string text)
        {
            Orientation orientation;
            if (!string.IsNullOrEmpty(text) && Enum.TryParse(text.Trim(), true, out orientation))
                return orientation;
            return Orientation.None;
        }

        /// <summary>
        /// The enum value of that name in any case; the type's default for an empty or unknown
        /// name.
        /// </summary>
        public static TEnum StringToEnum<TEnum>(string text) where TEnum : struct
        {
            TEnum value;
            return !string.IsNullOrEmpty(text) && Enum.TryParse(text.Trim(), true, out value) ? value : default(TEnum);
        }

        /// <summary>
        /// The file name's extension without the dot ("spl2" for "a.spl2"); empty when there is
        /// none.
        /// </summary>
        public static string GetFileNameExtension(string fileName)
        {
            return string.IsNullOrEmpty(fileName) ? string.Empty : Path.GetExtension(fileName).TrimStart('.');
        }

        /// <summary>
        /// The file name without folder and extension.
        /// </summary>
        public static string GetFileNameWithoutExtension(string fileName)
        {
            return string.IsNullOrEmpty(fileName) ? string.Empty : Path.GetFileNameWithoutExtension(fileName);
        }

        /// <summary>
        /// A table column's default value as a value of the column's type, named as in C# ("int",
        /// "uint", "ushort", "byte", "float", "double", "bool", "string" ...) or by its .NET name;
        /// integers may be written in hex ("0x10", "#x10"). An empty text gives the type's default;
        /// an unknown type keeps the text.
        /// </summary>
        public static object GetDefaultValue(string type, string defaultValue)
        {
            Type valueType = GetPrimitiveType(type);
            if (valueType == null)
                return defaultValue;
            if (valueType == typeof(string))
                return defaultValue ?? string.Empty;
            if (string.IsNullOrWhiteSpace(defaultValue))
                return Activator.CreateInstance(valueType);

            string text = defaultValue.Trim();
            if (valueType == typeof(bool))
                return StringToBool(text) ?? false;
            if (text.StartsWith("#x", StringComparison.OrdinalIgnoreCase) || text.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
                return Convert.ChangeType(ulong.Parse(text.Substring(2), NumberStyles.HexNumber, CultureInfo.InvariantCulture), valueType, CultureInfo.InvariantCulture);
            return Convert.ChangeType(text, valueType, CultureInfo.InvariantCulture);
        }

        private static Type GetPrimitiveType(string type)
        {
            switch ((type ?? string.Empty).Trim().ToLowerInvariant())
            {
                case "bool": case "boolean": return typeof(bool);
                case "byte": return typeof(byte);
                case "sbyte": return typeof(sbyte);
                case "short": case "int16": return typeof(short);
                case "ushort": case "uint16": return typeof(ushort);
                case "int": case "int32": return typeof(int);
                case "uint": case "uint32": return typeof(uint);
                case "long": case "int64": return typeof(long);
                case "ulong": case "uint64": return typeof(ulong);
                case "char": return typeof(char);
                case "float": case "single": return typeof(float);
                case "double": return typeof(double);
                case "string": return typeof(string);
                default: return null;
            }
        }

        /// <summary>
        /// A decimal number, or a hexadecimal one written "#x1F" (as device description files do)
        /// or "0x1F"; 0 when the text is neither.
        /// </summary>
        public static int GetIntFromStringOrHex(string text)
        {
            if (string.IsNullOrEmpty(text))
                return 0;

            string trimmed = text.Trim();
            if (trimmed.StartsWith("#x", StringComparison.OrdinalIgnoreCase))
                trimmed = "0x" + trimmed.Substring(2);

            int value;
            return MathUtils.TryParseIntegerOrHexNumber(trimmed, out value) ? value : 0;
        }

        /// <summary>
        /// The text without characters that XML cannot hold (control characters other than tab
        /// and line breaks), so it can be saved with the document.
        /// </summary>
        public static string SanitizeString(string text)
        {
            if (text == null)
                return null;
            return new string(text.Where(XmlConvert.IsXmlChar).ToArray());
        }

        /// <summary>
        /// A copy of a cloneable value; other values (numbers, texts) are returned as they are.
        /// </summary>
        public static object GetClonedValue(object value)
        {
            ICloneable cloneable = value as ICloneable;
            return cloneable != null ? cloneable.Clone() : value;
        }

        /// <summary>
        /// All bytes of the stream from its current position; null for no stream.
        /// </summary>
        public static byte[] GetByteArray(Stream stream)
        {
            if (stream == null)
                return null;

            using (MemoryStream memory = new MemoryStream())
            {
                stream.CopyTo(memory);
                return memory.ToArray();
            }
        }

        /// <summary>
        /// The symbol address with its operand (the part before the first '.') written with the
        /// common connector id that the device's connector map gives for that logical connector
        /// id. Unchanged when the map has no such entry.
        /// </summary>
        public static string SymbolAddressToOldSymbolAddress(string symbolAddress, IDictionary<string, string> connectorMap)
        {
            if (string.IsNullOrEmpty(symbolAddress) || connectorMap == null)
                return symbolAddress;

            int dot = symbolAddress.IndexOf('.');
            string operand = dot < 0 ? symbolAddress : symbolAddress.Substring(0, dot);
            string rest = dot < 0 ? string.Empty : symbolAddress.Substring(dot);

            KeyValuePair<string, string> entry = connectorMap.FirstOrDefault(pair => pair.Value == operand);
            return entry.Key != null ? entry.Key + rest : symbolAddress;
        }

        #endregion

        #region Images

        /// <summary>
        /// The image in the stream, fully read (the stream may be closed afterwards); frozen when
        /// freeze is set, so other threads can use it. Null for no stream.
        /// </summary>
        public static BitmapImage GetImage(Stream stream, bool freeze = false)
        {
            if (stream == null)
                return null;

            BitmapImage image = new BitmapImage();
            image.BeginInit();
            image.CacheOption = BitmapCacheOption.OnLoad;
            image.StreamSource = stream;
            image.EndInit();
            if (freeze)
                image.Freeze();
            return image;
        }

        /// <summary>
        /// The image in the file, fully read; frozen when freeze is set. Null when the file does
        /// not exist.
        /// </summary>
        public static BitmapImage GetImage(string filePath, bool freeze = false)
        {
            if (string.IsNullOrEmpty(filePath) || !File.Exists(filePath))
                return null;

            using (FileStream stream = File.OpenRead(filePath))
            {
                return GetImage(stream, freeze);
            }
        }

        #endregion

        #region Model and view helpers

        /// <summary>
        /// A new property of the given type for the library property; null for a type that has no
        /// property class. A dialog property gets the dialog its library definition names.
        /// </summary>
        public static BaseProperty CreateProperty(LibraryBaseProperty libraryProperty, PropertyType propertyType)
        {
            BaseProperty property;
            switch (propertyType)
            {
                case PropertyType.PropertyBool: property = new PropertyBool(); break;
                case PropertyType.PropertyEnum: property = new PropertyEnum(); break;
                case PropertyType.PropertyEnumDynamic: property = new PropertyEnumDynamic(); break;
                case PropertyType.PropertyEnumDynamicDisplayName: property = new PropertyEnumDynamicDisplayName(); break;
                case PropertyType.PropertyInt: property = new PropertyInt(); break;
                case PropertyType.PropertyUInt: property = new PropertyUInt(); break;
                case PropertyType.PropertyFloat: property = new PropertyFloat(); break;
                case PropertyType.PropertyString: property = new PropertyString(); break;
                case PropertyType.PropertyIcon: property = new PropertyIcon(); break;
                case PropertyType.PropertyContent: property = new PropertyContent(); break;
                case PropertyType.PropertyDialog:
                    // The dialog's DLL, function and data come with the library definition.
                    var dialog = new PropertyDialog();
                    var libraryDialog = libraryProperty as LibraryPropertyDialog;
                    if (libraryDialog != null)
                    {
                        dialog.DllPath = libraryDialog.DllPath;
                        dialog.DllFunction = libraryDialog.DllFunction;
                        foreach (KeyValuePair<string, string> data in libraryDialog.ProvidedDataDef)
                            dialog.AddProvidedDataDef(data.Key, data.Value);
                    }
                    property = dialog;
                    break;
                case PropertyType.PropertyTable: property = new PropertyTable(); break;
                case PropertyType.PropertyTableString: property = new PropertyTableString(); break;
                default: return null;
            }
            property.LibraryProperty = libraryProperty;
            return property;
        }

        /// <summary>
        /// The one visual element selected in the active document, which the trace commands follow
        /// when called by their key binding; null when none or several are selected.
        /// </summary>
        public static VisualElementVM GetVisEleFromSelectionForTrace()
        {
            var document = SafePlcApi.Current.MainVM.DocVM;
            if (document == null)
                return null;

            List<VisualElementVM> selected = document.SelectionSet.OfType<VisualElementVM>().ToList();
            return selected.Count == 1 ? selected[0] : null;
        }

        /// <summary>
        /// Resource key of the colour of a connection (or, with forConnector, of a connector) of the
        /// given type, e.g. "ConnectionEncoderColor".
        /// </summary>
        public static string GetColorKeyForConnectorType(string connectorType, bool forConnector)
        {
            return (forConnector ? "Connector" : "Connection") + connectorType + "Color";
        }

        /// <summary>
        /// Cell template of a user's column in the export table: a check box, checked when the row
        /// lists the user as active, that activates or deactivates the user in the row.
        /// </summary>
        public static DataTemplate GetDataGridColumnTemplate(string userGuid)
        {
            FrameworkElementFactory checkBox = new FrameworkElementFactory(typeof(CheckBox));
            checkBox.SetValue(FrameworkElement.TagProperty, userGuid);
            checkBox.SetValue(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Center);
            checkBox.SetBinding(ToggleButton.IsCheckedProperty, new Binding("ActiveUsersString")
            {
                Mode = BindingMode.OneWay,
                Converter = new ContainsTextConverter(userGuid)
            });
            checkBox.AddHandler(ToggleButton.CheckedEvent, new RoutedEventHandler((sender, e) =>
            {
                var row = ((FrameworkElement)sender).DataContext as ExportTableRowVM;
                if (row != null)
                    row.UserActivatedCommand.Execute(e);
            }));
            checkBox.AddHandler(ToggleButton.UncheckedEvent, new RoutedEventHandler((sender, e) =>
            {
                var row = ((FrameworkElement)sender).DataContext as ExportTableRowVM;
                if (row != null)
                    row.UserDeactivatedCommand.Execute(e);
            }));

            return new DataTemplate { VisualTree = checkBox };
        }

        /// <summary>
        /// Status texts longer than the status field scroll: each read of the same text key shows
        /// it one character further on (wrapping around).
        /// </summary>
        public static string UpdateMoovingText(string key, string text)
        {
            if (text == null || text.Length <= MovingTextLength)
            {
                MovingTextOffsets.Remove(key);
                return text;
            }

            int offset;
            MovingTextOffsets.TryGetValue(key, out offset);
            string loop = text + "   ";
            offset %= loop.Length;
            MovingTextOffsets[key] = offset + 1;
            return (loop.Substring(offset) + loop.Substring(0, offset)).Substring(0, MovingTextLength);
        }

        #endregion

        #region Document files

        // The document files of the open and save dialogs, in the order of their filters:
        // extension, label, and whether the program reads them back (the rest is only written).
        private static readonly Tuple<string, string, bool>[] DocumentFilters =
        {
            Tuple.Create(nameof(DocumentFileExtension.spl2), "SafePLC2 document", true),
            Tuple.Create(nameof(DocumentFileExtension.spl2l), "SafePLC2 document with library", true),
            Tuple.Create(nameof(DocumentFileExtension.pmt), "SafePMT project", true),
            Tuple.Create(nameof(DocumentFileExtension.k2s), "K2S topology package", true),
            Tuple.Create(nameof(DocumentFileExtension.xml), "XML document", true),
            Tuple.Create(nameof(DocumentFileExtension.xml2), "Compact XML document", true),
            Tuple.Create(nameof(DocumentFileExtension.gz), "Compressed XML document", true),
            Tuple.Create(nameof(DocumentFileExtension.pdf), "PDF document", false)
        };

        // Loops, not lambdas: the lambdas of this class share one generated class with
        // WPF-typed members, which a runtime without WPF cannot load.
        private static List<Tuple<string, string, bool>> GetDocumentFilters(bool includeDefaultExtensions)
        {
            var filters = new List<Tuple<string, string, bool>>();
            foreach (var filter in DocumentFilters)
            {
                if (filter.Item3 || includeDefaultExtensions)
                    filters.Add(filter);
            }
            return filters;
        }

        private static string GetDocumentFilter(Tuple<string, string, bool> filter)
        {
            return string.Format("{0}|*.{1}", filter.Item2, filter.Item1);
        }

        /// <summary>
        /// The extension (without the dot) a document is saved with under the given setting:
        /// "spl2l" when the library goes with it, "pmt" for a SafePMT project, else "spl2".
        /// </summary>
        public static string SaveDocumentSettingsToExtension(SaveDocumentSetting setting)
        {
            switch (setting)
            {
                case SaveDocumentSetting.WithLibrary:
                case SaveDocumentSetting.EntireLibrary:
                case SaveDocumentSetting.EmbeddedLibrary:
                case SaveDocumentSetting.WithLibraryEvenKnownProfiles:
                    return nameof(DocumentFileExtension.spl2l);
                case SaveDocumentSetting.Project:
                case SaveDocumentSetting.SafePMT:
                    return nameof(DocumentFileExtension.pmt);
                default:
                    return nameof(DocumentFileExtension.spl2);
            }
        }

        /// <summary>
        /// The filter entry ("label|*.ext") of the extension the setting saves with.
        /// </summary>
        public static string GetDocumentLabelAndExtension(SaveDocumentSetting setting)
        {
            string extension = SaveDocumentSettingsToExtension(setting);
            foreach (var filter in DocumentFilters)
            {
                if (filter.Item1 == extension)
                    return GetDocumentFilter(filter);
            }
            return null;
        }

        /// <summary>
        /// The filter of a document file dialog: the files the program reads, and with
        /// includeDefaultExtensions also the ones it only writes (the save dialog).
        /// </summary>
        public static string GetDocumentFilterString(bool includeDefaultExtensions = false)
        {
            var entries = new List<string>();
            foreach (var filter in GetDocumentFilters(includeDefaultExtensions))
                entries.Add(GetDocumentFilter(filter));
            return string.Join("|", entries);
        }

        /// <summary>
        /// The 1-based index of the filter (as GetDocumentFilterString builds it) that matches the
        /// file name's extension, or the extension itself ("a.xml" or "xml"); 1 when none matches.
        /// </summary>
        public static int GetFilterIndexForFileDialog(string fileNameOrExtension, bool includeDefaultExtensions = false)
        {
            string extension = fileNameOrExtension ?? string.Empty;
            if (extension.Contains("."))
                extension = GetFileNameExtension(extension);
            extension = extension.ToLowerInvariant();
            var filters = GetDocumentFilters(includeDefaultExtensions);
            for (int i = 0; i < filters.Count; i++)
            {
                if (filters[i].Item1 == extension)
                    return i + 1;
            }
            return 1;
        }

        /// <summary>
        /// The document type of a file by its extension in any case ("a.SPL2" gives spl2);
        /// unknown for an extension the program does not know.
        /// </summary>
        public static DocumentFileExtension GetDocumentExtensionFromFileName(string fileName)
        {
            string extension = GetFileNameExtension(fileName).ToLowerInvariant();
            // Only the lower-case names are extension texts (a number is no name either).
            if (!Enum.GetNames(typeof(DocumentFileExtension)).Contains(extension))
                return DocumentFileExtension.unknown;
            return (DocumentFileExtension)Enum.Parse(typeof(DocumentFileExtension), extension);
        }

        #endregion

        #region Dialogs and diagnostics

        /// <summary>
        /// Asks for a project management (.pmt) file; null when cancelled.
        /// </summary>
        public static string OpenFileDialogPMT()
        {
            Microsoft.Win32.OpenFileDialog dialog = new Microsoft.Win32.OpenFileDialog
            {
                Filter = "PMT (*.pmt)|*.pmt",
                CheckFileExists = true
            };
            return dialog.ShowDialog() == true ? dialog.FileName : null;
        }

        /// <summary>
        /// Writes the message with the time of day (to the millisecond) to the debug output.
        /// </summary>
        public static void PrintTime(string message)
        {
            Debug.WriteLine(message + DateTime.Now.ToString("HH:mm:ss.fff", CultureInfo.InvariantCulture));
        }

        #endregion

        /// <summary>
        /// True when the bound text contains the given text.
        /// </summary>
        private class ContainsTextConverter : IValueConverter
        {
            private readonly string _text;

            public ContainsTextConverter(string text)
            {
                _text = text;
            }

            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                string bound = value as string;
                return bound != null && _text != null && bound.Contains(_text);
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                return Binding.DoNothing;
            }
        }
    }
}
