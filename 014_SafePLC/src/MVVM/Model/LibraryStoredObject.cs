using SafePLC.Core;
using SafePLC.Core.Interfaces;
using SafePLC.Core.Utilities;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text;
using System.Windows;
using System.Windows.Media;
using System.Xml;
using System.Xml.Linq;

namespace SafePLC.MVVM.Model
{
	/// <summary>
	/// This class is for stored instances (groups or user objects).
	/// </summary>
	internal abstract class LibraryStoredObject : LibraryObject
	{
		/// <summary>
		/// Path to the object data (ie. zip containing the XAML definition)
		/// </summary>
		public string ZipFile { get; set; }
		/// <summary>
		/// Deserialized LogicalElementM; when there is no password, it is used to creation of instances without any changes
		/// </summary>
		private ILibExportableObjectM _deserializedObj = null;

		/// <summary>
		/// Gets whether this instance is from user library or from 'libs' folder.
		/// </summary>
		public abstract bool IsUserObject { get; }

		/// <summary>
		/// Gets Type of the deserialized object.
		/// </summary>
		public abstract Type DeserializedObjectType { get; }

		/// <summary>
		/// Gets LogicalElementM that se scheme preview. Null if there is any error.
		/// </summary>
		public abstract LogicalElementM PreviewElementM { get; }

		/// <summary>
		/// Selects which element name the definition file uses for this object; stored groups write
		/// their definition under this element type.
		/// </summary>
		public abstract ElementTypes ElementType { get; }

		/// <summary>
		/// Lock state as read from the definition file; SetLockUnlockOnDeserializedObj refreshes it
		/// from the deserialized model.
		/// </summary>
		public bool IsLocked { get; set; }
		public string LockedBy { get; set; } // user of application; useful when access to one document is on many accounts
		public DateTime LockedTime { get; set; }

		/// <summary>
		/// Company branding for which was this logical element created.
		/// </summary>
		public string Branding { get; set; }


		/// <summary>
		/// Version of library for which was this logical element created.
		/// </summary>
		public string LibVersion { get; set; }
		/// <summary>
		/// Version of program (eg. Safe Designer) for which was this logical element created.
		/// </summary>
		public System.Version ProgramVersion { get; set; }


		#region Overrides
		public override string Description
		{
			get
			{
				StringBuilder sb = new StringBuilder();

				// DateTime.MinValue means no lock time was recorded, so the "locked at" line is
				// left out.
				if (LockedTime != DateTime.MinValue)
				{
					sb.Append(LocalizationMgr.GetString("IDS_Locked_At"));
					sb.Append(" ");
					sb.Append(LockedTime.ToString("d.M.yyyy HH:mm:ss"));
					sb.AppendLine();
				}
				if (!String.IsNullOrEmpty(LockedBy))
				{
					sb.Append(LocalizationMgr.GetString("IDS_Locked_By"));
					sb.Append(" ");
					sb.Append(LockedBy);
					sb.AppendLine();
				}

				// Trim drops the trailing line break; with no lock data the description is an
				// empty string.
				return sb.ToString().Trim();
			}
		}
		#endregion

		#region Public Methods
		/// <summary>
		/// Deserializes once and caches the result, then returns a fresh clone on every call so
		/// placed instances never share state with the cache or with each other.
		/// </summary>
		public ILibExportableObjectM CreateModelInstance()
		{
			if (_deserializedObj == null)
			{
				// Migration runs only on the first load, so a cached object is migrated at most
				// once per library version.
				DeserializeObject();

				if (_deserializedObj != null)
				{
					ILibrarySystem libSystem = SafePlcApi.Current.LibraryProvider.LibrarySystem;
					// Without a library system, nothing is cloned and the call yields null even
					// though the object was deserialized.
					if (libSystem == null) return null;

					string currentLibVersion = libSystem.Version;
					// Any difference in the version string triggers migration, including a null
					// LibVersion read from an older definition.
					if (LibVersion != currentLibVersion)
						_deserializedObj.MigrateExportableObjectByLibrary();
				}
			}

			if (_deserializedObj == null) return null;

			// The clone gets new ids, so several instances from one stored object do not collide.
			CloneMgr cloneMgr = new CloneMgr(null, true); // it changes cloned id too
			return (ILibExportableObjectM)cloneMgr.Clone(_deserializedObj);
		}

		public string PathToFolder
		{
			get
			{
				return System.IO.Path.GetDirectoryName(base.Path);
			}
		}

		#endregion

		#region LibraryObject - Overrides
		public override FrameworkElement GetDescriptionContent()
		{
			return null;
		}

		public override ImageSource GetIcon()
		{
			// The icon is resolved next to the definition file; without a folder or icon name no
			// image is loaded.
			string pathToFolder = System.IO.Path.GetDirectoryName(Path);
			if (pathToFolder == null || LibraryIcon == null) return null;

			ILibrarySystem libSystem = SafePlcApi.Current.LibraryProvider.LibrarySystem;
			if (libSystem == null) return null;

			Uri imgUri = new Uri(System.IO.Path.Combine(pathToFolder, LibraryIcon), UriKind.Relative);
			try
			{
				string fullPathToImage = null;
				return Utils.GetImage(libSystem.GetStream(imgUri.ToString(), ref fullPathToImage), true);
			}
			// If throws an exception during load of image, use Branding icon (do not propagate exception).
			catch (IOException) { }
			catch (InvalidOperationException) { } // LINQ error with Stream operations, see https://stackoverflow.com/questions/13196175/image-streamsource-causes-locking

			// Fallback icon when the stored image cannot be read.
			return SafePLC.Core.Branding.Icon_Item_16;
		}
		#endregion
		
		/// <summary>
		/// This will set Lock/Unlock on temporary instance (_deserializedObj)
		/// </summary>
		/// <param name="isLocked"></param>
		/// <param name="newPassword">Set only if isLocked==true</param>
		/// <returns>Returns true if operation is successfull</returns>
		public bool SetLockUnlockOnDeserializedObj(bool isLocked, string newPassword, string lockedBy)
		{
			// Only lockable models support locking; otherwise nothing changes and false is
			// returned.
			if (!(_deserializedObj is ILockableObjectM)) return false;

			if (isLocked)
			{
				((ILockableObjectM)_deserializedObj).SetPassword(newPassword, lockedBy);
			}
			else
			{
				((ILockableObjectM)_deserializedObj).ResetPassword();
			}
			// Lock fields are copied back from the model so the description matches what was set.
			this.IsLocked = isLocked;
			this.LockedBy = ((ILockableObjectM)_deserializedObj).LockedBy;
			this.LockedTime = ((ILockableObjectM)_deserializedObj).LockedTime;
			return true;
		}

		#region Helpers
		/// <summary>
		/// Loads the compressed serialized model into _deserializedObj. It leaves the field null
		/// when any precondition fails or a handled error occurs.
		/// </summary>
		private void DeserializeObject()
		{
			ILibrarySystem libSystem = SafePlcApi.Current.LibraryProvider.LibrarySystem;
			if (libSystem == null) return;

			// Check file
			if (string.IsNullOrWhiteSpace(ZipFile)) return;

			string pathToFolder = PathToFolder;
			// PathToFolder is null for a rooted path or an empty Path, and then nothing is read.
			if (string.IsNullOrEmpty(pathToFolder)) return;

			// If it is object from libs folder, PathToFolder is relative, so we need combine it with root
			if (!IsUserObject)
				pathToFolder = System.IO.Path.Combine(libSystem.RootPath, pathToFolder);

			string pathToFile = System.IO.Path.Combine(pathToFolder, ZipFile);
			// ZipFile may be stored with or without the extension; both "G1" and "G1.zip" resolve
			// to "G1.zip".
			if (!pathToFile.EndsWith(".zip")) pathToFile += ".zip";

			if (!System.IO.File.Exists(pathToFile)) return;

			try
			{
				using (FileStream fs = File.OpenRead(pathToFile))
				using (GZipStream decompress = new GZipStream(fs, CompressionMode.Decompress))
				using (StreamReader sr = new StreamReader(decompress))
				{
					// The argument order matches ExportToLibrary, with Int32.MaxValue as the item
					// limit and object references preserved, so the same graph shapes round-trip.
					DataContractSerializer serializer = new DataContractSerializer(DeserializedObjectType, null, Int32.MaxValue, false, true, null);
					XmlReader reader = XmlReader.Create(sr);
					_deserializedObj = (ILibExportableObjectM)serializer.ReadObject(reader, true);
					reader.Close();
					// Name, origin id and icon come from the library entry, not from the
					// serialized data, so renaming the entry renames new instances.
					_deserializedObj.Name = DisplayName;
					_deserializedObj.IsCreatingFromStoredObject = true;
					_deserializedObj.CreatedFromLibStoredObjectId = Id;
					_deserializedObj.CustomIconName = LibraryIcon;
				}
			}
			catch (Exception ex)
			{
				// Access and format errors are shown to the user and leave the cache null; every
				// other exception propagates.
				if (ex is UnauthorizedAccessException)
					SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox(ex.Message, "IDS_Error", MessageBoxButton.OK, MessageBoxImage.Error);
				else if (ex is SerializationException)
					SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox("Error occurred in reading(deserialization) of file:\n" + pathToFile
						 + "\n\nException:\n" + ex.Message, "IDS_Error", MessageBoxButton.OK, MessageBoxImage.Error);
				else throw;
			}
		}

		/// <summary>
		/// Saves a model into the user library as a folder holding a gzip-compressed serialization,
		/// an XML definition and a PNG icon. It returns true on success and false on cancel or
		/// setup failure, and it keeps prompting until a valid name is saved.
		/// </summary>
		protected static bool ExportToLibrary(ILibExportableObjectM model,
							Predicate<ICloneableObj> cloneFilter,
							ElementTypes elementType, string idePrefix, string instanceLogType, string pathToUserFolder, string pathToStoreFolder, // settings
							string idsDefaultName, string idsStoreName, string helpKeyword, // settings
							out string name, bool overrideExisting = false, string title = "IDS_Export_To_Library")
		{
			// The out value is set first so that every early return leaves it defined.
			name = "";

            ILibrarySystem libSystem = SafePlcApi.Current.LibraryProvider.LibrarySystem;
			if (libSystem == null) return false;

			// If pathToUserFolder doesn't exist, create it
			if (!Directory.Exists(pathToUserFolder))
				try
				{
					Directory.CreateDirectory(pathToUserFolder);
				}
				catch (Exception ex)
				{
					SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox(ex.Message, "IDS_Error", MessageBoxButton.OK, MessageBoxImage.Error);
					return false;
				}
			if (!Directory.Exists(pathToUserFolder)) return false;

			// Get Name
			name = model.Name ?? LocalizationMgr.GetString(idsDefaultName);
			// The loop repeats the name dialog after each rejected name; only success, cancel or
			// an unhandled exception leave it.
			while (true)
			{
                string imgPath = "";
                // When overriding, the name is not asked for again, so imgPath stays empty.
                if (!overrideExisting)
				{
					name = SafePlcApi.Current.SimpleDialogProvider.ShowEditBox(title, "IDS_Name", name, true, out imgPath);
					if (name == null) break; // Cancel
				}

				if (String.IsNullOrWhiteSpace(name))
				{
					SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox("IDS_Incorrect_Name", "IDS_Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
					// While overriding, the dialog is never shown again and the name never
					// changes, so an invalid name here ends the export.
					if (overrideExisting) break;
					continue; // Stay
				}

				// Export
				try
				{
					string path = pathToUserFolder + "\\" + name;

					// Check group_sotre directory
					string cachedName = name;
					// A name already used in the store folder is rejected, because Id is built
					// from prefix plus name and would clash with the shipped item.
					if (Directory.Exists(pathToStoreFolder) &&
						Directory.EnumerateDirectories(pathToStoreFolder).Any(subDir => System.IO.Path.GetFileName(subDir) == cachedName))
					{
						string text = LocalizationMgr.GetStringFormat("IDS_Item_Exists_In", LocalizationMgr.GetString(idsStoreName));
						SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox(text, "IDS_Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
						if (overrideExisting) break;
						continue; // Stay
					}
					// Check Name
					if (Directory.Exists(path)) // it means that object with same name exists
					{
						// Overwrite needs confirmation unless overrideExisting is set; "No"
						// returns to the name dialog.
						if (!overrideExisting && SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox("IDS_Item_Exists_Override_It", "IDS_Warning",
								MessageBoxButton.YesNo, MessageBoxImage.Warning) != MessageBoxResult.Yes)
							continue;
					}
					else // not exists, so need create
						Directory.CreateDirectory(path);

					string pathToZip = System.IO.Path.Combine(path, name + ".zip");
					string xmlDefPath = System.IO.Path.Combine(path, "def_" + name + ".xml");
					string imgName = name + ".png";
                    // When overriding, the existing custom icon name is kept so the definition
                    // continues to point at the same image.
                    if (overrideExisting && model.CustomIconName != null)
                    {
                        imgName = model.CustomIconName;
                    }
					string pathToImage = System.IO.Path.Combine(path, imgName);
                    // BeforeSave must run on the original model before cloning, because the clone
                    // does not get the event registrations it relies on.
                    model.BeforeSave(); // call it because clone doesn't call RegisterOnNeccessaryEvents (it won`t be registered after cloning)

                    DataContractSerializer ser = new DataContractSerializer(model.GetType(), null, Int32.MaxValue, false, true, null);
					// The filter drops parts from the saved copy only; the live model is left
					// untouched.
					ICloneableObj cloned = new CloneMgr(null, true) { CloneFilter = cloneFilter }.Clone(model);

					StringBuilder sb = new StringBuilder();
					XmlWriterSettings ws = new XmlWriterSettings() { Indent = true, Encoding = Encoding.UTF8 };
					XmlWriter writer = XmlWriter.Create(sb, ws);
					ser.WriteObject(writer, cloned);
					writer.Close();
					// save in compressed form
					byte[] b = new UTF8Encoding().GetBytes(sb.ToString());
					// Create truncates an existing file, so a shorter new archive keeps no old
					// bytes at its end.
					using (FileStream fs = File.Create(pathToZip))
					using (GZipStream gZip = new GZipStream(fs, CompressionMode.Compress))
						gZip.Write(b, 0, b.Length);

					// save xml definition file
					XDocument doc = new XDocument(new XDeclaration("1.0", "utf-8", "yes"));
					XElement root = new XElement("Root");
					// The attribute names here are what the definition reader expects, and ZipFile
					// and LibraryIcon must match the files written beside the definition.
					root.Add(new XAttribute("Version", "1"),
						new XElement(elementType.ToString(),
								new XAttribute("Version", "1"),
								new XAttribute("Id", idePrefix + name),
								new XAttribute("LogicalTypes", instanceLogType),
								new XAttribute("DisplayName", name),
								new XAttribute("LibraryIcon", imgName),
								new XAttribute("Branding", AppInfo.BrandingNameOrDefault),
								new XAttribute("LibVersion", libSystem.Version),
								new XAttribute("ProgramVersion", Assembly.GetEntryAssembly().GetName().Version.ToString()),
								new XAttribute("ZipFile", name + ".zip"),
								new XAttribute("HelpKeyword", String.IsNullOrEmpty(helpKeyword) ? "" : helpKeyword),
								new XAttribute("IsLocked", (model is ILockableObjectM) && ((ILockableObjectM)model).IsLocked()),
								new XAttribute("LockedTime", model is ILockableObjectM ? ((ILockableObjectM)model).LockedTime.ToString(CultureInfo.InvariantCulture) : ""),
								new XAttribute("LockedBy", model is ILockableObjectM && !String.IsNullOrEmpty(((ILockableObjectM)model).LockedBy) ? ((ILockableObjectM)model).LockedBy : "")
								));
					doc.Add(root);
					doc.Save(xmlDefPath);

                    // save image file
                    if (!(overrideExisting && model.CustomIconName != null))
                    {
                        IHasLibraryObject modelHasLibObj = model as IHasLibraryObject;
                        if (modelHasLibObj != null)
                        {
                            LibraryObject libObj = modelHasLibObj.GetDefinition();
                            if (libObj != null)
                            {
                                // The image is copied when the user picked one, or when none
                                // exists yet, so an existing icon is kept otherwise.
                                if (!string.IsNullOrEmpty(imgPath) || !File.Exists(pathToImage))
                                {
                                    string surceImage = string.IsNullOrEmpty(imgPath) ? libObj.GetIconFullPath() : imgPath;
                                    string fullPathToImage = null;
                                    using (Stream stream = libSystem.GetStream(surceImage, ref fullPathToImage))
                                    using (FileStream fileStream = File.Create(pathToImage))
                                    {
                                        try
                                        {
                                            stream.CopyTo(fileStream);
                                            libSystem.RefreshImage(pathToImage);
                                            model.CustomIconName = pathToImage;
                                            // The path is split at the last backslash into a
                                            // folder and a file name, for example
                                            // "C:\\L\\G1\\G1.png" becomes "C:\\L\\G1" and
                                            // "G1.png".
                                            model.SetCustomIconForVisuals(pathToImage.Substring(0, pathToImage.LastIndexOf("\\")), pathToImage.Substring(pathToImage.LastIndexOf("\\") + 1));
                                            if (model is LogicalGroupM)
                                            {
                                                ((LogicalGroupM)model).SetReferencesToLibraryObjects();
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox(ex.Message, "IDS_Error", MessageBoxButton.OK, MessageBoxImage.Error);
                                        }
                                    }
                                }
                            } 
                        }
                    }

					return true;
				}
				catch (Exception ex)
				{
					// Bad names produce ArgumentException or IOException from path building, so
					// the user is asked again instead of the export failing.
					if (ex is ArgumentException || ex is IOException)
						SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox("IDS_Incorrect_Name", "IDS_Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
					else if (ex is UnauthorizedAccessException)
						SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox(ex.Message, "IDS_Error", MessageBoxButton.OK, MessageBoxImage.Error);
					else
						throw;

					continue; // Stay
				}
			}
			return false;
		}
		#endregion

		public bool IsHide { get; set; }

		public void setHide(bool val)
		{
			// Hiding goes through the same lockable interface. Without it, or before
			// deserialization, IsHide is left unchanged.
			var hidableObj = _deserializedObj as ILockableObjectM;
			if (hidableObj != null)
			{
				this.IsHide = val;
				hidableObj.SetHide(IsHide);
			}
		}
	}


}
