// Stand-in for the report library LibSMXReport.dll (the report part): it gathers the settings,
// binaries, parameter descriptions and exported parameters it is given and writes them as a plain
// report, a PDF or an Excel workbook, into OutStream. The maker's report templates are not part of
// the sources; the template and XML paths are kept and named in the report.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using AlneZo;

namespace LibSMXReport
{
    public partial class ReportGenerator
    {
        public enum ReportType { STANDARD, Validation, Signed, VOID, PDF, pdf, Excel, excel, XLSX, Word }

        private readonly List<KeyValuePair<string, object>> _settings = new List<KeyValuePair<string, object>>();
        private readonly List<byte[]> _binaries = new List<byte[]>();
        private byte[] _binary;
        private string _template = "", _xml = "", _cfgType = "";
        private XmlDocument _paramDesc;
        private XmlDocument _paramExport;
        private uint _maxParams = 1000;
        private uint[] _paramTable;
        private ReportType _reportType = ReportType.STANDARD;

        public ReportGenerator() { }

        /// <summary>A generator over a configuration buffer (its binary).</summary>
        public ReportGenerator(byte[] configuration) { _binary = configuration; }

        /// <summary>Name and version of the report library.</summary>
        public string GetVersionString()
        {
            return "LibSMXReport stand-in " + typeof(ReportGenerator).Assembly.GetName().Version;
        }

        /// <summary>The finished report, read from its start.</summary>
        public Stream OutStream { get; private set; }

        /// <summary>How far the running report is, 0..100.</summary>
        public int ProgressPercentage { get; private set; }

        public void AddSetting(string name, object value) { _settings.Add(new KeyValuePair<string, object>(name, value)); }
        public void AddBinary(byte[] data) { if (data != null) _binaries.Add(data); }
        public void SetBinary(byte[] data) { _binary = data; }
        public void SetTemplate(string path) { _template = path ?? ""; }
        public void SetXML(string path) { _xml = path ?? ""; }
        public void SetCfgType(string cfgType) { _cfgType = cfgType ?? ""; }
        public void SetReportType(ReportType type) { _reportType = type; }
        public ReportType GetReportType() { return _reportType; }
        public void SetParamTable(uint[] table) { _paramTable = table; }
        public uint[] GetParamTable() { return _paramTable; }

        /// <summary>The device description (parameters with their offsets); at most maxParams offset entries.</summary>
        public void SetParamDesc(byte[] xml, uint maxParams)
        {
            _paramDesc = LoadXml(xml);
            _maxParams = maxParams;
        }

        /// <summary>The exported parameters (the project's PE XML).</summary>
        public void LoadParamExport(byte[] xml)
        {
            _paramExport = LoadXml(xml);
        }

        private static XmlDocument LoadXml(byte[] xml)
        {
            XmlDocument doc = new XmlDocument { XmlResolver = null };
            if (xml != null && xml.Length > 0)
                doc.Load(new MemoryStream(xml));
            return doc;
        }

        /// <summary>
        /// Builds the offset table of the configuration bytes that differ between the original and
        /// the current configuration (after the 500-byte header): the byte offset in the low
        /// 16 bits, the changed bits in the high 16 bits. Returns the number of entries.
        /// </summary>
        public int LoadParamModified(byte[] original, byte[] current)
        {
            List<uint> table = new List<uint>();
            if (original != null && current != null)
            {
                int len = Math.Min(original.Length, current.Length);
                for (int i = 500; i < len && table.Count < _maxParams; i++)
                    if (original[i] != current[i])
                        table.Add((uint)((original[i] ^ current[i]) << 16 | ((i - 500) & 0xFFFF)));
            }
            _paramTable = table.ToArray();
            return _paramTable.Length;
        }

        /// <summary>Writes the report; 1 = written.</summary>
        public int RunStandalone(SharedEnums.ReportFileType? fileType)
        {
            try
            {
                ProgressPercentage = 0;
                if (fileType == SharedEnums.ReportFileType.Excel || _reportType == ReportType.Excel || _reportType == ReportType.excel || _reportType == ReportType.XLSX)
                {
                    // The workbook is XLSX, as the save dialog knows it; a request spelled "excel" keeps its spelling.
                    if (_reportType != ReportType.excel) _reportType = ReportType.XLSX;
                    OutStream = ReportWriter.Xlsx(ReportLines());
                }
                else
                {
                    if (_reportType != ReportType.pdf) _reportType = ReportType.PDF;
                    OutStream = ReportWriter.Pdf(ReportLines());
                }
                ProgressPercentage = 100;
                return 1;
            }
            catch (Exception)
            {
                OutStream = null;
                return 0;
            }
        }

        /// <summary>Joins the validation, export and PMT reports (each written by this library) into one PDF; 1 = written.</summary>
        public int GenerateCompleteReport(byte[] validationReport, byte[] exportReport, byte[] pmtReport, int vendorId)
        {
            List<string> lines = new List<string> { "Complete Report", "Vendor: " + vendorId.ToString("00"), "" };
            foreach (byte[] part in new[] { validationReport, exportReport, pmtReport })
            {
                if (part == null || part.Length == 0) continue;
                lines.AddRange(ReportWriter.PdfText(part));
                lines.Add("");
            }
            _reportType = ReportType.pdf;
            OutStream = ReportWriter.Pdf(lines);
            return 1;
        }

        private List<string> ReportLines()
        {
            List<string> lines = new List<string>();
            lines.Add(_reportType + " Report " + _cfgType);
            lines.Add("Template: " + Path.GetFileName(_template) + "  Definition: " + Path.GetFileName(_xml));
            lines.Add("");
            foreach (KeyValuePair<string, object> s in _settings)
                lines.Add(s.Key + ": " + Convert.ToString(s.Value, CultureInfo.InvariantCulture));
            ProgressPercentage = 30;
            lines.Add("");
            foreach (byte[] b in _binaries.Count > 0 ? _binaries : (_binary != null ? new List<byte[]> { _binary } : new List<byte[]>()))
                lines.Add(string.Format("Data block: {0} bytes, CRC32 0x{1:X8}", b.Length, Crc32(b)));
            byte[] configuration = _binaries.Count > 0 ? _binaries[0] : _binary;
            if (configuration != null && _paramDesc != null && _paramDesc.DocumentElement != null)
            {
                lines.Add("");
                lines.Add("Parameters:");
                lines.AddRange(ParameterLines(_paramDesc.DocumentElement, configuration));
            }
            if (_paramExport != null && _paramExport.DocumentElement != null)
            {
                lines.Add("");
                lines.Add("Exported parameters:");
                foreach (XmlNode n in _paramExport.DocumentElement.SelectNodes("//*[not(*)]"))
                    if (n.InnerText.Trim().Length > 0)
                        lines.Add("  " + n.Name + " = " + n.InnerText.Trim());
            }
            ProgressPercentage = 60;
            if (_paramTable != null)
            {
                lines.Add("");
                lines.Add("Modified values: " + _paramTable.Length);
                foreach (uint e in _paramTable)
                    lines.Add(string.Format("  offset {0}, bits 0x{1:X2}", e & 0xFFFF, e >> 16));
            }
            return lines;
        }

        /// <summary>
        /// The values of the configuration as the device description places them: each category
        /// with an Axis attribute lists functions (or, for the timers, parameters) with their
        /// ByteOffs, BitOffs and BitLength in the configuration payload (the binary handed to the
        /// report, without its 500-byte header); the category of the same name without Axis gives
        /// each parameter's Typ, text and unit.
        /// </summary>
        private static List<string> ParameterLines(XmlElement root, byte[] configuration)
        {
            List<string> lines = new List<string>();
            foreach (XmlNode fields in root.ChildNodes)
            {
                if (fields.Attributes == null || fields.Attributes["Axis"] == null) continue;
                XmlNode category = null;
                foreach (XmlNode c in root.ChildNodes)
                    if (c.Name == fields.Name && c.Attributes != null && c.Attributes["Axis"] == null) category = c;
                if (category == null) continue;
                foreach (XmlNode item in fields.ChildNodes)
                {
                    XmlNode def = category[item.Name];
                    if (def == null) continue;
                    if (def["Typ"] != null)
                        AddValue(lines, fields.Name + "/" + item.Name, def, item, configuration);
                    else
                        foreach (XmlNode p in item.ChildNodes)
                            if (def[p.Name] != null && def[p.Name]["Typ"] != null)
                            {
                                string id = item.Attributes != null && item.Attributes["Id"] != null ? "(Id=" + item.Attributes["Id"].Value + ")" : "";
                                AddValue(lines, item.Name + id + "/" + p.Name, def[p.Name], p, configuration);
                            }
                }
            }
            return lines;
        }

        private static void AddValue(List<string> lines, string path, XmlNode def, XmlNode field, byte[] configuration)
        {
            int offs, bitOffs = 0, bitLength = 0, typ;
            if (field["ByteOffs"] == null || !int.TryParse(field["ByteOffs"].InnerText, out offs) || !int.TryParse(def["Typ"].InnerText, out typ)) return;
            if (field["BitOffs"] != null) int.TryParse(field["BitOffs"].InnerText, out bitOffs);
            if (field["BitLength"] != null) int.TryParse(field["BitLength"].InnerText, out bitLength);
            int at = offs;
            int size = typ == 4 ? 4 : (typ == 1 || typ == 7) ? 2 : 1;
            if (at + size > configuration.Length) return;
            long raw = size == 4 ? BitConverter.ToInt32(configuration, at) : size == 2 ? (typ == 1 ? BitConverter.ToInt16(configuration, at) : BitConverter.ToUInt16(configuration, at)) : configuration[at];
            if (bitLength > 0) raw = (raw >> bitOffs) & ((1L << bitLength) - 1);
            string unit = def["Unit"] != null ? " " + def["Unit"].InnerText : "";
            lines.Add("  " + path + " = " + raw.ToString(CultureInfo.InvariantCulture) + unit);
        }

        internal static uint Crc32(byte[] data)
        {
            uint crc = 0xFFFFFFFF;
            foreach (byte b in data)
            {
                crc ^= (uint)b << 24;
                for (int k = 0; k < 8; k++)
                    crc = (crc & 0x80000000) != 0 ? (crc << 1) ^ 0x04C11DB7 : crc << 1;
            }
            return crc;
        }

        /// <summary>
        /// Evaluates a formula of an export template for a value. The formula is the node's first
        /// element: Value (the value itself), Const (its number), or Add/Sub/Mul/Div over its
        /// child elements in order. A node without elements is a number.
        /// </summary>
        public double evaluateDoubleValueByTemplate(string value, XmlNode formula)
        {
            double v = double.Parse(value, CultureInfo.CurrentCulture);
            XmlNode first = FirstElement(formula);
            return first == null ? ParseNumber(formula.InnerText, v) : Evaluate(first, v);
        }

        /// <summary>
        /// The text a template node gives for a value: the text of its child element whose
        /// "Value" attribute equals the value, or else the value itself.
        /// </summary>
        public string evaluateStringValueByTemplate(string value, XmlNode template)
        {
            foreach (XmlNode n in template.SelectNodes(".//*[@Value]"))
                if (n.Attributes["Value"].Value == value)
                    return n.InnerText;
            return value;
        }

        private static XmlNode FirstElement(XmlNode node)
        {
            foreach (XmlNode c in node.ChildNodes)
                if (c.NodeType == XmlNodeType.Element) return c;
            return null;
        }

        private static double ParseNumber(string text, double fallback)
        {
            double d;
            return double.TryParse(text.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? d : fallback;
        }

        private static double Evaluate(XmlNode node, double value)
        {
            switch (node.Name.ToLowerInvariant())
            {
                case "value": return node.InnerText.Trim().Length == 0 ? value : ParseNumber(node.InnerText, value);
                case "const": return ParseNumber(node.InnerText, 0);
            }
            double? acc = null;
            foreach (XmlNode c in node.ChildNodes)
            {
                if (c.NodeType != XmlNodeType.Element) continue;
                double x = Evaluate(c, value);
                if (acc == null) { acc = x; continue; }
                switch (node.Name.ToLowerInvariant())
                {
                    case "add": acc += x; break;
                    case "sub": acc -= x; break;
                    case "mul": acc *= x; break;
                    case "div": acc /= x; break;
                }
            }
            return acc ?? value;
        }
    }

    /// <summary>Writes report lines as a one-font PDF or a one-sheet Excel workbook.</summary>
    internal static class ReportWriter
    {
        private const int LinesPerPage = 60;

        internal static Stream Pdf(List<string> lines)
        {
            List<string> objects = new List<string>();
            int pages = Math.Max(1, (lines.Count + LinesPerPage - 1) / LinesPerPage);
            // 1 catalog, 2 pages, 3 font, then page and content objects in pairs
            StringBuilder kids = new StringBuilder();
            for (int p = 0; p < pages; p++) kids.Append(4 + 2 * p).Append(" 0 R ");
            objects.Add("<< /Type /Catalog /Pages 2 0 R >>");
            objects.Add("<< /Type /Pages /Kids [" + kids + "] /Count " + pages + " >>");
            objects.Add("<< /Type /Font /Subtype /Type1 /BaseFont /Courier >>");
            for (int p = 0; p < pages; p++)
            {
                StringBuilder content = new StringBuilder("BT /F1 9 Tf 40 800 Td 12 TL\n");
                for (int i = p * LinesPerPage; i < Math.Min(lines.Count, (p + 1) * LinesPerPage); i++)
                    content.Append("(").Append(Escape(lines[i])).Append(") Tj T*\n");
                content.Append("ET");
                objects.Add("<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Resources << /Font << /F1 3 0 R >> >> /Contents " + (5 + 2 * p) + " 0 R >>");
                objects.Add("<< /Length " + Encoding.ASCII.GetByteCount(content.ToString()) + " >>\nstream\n" + content + "\nendstream");
            }
            MemoryStream ms = new MemoryStream();
            StringBuilder pdf = new StringBuilder("%PDF-1.4\n");
            List<int> offsets = new List<int>();
            for (int i = 0; i < objects.Count; i++)
            {
                offsets.Add(pdf.Length);
                pdf.Append(i + 1).Append(" 0 obj\n").Append(objects[i]).Append("\nendobj\n");
            }
            int xref = pdf.Length;
            pdf.Append("xref\n0 ").Append(objects.Count + 1).Append("\n0000000000 65535 f \n");
            foreach (int o in offsets) pdf.Append(o.ToString("0000000000")).Append(" 00000 n \n");
            pdf.Append("trailer\n<< /Size ").Append(objects.Count + 1).Append(" /Root 1 0 R >>\nstartxref\n").Append(xref).Append("\n%%EOF\n");
            byte[] bytes = Encoding.ASCII.GetBytes(pdf.ToString());
            ms.Write(bytes, 0, bytes.Length);
            ms.Position = 0;
            return ms;
        }

        /// <summary>The text lines of a PDF written by Pdf.</summary>
        internal static List<string> PdfText(byte[] pdf)
        {
            List<string> lines = new List<string>();
            foreach (Match m in Regex.Matches(Encoding.ASCII.GetString(pdf), @"\(((?:\\.|[^\\)])*)\) Tj"))
                lines.Add(Regex.Replace(m.Groups[1].Value, @"\\(.)", "$1"));
            return lines;
        }

        private static string Escape(string s)
        {
            StringBuilder sb = new StringBuilder();
            foreach (char c in s)
            {
                if (c == '(' || c == ')' || c == '\\') sb.Append('\\');
                sb.Append(c < 32 || c > 126 ? '?' : c);
            }
            return sb.ToString();
        }

        internal static Stream Xlsx(List<string> lines)
        {
            StringBuilder rows = new StringBuilder();
            for (int i = 0; i < lines.Count; i++)
                rows.Append("<row r=\"").Append(i + 1).Append("\"><c r=\"A").Append(i + 1).Append("\" t=\"inlineStr\"><is><t xml:space=\"preserve\">")
                    .Append(System.Security.SecurityElement.Escape(lines[i])).Append("</t></is></c></row>");
            MemoryStream ms = new MemoryStream();
            using (Ionic.Zip.ZipFile zip = new Ionic.Zip.ZipFile())
            {
                zip.AddEntry("[Content_Types].xml", "<?xml version=\"1.0\" encoding=\"UTF-8\"?><Types xmlns=\"http://schemas.openxmlformats.org/package/2006/content-types\"><Default Extension=\"rels\" ContentType=\"application/vnd.openxmlformats-package.relationships+xml\"/><Default Extension=\"xml\" ContentType=\"application/xml\"/><Override PartName=\"/xl/workbook.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.spreadsheetml.sheet.main+xml\"/><Override PartName=\"/xl/worksheets/sheet1.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.spreadsheetml.worksheet+xml\"/></Types>");
                zip.AddEntry("_rels/.rels", "<?xml version=\"1.0\" encoding=\"UTF-8\"?><Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\"><Relationship Id=\"rId1\" Type=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships/officeDocument\" Target=\"xl/workbook.xml\"/></Relationships>");
                zip.AddEntry("xl/workbook.xml", "<?xml version=\"1.0\" encoding=\"UTF-8\"?><workbook xmlns=\"http://schemas.openxmlformats.org/spreadsheetml/2006/main\" xmlns:r=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships\"><sheets><sheet name=\"Report\" sheetId=\"1\" r:id=\"rId1\"/></sheets></workbook>");
                zip.AddEntry("xl/_rels/workbook.xml.rels", "<?xml version=\"1.0\" encoding=\"UTF-8\"?><Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\"><Relationship Id=\"rId1\" Type=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships/worksheet\" Target=\"worksheets/sheet1.xml\"/></Relationships>");
                zip.AddEntry("xl/worksheets/sheet1.xml", "<?xml version=\"1.0\" encoding=\"UTF-8\"?><worksheet xmlns=\"http://schemas.openxmlformats.org/spreadsheetml/2006/main\"><sheetData>" + rows + "</sheetData></worksheet>");
                zip.Save(ms);
            }
            ms.Position = 0;
            return ms;
        }
    }
}
