/*
 * Reads XML files from disk in two ways: LoadXml parses a whole file and returns its root element
 * only when the root has the expected name, and LoadXMLPartFromTo copies a range of lines out of a
 * file as raw text. LoadXml opens files through GetStream, which logs problems and returns null
 * instead of throwing. Every LoadXml failure after the path check is logged and reported as a null
 * return.
 */
namespace LORRITORMergeTool {
    using System;
    using System.IO;
    using System.Security.Cryptography;
    using System.Xml.Linq;

    class XMLExtension {

        /// <summary>
        /// Returns the root element, or null after logging when the file is missing, unreadable or
        /// unparsable, has no root, or has a root whose local name differs from rootName;
        /// namespaces are ignored in that comparison.
        /// </summary>
        public static XElement LoadXml(string rootPath, string rootName = "Root") {
            if (string.IsNullOrEmpty(rootPath)) {
                throw new ArgumentNullException(rootPath);
            }
            XDocument xdocument = new XDocument();
            Stream stream = null;
            bool strmSet = false;
            try {
                if (!string.IsNullOrEmpty(rootPath) && File.Exists(rootPath)) {
                    stream = GetStream(rootPath);
                }
                if (stream != null) {
                    // SetLineInfo keeps line and column positions on the parsed nodes.
                    xdocument = XDocument.Load(stream, LoadOptions.SetLineInfo);
                    strmSet = true;
                }
            } catch (Exception ex) {
                Logger.Error(ex.Message);
                return null;
            } finally {
                // Load has already read the whole document into memory, so the stream is closed
                // here on every path, including after an exception.
                if (stream != null) {
                    stream.Dispose();
                }
            }
            // strmSet becomes true only after a successful parse, so a missing file ends up here.
            if (!strmSet) {
                Logger.Error("Stream was null");
                return null;
            }
            XElement root = xdocument.Root;
            if (root == null) {
                Logger.Error("Root is missing");
                return null;
            }
            if (!root.Name.LocalName.Equals(rootName)) {
                Logger.Error("Root is not expected");
                return null;
            }
            return root;
        }

        /// <summary>
        /// Returns the text from the first line whose trimmed form equals from up to the first
        /// later line whose trimmed form equals to, with both lines included. A null from starts at
        /// the file's first line, and a null to reads to the end of the file.
        /// </summary>
        internal static string LoadXMLPartFromTo(string from, string to, string fullPath) {
			//Read the file for this LORRITOR
            StreamReader sr = new StreamReader(fullPath);
            string xml = "";

			//Search for the start of the element (to avoid the headers)
            if(from != null) {
                string line = sr.ReadLine();
                while(!sr.EndOfStream && !line.Trim().Equals(from)) {
                    line = sr.ReadLine();
                }
                xml = xml + line + "\n";
            }

            // The line after from is added without being compared to to. For example, lines a,
            // <X>, b, </X>, c with from <X> and to </X> give <X>, b, </X>.
            xml = xml + sr.ReadLine() + "\n";
            string s = sr.ReadLine();
            if(to != null) {
                while (!sr.EndOfStream) {
                    if (s.Trim().Equals(to)) {
                        break;
                    } else {
                        xml = xml + s + "\n";
                        s = sr.ReadLine();
                    }
                }
            } else {
                while (!sr.EndOfStream) {
                    xml = xml + s + "\n";
                    s = sr.ReadLine();
                }
            }
            // s holds the line that ended the loop, either the to line or the last line of the
            // file, and it is added without a trailing newline.
            xml = xml + s;
            sr.Dispose();

            return xml;
        }

        /// <summary>
        /// Opens the file for reading, or logs and returns null when it is missing or cannot be
        /// opened; the caller must dispose the returned stream.
        /// </summary>
        private static Stream GetStream(string rootPath) {
            string text = rootPath;
            if (!File.Exists(text)) {
                Logger.Error(string.Concat(new string[] {
                    "File '",
                    text,
                    "' does not exist!"
                }));
                return null;
            }
            try {
                FileInfo fileInfo = new FileInfo(text);
                return fileInfo.OpenRead();
            } catch (Exception ex) {
                Logger.Error(string.Concat(new string[] {
                    "Problem during opening file (",
                    text,
                    "): ",
                    ex.Message
                }));
            }
            return null;
        }
    }
}
