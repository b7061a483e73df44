/*
 * Loads the SafePLC library tree from def_folder_library.xml into an id-keyed dictionary, attaches
 * deferred includes, adds user-stored objects, and then loads library_structure.xml and the DiDyn
 * enum and dict files through loadStructure. Individual profiles and slaves are parsed into the
 * same dictionary. RemoveSlave deletes a slave from the structure file and from disk, and the
 * caches can be cleared or reloaded. Branding, version, theme and feature flags are read by
 * initParams the first time one of them is accessed. Storage operations are abstract and supplied
 * by a subclass.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web.Script.Serialization;
using System.Windows.Media;
using System.Xml.Linq;
using SafePLC.Core.Interfaces;
using SafePLC.Core.UndoFw;
using SafePLC.Core.Utilities;
using SafePLC.MVVM.Model;
using AlneZo;

namespace SafePLC.Core
{
	internal abstract partial class LibraryBaseSystem : ILibrarySystem
	{
		/// <summary>
		/// Shared by Load, LoadProfile, LoadSlave and ClearObjectByID, each of which passes it by
		/// ref into the XML parser.
		/// </summary>
		private readonly Dictionary<String, LibraryObject> _libDictionary = new Dictionary<String, LibraryObject>();
		
		/// <summary>
		/// Keyed by the caller's relPath. Entries leave it only through RefreshImage; ClearCaches
		/// does not touch it.
		/// </summary>
		private readonly Dictionary<String, ImageSource> _imageCache = new Dictionary<String, ImageSource>(); 

		private String _branding;
		
		private String _version;
		
		private String _defaulttheme;

		private bool _brandingkey;

		/// <summary>
		/// Like the fields around it, this is written only by initParams, in the same parse as
		/// _branding.
		/// </summary>
		private bool _RPCActivate;

		private bool _SelectEthernetPort;

		private bool _SCXSerialDialog;

		private bool _ShowK2S;

		private bool _NoSaveAsPDF;

		private String _HelpUrl;

		private bool _ExtendedGroup;
		private string _DefaultDiagnosis;
		private string _DefaultMasterLibID;

		// Stores each LibraryObject with the id of an included object, to be
		// resolved after loading all lib objects
		public static List<KeyValuePair<LibraryObject, string>> LibraryObjectIncludes = 
			new List<KeyValuePair<LibraryObject, string>>();

		#region Public Interface

		protected LibraryBaseSystem(string rootPath)
		{
			RootPath = rootPath;
		}

		public abstract T ParseXaml<T>(string relPath, ref string error) where T : class;

		public abstract Stream GetStream(string relPath, ref string error);

		public abstract string GetText(string relPath);

		public abstract bool FileExists(string relPath);

		public abstract bool DirectoryExists(string relPath);

		public abstract List<string> EnumerateFiles(string directoryRelPath, string fileNamePrefix, string extension);

		public abstract List<string> EnumerateFilesRecursive(string directoryRelPath, string fileNamePrefix, string extension);

		public abstract List<string> EnumerateDirectories(string directoryRelPath);

		public abstract DateTime GetFileLastModifiedTime(string relPath);

		public abstract bool ExportLibrary(string outputPath);

		/// <summary>
		/// Write-side storage operations. RemoveSlave uses RemoveDirectory and AddFile to update
		/// the library on disk.
		/// </summary>
		public abstract bool SaveLibrary();

		public abstract void AddFile(string path, string content, ref string error);

		public abstract void AddFile(string path, byte[] content, ref string error);

		public abstract List<string> getExistingProfiles(string profilesLibraryPath);

		public abstract List<string> getExistingProfilesIDs(string profilesLibraryPath);

		public abstract void CreateDirectory(string newProfileFunctionalFolder);

		public abstract void RemoveDirectory(string folderPath);

		public abstract void CopyFile(string source, string target);

		/// <summary>
		/// Get the Dictionary(IdList) of all LibraryObjects. Id as Key and LibraryObject as Values
		/// </summary>
		public Dictionary<String, LibraryObject> LibDictionary
		{
			get { return _libDictionary; }
		}

		/// <summary>
		/// Get the RootObject of the library.
		/// <remarks>
		/// The RootObject is the folder which has as parent null in the def_folder_library.xml.
		/// </remarks>
		/// </summary>
		public LibraryObject RootObject { get; protected set; }

		/// <summary>
		/// Get the root Path of the library.
		/// </summary>
		public String RootPath { get; protected set; }

		/// <summary>
		/// Get Tree structure of library, it contains every structure that is
		/// defined within the structure tags of library_structure.xml
		/// </summary>
		public LibraryStructures LibraryStructures { get; protected set; }
		/// <summary>
		/// While _branding is null, the getter runs initParams, which fills every metadata field in
		/// one parse.
		/// </summary>
		public String Branding
		{
			get
			{
				if (_branding == null)
				{
					initParams();
				}

				return _branding;
			}

		}

		public String Version
		{
			get
			{
				if (_version == null)
				{
					initParams();
				}
				
				return _version;
			}

		}
		
		public String DefaultTheme
		{
			get
			{
				if (_defaulttheme == null)
				{
					initParams();
				}
				
				return _defaulttheme;
			}

		}
		
		/// <summary>
		/// The bool flags use _branding as their loaded marker, since a bool has no null state. If
		/// the info file leaves branding null, every read parses the file again.
		/// </summary>
		public bool BrandingKey
		{
			get
			{
				if (_branding == null)
				{
					initParams();
				}
				
				return _brandingkey;
			}
		}

		public bool RPCActivate
		{
			get
			{
				if (_branding == null)
				{
					initParams();
				}
				
				return _RPCActivate;
			}
		}

		public bool SelectEthernetPort
		{
			get
			{
				if (_branding == null)
				{
					initParams();
				}
				
				return _SelectEthernetPort;
			}
		}
		public bool SCXSerialDialog
		{
			get
			{
				if (_branding == null)
				{
					initParams();
				}

				return _SCXSerialDialog;
			}
		}

		public bool ExtendedGroup
		{
			get
			{
				if (_branding == null)
				{
					initParams();
				}

				return _ExtendedGroup;
			}
		}

		/// <summary>
		/// Drops the cached image so that the next GetImage call reads the file again. Does nothing
		/// for a path that is not cached.
		/// </summary>
		public virtual void RefreshImage(string relPath)
		{
			if (_imageCache.ContainsKey(relPath))
			{
				_imageCache.Remove(relPath);
			}
		}

		/// <summary>
		/// Checks the cache first, then relPath as given, then relPath with a leading "Library\"
		/// stripped and combined with RootPath. Returns null when neither exists. A null from
		/// Utils.GetImage is returned without caching, so a failed decode is retried on the next
		/// call.
		/// </summary>
		public virtual ImageSource GetImage(string relPath)
		{
			if (_imageCache.ContainsKey(relPath))
			{
				return _imageCache[relPath];
			}

			var fullPath = relPath;
			if (!FileExists(fullPath))
			{
				if (fullPath.StartsWith(@"Library\"))
				{
					fullPath = fullPath.Substring(@"Library\".Length); //remove 'Library\' from path
				}
				fullPath = Path.Combine(this.RootPath, fullPath);

				if (!FileExists(fullPath))
				{
					return null;
				}
			}

			string error = null;
			var image = Utils.GetImage(GetStream(fullPath, ref error));

			if (image == null)
			{
				return null;
			}
			image.Freeze();
			_imageCache.Add(relPath, image);
			return image;
		}

		/// <summary>
		/// Returns false when the root path is missing, the root XML fails or is not a
		/// LibraryFolder, or loadStructure fails. Include errors are appended but do not fail the
		/// load.
		/// </summary>
		public bool Load(ref String error)
		{
			var fileName = "def_folder_library.xml";

			// Root Path must exists
			if (!Directory.Exists(RootPath) && !File.Exists(RootPath))
			{
				// check if path exists 
				if (error != null)
				{
					error += LocalizationMgr.GetString("IDS_File_System_Library_Not_Found");
				}

				return false;
			}

			// Loading must not record undo steps; the previous undo state is restored before
			// every return that follows.
			var oldUndo = UndoRoot.Current.IsUndoEnabled;
			UndoRoot.Current.IsUndoEnabled = false;
			var _dict = LibDictionary;
			RootObject = XmlExtension.GetLibraryObjectFromXml(null, fileName, null, ref _dict, ref error);

			//there was an error
			if (RootObject == null)
			{
				UndoRoot.Current.IsUndoEnabled = oldUndo;
				return false;
			}
			//a LibraryFolder obj has been correctly created but it's the wrong one, an error occurred
			if (!(RootObject is LibraryFolder))
			{
				error += LocalizationMgr.GetString("IDS_File_System_Library_Not_Found");
				UndoRoot.Current.IsUndoEnabled = oldUndo;
				return false;
			}
			
			//sort to add back-includes
			List<LibraryObject> toRemove = new List<LibraryObject>();
			// Attaches each pending include as a child of its declaring object. A missing id is
			// reported and queued for pruning only when error is non-null. With a null error the
			// failure is silent and nothing is pruned.
			foreach (var pair in LibraryObjectIncludes)
			{
				LibraryObject obj = pair.Key;
				String includeValue = pair.Value;

				if (_dict.ContainsKey(includeValue) && _dict[includeValue] != null)
				{
					obj.AddChild(_dict[includeValue]);
				}
				else
				{
					if (error != null)
					{
						error += LocalizationMgr.GetStringFormat(
							"IDS_Error_Include_Lib_Object_Not_Found", pair.Value,
							pair.Key.Path) + Environment.NewLine;
						toRemove.Add(obj);
					}
				}
			}

			// Cleared so the pairs do not carry over into the next Load.
			LibraryObjectIncludes.Clear();
			
			//remove all child of lib objects with errors
			while (toRemove.Count > 0)
			{
				// For each queued object, every entry not yet queued that lists it as a direct
				// child is queued too, and then the object is dropped by Id. Example: a failed
				// include on element E inside folder F: E queues F, F queues its parent, and so on
				// up to the root, and all of them leave the dictionary.
				var toDel = toRemove.First();
				foreach (var lib in _dict)
				{
					var libObj = lib.Value;
					if (!toRemove.Contains(libObj) && libObj.Children.Any(ch => ch == toDel))
					{
						toRemove.Add(libObj);
					}
				}

				if (_dict.ContainsKey(toDel.Id))
					_dict.Remove(toDel.Id);
				toRemove.Remove(toDel);
			}
			
			ParseUserStoredObjects(_dict, ref error);
			UndoRoot.Current.IsUndoEnabled = oldUndo;
			// Undo is restored before the structure load runs, so it is enabled while
			// loadStructure executes.
			return loadStructure();
		}

		/// <summary>
		/// Sets ImportedItemList to a new empty list first. It uses its own local error string, so
		/// its messages never reach the caller of Load. Returns false only when
		/// library_structure.xml fails to parse.
		/// </summary>
		public bool loadStructure()
		{
			var error = "";
			SafePLC.SafePlcApi.Current.LibraryProvider.ImportedItemList = new List<String>();
			// Load LibraryStructures itself
			LibraryStructures = MVVM.Model.LibraryStructures.ParseLibraryStructureXml("library_structure.xml",
				ref error);

			if (LibraryStructures == null)
			{
				return false;
			}

			XElement xml;

			// Load Dyn Enums
			xml = XmlExtension.LoadXmlWithVersionCheck(null, System.IO.Path.Combine("Devices", "Connection", "DiDyn", "di_dyn_enums.xml"), ref error, "Root");
			DynEnums.Reset();
			DynEnums.Parse(xml, null, ref error);

			// Load Dyn Dicts
			xml = XmlExtension.LoadXmlWithVersionCheck(null, System.IO.Path.Combine("Devices", "Connection", "DiDyn", "di_dyn_dicts.xml"), ref error, "Root");
			DynDicts.Reset();
			DynDicts.Parse(xml, null, ref error);

			return true;
		}

		/// <summary>
		/// Reads the file with a version check and forwards it with replace set to false.
		/// </summary>
		public LibraryObject LoadProfile(String path, LibraryObject parent, ref String error)
		{
			var profileFile = XmlExtension.LoadXmlWithVersionCheck(null, path, ref error);
			return LoadProfile(profileFile, path, parent, false, ref error);
		}

		/// <summary>
		/// Parses a profile under parent, using ProfilesParent when parent is null. With a null
		/// element the file at path is parsed; otherwise the given XML is used, honouring replace.
		/// A LibraryFolder result replaces RootObject and RootObject is returned. Any other result,
		/// including null, is returned unchanged.
		/// </summary>
		public LibraryObject LoadProfile(XElement element, string path, LibraryObject parent, bool replace, ref String error)
		{
			//Root Path has to exists
			if (!Directory.Exists(RootPath) && !File.Exists(RootPath))
			{
				//check if path exists 
				if (error != null)
				{
					error += LocalizationMgr.GetString("IDS_File_System_Library_Not_Found");
				}

				return null;
			}
			var _dict = LibDictionary;
			
			if (parent == null)
			{
				parent = XmlExtension.ProfilesParent;
			}

			if (element == null)
			{
				var obj = XmlExtension.GetLibraryObjectFromXml(null, path, parent, ref _dict, ref error);
				if (obj is LibraryFolder)
				{
					RootObject = (LibraryFolder)obj;
				}
				else
				{
					return obj;
				}
			}
			else
			{
				var obj = XmlExtension.GetLibraryObjectFromRootXElement(element, null, path, parent, replace, ref _dict, ref error);
				if (obj is LibraryFolder)
				{
					RootObject = (LibraryFolder)obj;
				}
				else
				{
					return obj;
				}
			}

			return RootObject;
		}

		public LibraryObject LoadSlave(string path, LibraryObject parent, ref String error)
		{
			XElement slaveFile = XmlExtension.LoadXmlWithVersionCheck(null, path, ref error);
			return LoadSlave(slaveFile, path, parent, ref error);
		}

		/// <summary>
		/// If the id on the element's first child is already in LibDictionary, that entry is
		/// returned and nothing is parsed again. Otherwise the parse result is stored in
		/// RootObject, which is then returned. An IOException leaves RootObject unchanged and still
		/// returns it.
		/// </summary>
		public LibraryObject LoadSlave(XElement element, string path, LibraryObject parent, ref String error)
		{
			try
			{
				//Root Path has to exists
				if (!Directory.Exists(RootPath) && !File.Exists(RootPath))
				{
					//check if path exists 
					if (error != null)
					{
						error += LocalizationMgr.GetString("IDS_File_System_Library_Not_Found");
					}

					return null;
				}

				if (element != null)
				{
					// Requires the first node of element to be an XElement carrying an Id
					// attribute. Otherwise the cast or .Value throws, and only IOException is
					// caught here.
					var id = ((XElement)element.FirstNode).Attribute("Id").Value;
					if (LibDictionary.ContainsKey(id))
					{
						return LibDictionary[id];
					}
				}

				var _dict = LibDictionary;

				if (element == null)
				{
					RootObject = XmlExtension.GetLibraryObjectFromXml(null, path, parent, ref _dict, ref error);
				}
				else
				{
					RootObject = XmlExtension.GetLibraryObjectFromRootXElement(element, null, path, parent, ref _dict, ref error);
				}
			}
			catch (IOException)
			{
			}

			return RootObject;
		}

		/// <summary>
		/// Removes every Item inside a Structure whose text equals the object's Id, deletes the
		/// folder holding the object's file, writes the edited XML back and reloads the structure.
		/// The object itself stays in LibDictionary.
		/// </summary>
		public void RemoveSlave(LibraryObject libObject)
		{
			var error = "";
			XElement libStructure = XmlExtension.LoadXmlWithVersionCheck(null, "library_structure.xml", ref error, "LibraryStructures");
			foreach (XElement structure in libStructure.Elements())
			{
				if (structure.Name == "Structure")
				{
					// ToArray takes a snapshot of the descendants, so item.Remove does not break
					// the iteration.
					foreach (XElement item in structure.Descendants().ToArray())
					{
						if (item.Name.LocalName == "Item")
						{
							if (!String.IsNullOrEmpty(item.Value) && item.Value.Equals(libObject.Id))
							{
								item.Remove();
							}
						}
					}
				}
			}

			RemoveDirectory(Path.GetDirectoryName(libObject.Path));

			// The edited XML is written through the LibrarySystem of the global LibraryProvider,
			// not through this instance.
			SafePlcApi.Current.LibraryProvider.LibrarySystem.AddFile("library_structure.xml", libStructure.ToString(), ref error);
			((LibraryBaseSystem)SafePlcApi.Current.LibraryProvider.LibrarySystem).loadStructure();
		}

		/// <summary>
		/// Re-parses a single object. The stored entry replaces the libraryObject argument, its
		/// dictionary entry is removed, and it is parsed again from its own Path under its own
		/// Parent. The new object is not returned, and parse errors are discarded.
		/// </summary>
		public void ClearObjectByID(String id, LibraryObject libraryObject)
		{
			if (LibDictionary != null)
			{
				if (LibDictionary.ContainsKey(id))
				{
					libraryObject = LibDictionary[id];
					LibDictionary.Remove(id);
					var _dict = LibDictionary;
					String error = "";
					XmlExtension.GetLibraryObjectFromXml(null, libraryObject.Path, libraryObject.Parent, ref _dict, ref error);
				}

			}
		}

		/// <summary>
		/// Reload all imported Profiles from the UserProfilesFolder and UserGroupsFolder.
		/// <remarks>Only those that are described in the def.xml Information with IsUser="1"</remarks> 
		/// </summary>
		public void ReloadUserStoredObjects()
		{
			//update the profiles in the loaded library
			foreach (var obj in LibDictionary.ToArray())
			{
				var id = obj.Key;
				var libObj = obj.Value as LibraryStoredObject;

				if (libObj == null)
				{
					continue;
				}
				if (!libObj.IsUserObject)
				{
					continue;
				}
				// The ToArray snapshot above lets entries be removed here without breaking the
				// loop.
				LibDictionary.Remove(id);
			}
			String error = null;
			ParseUserStoredObjects(LibDictionary, ref error);
		}

		public LibraryObject GetLibraryObject(string id)
		{
			if (LibDictionary == null)
			{
				return null;
			}
			if (!LibDictionary.ContainsKey(id))
			{
				return null;
			}
			return LibDictionary[id];
		}

		public bool ContainsLibraryObjectId(string id)
		{
			return LibDictionary.ContainsKey(id);
		}

		/// <summary>
		/// First the provider reloads, then ClearCaches empties LibDictionary and the pending
		/// includes, then Load rebuilds everything. The error text is discarded, and the image
		/// cache is kept.
		/// </summary>
		public void ReloadAllObjects()
		{
			var error = "";
			SafePlcApi.Current.LibraryProvider.ReloadLibrary(ref error);
			ClearCaches();
			Load(ref error);
		}

		public void ClearCaches()
		{
			LibDictionary.Clear();
			LibraryObjectIncludes.Clear();
		}

		/// <summary>
		/// ParseElementRest fills includeIds. Each known include that is still partially parsed is
		/// completed recursively. Returns true when ParseElementRest returns non-null or libO is
		/// not a LibraryElement. Parse text is stored on the element and added to error.
		/// </summary>
		public bool ParseObjectRest(ref LibraryObject libO, ref string error)
		{
			var includeIds = new List<String>();
			bool unparsed = false;
			var oldUndo = UndoRoot.Current.IsUndoEnabled;
			UndoRoot.Current.IsUndoEnabled = false;
			var asLibE = libO as LibraryElement;

			if (asLibE != null)
			{
				string errorRest = "";
				if (XmlExtension.ParseElementRest(null, asLibE.Path, asLibE, ref errorRest, includeIds) != null)
				{
					unparsed = true;
				}

				if (!String.IsNullOrEmpty(errorRest))
				{
					asLibE.ParseErrorsRest = errorRest;
				}

				if (!String.IsNullOrEmpty(errorRest))
					error += errorRest;
			}
			else
			{
				unparsed = true;
			}

			foreach (string id in includeIds)
			{
				if (ContainsLibraryObjectId(id))
				{
					var libO_inc = GetLibraryObject(id);
					if (libO_inc.IsParsedPartially)
						ParseObjectRest(ref libO_inc, ref error);
				}
			}

			UndoRoot.Current.IsUndoEnabled = oldUndo;
			return unparsed;
		}

		/// <summary>
		/// Example: "Elems\Valve\def.xml" with culture "de-DE" searches "Elems\Valve\Desc" for
		/// fileBaseName*.extension. It picks the first name containing "de-DE", then one containing
		/// "en-US", then any file. Matching is a case-insensitive substring test.
		/// </summary>
		public string GetDescriptionFile(string libEleFolderPath, string fileBaseName, string extension)
		{
			 // Get "Desc" folder path, which is in the Element folder itself
			var descPath = Path.GetDirectoryName(libEleFolderPath);
			if (descPath == null)
			{
				return null;
			}
			descPath = Path.Combine(descPath, "Desc");
			if (!DirectoryExists(descPath))
			{
				return null;
			}
			var files = EnumerateFiles(descPath, fileBaseName, extension);

			var file = files.FirstOrDefault(f => f.ToLowerInvariant().Contains(SafePLC.SafePlcApi.Current.LocalizationMgr.CurrentCultureName.ToLowerInvariant()));
			if (file == null)
			{
				file = files.FirstOrDefault(f => f.ToLowerInvariant().Contains("en-US".ToLowerInvariant()));
			}
			if (file == null)
			{
				file = files.FirstOrDefault();
			}
			if (file == null)
			{
				return null;
			}
			return Path.Combine(descPath, file);
		}

		#endregion

		#region X

		/// <summary>
		/// Read informations from the library info file
		/// </summary>
		private void initParams()
		{
			String error = null;
			// One call fills every metadata field through out parameters. The error text is
			// discarded.
			PublicUtils.ParseLibraryInfo(RootPath, PropertiesProvider.LibraryInfoPath,  out _branding, out _version, out _defaulttheme, out _brandingkey, out _RPCActivate, out _SCXSerialDialog, out _ShowK2S, out _HelpUrl, out _ExtendedGroup , out _DefaultDiagnosis ,out _SelectEthernetPort, out _DefaultMasterLibID, out _NoSaveAsPDF, ref error);
		}

		/// <summary>
		/// Parse all user-imported GroupProfiles and ComplexProfiles from their folders
		/// </summary>
		/// <param name="libDictionary"></param>
		private static void ParseUserStoredObjects(Dictionary<String, LibraryObject> libDictionary, ref String error)
		{
			// Only user groups and complex profiles are scanned, each paired with the logical type
			// given to the objects found under it. Each subfolder contributes its first def*.xml.
			// Failures inside one subfolder skip just that subfolder.
			var userFoldersType = new Dictionary<String, String>(2)
			{
				{ PropertiesProvider.PathUserGroups, "StoredUserGroup" },
				{ PropertiesProvider.PathUserComplexProfiles, "StoredUserProfile" }
			};

			foreach (var fType in userFoldersType)
			{
				var pathUserObject = fType.Key;
				var logicalType = fType.Value;

				if (!Directory.Exists(pathUserObject))
				{
					continue;
				}

				IEnumerable<DirectoryInfo> functionalNameDirectories = Enumerable.Empty<DirectoryInfo>();
				try
				{
					functionalNameDirectories = new DirectoryInfo(pathUserObject).EnumerateDirectories();
				}
				catch (Exception)
				{
				}

				foreach (var functionalNameDirInfo in functionalNameDirectories)
				{
					try
					{
						var def = functionalNameDirInfo.EnumerateFiles("def*.xml").FirstOrDefault();
						if (def != null)
						{
							var obj = XmlExtension.GetLibraryObjectFromXml(pathUserObject, Path.Combine(functionalNameDirInfo.Name, def.Name), null, ref libDictionary, ref error);
							if (obj == null)
								continue;
							// Replaces any logical types from the XML with the single type of the
							// folder.
							obj.LogicalTypes = new string[] {logicalType};
						}
					}
					catch (UnauthorizedAccessException)
					{
						continue;
					}
					catch (Exception)
					{
						continue;
					}
				}
			}
		}

		#endregion
	}
}
