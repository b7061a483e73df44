using System;
using System.Linq;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Media;
using SafePLC.Core;
using SafePLC.Core.Interfaces;
using SafePLC.MVVM.ViewModel.Document;

namespace SafePLC.MVVM.Model
{

	/// <summary>
	/// This is the base for library items stored as GZip-compressed DataContract XML, described by
	/// a definition file. Each item is read once, cached and handed out as clones.
	/// </summary>
	internal abstract class LibraryStoredObject : LibraryObject
	{
		/// <summary>
		/// This holds the cache filled on the first CreateModelInstance. Until then
		/// SetLockUnlockOnDeserializedObj and setHide find nothing and do nothing.
		/// </summary>
		private ILibExportableObjectM _deserializedObj;

		public string ZipFile { get; set; }
		public bool IsLocked { get; set; }
		public bool IsHide { get; set; }
		public string LockedBy { get; set; }
		public DateTime LockedTime { get; set; }
		public string Branding { get; set; }
		public string LibVersion { get; set; }
		public Version ProgramVersion { get; set; }
		public override string Description
		{
			get
			{
				StringBuilder sb = new StringBuilder();

				// A default LockedTime means the item has never been locked, so no time line is
				// shown.
				if (LockedTime != default(DateTime))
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
				// Trim drops the trailing line break. The result is empty when neither lock line
				// applies.
				return sb.ToString().Trim();
			}
		}

		public abstract bool IsUserObject { get; }

		public abstract Type DeserializedObjectType { get; }

		public abstract LogicalElementM PreviewElementM { get; }

		public abstract ElementTypes ElementType { get; }

		public ILibExportableObjectM CreateModelInstance()
		{
			if (_deserializedObj == null)
			{
				DeserializeObject();
				if (_deserializedObj != null)
				{
					var libSystem = SafePlcApi.Current.LibraryProvider.LibrarySystem;
					if (libSystem == null) return null;
					var currentLibVersion = libSystem.Version;
					// Any textual difference from the current library version triggers migration,
					// including a null LibVersion. Migration runs once, on the cached object,
					// never on the clones.
					if (LibVersion != currentLibVersion)
					{
						_deserializedObj.MigrateExportableObjectByLibrary();
					}
				}
			}
			if (_deserializedObj == null) return null;
			// Callers always get a clone, so edits to an instance never reach the cached object
			// that lock and hide act on.
			var clo = new CloneMgr();
			return (ILibExportableObjectM)clo.Clone(_deserializedObj);
		}

		public string PathToFolder
		{
			get { return System.IO.Path.GetDirectoryName(this.Path); }
		}

		// Funciton that retrieves FrameworkElement from desc(_compiler_language).xaml Locked component description
		public override FrameworkElement GetDescriptionContent() {
			var libSystem = SafePlcApi.Current.LibraryProvider.LibrarySystem;
			// If library is not loaded return null
			if (libSystem == null)
				return null;

			// Path to description file
			string descriptionFilePath = libSystem.GetDescriptionFile(Path, "desc", "xaml");
			if (descriptionFilePath == null)
				return null;
			
			// Parsing xaml file and retrieving result as FrameworkElement
			string error = "";
			// The parse error text is discarded. Callers see only the returned element.
			FrameworkElement result = libSystem.ParseXaml<FrameworkElement>(descriptionFilePath, out error);
			return result;
		}

		public override ImageSource GetIcon()
		{
			var dirName = System.IO.Path.GetDirectoryName(this.Path);
			// A missing icon name gives null, not the fallback icon, which is used only when
			// reading fails.
			if (dirName == null || this.LibraryIcon == null) return null;
			var libSystem = SafePlcApi.Current.LibraryProvider.LibrarySystem;
			if (libSystem == null) return null;
			Uri imageUri = new Uri(System.IO.Path.Combine(dirName, this.LibraryIcon), UriKind.Relative);
			try
			{
				String resultChecksum = null;
				return SafePLC.Core.Utilities.Utils.GetImage(libSystem.GetStream(imageUri.ToString(), out resultChecksum));
			}
			catch (System.IO.IOException)
			{ }
			catch (InvalidOperationException)
			{ }
			// This fallback is reached only when reading or decoding the icon threw IOException or
			// InvalidOperationException.
			return SafePLC.Core.Branding.Icon_Item_16;
		}

		// This method locks or unlocks the deserialized object
		public bool SetLockUnlockOnDeserializedObj(bool isLocked, string newPassword, string lockedBy)
		{
			// Casting the object to the ILockable object. If cast fails,
			// meaning that the object is not a ILockable object stop the
			// execution and return false.
			var lockableObj = _deserializedObj as ILockableObjectM;
			// This also returns false when the object has not been deserialized yet.
			if (lockableObj == null) return false;

			// If the lock parameter is true lock the object using the provided password
			// and who locked it. If the lock parameter is false unlock the object
			// and reset the password and other locking data. 
			if (isLocked)
				lockableObj.SetPassword(newPassword, lockedBy);
			else
				lockableObj.ResetPassword();

			// Set LibraryStoredObject properties to new model's values
			this.IsLocked = isLocked;
			// The lock data is read back from the model after setting or resetting, so Description
			// shows what the model holds.
			this.LockedBy = lockableObj.LockedBy;
			this.LockedTime = lockableObj.LockedTime;

			return true;
		}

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


		
		/// <summary>
		/// Function for deserializing object from target path
		/// </summary>
		private void DeserializeObject()
		{
			var libSystem = SafePlcApi.Current.LibraryProvider.LibrarySystem;
			if (libSystem == null) return;
			if (String.IsNullOrWhiteSpace(ZipFile)) return;
			var path = PathToFolder;
			if (String.IsNullOrEmpty(path)) return;
			// Paths of built-in items are relative to the library root. User objects keep their
			// folder path as it is.
			if (!IsUserObject)
				path = System.IO.Path.Combine(libSystem.RootPath, path);
			string zipFilePath = System.IO.Path.Combine(path, ZipFile);
			// The check is case-sensitive, so "Item.ZIP" becomes "Item.ZIP.zip".
			if (!zipFilePath.EndsWith(".zip"))
				zipFilePath = zipFilePath + ".zip";

			// A missing file leaves the cache null, so every later CreateModelInstance retries and
			// returns null.
			if (!System.IO.File.Exists(zipFilePath))
			{
				return;
			}

			try
			{
				using (var zipFComp = System.IO.File.OpenRead(zipFilePath))
				{
					using (var zipFUnc = new System.IO.Compression.GZipStream(zipFComp, System.IO.Compression.CompressionMode.Decompress))
					{
						using (var sr = new System.IO.StreamReader(zipFUnc))
						{
							// The serializer keeps object references (the fifth argument is true)
							// and has no item limit, so shared objects and cycles round-trip.
							// These settings must match the serializer in ExportToLibrary, or
							// stored files will not read back.
							var ser = new System.Runtime.Serialization.DataContractSerializer(this.DeserializedObjectType, null, int.MaxValue, false, true, null);
							var xmlReader = System.Xml.XmlReader.Create(sr);
							_deserializedObj = (ILibExportableObjectM)ser.ReadObject(xmlReader);
							xmlReader.Close();
							// Name, icon and origin id come from the definition file, not from the
							// serialized content. The definition's DisplayName therefore wins.
							_deserializedObj.Name = this.DisplayName;
							_deserializedObj.IsCreatingFromStoredObject = true;
							_deserializedObj.CreatedFromLibStoredObjectId = this.Id;
							_deserializedObj.CustomIconName = this.LibraryIcon;
						}
					}
				}
			}
			catch (Exception ex)
			{
				// Only access and deserialization errors are shown to the user. Any other
				// exception propagates to the caller.
				if (ex is UnauthorizedAccessException)
				{
					SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox(ex.Message, "IDS_Error", MessageBoxButton.OK, MessageBoxImage.Hand);
				}
				else if (ex is System.Runtime.Serialization.SerializationException)
				{
					SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox("Error occurred in reading(deserialization) of file:\n" + zipFilePath + "\n\nException:\n" + ex.Message, "IDS_Error", MessageBoxButton.OK, MessageBoxImage.Hand);
				}
				else throw;
			}
		}

		protected static bool ExportToLibrary(ILibExportableObjectM model,
			Predicate<ICloneableObj> cloneFilter,
			ElementTypes elementType,
			string idePrefix,
			string instanceLogType,
			string pathToUserFolder,
			string pathToStoreFolder,
			string idsDefaultName,
			string idsStoreName,
			string helpKeyword,
			bool overrideExisting = false)
		{

			var libSystem = SafePlcApi.Current.LibraryProvider.LibrarySystem;
			if (libSystem == null) return false;
			// The folder is checked again after creation, so the export stops if it still does not
			// exist.
			if (!System.IO.Directory.Exists(pathToUserFolder))
			{
				try
				{
					System.IO.Directory.CreateDirectory(pathToUserFolder);
				}
				catch (Exception ex)
				{
					SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox(ex.Message, "IDS_Error", MessageBoxButton.OK, MessageBoxImage.Hand);
					return false;
				}
			}

			if (!System.IO.Directory.Exists(pathToUserFolder)) return false;
			// A model without a name starts from the localized default name.
			var name = model.Name ?? LocalizationMgr.GetString(idsDefaultName);
			while (true)
			{
				// With overrideExisting the user is never asked, so the model name (or the
				// default) is used as it is.
				if (!overrideExisting)
				{
					name = SafePlcApi.Current.SimpleDialogProvider.ShowEditBox("IDS_Export_To_Library", "IDS_Name", name);
					// A null name means the dialog was cancelled, so the method returns false.
					if (name == null) break;
				}
				if (String.IsNullOrWhiteSpace(name))
				{
					SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox("IDS_Incorrect_Name", "IDS_Warning",
						MessageBoxButton.OK, MessageBoxImage.Warning);
					if (overrideExisting) break;
					continue;
				}
				try
				{
					// computing pathes
					var path = pathToUserFolder + "\\" + name;

					// if there is already name in store item -> ask for creating new name
					if (System.IO.Directory.Exists(pathToStoreFolder))
					{
						// The name comparison is ordinal and case-sensitive. A name used in the
						// store folder is rejected even when overrideExisting is set.
						if (System.IO.Directory.EnumerateDirectories(pathToStoreFolder).Any((subDir) => (System.IO.Path.GetFileName(subDir) == name)))
						{
							var msg = LocalizationMgr.GetStringFormat("IDS_Item_Exists_In", LocalizationMgr.GetString(idsStoreName));
							SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox(msg, "IDS_Warning",
								MessageBoxButton.OK, MessageBoxImage.Warning);
							if (overrideExisting) break;
							continue;
						}
					}

					// if there is already name in user library -> ask if want to override.
					if (System.IO.Directory.Exists(path))
					{
						if (!overrideExisting)
						{
							var result = SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox("IDS_Item_Exists_Override_It", "IDS_Warning",
								MessageBoxButton.YesNo, MessageBoxImage.Warning);
							// Any answer but Yes returns to the name prompt.
							if (result != MessageBoxResult.Yes) continue;
						}
					}
					else
					{
						System.IO.Directory.CreateDirectory(path);
					}

					// creating new item
					var zipPath = System.IO.Path.Combine(path, name + ".zip");
					// Folder layout for the name "Pump": Pump\Pump.zip, Pump\def_Pump.xml and the
					// icon file.
					var xmlPath = System.IO.Path.Combine(path, "def_" + name + ".xml");

					string iconName;
					// On override the existing icon name is kept. Otherwise the icon is
					// "<name>.png", for example "Pump.png".
					if (overrideExisting)
						iconName = model.CustomIconName ?? name + ".png";
					else
						iconName = name + ".png";

					string iconPath = System.IO.Path.Combine(path, iconName);

					// clone and write model
					model.BeforeSave();
					// BeforeSave has already run on the live model, so the clone reflects its
					// prepared state.
					CloneMgr clonnerForSaving = new CloneMgr();
					clonnerForSaving.CloneFilter = cloneFilter;
					var clonedModel = clonnerForSaving.Clone(model);

					// The root type is the model's runtime type. Reading uses
					// DeserializedObjectType (LogicalGroupM for groups), so the exported model
					// must be of exactly that type.
					var serializer = new System.Runtime.Serialization.DataContractSerializer(model.GetType(), null, int.MaxValue, false, true, null);
					var builder = new StringBuilder();
					// Encoding has no effect when the target is a StringBuilder. The bytes on disk
					// get their UTF-8 encoding from the explicit encoder below.
					var settings = new System.Xml.XmlWriterSettings { Indent = true, Encoding = Encoding.UTF8 };
					System.Xml.XmlWriter writer = System.Xml.XmlWriter.Create(builder, settings);
					serializer.WriteObject(writer, clonedModel);
					writer.Close();

					// This UTF8Encoding writes no BOM. DeserializeObject decodes through a
					// StreamReader, which defaults to UTF-8.
					var unicode = new System.Text.UTF8Encoding();
					var bytes = unicode.GetBytes(builder.ToString());
					// File.Create truncates an existing file, which is how an override replaces
					// the stored content.
					using (var zipFComp = System.IO.File.Create(zipPath))
					{
						// The file is a single GZip stream, not a zip archive, despite the .zip
						// extension, because DeserializeObject opens it with GZipStream. The inner
						// using disposes the GZipStream before the file so the compressed trailer
						// is flushed.
						using (var zipFUnc = new System.IO.Compression.GZipStream(zipFComp, System.IO.Compression.CompressionMode.Compress))
						{
							zipFUnc.Write(bytes, 0, bytes.Length);
						}
					}

					// write definition.xml
					var xDocOut = new System.Xml.Linq.XDocument(
						new System.Xml.Linq.XDeclaration("1.0", "utf-8", "yes"),
						new System.Xml.Linq.XElement("Root",
							new System.Xml.Linq.XAttribute("Version", "1"),
								 new System.Xml.Linq.XElement(elementType.ToString(),
									 new System.Xml.Linq.XAttribute("Version", "1"),
									 new System.Xml.Linq.XAttribute("Id", idePrefix + name),
									 new System.Xml.Linq.XAttribute("LogicalTypes", instanceLogType),
									 new System.Xml.Linq.XAttribute("DisplayName", name),
									 new System.Xml.Linq.XAttribute("LibraryIcon", iconName),
									 new System.Xml.Linq.XAttribute("Branding", AppInfo.BrandingNameOrDefault),
									 new System.Xml.Linq.XAttribute("LibVersion", libSystem.Version),
									 new System.Xml.Linq.XAttribute("ProgramVersion", System.Reflection.Assembly.GetEntryAssembly().GetName().Version.ToString()),
									 new System.Xml.Linq.XAttribute("ZipFile", name + ".zip"),
									 new System.Xml.Linq.XAttribute("HelpKeyword", String.IsNullOrEmpty(helpKeyword) ? "" : helpKeyword),
									 new System.Xml.Linq.XAttribute("IsLocked", ((model is ILockableObjectM) && (((ILockableObjectM)model).IsLocked()))),
									 new System.Xml.Linq.XAttribute("LockedTime", ((model is ILockableObjectM) ? ((ILockableObjectM)model).LockedTime.ToString(System.Globalization.CultureInfo.InvariantCulture) : "")),
									 new System.Xml.Linq.XAttribute("LockedBy", ((model is ILockableObjectM) && (!String.IsNullOrEmpty(((ILockableObjectM)model).LockedBy)) ? ((ILockableObjectM)model).LockedBy : "")),
									 new System.Xml.Linq.XAttribute("IsHide", ((model is ILockableObjectM) && (((ILockableObjectM)model).IsHide())))
									 )));
					// The attribute names match the properties of this class. Id is the prefix
					// plus the name, for example "IDE_StoredGroup_Pump". LockedTime uses the
					// invariant format "MM/dd/yyyy HH:mm:ss". LibVersion is what
					// CreateModelInstance compares to decide on migration.
					xDocOut.Save(xmlPath);

					// write icon
					if (!overrideExisting || model.CustomIconName == null)
						if (model is IHasLibraryObject)
						{
							// This is reached only for a new name, or for an override whose model
							// has no custom icon. Otherwise the icon already in the folder is left
							// as it is.
							var definition = ((IHasLibraryObject)model).GetDefinition();
							if (definition != null)
							{
								var iconLibPath = definition.GetIconFullPath();
								string ignoreFuInterprete = null;
								using (var fSrc = libSystem.GetStream(iconLibPath, out ignoreFuInterprete))
								{
									using (System.IO.FileStream fDest = System.IO.File.Create(iconPath))
									{
										try
										{
											// A failed copy is reported but does not fail the
											// export; true is still returned.
											fSrc.CopyTo(fDest);
										}
										catch (Exception ex)
										{
											SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox(ex.Message, "IDS_Error", MessageBoxButton.OK, MessageBoxImage.Hand);
										}
									}
								}
							}
						}
					return true;
				}
				catch (Exception ex)
				{
					// Invalid path characters and file errors are reported as a bad name, and the
					// loop asks again. Exceptions of other types propagate.
					if ((ex is ArgumentException) || (ex is System.IO.IOException))
						SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox("IDS_Incorrect_Name", "IDS_Warning",
							MessageBoxButton.OK, MessageBoxImage.Warning);
					else if (ex is UnauthorizedAccessException)
						SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox(ex.Message, "IDS_Error", MessageBoxButton.OK, MessageBoxImage.Hand);
					else throw;
					continue;
				}
			}
			return false;
		}


		/// <summary>
		/// A call that passes only the first eleven arguments binds to the overload above, since C#
		/// prefers the candidate that omits no optional parameter. This overload is reached only
		/// when at least one description is given. It writes descDE, descEN and descES instead of
		/// IsHide.
		/// </summary>
		protected static bool ExportToLibrary(ILibExportableObjectM model,
			Predicate<ICloneableObj> cloneFilter,
			ElementTypes elementType,
			string idePrefix,
			string instanceLogType,
			string pathToUserFolder,
			string pathToStoreFolder,
			string idsDefaultName,
			string idsStoreName,
			string helpKeyword,
			bool overrideExisting = false,
			string DEdesc = "",
			string ENdesc = "",
			string ESdesc = ""
			)
		{

			var libSystem = SafePlcApi.Current.LibraryProvider.LibrarySystem;
			if (libSystem == null) return false;
			if (!System.IO.Directory.Exists(pathToUserFolder))
			{
				try
				{
					System.IO.Directory.CreateDirectory(pathToUserFolder);
				}
				catch (Exception ex)
				{
					SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox(ex.Message, "IDS_Error", MessageBoxButton.OK, MessageBoxImage.Hand);
					return false;
				}
			}

			if (!System.IO.Directory.Exists(pathToUserFolder)) return false;
			var name = model.Name ?? LocalizationMgr.GetString(idsDefaultName);
			while (true)
			{
				if (!overrideExisting)
				{
					name = SafePlcApi.Current.SimpleDialogProvider.ShowEditBox("IDS_Export_To_Library", "IDS_Name", name);
					if (name == null) break;
				}
				if (String.IsNullOrWhiteSpace(name))
				{
					SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox("IDS_Incorrect_Name", "IDS_Warning",
						MessageBoxButton.OK, MessageBoxImage.Warning);
					if (overrideExisting) break;
					continue;
				}
				try
				{
					// computing pathes
					var path = pathToUserFolder + "\\" + name;

					// if there is already name in store item -> ask for creating new name
					if (System.IO.Directory.Exists(pathToStoreFolder))
					{
						if (System.IO.Directory.EnumerateDirectories(pathToStoreFolder).Any((subDir) => (System.IO.Path.GetFileName(subDir) == name)))
						{
							var msg = LocalizationMgr.GetStringFormat("IDS_Item_Exists_In", LocalizationMgr.GetString(idsStoreName));
							SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox(msg, "IDS_Warning",
								MessageBoxButton.OK, MessageBoxImage.Warning);
							if (overrideExisting) break;
							continue;
						}
					}

					// if there is already name in user library -> ask if want to override.
					if (System.IO.Directory.Exists(path))
					{
						if (!overrideExisting)
						{
							var result = SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox("IDS_Item_Exists_Override_It", "IDS_Warning",
								MessageBoxButton.YesNo, MessageBoxImage.Warning);
							if (result != MessageBoxResult.Yes) continue;
						}
					}
					else
					{
						System.IO.Directory.CreateDirectory(path);
					}

					// creating new item
					var zipPath = System.IO.Path.Combine(path, name + ".zip");
					var xmlPath = System.IO.Path.Combine(path, "def_" + name + ".xml");

					string iconName;
					if (overrideExisting)
						iconName = model.CustomIconName ?? name + ".png";
					else
						iconName = name + ".png";

					string iconPath = System.IO.Path.Combine(path, iconName);

					// clone and write model
					model.BeforeSave();
					CloneMgr clonnerForSaving = new CloneMgr();
					clonnerForSaving.CloneFilter = cloneFilter;
					var clonedModel = clonnerForSaving.Clone(model);

					var serializer = new System.Runtime.Serialization.DataContractSerializer(model.GetType(), null, int.MaxValue, false, true, null);
					var builder = new StringBuilder();
					var settings = new System.Xml.XmlWriterSettings { Indent = true, Encoding = Encoding.UTF8 };
					System.Xml.XmlWriter writer = System.Xml.XmlWriter.Create(builder, settings);
					serializer.WriteObject(writer, clonedModel);
					writer.Close();

					var unicode = new System.Text.UTF8Encoding();
					var bytes = unicode.GetBytes(builder.ToString());
					using (var zipFComp = System.IO.File.Create(zipPath))
					{
						using (var zipFUnc = new System.IO.Compression.GZipStream(zipFComp, System.IO.Compression.CompressionMode.Compress))
						{
							zipFUnc.Write(bytes, 0, bytes.Length);
						}
					}

					// write definition.xml
					var xDocOut = new System.Xml.Linq.XDocument(
						new System.Xml.Linq.XDeclaration("1.0", "utf-8", "yes"),
						new System.Xml.Linq.XElement("Root",
							new System.Xml.Linq.XAttribute("Version", "1"),
							new System.Xml.Linq.XElement(elementType.ToString(),
								new System.Xml.Linq.XAttribute("Version", "1"),
								new System.Xml.Linq.XAttribute("Id", idePrefix + name),
								new System.Xml.Linq.XAttribute("LogicalTypes", instanceLogType),
								new System.Xml.Linq.XAttribute("DisplayName", name),
								new System.Xml.Linq.XAttribute("LibraryIcon", iconName),
								new System.Xml.Linq.XAttribute("Branding", AppInfo.BrandingNameOrDefault),
								new System.Xml.Linq.XAttribute("LibVersion", libSystem.Version),
								new System.Xml.Linq.XAttribute("ProgramVersion", System.Reflection.Assembly.GetEntryAssembly().GetName().Version.ToString()),
								new System.Xml.Linq.XAttribute("ZipFile", name + ".zip"),
								new System.Xml.Linq.XAttribute("HelpKeyword", String.IsNullOrEmpty(helpKeyword) ? "" : helpKeyword),
								new System.Xml.Linq.XAttribute("IsLocked", ((model is ILockableObjectM) && (((ILockableObjectM)model).IsLocked()))),
								new System.Xml.Linq.XAttribute("LockedTime", ((model is ILockableObjectM) ? ((ILockableObjectM)model).LockedTime.ToString(System.Globalization.CultureInfo.InvariantCulture) : "")),
								new System.Xml.Linq.XAttribute("LockedBy", ((model is ILockableObjectM) && (!String.IsNullOrEmpty(((ILockableObjectM)model).LockedBy)) ? ((ILockableObjectM)model).LockedBy : "")),
								new System.Xml.Linq.XAttribute("descDE", DEdesc),
								new System.Xml.Linq.XAttribute("descEN", ENdesc),
								new System.Xml.Linq.XAttribute("descES", ESdesc)
				)));
					xDocOut.Save(xmlPath);

					// write icon
					if (!overrideExisting || model.CustomIconName == null)
						if (model is IHasLibraryObject)
						{
							var definition = ((IHasLibraryObject)model).GetDefinition();
							if (definition != null)
							{
								var iconLibPath = definition.GetIconFullPath();
								string ignoreFuInterprete = null;
								using (var fSrc = libSystem.GetStream(iconLibPath, out ignoreFuInterprete))
								{
									using (System.IO.FileStream fDest = System.IO.File.Create(iconPath))
									{
										try
										{
											fSrc.CopyTo(fDest);
										}
										catch (Exception ex)
										{
											SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox(ex.Message, "IDS_Error", MessageBoxButton.OK, MessageBoxImage.Hand);
										}
									}
								}
							}
						}
					return true;
				}
				catch (Exception ex)
				{
					if ((ex is ArgumentException) || (ex is System.IO.IOException))
						SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox("IDS_Incorrect_Name", "IDS_Warning",
							MessageBoxButton.OK, MessageBoxImage.Warning);
					else if (ex is UnauthorizedAccessException)
						SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox(ex.Message, "IDS_Error", MessageBoxButton.OK, MessageBoxImage.Hand);
					else throw;
					continue;
				}
			}
			return false;
		}
	}

	/// <summary>
	/// Library object for a stored group
	/// </summary>
	internal class LibraryStoredGroup : LibraryStoredObject
	{
		/// <summary>
		/// IsUserObject getter
		/// </summary>
		public override bool IsUserObject
		{
			// Only items with the "StoredUserGroup" logical type are user objects, which affects
			// how DeserializeObject resolves their path.
			get { return this.HasLogicalType("StoredUserGroup"); }
		}

		/// <summary>
		/// DeserializedObjectType getter
		/// </summary>
		public override Type DeserializedObjectType
		{
			get { return typeof(LogicalGroupM); }
		}

		/// <summary>
		/// PreviewElementM getter
		/// </summary>
		public override LogicalElementM PreviewElementM
		{
			// Each read deserializes on first use and then returns a fresh clone.
			get { return CreateModelInstance() as LogicalElementM; }
		}

		/// <summary>
		/// ElementType getter
		/// </summary>
		public override ElementTypes ElementType
		{
			get { return ElementTypes.StoredGroup; }
		}

		/// <summary>
		/// ExportToLibrary function
		/// </summary>
		/// <param name="model">LogicalGroupM model parameter</param>
		/// <param name="overrideExisting">Flag should existing be overriden</param>
		/// <returns>true if library is exported, false if not</returns>
		public static bool ExportToLibrary(LogicalGroupM model, bool overrideExisting = false)
		{
			// First() throws InvalidOperationException when the group has no VisualGroupM. That
			// group's sheet decides which connections count as internal.
			var visualGroupSheetM = model.VisualElementsM.OfType<VisualGroupM>().First().GetFirstAncestorAs<SheetM>();
			// Returning false leaves an object out of the clone that gets serialized.
			Predicate<ICloneableObj> cloneFilter = obj =>
								{
									// ignore titles
									if (obj is VisualTitleItemM) return false;

									var conItem = obj as IConItem;
									if ((conItem != null) &&
									   !(conItem is VisualConnectorM))
									{
										// A connection item whose connection belongs to the
										// group's own sheet is internal, so it is left out of the
										// stored copy. VisualConnectorM items are always kept.
										var connectionOwnerSheet = conItem.ConnectionM != null ? conItem.ConnectionM.Owner.GetFirstAncestorAs<SheetM>() : null;
										// ignore internamlly connected connection items
										if (connectionOwnerSheet == visualGroupSheetM)
											return false;
									}
									return true;
								};

			return ExportToLibrary(model,
				cloneFilter,
				ElementTypes.StoredGroup,
				"IDE_StoredGroup_",
				"StoredGroup",
				PropertiesProvider.PathUserGroups,
				SafePlcApi.Current.LibraryProvider.GetPathToGroupStore(),
				"IDS_Group",
				"IDS_Group_Store",
				"HELP_LIB_GROUPS",
				overrideExisting);

		}
		/// <summary>
		/// CreateInstances function
		/// </summary>
		/// <param name="library">Library that is loaded</param>
		/// <param name="insertPoint">Insert point of the element</param>
		/// <param name="requestTo">Not important scheme type</param>
		/// <param name="preview">Flag represents preview</param>
		/// <param name="logicalParent">Logical parent reference</param>
		/// <param name="visualParent">Visual parent reference</param>
		/// <param name="childCat">Child category</param>
		/// <param name="activeMaster">Active master of sheet</param>
		/// <returns>ObjectM instances created from library source</returns>
		public override IEnumerable<ObjectM> CreateInstances(
			LibraryProvider library,
			Point insertPoint,
			SchemeTypeM requestTo,
			bool preview,
			ObjectM logicalParent,
			ObjectM visualParent,
			ChildCategory childCat,
			LogicalDeviceVM activeMaster)
		{
			var m = this.CreateModelInstance() as LogicalGroupM;
			if (m == null) return null;

			// Every visual child is placed at the same absolute insert point. Their relative
			// positions are not kept by this loop.
			foreach (var child in m.VisualElementsM)
			{
				// Normal insertion;
				child.VisualData.SetAbsPosX(insertPoint.X);
				child.VisualData.SetAbsPosY(insertPoint.Y);
			}
			// References to library objects are set only after placement.
			m.SetReferencesToLibraryObjects();
			return new List<ObjectM>() { m };



		}
	}

	/// <summary>
	/// Library element that creates logical titles
	/// </summary>
	internal class LibraryLogicalTitle : LibraryLogicalElement
	{
		/// <summary>
		/// Virtual function for creating instance of LogicalTitleM
		/// </summary>
		/// <param name="visualData">VisualData reference</param>
		/// <param name="elementData">ElementData reference</param>
		/// <param name="logicalParent">Logical parent relative to this instance</param>
		/// <param name="activeMaster">Active master of the sheet</param>
		/// <returns>New LogicalTitleM ObjectM</returns>
		protected override ObjectM CreateInstance(
			VisualData visualData,
			ElementData elementData,
			ObjectM logicalParent,
			LogicalDeviceVM activeMaster)
		{
			return new LogicalTitleM(this.Version, elementData);
		}
	}

	/// <summary>
	/// Library element that creates visual title items
	/// </summary>
	internal class LibraryVisualTitleItem : LibraryElement
	{
		/// <summary>
		/// Virtual function for creating instance of VisualTitleItemM
		/// </summary>
		/// <param name="visualData">VisualData model reference</param>
		/// <param name="elementData">ElementData model reference</param>
		/// <param name="logicalParent">Logical parent relative to this instance</param>
		/// <param name="activeMaster">Active master on sheet</param>
		/// <returns>New VisualTitleItemM ObjectM</returns>
		protected override ObjectM CreateInstance(
			VisualData visualData,
			ElementData elementData,
			ObjectM logicalParent,
			LogicalDeviceVM activeMaster)
		{
			return new VisualTitleItemM(this.Version, elementData, visualData);
		}

		/// <summary>
		/// CreateInstances function
		/// </summary>
		/// <param name="library">Library that is loaded</param>
		/// <param name="insertPoint">Insert point of the element</param>
		/// <param name="requestTo">Not important scheme type</param>
		/// <param name="preview">Flag represents preview</param>
		/// <param name="logicalParent">Logical parent reference</param>
		/// <param name="visualParent">Visual parent reference</param>
		/// <param name="childCat">Child category</param>
		/// <param name="activeMaster">Active master of sheet</param>
		/// <returns>ObjectM instances created from library source</returns>
		public override IEnumerable<ObjectM> CreateInstances(
			LibraryProvider library,
			Point insertPoint,
			SchemeTypeM requestTo,
			bool preview,
			ObjectM logicalParent,
			ObjectM visualParent,
			ChildCategory childCat,
			LogicalDeviceVM activeMaster)
		{
			// A drop is accepted when the request is Dravevio, when no drop schemes are defined,
			// or when the requested scheme is listed.
			if ((requestTo != SchemeTypeM.Dravevio) &&
				!this.IsDropSchemesNullOrEmpty() &&
				!this.IsInDropSchemes(requestTo))
				return null;

			var point = insertPoint;
			var ret = base.CreateInstances(library, point, requestTo, preview, logicalParent, visualParent, childCat, activeMaster);
			if (ret == null) return null;

			VisualTitleItemM title;
			foreach (var elem in ret)
			{
				title = (VisualTitleItemM)elem;
				// The drop target is the first listed drop scheme, not the requested scheme.
				title.DropTarget = this.GetFirstDropSchemeType();
			}
			return ret;
		}
	}
}
