/*
 * Owns the currently loaded library system and the loading, reloading and content access built on
 * it. Loading resolves a path to a folder or archive system and checks its branding. It then
 * assigns and loads the system, notifies the library view model when one is replaced, and passes
 * the root to the slave-editor library provider. A changes handler watches the loaded path and
 * reloads on each change event. Content lookups parse partially parsed objects on demand, build
 * design elements through LibraryContentCache and build tooltips directly from XAML.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using static SafePLC.AppInfo;
using SafePLC.Common.Gui.Interactions.WaitIndicator;
using SafePLC.Common.ServiceFactory;
using SafePLC.Core.Utilities;
using SafePLC.LibraryProvider.Services;
using SafePLC.MVVM.Model;
using SafePLC.MVVM.ViewModel;

namespace SafePLC.Core.Library
{
	internal class LibraryHandler
	{
		#region fields

		private readonly IServiceFactory _serviceFactory;
		private readonly ILibraryExternalChangesHandler _changesHandler;
		/// <summary>
		/// Memo of the properties that GetCodeLibraryProperty creates in code, keyed by id.
		/// </summary>
		private readonly Dictionary<string, LibraryBaseProperty> _codeLibraryProperties;
		private readonly IWaitIndicatorService _waitIndicatorService;

		#endregion

		#region properties

		public ILibrarySystem LibrarySystem { get; private set; }
		/// <summary>
		/// Null when no library is loaded or when the library has no structures.
		/// </summary>
		public List<DeviceGroup> DeviceGroupDefinitions => LibrarySystem?.LibraryStructures?.DeviceGroupDefinitions;
		public List<string> ImportedItemList { get; internal set; }

		#endregion

		#region ctor

		public LibraryHandler(IServiceFactory serviceFactory)
		{
			_serviceFactory = serviceFactory;
			_changesHandler = _serviceFactory.GetService<ILibraryExternalChangesHandler>();
			_codeLibraryProperties = new Dictionary<string, LibraryBaseProperty>();
			_waitIndicatorService = _serviceFactory.GetService<IWaitIndicatorService>();
		}

		#endregion

		#region public methods

		public void EnsureDefaultLibraryLoaded()
		{
			string libraryErrorStr = null;
			// A null error makes LoadLibrarySystem skip appending its not-found message.
			LoadLibrary(ref libraryErrorStr);
		}

		public void EnsureLibraryLoaded(string path)
		{
			// An unchanged root does nothing. Any other path, including the case where no library
			// is loaded yet, goes through a full reload under the wait indicator.
			if (LibrarySystem?.RootPath == path)
				return;

			ReloadLibrary(path);
		}

		public bool LoadLibrary(ref string error, string libraryPath = null)
		{
			// Without a path, the configured new-document library path is used, made absolute
			// against the executable's directory when it is relative.
			if (string.IsNullOrEmpty(libraryPath))
			{
				libraryPath = PropertiesProvider.LibraryNewDocumentFullPath;

				if (!System.IO.Path.IsPathRooted(libraryPath))
					libraryPath = System.IO.Path.Combine(Paths.ExecutingDir, libraryPath);
			}

			if (LibrarySystem != null && LibrarySystem.RootPath == libraryPath)
				return true;

			// Rewatches the new path and disposes the old system once the new one has replaced it,
			// so the change events follow the library being loaded.
			var oldSystem = LibrarySystem;
			bool result = LoadLibrarySystem(libraryPath, ref error);

			// OnChangingLibrarySystem assigns the new system before calling its Load, so this
			// branch also runs when Load failed. Lookup or branding failures leave LibrarySystem
			// unchanged and skip rewatching.
			if (LibrarySystem != oldSystem)
			{
				InitializeChangesHandler(libraryPath);
				oldSystem?.Dispose();
			}

			return result;
		}

		public bool ReloadLibrary()
		{
			// Requires a loaded LibrarySystem. This overload also runs for every change event from
			// the changes handler.
			return ReloadLibrary(LibrarySystem.RootPath);
		}

		public bool ReloadLibrary(string path)
		{
			var waitInfo = new WaitInformation
			{
				Title = "Loading...",
				Description = "Library is reloading..."
			};

			using (_waitIndicatorService.GetWaitIndicatorContext(waitInfo))
			{
				// The current system is disposed before its replacement is looked up. Unlike
				// LoadLibrary, this path does not reinitialize the changes handler, and it
				// discards the error text.
				LibrarySystem?.Dispose();
				var error = string.Empty;
				bool result = LoadLibrarySystem(path, ref error);

				return result;
			}
		}

		public void SaveLibrary()
		{
			LibrarySystem?.SaveLibrary();
		}

		public void UpdateLibraryRevision()
		{
			// The handler's Changed event triggers ReloadLibrary, so the handler is kept suspended
			// while the revision is updated.
			_changesHandler.Suspend();
			LibrarySystem?.UpdateLibraryRevision();
			_changesHandler.Resume();
		}

		#region methods that work either for the library system or the project system

		public bool ParseObjectRest(ref LibraryObject libO, ref string error)
		{
			// Throws if no library is loaded; libO can be replaced through the ref parameter.
			return LibrarySystem.ParseObjectRest(ref libO, ref error);
		}

		public LibraryObject GetParsedLibraryObject(string id, ref string error)
		{
			var loB = GetLibraryObject(id);

			// IsFullyParsed is asked without parsing here, so the rest is parsed explicitly once;
			// the object is returned even if that parse fails.
			if (loB != null && !IsFullyParsed(loB, ref error)) //pull rest info
			{
				ParseObjectRest(ref loB, ref error);
			}

			return loB;
		}

		public bool IsFullyParsed(LibraryObject lO, ref string error, bool parse = false)
		{
			// With parse true, a partially parsed object is completed and the parse result is
			// returned; otherwise a partial object just reports false.
			if (!lO.IsParsedPartially)
			{
				return true;
			}
			else if(parse)
			{
				return ParseObjectRest(ref lO, ref error);
			}

			return false;
		}

		public FrameworkElement LoadContent(string id)
		{
			return LoadContent(GetLibraryObject(id));
		}

		public FrameworkElement LoadContent(LibraryObject libraryObject)
		{
			if (libraryObject == null)
				return null;

			string error = null;

			// An object whose remaining data fails to parse yields null rather than partial
			// content, and a non-element object throws.
			if (!IsFullyParsed(libraryObject, ref error, parse: true))
				return null;

			var libraryElement = libraryObject as LibraryElement;

			if (libraryElement == null)
				throw new Exception("Not found element with id: " + libraryObject.Id);

			string err = "";

			FrameworkElement cashedElement;
			// A pooled element with the same Path and DesignXaml is reused as it is, which skips
			// XAML parsing.
			if (LibraryContentCache.GetChache().TryGetAvailableItem(libraryElement, out cashedElement))
				return cashedElement;

			// DesignXaml is first taken relative to the folder of the element's file: for example,
			// "Lib\Dev\def.xml" with "design.xaml" gives "Lib\Dev\design.xaml". If that file is
			// absent, DesignXaml is used as given.
			var xamlPathFile = Path.Combine(Path.GetDirectoryName(libraryElement.Path), libraryElement.DesignXaml);

			if (!LibrarySystem.FileExists(xamlPathFile))
				xamlPathFile = libraryElement.DesignXaml;

			FrameworkElement parsedElement = LibrarySystem.ParseXaml<FrameworkElement>(xamlPathFile, ref err);
			// Registering lets LibraryContentCache pool this element under the element's key once
			// it is unregistered.
			LibraryContentCache.GetChache().RegisterElement(parsedElement);
			
			return parsedElement;
		}

		public FrameworkElement LoadToolTipContent(LibraryObject libraryObject)
		{
			if (libraryObject == null)
				return null;

			var error = string.Empty;

			if (!IsFullyParsed(libraryObject, ref error, parse: true))
				return null;

			var libraryElement = libraryObject as LibraryElement;

			if (libraryElement == null)
				throw new Exception("Not found tooltip of element with id: " + libraryObject.Id);

			// Without tooltip XAML, or when neither the relative path nor the given path exists,
			// the tooltip is a text block showing the localized display name. Tooltips are never
			// cached.
			if (string.IsNullOrEmpty(libraryElement.TooltipXaml))
				return new TextBlock() {Text = LocalizationMgr.GetString(libraryObject.DisplayName, isFormat: true)};

			string toolTipXamlFile = Path.Combine(Path.GetDirectoryName(libraryElement.Path), libraryElement.TooltipXaml);

			if (!LibrarySystem.FileExists(toolTipXamlFile))
				toolTipXamlFile = libraryElement.TooltipXaml;

			if (!LibrarySystem.FileExists(toolTipXamlFile))
				return new TextBlock() {Text = LocalizationMgr.GetString(libraryObject.DisplayName, isFormat: true)};

			return LibrarySystem.ParseXaml<FrameworkElement>(toolTipXamlFile, ref error);
		}

		public LibraryBaseProperty GetCodeLibraryProperty(string id)
		{
			// Each known id is built once and then returned from the memo; unknown ids return null
			// and are not stored.
			if (_codeLibraryProperties.ContainsKey(id))
				return _codeLibraryProperties[id];


			if (id == "IDP_ChildrenArrayProp_OrderNumber" ||
				id == "IDP_ChildrenArrayProp_Offset" ||
				id == "IDP_empty_property_string_instead_voluntary_property")
			{
				var newLibProp = new LibraryBaseProperty
				{
					Id = id,
					DisplayName = id,
					EnableFunction = BoolFunction.GetFalseFunction()
				};

				_codeLibraryProperties.Add(key: id, value: newLibProp);

				return newLibProp;
			}
			else if (id == "IDP_ChildrenArrayProp_Orientation")
			{
				var prop = new LibraryPropertyEnum
				{
					Id = id,
					DisplayName = id
				};

				// Stored values and displayed values are identical.
				prop.ValueToDisplayValue.Add(key: "None", value: "None");
				prop.ValueToDisplayValue.Add(key: "Left", value: "Left");
				prop.ValueToDisplayValue.Add(key: "Top", value: "Top");
				prop.ValueToDisplayValue.Add(key: "Right", value: "Right");
				prop.ValueToDisplayValue.Add(key: "Bottom", value: "Bottom");
				prop.EnableFunction = BoolFunction.GetFalseFunction();

				_codeLibraryProperties.Add(key: id, value: prop);

				return prop;
			}

			return null;
		}

		#endregion

		#region methods that work only for the library system

		public LibraryObject GetLibraryObject(string id)
		{
			return LibrarySystem?.GetLibraryObject(id);
		}

		public bool ContainsLibraryObjectId(string id)
		{
			return LibrarySystem != null && LibrarySystem.ContainsLibraryObjectId(id);
		}

		public string GetPathToGroupStore()
		{
			// Requires a loaded LibrarySystem.
			return Path.Combine(LibrarySystem.RootPath, @"Groups\Group Store");
		}
		#endregion

		#region complex profiles

		public string GetPathToComplexProfilesStore()
		{
			return Path.Combine(LibrarySystem.RootPath, AppInfo.PathSettings.ComplexProfilesStorePath);
		}

		#endregion

		#region families of device
		/// <summary>
		/// Builds text with one Combination element for each free profile not already present in
		/// slaveContent. The text ends with a closing EncoderCombinations tag whose opening tag is
		/// not produced here, so an empty list yields only that closing tag.
		/// </summary>
		internal string GetCombinationsForSlave(
			List<string> freeProfileNamesSl,
			string slaveContent,
			Dictionary<string, string> existingProfilesCRCandModuleIdent,
			Dictionary<string, string> existingProfilesCRCandRevision,
			Dictionary<string, IEnumerable<Tuple<string, string>>> propertiesMap)
		{
			var combinationsForSlave = "";

			foreach (var fpN in freeProfileNamesSl)
			{
				var profname = fpN;
				// The name without its IDE_ prefix is used for the content check and for both
				// dictionary lookups, but propertiesMap is looked up with the name as given.
				if (profname.StartsWith("IDE_"))
					profname = profname.Substring("IDE_".Length);

				if (slaveContent.Contains("Id=\"IDE_" + profname + "\""))
					continue;

				// A non-null dictionary that lacks the name throws KeyNotFoundException. For
				// example, "IDE_P1" with ident "0x10" and a null revision opens as Combination
				// Id="IDE_P1" moduleIdent="0x10" followed by a space.
				var moduleIdent = existingProfilesCRCandModuleIdent == null || existingProfilesCRCandModuleIdent[profname] == null ?
					"" :
					$" moduleIdent=\"{existingProfilesCRCandModuleIdent[profname]}\" ";

				var revision = existingProfilesCRCandRevision == null || existingProfilesCRCandRevision[profname] == null ?
					"" :
					$"revision=\"{existingProfilesCRCandRevision[profname]}\" ";

				combinationsForSlave =
					combinationsForSlave +
					"  <Combination Id=\"IDE_" + profname + "\"" + moduleIdent + revision + ">\n" +
					"\t\t<Connection Encoder =\"IDCH_SSIAbsolut\"  EncoderConnector =\"ID_Log_Con_EncoderOut_01\" DeviceConnector =\"ID_Log_Con_EncoderInp_01\" />\n";
				if (propertiesMap != null && propertiesMap.ContainsKey(fpN))
					foreach (var pair in propertiesMap[fpN])
						combinationsForSlave += "        <Property Id=\"" + pair.Item1 + "\" Value=\"" + pair.Item2 + "\" />\n";

				combinationsForSlave +=
					"      </Combination>\n\t"
					;
			}

			combinationsForSlave += @"</EncoderCombinations>";

			return combinationsForSlave;
		}

		#endregion

		#endregion

		#region private methods

		private bool LoadLibrarySystem(string rootPath, ref string error)
		{
			// An empty path throws, so callers must resolve the path first.
			if (string.IsNullOrEmpty(rootPath)) throw new ArgumentNullException(nameof(rootPath));

			var newSystem = GetLibrarySystemFromPath(_serviceFactory, rootPath);

			if(newSystem == null)
			{
				// The not-found text is appended only when the caller passed a non-null error.
				if (error != null)
					error += LocalizationMgr.GetString("IDS_Library_Not_Found", isFormat: true);

				return false;
			}

			// A branding failure returns false before the system is assigned, so the current
			// library stays in place.
			if (!PublicUtils.ValidateLibraryBranding(newSystem.RootPath, ref error))
				return false;

			return OnChangingLibrarySystem(newSystem, ref error);
		}
		#endregion

		private bool OnChangingLibrarySystem(ILibrarySystem newSystem, ref string error)
		{
			// Only a replacement notifies the library view model; the first load does not.
			var needsUpdateInSCL = LibrarySystem != null;

			LibrarySystem = newSystem;
			// The new system is assigned before Load, so it stays current even when Load fails.
			bool handled = LibrarySystem != null && LibrarySystem.Load(ref error);

			if (handled && needsUpdateInSCL)
				MainVM.Singleton.LibraryVM.OnLibrarySystemChanged();

			// The library provider of the slave device editors serves the same library.
			if (handled)
				_serviceFactory.GetService<SafePLC.LibraryProvider.ILibraryProvider>()?.LoadLibrary(newSystem.RootPath);

			return handled;
		}

		/// <summary>
		/// The library system of a library folder, or of a library archive (any existing file).
		/// </summary>
		private static ILibrarySystem GetLibrarySystemFromPath(IServiceFactory serviceFactory, string rootPath)
		{
			if (string.IsNullOrEmpty(rootPath))
				return null;
			// A directory is checked before a file.
			if (Directory.Exists(rootPath))
				return new LibraryFileSystem(rootPath);
			if (File.Exists(rootPath))
				return new LibraryZipSystem(rootPath);
			return null;
		}

		private void InitializeChangesHandler(string path)
		{
			// Unsubscribing first keeps exactly one subscription after repeated loads. Dispose
			// followed by Initialize moves the same handler instance to the new path.
			_changesHandler.Changed -= ChangesHandler_OnChanged;
			_changesHandler.Dispose();
			_changesHandler.Initialize(path);
			_changesHandler.Changed += ChangesHandler_OnChanged;
		}

		private void ChangesHandler_OnChanged()
		{
			ReloadLibrary();
		}
	}
}
