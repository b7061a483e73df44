/*
 * Holds the loaded component library and turns its entries into WPF content. LoadLibrary resolves
 * a path and picks a folder-backed or zip-backed system. It then checks branding and installs the
 * new system only if its Load succeeds; when a library is replaced, the library view model is
 * told. Lookups go through LibrarySystem, and a partially parsed object is completed on demand
 * before its design or tooltip XAML is parsed. LibraryStructures parses the structure XML and
 * picks the root folder for a scheme type and device group.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Linq;
using SafePLC.Core;
using SafePLC.Core.Interfaces;
using SafePLC.Core.Utilities;

namespace SafePLC.MVVM.Model
{
	class LibraryProvider
	{
		/// <summary>
		/// Cache for the properties that GetCodeLibraryProperty builds in code; each one is created
		/// on first request, and the same instance is returned afterwards.
		/// </summary>
		private readonly Dictionary<string, LibraryBaseProperty> _codeLibraryProperties = new Dictionary<string, LibraryBaseProperty>();
		public ILibrarySystem LibrarySystem { get { return _librarySystem; } }
		/// <summary>
		/// Null when no library is loaded, when it has no structures, or when its structure file
		/// had no DeviceGroupDefinitions element.
		/// </summary>
		public List<DeviceGroup> DeviceGroupDefinitions
		{
			get
			{
				if (LibrarySystem == null)
				{
					return null;
				}
				if (LibrarySystem.LibraryStructures == null)
				{
					return null;
				}
				if (LibrarySystem.LibraryStructures.DeviceGroupDefinitions == null)
				{
					return null;
				}
				return LibrarySystem.LibraryStructures.DeviceGroupDefinitions;
			}
		}

		public List<string> ImportedItemList { get; internal set; } // Used during importing - see also MainDocumentM.LocalizationDic

		#region Public methods
		/// <summary>
		/// An empty path falls back to the configured new-document library path, and a relative one
		/// is anchored at the executing directory, so "Lib" becomes ExecutingDir\Lib. If the loaded
		/// system already has that root path, nothing is reloaded and true is returned.
		/// </summary>
		public bool LoadLibrary(ref string error, string libraryPath = null)
		{
			if (string.IsNullOrEmpty(libraryPath))
			{
				libraryPath = PropertiesProvider.LibraryNewDocumentFullPath;
				if (!Path.IsPathRooted(libraryPath)) libraryPath = Path.Combine(AppInfo.Paths.ExecutingDir, libraryPath);
			}

			if (LibrarySystem != null && LibrarySystem.RootPath == libraryPath)
				return true;

			return LoadLibrarySystem(libraryPath, ref error);
		}

		/// <summary>
		/// Needs a loaded LibrarySystem; it rebuilds from the same root path and skips the
		/// same-path shortcut in LoadLibrary.
		/// </summary>
		public bool ReloadLibrary(ref string error)
		{
			return LoadLibrarySystem(LibrarySystem.RootPath, ref error);
		}

		public bool ParseObjectRest(ref LibraryObject libO, ref string error)
		{
			return LibrarySystem.ParseObjectRest(ref libO, ref error);
		}

		/// <summary>
		/// Null when no library is loaded or the id is unknown; a partially parsed object is
		/// completed first, and any failure is appended to error.
		/// </summary>
		public LibraryObject GetParsedLibraryObject(string id, ref string error)
		{
			LibraryObject lO = GetLibraryObject(id);

			if (lO != null && !IsFullyParsed(lO, ref error, false)) ParseObjectRest(ref lO, ref error);
			return lO;
		}

		/// <summary>
		/// Check for partialy parsed
		/// </summary>
		/// <param name="lO"></param>
		/// <param name="error"></param>
		/// <param name="parse"></param>
		/// <returns></returns>
		public bool IsFullyParsed(LibraryObject lO, ref string error, bool parse = false)
		{
			// With parse true, a partially parsed object is parsed now and the result of that
			// parse is returned; with parse false, the method only reports false.
			if (lO.IsParsedPartially)
				return parse ? ParseObjectRest(ref lO, ref error) : false;

			return true;
		}

		public FrameworkElement LoadContent(string id)
		{
			return LoadContent(GetLibraryObject(id));
		}

		public FrameworkElement LoadContent(LibraryObject libraryObject)
		{
			string error = null;
			// Content is built only from a fully parsed object; when parsing fails, null is
			// returned instead of throwing.
			if (!IsFullyParsed(libraryObject, ref error, true))
				return null;

			LibraryElement libElm = libraryObject as LibraryElement;
			if (libElm != null)
			{
				string xamlError = "";
				// Do not use Path.GetFineNameWithoutExtension which removes other dots (.).
				string actualPath = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(libElm.Path), libElm.DesignXaml);
				if (!LibrarySystem.FileExists(actualPath))
				{
					actualPath = libElm.DesignXaml; // It means that there is no subdirectory of libElm.Path with actual name (should be tmp file)
				}

				return LibrarySystem.ParseXaml<FrameworkElement>(actualPath, ref xamlError);
			}

			// Only LibraryElement objects carry XAML, so any other library object type ends here
			// with an exception.
			throw new Exception("Not found element with id: " + libraryObject.Id);
		}

		public FrameworkElement LoadToolTipContent(LibraryObject libraryObject)
		{
			string error = string.Empty;
			if (!IsFullyParsed(libraryObject, ref error, true))
				return null;

			LibraryElement libElm = libraryObject as LibraryElement;
			if (libElm != null)
			{
				// Try find tooltip according TooltipXaml or if TooltipXaml is null, use DesignXaml for tooltip
				string pathToTooltip = libElm.TooltipXaml; // may be be null
				// When TooltipXaml is empty or neither candidate path exists, control falls
				// through to a TextBlock with the localized DisplayName.
				if (!string.IsNullOrEmpty(pathToTooltip))
				{
					// Do not use Path.GetFineNameWithoutExtension which removes other dots (.).
					string actualPath = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(libElm.Path), pathToTooltip);
					if (!LibrarySystem.FileExists(actualPath))
					{
						actualPath = pathToTooltip; // It means that there is no subdirectory of libElm.Path with actual name (should be tmp file)
					}

					if (LibrarySystem.FileExists(actualPath))
					{
						return LibrarySystem.ParseXaml<FrameworkElement>(actualPath, ref error);
					}
				}

				return new TextBlock() { Text = LocalizationMgr.GetString(libraryObject.DisplayName) };
			}

			throw new Exception("Not found tooltip of element with id: " + libraryObject.Id);
		}

		public LibraryBaseProperty GetCodeLibraryProperty(string id)
		{
			// Only the built-in ids below are created and cached; any other id returns null and is
			// not cached. Example: the first call with "IDP_ChildrenArrayProp_Offset" adds a base
			// property, and later calls return that same instance.
			if (_codeLibraryProperties.ContainsKey(id))
				return _codeLibraryProperties[id];

			// Create non existing ofline properties
			if (id == "IDP_ChildrenArrayProp_OrderNumber" || id == "IDP_ChildrenArrayProp_Offset"
				|| id == "IDP_empty_property_string_instead_voluntary_property")
			{
				LibraryBaseProperty prop = new LibraryBaseProperty();
				prop.Id = id;
				prop.DisplayName = id;
				prop.EnableFunction = BoolFunction.GetFalseFunction();
				_codeLibraryProperties.Add(id, prop);
				return prop;
			}
			else if (id == "IDP_ChildrenArrayProp_Orientation")
			{
				// An enum property whose five stored values equal their display values; it gets
				// the same false EnableFunction as the other built-in ids.
				LibraryPropertyEnum prop = new LibraryPropertyEnum();
				prop.Id = id;
				prop.DisplayName = id;
				prop.ValueToDisplayValue.Add("None", "None");
				prop.ValueToDisplayValue.Add("Left", "Left");
				prop.ValueToDisplayValue.Add("Top", "Top");
				prop.ValueToDisplayValue.Add("Right", "Right");
				prop.ValueToDisplayValue.Add("Bottom", "Bottom");
				prop.EnableFunction = BoolFunction.GetFalseFunction();
				_codeLibraryProperties.Add(id, prop);
				return prop;
			}

			return null;
		}
		#endregion

		#region Helpers
		/// <summary>
		/// Both lookups accept an unloaded library and return null or false without touching
		/// LibrarySystem.
		/// </summary>
		public LibraryObject GetLibraryObject(string id)
		{
			if (LibrarySystem == null) return null;
			return LibrarySystem.GetLibraryObject(id);
		}

		public bool ContainsLibraryObjectId(string id)
		{
			if (LibrarySystem == null) return false;
			return LibrarySystem.ContainsLibraryObjectId(id);
		}

		public string GetPathToGroupStore()
		{
			return Path.Combine(LibrarySystem.RootPath, "Groups\\Group Store");
		}

		public string GetPathToComplexProfilesStore()
		{
			return Path.Combine(LibrarySystem.RootPath, AppInfo.PathSettings.ComplexProfilesStorePath);
		}
		#endregion

		#region Creation
		ILibrarySystem _librarySystem;
		/// <summary>
		/// A missing root adds the IDS_Library_Not_Found text only when the caller passed a
		/// non-null error, so a null error suppresses that text.
		/// </summary>
		private bool LoadLibrarySystem(string rootPath, ref string error)
		{
			if (string.IsNullOrEmpty(rootPath)) throw new ArgumentNullException(rootPath);

			LibraryBaseSystem libSystem = GetLibrarySystemFromPath(rootPath);
			if (libSystem == null)
			{
				if (error != null)
					error += LocalizationMgr.GetString("IDS_Library_Not_Found");
				return false;
			}

			// Check branding
			if (!PublicUtils.ValidateLibraryBranding(libSystem.RootPath, ref error))
			{
				return false;
			}
			else
			{
				return OnChangingLibrarySystem(libSystem, ref error);
			}
		}

		/// <param name="newSystem">New LibrarySystem, it can be null.</param>
		/// <returns>True, if new LibrarySystem was loaded, otherwise False (the previous LibrarySystem is kept).</returns>
		private bool OnChangingLibrarySystem(ILibrarySystem newSystem, ref string error)
		{
			// isChanging records whether a library was already loaded, so the view model is
			// notified only when a library is replaced, not on the first load.
			bool isChanging = LibrarySystem != null;
			ILibrarySystem previousSystem = _librarySystem;

			// The new system is set before Load, because Load reads its files through
			// LibrarySystem; a failed load puts the previous system back.
			_librarySystem = newSystem; // it can be null too
			// A null newSystem counts as a failed load and leaves the previous system in place.
			bool loaded = LibrarySystem == null ? false : LibrarySystem.Load(ref error);
			if (!loaded) _librarySystem = previousSystem;

			// Check only if there was LibrarySystem.
			if (loaded & isChanging)
			{
				// Notify that Library has changed. Because treeView must be refreshed and maybe tooltips must be recreated
				SafePLC.MVVM.ViewModel.MainVM.Singleton.LibraryVM.OnLibrarySystemChanged();
			}

			return loaded;
		}

		/// <summary>
		/// A directory is read as an unpacked library and an existing file as a zip archive; the
		/// directory test runs first, and a path that is neither yields null.
		/// </summary>
		private LibraryBaseSystem GetLibrarySystemFromPath(string rootPath)
		{
			if (string.IsNullOrEmpty(rootPath)) return null;

			if (Directory.Exists(rootPath))
				return new LibraryFileSystem(rootPath);

			if (File.Exists(rootPath))
				return new LibraryZipSystem(rootPath);

			return null;
		}
        #endregion

        /// <summary>
        /// Builds a Combination element for each profile whose IDE_ id does not appear in
        /// slaveContent, and always ends with the closing EncoderCombinations tag; with no new
        /// profiles, the result is just that tag.
        /// </summary>
        internal string GetCombinationsForSlave(List<string> freeProfileNamesSl, string slaveContent, Dictionary<string, string> existingProfilesCRCandModuleIdent, Dictionary<string, string> existingProfilesCRCandRevision, Dictionary<string, IEnumerable<Tuple<string, string>>> propertiesMap)
        {
            string combinations = "";

            foreach (string prof in freeProfileNamesSl)
            {
                string profName = prof;
                // Names may arrive with or without the IDE_ prefix; "IDE_P1" and "P1" both give
                // profName P1 and an Id of IDE_P1.
                if (profName.StartsWith("IDE_"))
                    profName = profName.Substring("IDE_".Length);

                if (!slaveContent.Contains("Id=\"IDE_" + profName))
                {
                    // The CRC maps are indexed by the bare name, so a non-null map must contain
                    // every bare profile name or the dictionary indexer throws; a null map or
                    // value leaves the attribute out.
                    string moduleIdent = (existingProfilesCRCandModuleIdent != null && existingProfilesCRCandModuleIdent[profName] != null)
                        ? " moduleIdent=\"" + existingProfilesCRCandModuleIdent[profName] + "\" "
                        : "";
                    string revision = (existingProfilesCRCandRevision != null && existingProfilesCRCandRevision[profName] != null)
                        ? "revision=\"" + existingProfilesCRCandRevision[profName] + "\" "
                        : "";

                    combinations += "  <Combination Id=\"IDE_" + profName + "\"" + moduleIdent + revision + ">\n"
                       + "\t\t<Connection Encoder =\"IDCH_SSIAbsolut\"  EncoderConnector =\"ID_Log_Con_EncoderOut_01\" DeviceConnector =\"ID_Log_Con_EncoderInp_01\" />\n";
                    // If the manufacturer returns fixed values, the collection for this profile is used - IWE are not used, but we need to fill in values provided by library
                    if (propertiesMap != null && propertiesMap.ContainsKey(prof))
                    {
                        foreach (var tuple in propertiesMap[prof])
                            combinations += "        <Property Id=\"" + tuple.Item1 + "\" Value=\"" + tuple.Item2 + "\" />\n";
                    }

                    combinations += "      </Combination>\n\t";
                }
            }
            combinations += "</EncoderCombinations>";
            return combinations;
        }
    }

	#region LibraryStrutured
	class LibraryStructures
	{
        public List<LibraryStructure> Structures { get; set; }
        public List<DeviceGroup> DeviceGroupDefinitions { get; set; }
		/// <summary>
		/// Structures must be set. Because the scan runs backward, the structure listed last in the
		/// XML wins when several match; null means none match.
		/// </summary>
		public LibraryStructureFolder GetRootFolderAccordingFilter(SchemeTypeM schemeType, string deviceGroupId)
		{
			// Check last filter first
			for (int i = Structures.Count - 1; i >= 0; i--)
			{
				if (Structures[i].CheckForFilter(schemeType, deviceGroupId))
					return Structures[i].RootFolder;
			}

			return null;
		}

		// Doesn't parse content, only structure data
		// example: "Library_structure.xml"
		public static LibraryStructures ParseLibraryStructureXml(string relPath, ref string error)
		{
            // A null root returns null at once, with any reason reported by
            // LoadXmlWithVersionCheck through error.
            XElement root = XmlExtension.LoadXmlWithVersionCheck(null, relPath, ref error, "LibraryStructures");
			if (root == null) return null;

			LibraryStructures libStructures = new LibraryStructures();
			libStructures.Structures = new List<LibraryStructure>();
			// One id-to-folder dictionary is passed to every LibraryStructure.Parse call in this
			// load, so all structures share a single folder lookup.
			Dictionary<string, LibraryStructureFolder> idToFolder = new Dictionary<string, LibraryStructureFolder>();

			IEnumerable<XElement> rootElements = root.Elements();
			foreach (XElement eStructure in rootElements)
            {
                // Both names are tested independently, so if there are several
                // DeviceGroupDefinitions elements, only the last result is kept; a Structure whose
                // Parse returns null is dropped.
                if (eStructure.Name == "DeviceGroupDefinitions")
                {
                    libStructures.DeviceGroupDefinitions = XmlExtension.ParseDeviceGroupDefinitons(eStructure, ref error, relPath);
                }
				if (eStructure.Name == "Structure")
				{
					LibraryStructure libStructure = LibraryStructure.Parse(eStructure, ref error, idToFolder, relPath);
					if (libStructure != null) libStructures.Structures.Add(libStructure);
				}
			}

			// Zero structures counts as an error only when the caller supplies an error string;
			// with a null error, the empty LibraryStructures object is returned instead of null.
			if (libStructures.Structures.Count == 0 && error != null)
			{
				error += LocalizationMgr.GetString("IDS_Error_Xml_Not_Found_Any_Structure") + relPath + "\r\n";
				return null;
			}

			return libStructures;
		}
	}
	#endregion
}
