/*
 * Opens a zipped PMT package into memory and temporary folders, and writes it back. Load reads
 * named entries into byte arrays, XML elements, deserialized metadata, image assets and text-only
 * resource dictionaries. It also extracts the Views, Report and Report/Outputs folders to fixed
 * directories under the system temp path and percent-decodes the extracted names. Save reopens the
 * archive at FilePath, replaces the metadata entry with the current MetaDataView and the report
 * outputs with the contents of their temp folder, then writes the archive to the given path. Load
 * must therefore run before Save, and every instance uses the same temp folders.
 */
namespace SafePmt.Application.Core.Pmt
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Linq;
	using System.Text;
	using System.Windows;
	using System.Windows.Markup;
	using System.Xml;
	using System.Xml.Linq;
	using System.Xml.Serialization;
	using Ionic.Zip;
	using SafePmt.Model;
	using SafePmt.Model.Helpers;
	using SafePmt.Model.Interfaces;

	internal class PmtFile
	{
		#region Constructors

		/// <summary>
		/// Instances come only from Load, so each PmtFile has its FilePath and extracted folder
		/// paths set.
		/// </summary>
		private PmtFile()
		{ }

		#endregion

		#region Public methods

		/// <summary>
		/// Returns null for a null or empty path. An entry missing from the archive leaves its
		/// property null, except the metadata, which becomes an empty PmtData. A resource that
		/// fails the text-dictionary check throws out of this method.
		/// </summary>
		public static PmtFile Load(string path)
		{
			if (string.IsNullOrEmpty(path)) return null;

			var retval = new PmtFile();

			// Entry names are read as UTF-8, and the lookups below compare them exactly and
			// case-sensitively.
			using (var zip = ZipFile.Read(path, new ReadOptions()
			{
				Encoding = Encoding.UTF8
			}))
			{
				retval.ContentTypes = GetXElementContent(zip, "[Content_Types].xml");
				retval.Configuration = GetByteContent(zip, "Configuration.toc");
				retval.CrcTable = GetByteContent(zip, "CRCTable.bin");
				retval.ExportTreeView = GetXElementContent(zip, "ExportTreeView.xml");
				retval.MetaDataView = GetMetaData(GetXElementContent(zip, "PMTMetaDataView.xml"));
				retval.StructureDefinition = GetByteContent(zip, "StructureDefinition.xml");
				retval.Assets = GetAssets(zip, "Image/");
				retval.DispatchFile = GetByteContent(zip, "Library/Dispatch.xml");
				retval.Resources = GetXamlContent(zip, "Resources");

				retval.FilePath = path;
				// Report/ is matched by substring, so this extraction also includes the
				// Report/Outputs entries that the next lines extract again into their own folder.
				retval.ViewsDirectoryPath = SaveDirectory(zip, "Views/", "11B62D1FE49B4826A73BECE3A787C60B");
				retval.ReportDirectoryPath = SaveDirectory(zip, "Report/", "11B62D1FE49B4826A73BECE3A787C60C");
				retval.ReportOutputsDirectoryPath = SaveDirectory(zip, "Report/Outputs/", Const.TempReportOutputsDirectoryName);
			}

			return retval;
		}

		public void Save()
		{
			Save(this.FilePath);
		}

		/// <summary>
		/// Reads the archive from FilePath, not from path, so Save as copies the package last
		/// written to disk plus the current metadata and report outputs to the new location.
		/// Afterwards FilePath points at the new file.
		/// </summary>
		public void Save(string path)
        {
            string directoryTempPath = null;
            try
            {
                if (string.IsNullOrEmpty(path))
                {
                    throw new ArgumentException(nameof(path));
                }

                using (var zip = ZipFile.Read(this.FilePath, new ReadOptions()
                {
                    Encoding = Encoding.UTF8
                }))
                {
                    // The old metadata entry is removed so that the fresh one added below does not
                    // collide with an entry of the same name at the archive root.
                    var xmlEntry = zip.Entries.FirstOrDefault(x => x.FileName == "PMTMetaDataView.xml");

                    if (xmlEntry != null)
                    {
                        zip.RemoveEntry(xmlEntry);
                    }

                    // A fixed temp folder is cleared and recreated so that the metadata file is
                    // written into an empty directory.
                    directoryTempPath = Path.Combine(Path.GetTempPath(), "11B62D1FE49B4826A73BECE3A787C60A");
                    var temporaryFilePath = Path.Combine(directoryTempPath, "PMTMetaDataView.xml");
                    if (Directory.Exists(directoryTempPath))
                    {
                        Directory.Delete(directoryTempPath, true);
                    }
                    Directory.CreateDirectory(directoryTempPath);

                    var xmlText = MetaDataView.PmtToString();

                    // GetBytes adds no byte-order mark, so the entry holds only the UTF-16 text of
                    // the serialized metadata.
                    var byteText = Encoding.Unicode.GetBytes(xmlText);
                    File.WriteAllBytes(temporaryFilePath, byteText);
                    // An empty directory path puts the entry at the archive root, under the name
                    // PMTMetaDataView.xml that Load looks for.
                    zip.AddFile(temporaryFilePath, string.Empty);
                    SaveReports(zip);
                    // The temp file must still exist here, which is why its folder is deleted only
                    // in the finally block, after the archive is written.
                    zip.Save(path);
                    FilePath = path;
                }
            }
            finally
            {
                // Runs on success and failure alike. A failure before the folder name is set
                // leaves nothing to delete.
                if (directoryTempPath != null && Directory.Exists(directoryTempPath))
                { Directory.Delete(directoryTempPath, true); }
            }
         }
		#endregion

		#region Public properties

		public string FilePath { get; private set; }

		public XElement ContentTypes { get; private set; }

		public byte[] Configuration { get; private set; }

		public byte[] CrcTable { get; private set; }

		public byte[] StructureDefinition { get; private set; }

		public byte[] DispatchFile { get; private set; }

		public XElement ExportTreeView { get; private set; }
		public IPmtData MetaDataView { get; private set; }

		/// <summary>
		/// Replaces ExportTreeView only. MetaDataView, which Save writes, is not changed here.
		/// </summary>
		public void EditMetaData(XElement newMetaData)
		{
			ExportTreeView = newMetaData;
		}
		
		public IEnumerable<PmtFileResource> Resources { get; private set; }

		public IEnumerable<PmtFileAsset> Assets { get; private set; }

		#region Views

		public string ViewsDirectoryPath { get; private set; }

		#endregion

		#region Report

		public string ReportDirectoryPath { get; private set; }

		public string ReportOutputsDirectoryPath { get; private set; }

		#endregion

		#endregion

		#region Private helpers

		/// <summary>
		/// Finds the entry by exact, case-sensitive name and returns its full content, or null when
		/// it is absent.
		/// </summary>
		private static byte[] GetByteContent(ZipFile zip, string fileName)
		{
			var entry = zip.Entries.FirstOrDefault(x => x.FileName == fileName);

			if (entry == null)
			{
				return null;
			}

			using (var stream = new MemoryStream())
			{
				entry.Extract(stream);
				stream.Position = 0;

				return stream.ToArray();
			}
		}
		
		/// <summary>
		/// Without an outputs folder on disk, the archive keeps its report output entries as they
		/// are.
		/// </summary>
		private void SaveReports(ZipFile zip)
		{
			if (!Directory.Exists(ReportOutputsDirectoryPath))
			{
				return;
			}
			
			// Matches by substring on the name without its trailing slash, so the folder entry
			// itself and every file beneath it are removed. ToList snapshots the matches, because
			// removing entries while enumerating Entries would change the collection.
			var existingReportEntires = zip.Entries
				.Where(d => d.FileName.Contains(Const.ReportOutputDirectoryName.TrimEnd('/')))
				.ToList();
			
			foreach (var entry in existingReportEntires)
			{
				zip.RemoveEntry(entry);
			}
			
			// Re-adds the whole folder under Report/Outputs/ in the archive.
			zip.AddDirectory(ReportOutputsDirectoryPath, Const.ReportOutputDirectoryName);
		}

		/// <summary>
		/// Returns the root element of an entry parsed as XML, or null when the entry is missing or
		/// is not well-formed XML.
		/// </summary>
		private static XElement GetXElementContent(ZipFile zip, string fileName)
		{
			var entry = zip.Entries.FirstOrDefault(x => x.FileName == fileName);

			if (entry == null)
			{
				return null;
			}

			using (var stream = new MemoryStream())
			{
				entry.Extract(stream);
				stream.Position = 0;

				try
				{
					return XDocument.Load(stream).Root;
				}
				catch (XmlException) // Data at the root level is invalid. Line 1, position 1.
				{
					return null;
				}
			}
		}

		/// <summary>
		/// Extracts every entry whose name contains zipDirectoryName anywhere into a cleared temp
		/// folder, or into savePath when one is given. It returns the path of that subfolder; for
		/// example, tempDirName X with Views/ gives &lt;temp&gt;\X\Views/.
		/// </summary>
		private static string SaveDirectory(ZipFile zip, string zipDirectoryName, string tempDirName, string savePath = null)
		{
			var entries = zip.Entries.Where(x => x.FileName.Contains(zipDirectoryName));

			if (entries == null)
			{
				return string.Empty;
			}

			savePath = savePath ?? Path.Combine(Path.GetTempPath(), tempDirName);

			// Previous content of the folder is deleted first, so each Load starts from the
			// archive alone.
			if (Directory.Exists(savePath))
			{
				Directory.Delete(savePath, true);
			}

			Directory.CreateDirectory(savePath);

			// The trailing separator makes the prefix test exact: C:\Temp\X\ does not prefix
			// C:\Temp\X2\a, which a bare C:\Temp\X would.
			var fullSavePath = Path.GetFullPath(savePath).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;

			foreach (var entry in entries)
			{
				// Example: entry Views/a.xaml resolves to C:\Temp\X\Views\a.xaml and is extracted,
				// while ../a.xaml resolves to C:\Temp\a.xaml, fails the prefix test and is
				// skipped.
				var targetPath = Path.GetFullPath(Path.Combine(fullSavePath, entry.FileName));
				if (!targetPath.StartsWith(fullSavePath, StringComparison.OrdinalIgnoreCase))
				{
					continue;
				}

				// Extract keeps the entry's archive path below savePath and recreates its
				// subfolders.
				entry.Extract(savePath);
			}

			var childDirectoriesPaths = new List<string>();
			var childFilesPaths = new List<string>();

			// The tree is listed only after extraction, so every file and folder written above
			// gets its name decoded.
			GetChildDirectoriesAndFiles(savePath, childDirectoriesPaths, childFilesPaths);
			NormalizeUriPaths(childDirectoriesPaths, childFilesPaths);

			return Path.Combine(savePath, zipDirectoryName.Replace("\\", string.Empty));
		}

		/// <summary>
		/// Percent-decodes file and folder names on disk; for example, My%20Report.xml becomes My
		/// Report.xml. Files are renamed first, while the listed folder paths are still the real
		/// ones.
		/// </summary>
		private static void NormalizeUriPaths(List<string> childDirectoriesPaths, List<string> childFilesPaths)
		{
			// Transform files
			foreach (var fPath in childFilesPaths)
			{
				var fInfo = new FileInfo(fPath);

				var fName = Uri.UnescapeDataString(fInfo.Name);

				if (fName != fInfo.Name)
				{
					File.Move(fPath, fPath.Replace(fInfo.Name, fName));
				}
			}

			// Transform directories, deepest first
			foreach (var dirPath in Enumerable.Reverse(childDirectoriesPaths))
			{
				// The list is in pre-order, with parents before children, so reversing it renames
				// each child before its parent and keeps the child's listed path valid.
				var dirInfo = new DirectoryInfo(dirPath);

				var dirName = Uri.UnescapeDataString(dirInfo.Name);

				if (dirName != dirInfo.Name)
				{
					Directory.Move(dirPath, dirPath.Replace(dirInfo.Name, dirName));
				}
			}
		}

		/// <summary>
		/// Recursively collects the full paths of all files and subfolders. Each folder is added
		/// before its own subfolders, which is the order NormalizeUriPaths relies on.
		/// </summary>
		private static void GetChildDirectoriesAndFiles(string savePath, List<string> childDirectoriesPaths, List<string> childFilesPaths)
		{
			var dirInfo = new DirectoryInfo(savePath);

			// child files
			childFilesPaths.AddRange(dirInfo.GetFiles().Select(r => r.FullName));

			// child directories
			foreach (var childDir in dirInfo.GetDirectories())
			{
				childDirectoriesPaths.Add(childDir.FullName);
				GetChildDirectoriesAndFiles(childDir.FullName, childDirectoriesPaths, childFilesPaths);
			}
		}

		/// <summary>
		/// Loads each file under the prefix as an asset named by its file name without extension.
		/// Folder entries are skipped, and two files with the same base name in different
		/// subfolders give two assets with that name.
		/// </summary>
		private static IEnumerable<PmtFileAsset> GetAssets(ZipFile zip, string path)
		{
			var assets = new List<PmtFileAsset>();

			foreach (var entry in zip.Entries.Where(x => x.FileName.StartsWith(path) && !x.IsDirectory))
			{
				using (var stream = new MemoryStream())
				{
					var name = Path.GetFileNameWithoutExtension(entry.FileName);
					entry.Extract(stream);
					stream.Position = 0;

					assets.Add(new PmtFileAsset(name, stream.ToArray()));
				}
			}

			return assets;
		}

		/// <summary>
		/// Each resource is checked before XamlReader parses it. The first failing entry throws
		/// InvalidDataException and aborts the whole Load.
		/// </summary>
		private static IEnumerable<PmtFileResource> GetXamlContent(ZipFile zip, string folderPath)
		{
			var retval = new List<PmtFileResource>();

			foreach (var entry in zip.Entries.Where(x => x.FileName.StartsWith(folderPath) && !x.IsDirectory))
			{
				using (var stream = new MemoryStream())
				{
					entry.Extract(stream);
					stream.Position = 0;

					// A resource is a dictionary of texts: other markup would create objects of any type.
					if (!IsTextsDictionary(stream))
					{
						throw new InvalidDataException($"Resource '{entry.FileName}' holds markup other than texts");
					}
					// The check consumed the stream, so it is rewound for the parser.
					stream.Position = 0;

					var xamlReader = new XamlReader();
					// The cast holds because the check above only lets through a
					// ResourceDictionary root.
					var dictionary = (ResourceDictionary) xamlReader.LoadAsync(stream);
					var name = Path.GetFileNameWithoutExtension(entry.FileName);

					retval.Add(new PmtFileResource(name, dictionary));
				}
			}

			return retval;
		}

		/// <summary>
		/// Accepts only a presentation-namespace ResourceDictionary root whose direct children are
		/// sys:String elements. Any element at depth two or below, any other element, or any
		/// attribute other than a namespace declaration or an x:Key with a literal value fails the
		/// check. Text content is not inspected.
		/// </summary>
		private static bool IsTextsDictionary(Stream stream)
		{
			const string presentationNs = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";
			const string xamlNs = "http://schemas.microsoft.com/winfx/2006/xaml";
			const string systemNs = "clr-namespace:System;assembly=mscorlib";
			const string xmlnsNs = "http://www.w3.org/2000/xmlns/";

			// CloseInput false leaves the caller's stream open so it can be rewound and parsed
			// again.
			using (var reader = XmlReader.Create(stream, new XmlReaderSettings { CloseInput = false }))
			{
				while (reader.Read())
				{
					if (reader.NodeType != XmlNodeType.Element)
						continue;
					if (!(reader.Depth == 0 ? reader.NamespaceURI == presentationNs && reader.LocalName == "ResourceDictionary"
						: reader.Depth == 1 && reader.NamespaceURI == systemNs && reader.LocalName == "String"))
						return false;

					while (reader.MoveToNextAttribute())
					{
						// A key that starts with { is a markup extension rather than a literal, so
						// it is rejected: x:Key="Title" passes, while x:Key="{x:Static ...}"
						// fails.
						if (reader.NamespaceURI != xmlnsNs && (reader.NamespaceURI != xamlNs || reader.LocalName != "Key" || reader.Value.StartsWith("{")))
							return false;
					}
					// Moves the reader from its last attribute back to the element, so the next
					// Read continues walking the document.
					reader.MoveToElement();
				}
			}
			return true;
		}
		
        /// <summary>
        /// A missing or non-XML metadata entry arrives here as null and yields an empty PmtData.
        /// Otherwise the root is deserialized as PmtData, and a root that does not match that type
        /// makes the serializer throw.
        /// </summary>
        private static IPmtData GetMetaData(XNode root)
        {
            if (root == null)
            {
                return new PmtData();
            }

            var serializer = new XmlSerializer(typeof(PmtData));

            using (var xmlReader = root.CreateReader())
            {
                return serializer.Deserialize(xmlReader) as IPmtData;
            }
        }

		
		#endregion

		#region Static constants

		/// <summary>
		/// Names shared by Load and SaveReports: the temp folder for report outputs and the
		/// matching folder inside the archive.
		/// </summary>
		private static class Const
		{
			public const string TempReportOutputsDirectoryName = "11B62D1FE49B4826A73BECE3A787C60D";
			public const string ReportOutputDirectoryName = "Report/Outputs/";
		}

		#endregion
	}
}
