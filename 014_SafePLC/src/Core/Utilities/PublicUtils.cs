/*
 * Gathers shared helpers: reading a library's LibraryInfo XML into branding, version and feature
 * flags that are then copied into MainSettings, checking document and library branding and
 * version, building a property-grid category, appending lines to a log file, mirroring collection
 * changes onto a list, color brightness, a grid column description, a focus attached property, and
 * grid snapping and number parsing. Its largest part is Table, an undoable collection of rows
 * built from a column template. A Table is changed through cached commands that refresh an
 * attached DataGrid and is packed into a byte image sized for a requested row count.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using System.IO;
using DevExpress.Xpf.Core;
using System.Windows.Media;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using DevExpress.Xpf.Grid;
using System.Security.Cryptography;
using System.Collections;
using System.ComponentModel;
using SafePLC.Core.Settings;
using SafePLC.Core.UndoFw;
using SafePLCBase.Interfaces;
using SafePLC.MVVM.Model;
namespace SafePLC.Core.Utilities
{
    public static class PublicUtils
    {
        /// <summary>
        /// Returns the library's description text, reading a zip archive or a folder depending on
        /// rootPath, with the current culture name and "en-us" passed to the reader.
        /// </summary>
        public static String GetLibraryDescriptionXamlText(string rootPath, ref string error)
        {
            if (LibraryZipSystem.IsZipFile(rootPath))
            {
                return LibraryZipSystem.GetLibraryDescriptionXamlText(rootPath, SafePlcApi.Current.LocalizationMgr.CurrentCultureName,"en-us", ref error);
            }

            return LibraryFileSystem.GetLibraryDescriptionXamlText(rootPath, SafePlcApi.Current.LocalizationMgr.CurrentCultureName,"en-us", ref error);
        }

        /// <summary>
        /// Loads the LibraryInfo XML at relPath under rootPath and returns each known child element
        /// through an out parameter; missing elements leave the defaults in place.
        /// </summary>
        public static void ParseLibraryInfo(string rootPath, string relPath, out string branding, out string version, out string DefaultTheme, out bool BrandingKey, out bool RPCActivate, out bool SCXSerialDialog,out bool ShowK2S,out string HelpUrl,out bool ExtendedGroup,out string DefaultDiagnosis,out bool SelectEthernetPort,out string DefaultMasterLibID,out bool NoSaveAsPDF, ref string error)
        {
            // Defaults are assigned before the load so every out value is defined when the method
            // returns early: no branding or version, the Office2010Black theme, branding key on,
            // all other flags off and all other strings null.
            branding = version = null;
            DefaultTheme = "Office2010Black";
            BrandingKey = true;
            RPCActivate = SelectEthernetPort = SCXSerialDialog = ShowK2S = false;
            HelpUrl = null;
            ExtendedGroup = false;
            DefaultDiagnosis = null;
            DefaultMasterLibID = null;
            NoSaveAsPDF = false;
            XElement libInfo = XmlExtension.LoadXmlWithVersionCheck(rootPath, relPath, ref error, "LibraryInfo");

            // On a failed load the caller sees only defaults, with branding null, which
            // ValidateLibraryBranding treats as a rejection.
            if (libInfo == null)
            {
                return;
            }

            XElement brandingEl = libInfo.Element("Branding");
            XElement versionEl = libInfo.Element("Version");
            XElement DefaultThemeEl = libInfo.Element("DefaultTheme");
            XElement BrandingKeyEl = libInfo.Element("BrandingKey");
            XElement LibVersionEl = libInfo.Element("LibVersion");
            XElement RPCActivateEl = libInfo.Element("RPCActivate");
            XElement SelectEthernetPortEl = libInfo.Element("SelectEthernetPort");            
            XElement SCXSerialDialogEl = libInfo.Element("SCXSerialDialog");
            XElement ShowK2SEl = libInfo.Element("ShowK2S");
            XElement NoSaveAsPDFEl = libInfo.Element("NoSaveAsPDF");
            XElement HelpUrlEl = libInfo.Element("HelpUrl");
            XElement ExtendedGroupEl = libInfo.Element("ExtendedGroup");
            XElement DefaultDiagnosisEl = libInfo.Element("DefaultDiagnosis");
            XElement DefaultMasterLibIDEl = libInfo.Element("DefaultMasterLibID");

            // Writes the global SafePlcApi.Current.LibraryVersion as a side effect of parsing,
            // null when the element is absent, so each successful load overwrites the previous
            // value.
            SafePlcApi.Current.LibraryVersion = LibVersionEl != null ? LibVersionEl.Value : null;
            branding = brandingEl != null ? brandingEl.Value : null;
            version = versionEl != null ? versionEl.Value : null;
            
            DefaultTheme = DefaultThemeEl != null ? DefaultThemeEl.Value : "Office2010Black";
            // Only the exact text "Deactive" switches the branding key off; a missing element, an
            // empty one or any other text keeps it on.
            BrandingKey = BrandingKeyEl != null ? !BrandingKeyEl.Value.Equals("Deactive") : true;
            // RPCActivate, SelectEthernetPort and SCXSerialDialog need the exact text "True", so
            // "true" or "TRUE" leave them off.
            RPCActivate = RPCActivateEl != null ? RPCActivateEl.Value.Equals("True") : false;
            SelectEthernetPort = SelectEthernetPortEl != null ? SelectEthernetPortEl.Value.Equals("True") : false;            
            SCXSerialDialog = SCXSerialDialogEl != null ? SCXSerialDialogEl.Value.Equals("True") : false;
            // ShowK2S, NoSaveAsPDF and ExtendedGroup lower-case the text first, so "True", "true"
            // and "TRUE" all switch them on.
            ShowK2S = ShowK2SEl != null ? ShowK2SEl.Value.ToLower().Equals("true") : false;            
            NoSaveAsPDF = NoSaveAsPDFEl != null ? NoSaveAsPDFEl.Value.ToLower().Equals("true") : false;
            HelpUrl = HelpUrlEl != null ? HelpUrlEl.Value : null;
            ExtendedGroup = ExtendedGroupEl != null ? ExtendedGroupEl.Value.ToLower().Equals("true") : false;
            DefaultDiagnosis = DefaultDiagnosisEl != null ? DefaultDiagnosisEl.Value : null;
            DefaultMasterLibID = DefaultMasterLibIDEl != null ? DefaultMasterLibIDEl.Value : null;
        }

        /// <summary>
        /// Parses the library at rootPath, copies the parsed settings into MainSettings and returns
        /// whether the library branding matches the application's.
        /// </summary>
        public static bool ValidateLibraryBranding(string rootPath, ref string error)
        {
            string branding;
            string version;
            string defaultTheme;
            string helpUrl;
            string defaultDiag;
            string defaultMasterLibID;
            bool brandingKey;
            bool rpcActivate;
            bool selectEthernetPort;
            bool scxSerialDialog;
            bool showK2S;
            bool noSaveAsPDF;
            bool extendedGroup;
            PublicUtils.ParseLibraryInfo(rootPath, PropertiesProvider.LibraryInfoPath, out branding, out version, out defaultTheme, out brandingKey, out rpcActivate, out scxSerialDialog,out showK2S,out helpUrl, out extendedGroup, out defaultDiag, out selectEthernetPort, out defaultMasterLibID, out noSaveAsPDF, ref error);
            // A library without a Branding element, or one whose info file failed to load, is
            // rejected before MainSettings are changed and without a branding message.
            if (branding == null) return false;
            // Case-insensitive, so "Abc" matches "ABC"; an application with an empty branding name
            // accepts every library.
            bool compare = string.Equals(AppInfo.BrandingName, branding, StringComparison.InvariantCultureIgnoreCase);
            if (AppInfo.BrandingName == "") compare = true;
            // Settings are copied even when the branding comparison fails, so a mismatching
            // library still changes MainSettings.
            MainSettings.DefaultTheme = defaultTheme;
            MainSettings.BrandingKey = brandingKey;
            MainSettings.RPCActivate = rpcActivate;
            MainSettings.SelectEthernetPort = selectEthernetPort;
            MainSettings.SCXSerialDialog = scxSerialDialog;
            MainSettings.ShowK2S = showK2S;
            MainSettings.NoSaveAsPDF = noSaveAsPDF;
            MainSettings.HelpUrl = helpUrl;
            MainSettings.DefaultDiagnosis = defaultDiag;
            MainSettings.DefaultMasterLibID = defaultMasterLibID;
            // Appended only when the caller passed a non-null error string; a null one still gets
            // the false result.
            if (error != null && compare == false)
            {
                error += LocalizationMgr.GetStringFormat("IDS_Library_Ids_Error_Branding", branding, AppInfo.BrandingNameOrDefault) + System.Environment.NewLine;
            }
            return compare;
        }

        /// <summary>
        /// Checks that a document's branding fits its library and that the document version is not
        /// newer than the library's; the result is true only when both checks pass.
        /// </summary>
        public static bool ValidateDocumentBrandingAndVersion(string docBranding, string docVersion, string libBranding, string libVersion, ref string error)
        {
            // Case-insensitive; docBranding and libBranding must not be null, and an empty library
            // branding accepts any document branding.
            bool compareBranding = docBranding.ToLowerInvariant() == libBranding.ToLowerInvariant();
            if (libBranding == "") compareBranding = true;
            // One fixed pair of document and library branding names is also accepted, in that
            // direction only; the reverse pairing still fails.
            if (docBranding.ToLowerInvariant() == "lti" && libBranding.ToLowerInvariant() == "talteto")
                compareBranding = true;

            if (compareBranding == false)
            {
                // Appended without a null check; a null error plus this text is just this text,
                // since string concatenation treats null as empty.
                error += LocalizationMgr.GetStringFormat("IDS_Document_Ids_Error_Branding", docBranding, libBranding) + System.Environment.NewLine;
            }

            // Both texts must parse as System.Version (two to four numeric parts, such as
            // "1.4.2"), or the constructor throws; parts compare numerically, so 1.2 is older than
            // 1.10 and passes, and equal versions pass too.
            Version ver1 = new Version(docVersion);
            Version ver2 = new Version(libVersion);
            bool compareVersion = ver1 <= ver2;


            // Added only while error is still empty, so a branding message, or any text the caller
            // put in error beforehand, hides it; the returned value still reflects both checks.
            if (string.IsNullOrEmpty(error) && compareVersion == false)
            {
                error += LocalizationMgr.GetStringFormat("IDS_Document_Created_With_Newer_Library_Version", docVersion, libVersion) + System.Environment.NewLine;
            }

            return compareBranding && compareVersion;
        }

        

        /// <summary>
        /// Builds a property-grid category named key with id "IDP_" plus key, for example
        /// "IDP_Motion" for key "Motion", listing the ids of activeProperties in their given order,
        /// and stores it on the library element.
        /// </summary>
        internal static void CreatePropertyGridCategory(LibraryElement libEle, string key, List<BaseProperty> activeProperties)
        {
            PropertyGridCategory cat = new PropertyGridCategory();
            cat.DisplayName = key;
            cat.Id = "IDP_" + key;
            foreach (BaseProperty prop in activeProperties)
            {
                PropertyInCategory pc = new PropertyInCategory();
                pc.PropertyId = prop.Id;
                cat.PropertiesIds.Add(pc);
            }
            // Any existing category with the same id is removed first, so the new category
            // replaces it.
            if (libEle.LibraryElementData.Categories.ContainsKey(cat.Id)) libEle.LibraryElementData.Categories.Remove(cat.Id);
            libEle.LibraryElementData.AddCategory(cat.Id, cat);
        }        
    }

    public class SimpleLog
    {
        string _filename;

        public SimpleLog(string filename)
        {
            _filename = filename;
        }

        public void Log(string text)
        {
            // File.AppendText creates the file when missing and the using block closes it after
            // each line, so no handle stays open between calls; the directory must already exist.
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

    static class CollectionUtils
    {
        /// <summary>
        /// Applies one collection-change notification to output so it mirrors the source list: Add
        /// inserts new items not already present, Move relocates one item, Remove deletes by
        /// equality, Replace overwrites one slot and Reset clears output.
        /// </summary>
        public static void UpdateListCollection<T>(IList<T> output, NotifyCollectionChangedAction action, IList<T> newItems, int newStartingIndex, IList<T> oldItems, int oldStartingIndex)
        {
            if (action == NotifyCollectionChangedAction.Add)
            {
                if (newItems == null)
                {
                    return;
                }
                foreach (T item in newItems)
                {
                    if (output.Contains(item))
                    {
                        continue;
                    }
                    // An index inside output inserts there; -1 or any index at or past Count
                    // appends. Several items at one index end up reversed: adding A then B at
                    // index 1 of [x, y] gives [x, B, A, y].
                    if (newStartingIndex >= 0 && newStartingIndex < output.Count)
                    {
                        output.Insert(newStartingIndex, item);
                    }
                    else
                    {
                        output.Add(item);
                    }
                }
            }
            else if (action == NotifyCollectionChangedAction.Move)
            {
                // Both indices must lie inside output, otherwise the move is ignored.
                if (oldStartingIndex < 0 || oldStartingIndex >= output.Count || newStartingIndex < 0 || newStartingIndex >= output.Count)
                {
                    return;
                }
                // When the moved item already sits at the new index the move counts as done and is
                // skipped, so a list that was already updated isn't moved again.
                if (Object.ReferenceEquals(output[newStartingIndex], newItems[0]))
                {
                    //for the collection set events
                    return;
                }
                // Remove then insert at the new index: moving 0 to 2 in [a, b, c] gives [b, c, a],
                // and moving 2 to 0 gives [c, a, b].
                T temp = output[oldStartingIndex];
                output.RemoveAt(oldStartingIndex);
                output.Insert(newStartingIndex, temp);
            }
            else if (action == NotifyCollectionChangedAction.Remove)
            {
                foreach (T item in oldItems)
                {
                    output.Remove(item);
                }
            }
            else if (action == NotifyCollectionChangedAction.Replace)
            {
                if (oldStartingIndex < 0 || oldStartingIndex >= output.Count)
                {
                    return;
                }
                // Only the first new item is written, and only at oldStartingIndex; out-of-range
                // indices leave output unchanged.
                output[oldStartingIndex] = newItems[0];
            }
            else if (action == NotifyCollectionChangedAction.Reset)
            {
                // Reset carries no items, so output is only emptied; the caller must refill it
                // from the source.
                output.Clear();
            }
        }
    }

    public static class ColorUtils
    {
        public static bool IsBrightColor(Color color)
        {
            byte r = color.R;
            int g = (int)color.G; int b = (int)color.B;
            // Green weighs far more than blue: white gives 255, pure green about 212 and counts as
            // bright, while pure red (about 125) and pure blue (about 66) count as dark. r * r is
            // computed as int, so 255 squared doesn't overflow.
            return Math.Sqrt(r * r * 0.241 + g * g * 0.691 + b * b * 0.068) >= 180.0;
        }
    }

    /// <summary>
    /// represents one table. This implementation depends on column types are primitiv and no custom type.
    /// This class is dependend from following things:
    ///     - RowTemplate  - WRITE once  / READ 
    ///     - MaxRowsCount - WRITE once  / READ
    ///     - MaxColumnCount - WRITE once  / READ
    ///     - ColCount - R/W
    ///     - RowCount - R/W
    ///     - Count - R   (but you can not modife this property - only private access is possible)
    /// Size of outer collection is the same as the size of matrix in database (or rom-matrix).
    /// </summary>
    sealed class Table : UndoObservableCollection<UndoObservableCollection<object>>, ICloneableObj, ITable, System.Collections.IList
    {
        #region properties
        /// <summary>
        /// view onto the table (DataGrid) which this collection is bind to.
        /// </summary>
        public DataGrid TableView { get; set; }

        /// <summary>
        /// this means number of columns.
        /// </summary>
        public int ColCount { get; set; }
        /// <summary>
        /// this means number of rows
        /// </summary>
        public int RowCount { get; set; }
        /// <summary>
        /// Column types and headers are specified by this proeprty.
        /// </summary>
        public IEnumerable<IColumnDefinition> RowTemplate { get; set; }

        /// <summary>
        /// read-only view of the rows of this table.
        /// </summary>
        public IEnumerable<IList<object>> Rows { get {                
                // The table is its own row sequence; each row is an
                // UndoObservableCollection<object> seen through IList<object>.
                return this;             
            } }

        /// <summary>
        /// indicates whether the table is empty or not.
        /// </summary>
        public bool IsEmpty { get { return Count == 0; } }

        /// <summary>
        /// max rows count that is permitted for this table - exactly it says that this table can have maximal so much rows
        /// </summary>
        public int MaxRowsCount { get; set; }

        /// <summary>
        /// the same as MaxRowsCount but for columns - it sais, how many columns maximaly the table can have
        /// </summary>
        public int MaxColumnsCount { get; set; }

        #region commands
        /// <summary>
        /// Each command is created on first access and cached in the field below; its CanExecute
        /// delegate is one of the callbacks near the end of the class.
        /// </summary>
        public System.Windows.Input.ICommand AddRowCommand { get { return _addRowCommand ?? (_addRowCommand = new GalaSoft.MvvmLight.Command.RelayCommand(this.AddRowExecute, this.CanAddRowExecute)); } }
        private GalaSoft.MvvmLight.Command.RelayCommand _addRowCommand;

        public System.Windows.Input.ICommand AddRowAtCommand { get { return _addRowAtCommand ?? (_addRowAtCommand = new GalaSoft.MvvmLight.Command.RelayCommand<int>(this.AddRowAtExexute, this.CanAddRowAtExecute)); } }
        private GalaSoft.MvvmLight.Command.RelayCommand<int> _addRowAtCommand;

        public System.Windows.Input.ICommand RemoveRowAtCommand { get { return _removeRowAtCommand ?? (_removeRowAtCommand = new GalaSoft.MvvmLight.Command.RelayCommand<int>(this.RemoveRowAtExecute, this.CanRemoveRowAtExecute)); } }
        private GalaSoft.MvvmLight.Command.RelayCommand<int> _removeRowAtCommand;

        public System.Windows.Input.ICommand RemoveRowCommand { get { return _removeRowCommand ?? (_removeRowCommand = new GalaSoft.MvvmLight.Command.RelayCommand(this.RemoveRowExecute, this.CanRemoveRowExecute)); } }
        private GalaSoft.MvvmLight.Command.RelayCommand _removeRowCommand;

        public System.Windows.Input.ICommand AddColumnCommand { get { return _addColumnCommand ?? (_addColumnCommand = new GalaSoft.MvvmLight.Command.RelayCommand(this.AddColumnExecute, this.CanAddColumnExecute)); } }
        private GalaSoft.MvvmLight.Command.RelayCommand _addColumnCommand;

        public System.Windows.Input.ICommand RemoveColumnCommand { get { return _removeColumnCommand ?? (_removeColumnCommand = new GalaSoft.MvvmLight.Command.RelayCommand(this.RemoveColumnExecute, this.CanRemoveColumnExecute)); } }
        private GalaSoft.MvvmLight.Command.RelayCommand _removeColumnCommand;
        #endregion
        #endregion

        #region ctors
        public Table():base()
        {
            // Every change to the outer row list raises PropertyChanged for IsEmpty so bindings on
            // it refresh; edits to cells inside a row don't.
            CollectionChanged += OnCollectionChanged;
        }

        /// <summary>
        /// MaxColumnsCount defaults to 6; it is stored and handed on by Clone and UpdateTable.
        /// </summary>
        public Table(IEnumerable<IColumnDefinition> rowTemplate, int maxRowsCount, int maxColumnsCount = 6) : this()
        {
            RowTemplate = rowTemplate;
            MaxRowsCount = maxRowsCount;
            MaxColumnsCount = maxColumnsCount;
        }
        #endregion

        #region methods
        /// <summary>
        /// add one row at the end of this collection
        /// </summary>
        public void AddRow()
        {
            // Appends a row of cloned template defaults, then refreshes any attached grid.
            Add(GetNewRow());
            reloadGridView();
        }

        /// <summary>
        /// add one column at the end of this collection
        /// </summary>
        public void AddColumn()
        {
            // The header is "ID-X " plus the column count before the addition, so a 3-column table
            // gets "ID-X 3"; the default and each existing row's new cell are the string "0",
            // whatever type the other columns use.
            string newHeader = "ID-X " + RowTemplate.Count().ToString();
            RowTemplate = RowTemplate.Append(new ColumnDefinition() { DefaultValue = "0", Header = newHeader });
            // Because these cells and defaults are strings, GetData and GetPRFTableData return
            // null once such a column exists.
            foreach (var row in Rows)
                row.Add("0");
            reloadGridView();
        }

        /// <summary>
        /// delete last column
        /// </summary>
        public void RemoveColumn()
        {
            // Template and every row drop their last entry together, keeping row width equal to
            // the template's.
            RowTemplate = RowTemplate.TakeAllButLast();
            foreach (var row in Rows) row.RemoveAt(row.Count - 1);
            reloadGridView();
        }

        /// <summary>
        /// adds a row at given poisition
        /// </summary>
        /// <param name="idx">position, where new row will be inserted (starting with 0)</param>
        public void AddRowAt(int idx)
        {
            // The new row becomes row idx and the rows from idx on shift down by one.
            Insert(idx, GetNewRow());
            reloadGridView();
        }

        private void reloadGridView()
        {
            if (TableView != null)
            {
                // Re-applying the grid template is how the view picks up structural changes;
                // without an attached TableView only the data changes.
                TableView.OnApplyTemplate();
            }
        }

        /// <summary>
        /// removes last row 
        /// </summary>
        public void RemoveRow()
        {
            // Goes through RemoveRowAt, so the grid is rebound and refreshed too.
            RemoveRowAt(Count - 1);
        }

        /// <summary>
        /// removes row at given position
        /// </summary>
        /// <param name="idx">position, where the row is to be removed -  starting with 0</param>
        public void RemoveRowAt(int idx)
        {
            RemoveAt(idx);
            if (TableView != null)
            {
                // ItemsSource is set back to this table before the template is re-applied,
                // rebinding the grid to the current rows.
                TableView.ItemsSource = this;
                TableView.OnApplyTemplate();
            }
        }

        /// <summary>
        /// The rows with each cell as invariant text.
        /// </summary>
        public IEnumerable<IList<string>> RowsString
        {
            // Each cell becomes invariant-culture text, so 1.5 is "1.5" under every user locale;
            // the row lists are rebuilt on every enumeration.
            get { return Rows.Select(row => (IList<string>)row.Select(cell => System.Convert.ToString(cell, System.Globalization.CultureInfo.InvariantCulture)).ToList()); }
        }

        /// <summary>
        /// The dirty rows (see GetDirtyRows) with each cell as invariant text.
        /// </summary>
        public IEnumerable<IEnumerable<string>> GetDirtyRowsString()
        {
            return GetDirtyRows().Select(row => row.Select(cell => System.Convert.ToString(cell, System.Globalization.CultureInfo.InvariantCulture)));
        }

        /// <summary>
        /// retrieves collection of all rows that differs from default values, if this table is the main table (the one that is bind to Table - view).
        /// Currently this method cannot be used because of other underlying structure.
        /// </summary>
        public IEnumerable<IEnumerable<object>> GetDirtyRows()
        {
            // A row is dirty when any of its first columnsCount cells differs from that column's
            // DefaultValue under object.Equals, which also compares types: a boxed int 0 matches
            // an int default of 0 but a long 0 doesn't. Each dirty row is added once, and rows
            // must be at least as wide as the template.
            var columnsCount = RowTemplate.Count();
            var result = new List<IEnumerable<object>>();
            foreach (var row in this)
            {
                for (int i = 0; i < columnsCount; i++)
                    if (!Equals(row[i], RowTemplate.ElementAt(i).DefaultValue))
                    {
                        result.Add(row);
                        break;
                    }
            }
            return result;
        }

        /// <summary>
        /// retrieves the Rom data representation of Table
        /// </summary>
        /// <param name="requestedRowCount">total number of rows in rom byte area</param>
        /// <returns>byte array that represents current table by using of some predefined rules -> currently this rules are implemented under macros 'Table' in 'SMFCommandDoc'</returns>
        public byte[] GetData(int requestedRowCount)
        {
            // Row width in bytes is the sum of the template defaults' primitive sizes, e.g. int,
            // ushort and byte give 7; a single unsupported default, such as a string, makes the
            // result null.
            var rowSize = 0;
            foreach (var item in RowTemplate)
            {
                var size = GetSizeOfPrimitiveType(item.DefaultValue);
                if (size != 0)
                    rowSize += size;
                else
                    return null; //return null, when there exist a not primitiv value
            }
            // The buffer always holds requestedRowCount rows: with a 7-byte row and 10 requested
            // rows it is 70 bytes, rows the table lacks stay zero and cells past the end are
            // dropped.
            var tableSize = rowSize * requestedRowCount;
            byte[] resultData = new byte[tableSize];
            var cnt = 0;
            foreach (var rw in Rows)
            {
                foreach (var colValue in rw)
                {
                    // Cells are packed back to back in row order using each cell's own runtime
                    // type, so an int cell under a short column takes 4 bytes; unsupported cells
                    // are skipped without padding and later cells shift forward.
                    var data = GetDataOfPrimitiveType(colValue);
                    if (data != null && data.Length + cnt <= tableSize)
                    {
                        Buffer.BlockCopy(data, 0, resultData, cnt, data.Length);
                        cnt += data.Length;
                    }
                }
            }
            return resultData;
        }
        /// <summary>
        /// Packs the table like GetData, but only when a row is exactly 4 bytes wide (for example
        /// one int, uint or float column, or two shorts), and with every row slot pre-filled.
        /// </summary>
        public byte[] GetPRFTableData(int requestedRowCount)
        {
            var rowSize = 0;
            foreach (var item in RowTemplate)
            {
                var size = GetSizeOfPrimitiveType(item.DefaultValue);
                if (size != 0)
                    rowSize += size;
                else
                    return null; //return null, when there exist a not primitiv value
            }
            if (rowSize != 4)
                return null;
            var tableSize = rowSize * requestedRowCount;
            var resultData = new byte[tableSize];
            // Every 4-byte slot starts as the uint 0x7FFFFFFE, so rows the table doesn't supply
            // keep that value instead of zero.
            var noAxis = GetDataOfPrimitiveType((uint)0x7FFFFFFE);
            // tableSize / rowSize equals requestedRowCount, so 3 requested rows give 12 bytes
            // holding three copies.
            for (var i = 0; i < tableSize / rowSize; i++)
            {
                System.Buffer.BlockCopy(noAxis, 0, resultData, i * rowSize, noAxis.Length);
            }
            var cnt = 0;
            foreach (var rw in Rows)
            {
                foreach (var colValue in rw)
                {
                    var data = GetDataOfPrimitiveType(colValue);
                    if (data != null && data.Length + cnt <= tableSize)
                    {
                        System.Buffer.BlockCopy(data, 0, resultData, cnt, data.Length);
                        cnt += data.Length;
                    }
                }
            }
            return resultData;
        }

        /// <summary>
        /// gets the size in bytes of primitive type
        /// </summary>
        public static int GetSizeOfPrimitiveType(object variable)
        {
            // Sizes depend on the exact runtime type, so an enum, decimal or string yields 0,
            // which callers treat as unsupported; variable must not be null because GetType is
            // called on it.
            var type = variable.GetType();
            if (type == typeof(int))
                return 4;
            else if (type == typeof(uint))
                return 4;
            else if (type == typeof(short))
                return 2;
            else if (type == typeof(ushort))
                return 2;
            else if (type == typeof(byte))
                return 1;
            else if (type == typeof(sbyte))
                return 1;
            else if (type == typeof(long))
                return 8;
            else if (type == typeof(ulong))
                return 8;
            else if (type == typeof(char))
                return 2;
            else if (type == typeof(float))
                return 4;
            else if (type == typeof(double))
                return 8;
            else if (type == typeof(bool))
                return 1;
            return 0;
        }

        /// <summary>
        /// gets the byte area of primitive type
        /// </summary>
        public static byte[] GetDataOfPrimitiveType(object variable)
        {
            // Multi-byte values use BitConverter in the machine's byte order; byte and sbyte
            // become one-byte arrays, sbyte -1 turning into 0xFF, and bool becomes one byte of 0
            // or 1. Unsupported types give null.
            var type = variable.GetType();
            if (type == typeof(int))
                return BitConverter.GetBytes((int)variable);
            else if (type == typeof(uint))
                return BitConverter.GetBytes((uint)variable);
            else if (type == typeof(short))
                return BitConverter.GetBytes((short)variable);
            else if (type == typeof(ushort))
                return BitConverter.GetBytes((ushort)variable);
            else if (type == typeof(byte))
                return new byte[] { (byte)variable };
            else if (type == typeof(sbyte))
                return new byte[] { (byte)(sbyte)variable };
            else if (type == typeof(long))
                return BitConverter.GetBytes((long)variable);
            else if (type == typeof(ulong))
                return BitConverter.GetBytes((ulong)variable);
            else if (type == typeof(char))
                return BitConverter.GetBytes((char)variable);
            else if (type == typeof(float))
                return BitConverter.GetBytes((float)variable);
            else if (type == typeof(double))
                return BitConverter.GetBytes((double)variable);
            else if (type == typeof(bool))
                return BitConverter.GetBytes((bool)variable);
            return null;
        }

        /// <summary>
        /// value that represents cell at given position - first dimension is the inner array, the second one - the outer one.
        /// Then the cell value is retrieved as follows: a[i][j]
        /// </summary>
        /// <param name="i">array index of primitive value in the inner array</param>
        /// <param name="j">array index of current row</param>
        /// <param name="tableColumnCount"> number of columns in current table, typically what you have got form macro tables through IColumnCount</param>
        /// <returns>the value to given array indexes, or null if out of array was requested</returns>
        public object GetSMFCellData(int i, int j, int tableColumnCount)
        {
            // Reads the table as a flat row-major list holding one value per outer row: element j
            // * tableColumnCount + i, so with 3 columns, i = 1 and j = 2 read element 7. An
            // out-of-range column, an index past the end or an empty row give null.
            if (i < tableColumnCount)
            {
                var idx = j * tableColumnCount + i;
                if (idx < Count && this[idx].Count >= 1)
                    return this[idx][0];
            }
            return null;
        }

        /// <summary>
        /// Builds one cell per template column, in template order, from Utils.GetClonedValue of the
        /// column's default.
        /// </summary>
        private UndoObservableCollection<object> GetNewRow()
        {
            UndoObservableCollection<object> newRow = new UndoObservableCollection<object>();
            foreach (IColumnDefinition itm in RowTemplate)
            {
                newRow.Add(Utils.GetClonedValue(itm.DefaultValue));
            }
            return newRow;
        }

        #region callbacks
        #region commands
        /// <summary>
        /// Adding is enabled while Count is below MaxRowsCount; a table made with the parameterless
        /// constructor keeps MaxRowsCount at 0, so its add commands stay disabled.
        /// </summary>
        private bool CanAddRowExecute() { return Count < MaxRowsCount; }
        private void AddRowExecute() { AddRow(); }

        private bool CanAddRowAtExecute(int idx) { return CanAddRowExecute(); }
        private void AddRowAtExexute(int idx) { AddRowAt(idx); }

        private bool CanRemoveRowExecute() { return Count > 0; }
        private void RemoveRowExecute() { RemoveRow(); }

        private bool CanRemoveRowAtExecute(int idx) { return CanRemoveRowExecute(); }
        /// <summary>
        /// Calls RemoveAt directly, so unlike RemoveRowAt the grid isn't rebound or refreshed.
        /// </summary>
        private void RemoveRowAtExecute(int idx) { RemoveAt(idx); }

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            OnPropertyChanged(new PropertyChangedEventArgs("IsEmpty"));
        }

        private bool CanAddColumnExecute() { return true; }
        private void AddColumnExecute() { AddColumn(); }

        /// <summary>
        /// Column removal is enabled while RowTemplate still has at least one column.
        /// </summary>
        private bool CanRemoveColumnExecute() { return RowTemplate.Count() > 0; }
        private void RemoveColumnExecute() { RemoveColumn(); }
        #endregion
        #endregion
        #endregion

        #region cloneable
        /// <summary>
        /// Clone implementation
        /// </summary>
        /// <returns>new instance of Table that is deep copied from original</returns>
        public ICloneableObj Clone(CloneMgr mgr)
        {
            // The copy shares the same RowTemplate instance and carries both limits, but not
            // ColCount, RowCount or TableView; it is registered in mgr before the rows are copied.
            Table clone = new Table(RowTemplate, MaxRowsCount, MaxColumnsCount);
            mgr.AddMap(this, clone);
            foreach (var row in this)
            {
                UndoObservableCollection<object> newRow = new UndoObservableCollection<object>();
                foreach (object cellVal in row)
                {
                    // Each row is a new collection and each cell goes through
                    // Utils.GetClonedValue, so adding or removing cells on the copy leaves the
                    // original rows as they were.
                    newRow.Add(Utils.GetClonedValue(cellVal));
                }
                clone.Add(newRow);
            }
            return clone;
        }
        #endregion

        /// <summary>
        /// Regroups a table holding one value per outer row into RowCount rows of ColCount cells
        /// and returns the regrouped copy, which also becomes the grid's ItemsSource.
        /// </summary>
        public ITable UpdateTable()
        {
            // An empty table or a RowCount of 0 returns this table unchanged, so callers must
            // always use the returned table.
            if (Rows.Count() == 0 || RowCount == 0)
                return this;
            Table clone = new Table(RowTemplate, MaxRowsCount, MaxColumnsCount);
            clone.ColCount = ColCount;
            clone.RowCount = RowCount;
            clone.TableView = TableView;
            for (var i = 0; i < RowCount; i++)
            {
                UndoObservableCollection<object> newRow = new UndoObservableCollection<object>();
                for (var j = 0; j < ColCount; j++)
                {
                    // Values are taken column by column: new cell (i, j) is the first cell of old
                    // row i + j * RowCount, so RowCount 2 and ColCount 3 turn old rows 0 to 5 into
                    // [[0, 2, 4], [1, 3, 5]]. The table needs at least RowCount * ColCount rows,
                    // or ElementAt throws.
                    newRow.Add(Rows.ElementAt(i + j * RowCount)[0]);
                }
                clone.Add(newRow);
            }
            if (TableView != null)
                TableView.ItemsSource = clone;
            clone.UpdateRowTemplate();
            return clone;
        }
        /// <summary>
        /// Appends "ID-X n" columns with the string default "0" until the template has as many
        /// entries as the first row has cells: 2 template columns and 4 cells add "ID-X 2" and
        /// "ID-X 3". A template already as wide or wider, or an empty table, is left alone.
        /// </summary>
        public void UpdateRowTemplate()
        {
            if (Rows.Count() == 0)
                return;
            var columnCount = RowTemplate.Count();
            for (; columnCount < Rows.ElementAt(0).Count(); columnCount = RowTemplate.Count())
            {
                var header = "ID-X " + columnCount.ToString();
                RowTemplate = RowTemplate.Append(new ColumnDefinition() { DefaultValue = "0", Header = header });
            }
        }

        void System.Collections.IList.Clear()
        {
            this.Clear();
        }
    }

    class ColumnDefinition : IColumnDefinition, ICloneable
    {
        /// <summary>
        /// The stored key is passed through LocalizationMgr.GetString on every read; the setter
        /// keeps the raw key.
        /// </summary>
        public string Header
        {
            get { return LocalizationMgr.GetString(_header,true); }
            set { _header = value; }
        }
        private string _header;

        public object DefaultValue { get; set; }

        /// <summary>
        /// Shallow copy: a reference-type DefaultValue is shared with the original.
        /// </summary>
        public object Clone()
        {
            return this.MemberwiseClone();
        }
    }

    /// <summary>
    /// helper class for focusing a control
    /// </summary>
    class FocusExtension
    {
        #region properties
        public static bool GetIsFocused(DependencyObject obj)
        {
            // A null object reads as false instead of throwing; a null object is likewise ignored
            // by the setter.
            if (obj == null) return false; else return (bool)obj.GetValue(IsFocusedProperty);
        }

        public static void SetIsFocused(DependencyObject obj, bool value)
        {
            if (obj == null) return; obj.SetValue(IsFocusedProperty, value);
        }

        /// <summary>
        /// Registered with default false and a change callback, so focus is only requested when the
        /// value actually changes to true.
        /// </summary>
        public static readonly DependencyProperty IsFocusedProperty =
                DependencyProperty.RegisterAttached("IsFocused", typeof(bool), typeof(FocusExtension),
                new UIPropertyMetadata(false, OnIsFocusedPropertyChanged));
        #endregion

        #region callbacks
        private static void OnIsFocusedPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // d must be a UIElement or the cast throws; true makes it focusable before focusing
            // it, since Focus has no effect on a non-focusable element, and false takes
            // focusability away.
            var uie = (UIElement)d;
            if ((bool)e.NewValue)
            {
                uie.Focusable = true; uie.Focus();
            }
            else
            {
                uie.Focusable = false;
            }
        }
        #endregion
    }

    internal static class MathUtils
    {
        private static readonly double Square = 60;

        public static double RoundToSquareSize(double value)
        {
            // Midpoints round away from zero: 30 is half a square and becomes 60, -30 becomes -60,
            // 29 becomes 0.
            return Math.Round(value / Square, MidpointRounding.AwayFromZero) * Square;
        }
      

        public static Vector RoundToSquareSize(Vector value)
        {
            double x = RoundToSquareSize(value.X);
            double y = RoundToSquareSize(value.Y);

            return new Vector(x, y);
        }

        public static int RoundToInt(double d)
        {
            // 2.5 becomes 3 and -2.5 becomes -3, where Math.Round's default would give 2 and -2.
            return (int)Math.Round(d, MidpointRounding.AwayFromZero);
        }

        public static double RoundToDecimals(double d, int decimalsPlaces)
        {
            return Math.Round(d, decimalsPlaces, MidpointRounding.AwayFromZero);
        }

        public static double FloorToSquareSize(double value)
        {
            // Rounds toward negative infinity: 119 gives 60 and -1 gives -60.
            return Math.Floor(value / Square) * Square;
        }

        public static double CeilingToSquareSize(double value)
        {
            // Rounds toward positive infinity: 61 gives 120, while 60 stays 60.
            return Math.Ceiling(value / Square) * Square;
        }

        public static double GetDifToSquareSize(double value)
        {
            // Signed distance to the nearest grid line: 50 gives 10 and 20 gives -20.
            return RoundToSquareSize(value) - value;
        }

        public static double MaxOrDefault<TSource>(this IEnumerable<TSource> source, Func<TSource, Double> selector)
        {
            return source.Select(selector).MaxOrDefault();
        }

        public static double MaxOrDefault(this IEnumerable<double> source)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }

            // Empty input returns 0; a first NaN is replaced by the next value, and later NaNs are
            // ignored because NaN comparisons are false, so [NaN, 4, 2] gives 4.
            Double value = 0;
            bool set = false;

            foreach (var v in source)
            {
                if (set)
                {
                    if (v > value || double.IsNaN(value))
                        value = v;
                }
                else
                {
                    value = v;
                    set = true;
                }
            }
            return value;
        }

        public static bool IsAlignedWith(this Point p1, Point p2)
        {
            //возвращает true если точки находятся на одном уровне по оси x или по оси y
            return (p1.X == p2.X) || (p1.Y == p2.Y);
        }

        /// <summary>
        /// Extension form: decimal first, then hex after a 0x or 0X prefix, so "0x1F" gives 31 and
        /// "0xFFFFFFFF" gives -1 in two's complement; s must not be null, and "0x" alone fails.
        /// </summary>
        public static bool TryParseIntegerOrHexNumber(this string s, out int result)
        {
            if (Int32.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out result))
                return true;
            else if (s.IndexOf("0x") == 0 || s.IndexOf("0X") == 0)
            {
                if (s.Length > 2 && Int32.TryParse(s.Substring(2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out result))
                    return true;
            }
            return false;
        }
        public static bool TryParseUIntegerOrHexNumber(string s, out uint result)
        {
            if (UInt32.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out result))
                return true;
            else if (s.IndexOf("0x") == 0 || s.IndexOf("0X") == 0)
            {
                if (s.Length > 2 && UInt32.TryParse(s.Substring(2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out result))
                    return true;
            }
            return false;
        }
        /// <summary>
        /// A uint overload under the int method's name; it parses exactly like
        /// TryParseUIntegerOrHexNumber, so "0xFFFFFFFF" gives 4294967295.
        /// </summary>
        public static bool TryParseIntegerOrHexNumber(string s, out uint result)
        {
            if (UInt32.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out result))
                return true;
            else if (s.IndexOf("0x") == 0 || s.IndexOf("0X") == 0)
            {
                if (s.Length > 2 && UInt32.TryParse(s.Substring(2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out result))
                    return true;
            }
            return false;
        }
        /// <summary>
        /// ushort variant: values above 65535, such as "0x10000" or "70000", fail.
        /// </summary>
        public static bool TryParseIntegerOrHexNumberUshort(string s, out ushort result)
        {
            if (UInt16.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out result))
                return true;
            else if (s.IndexOf("0x") == 0 || s.IndexOf("0X") == 0)
            {
                if (s.Length > 2 && UInt16.TryParse(s.Substring(2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out result))
                    return true;
            }
            return false;
        }
    }

}
