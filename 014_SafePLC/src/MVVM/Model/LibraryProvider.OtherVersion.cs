using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.IO;
using SafePLC.Core;
using SafePLC.Core.Interfaces;
using SafePLC.MVVM.ViewModel;
using SafePLC.Core.Utilities.XmlParse;
using SafePLC.Core.Settings;
using SafePLC.Core.Model;
using SafePLC.Core.Utilities;

namespace SafePLC.MVVM.Model
{
    /// <summary>
    /// Holds the one active library system and resolves element content, tooltips and code-defined
    /// properties against it.
    /// </summary>
    internal class LibraryProvider
    {
        /// <summary>
        /// LibrarySystem is changed only by LoadLibrarySystem function
        /// </summary>
        private ILibrarySystem _librarySystem;
        public ILibrarySystem LibrarySystem
        {
            get { return _librarySystem; }
        }

        /// <summary>
        /// Gets device group definitions from the library structure.
        /// </summary>
        /// <returns>The device group definitions from the library structure.</returns>
        public List<DeviceGroup> DeviceGroupDefinitions
        {
            get
            {
                // Returns null when the library, its structures or its definitions are missing, so
                // callers need a null check rather than expecting an empty list.
                if (this.LibrarySystem == null)
                {
                    return null;
                }
                if (this.LibrarySystem.LibraryStructures == null)
                {
                    return null;
                }
                if (this.LibrarySystem.LibraryStructures.DeviceGroupDefinitions == null)
                {
                    return null;
                }
                return this.LibrarySystem.LibraryStructures.DeviceGroupDefinitions;
            }
        }

        public bool LoadLibrary(ref string error, string libraryPath = null)
        {
            // An empty path means the default new-document library; a relative setting is resolved
            // against the executable's folder, not the current directory.
            if (String.IsNullOrEmpty(libraryPath))
            {
                libraryPath = Core.PropertiesProvider.LibraryNewDocumentFullPath;
                if (!Path.IsPathRooted(libraryPath))
                {
                    libraryPath = Path.Combine(AppInfo.Paths.ExecutingDir, libraryPath);
                }
            }

            // Reloading is skipped only when the path string equals RootPath exactly; another
            // spelling of the same folder loads the library again.
            if (this.LibrarySystem != null && this.LibrarySystem.RootPath == libraryPath)
            {
                return true;
            }

            return LoadLibrarySystem(libraryPath, ref error);
        }

        public bool ParseObjectRest(ref LibraryObject libO, ref string error)
        {
            return this.LibrarySystem.ParseObjectRest(ref libO, ref error);
        }

        public LibraryObject GetParsedLibraryObject(string id, ref string error)
        {
            LibraryObject libO = GetLibraryObject(id);
            // Objects read only partially are completed before they are returned; an unknown id
            // returns null.
            if (libO != null && !this.IsFullyParsed(libO, ref error, false))
            {
                this.ParseObjectRest(ref libO, ref error);
            }
            return libO;
        }

        /// <summary>
        /// Returns true only for objects already fully parsed, unless parse is set, in which case
        /// the result of completing the object is returned.
        /// </summary>
        public bool IsFullyParsed(LibraryObject lO, ref string error, bool parse = false)
        {
            if (lO.IsParsedPartially)
            {
                if (parse)
                {
                    return this.ParseObjectRest(ref lO, ref error);
                }
                return false;
            }
            return true;
        }

        public FrameworkElement LoadContent(string id)
        {
            return LoadContent(GetLibraryObject(id));
        }

        public FrameworkElement LoadContent(LibraryObject libraryObject)
        {
            string error = null;
            if (!this.IsFullyParsed(libraryObject, ref error, true))
            {
                return null;
            }

            LibraryElement lE = libraryObject as LibraryElement;
            if (lE != null)
            {
                string error1 = "";
                // The design file is looked for beside the element's own file first, then taken as
                // the path stored in DesignXaml.
                string xamlPath = Path.Combine(Path.GetDirectoryName(lE.Path), lE.DesignXaml);
                if (!this.LibrarySystem.FileExists(xamlPath))
                {
                    xamlPath = lE.DesignXaml;
                }
                FrameworkElement cont = this.LibrarySystem.ParseXaml<FrameworkElement>(xamlPath, ref error1);
                return cont;
            }
            else
            {
                throw new Exception("Not found element with id: " + libraryObject.Id);
            }
        }

        public FrameworkElement LoadToolTipContent(LibraryObject libraryObject)
        {
            string error = String.Empty;
            if (!this.IsFullyParsed(libraryObject, ref error, true))
            {
                return null;
            }

            LibraryElement lE = libraryObject as LibraryElement;
            if (lE != null)
            {
                // With no tooltip file, or one found in neither place, the tooltip falls back to
                // the localized display name as plain text.
                if (!String.IsNullOrEmpty(lE.TooltipXaml))
                {
                    string xamlPath = Path.Combine(Path.GetDirectoryName(lE.Path), lE.TooltipXaml);
                    if (!this.LibrarySystem.FileExists(xamlPath))
                    {
                        xamlPath = lE.TooltipXaml;
                    }
                    if (this.LibrarySystem.FileExists(xamlPath))
                    {
                        FrameworkElement cont = this.LibrarySystem.ParseXaml<FrameworkElement>(xamlPath, ref error);
                        return cont;
                    }
                }
                return new System.Windows.Controls.TextBlock()
                {
                    Text = LocalizationMgr.GetString(libraryObject.DisplayName, true)
                };
            }
            else
            {
                throw new Exception("Not found tooltip of element with id: " + libraryObject.Id);
            }
        }

        /// <summary>
        /// Properties defined by code rather than by the library, created on first request and
        /// reused, so each id always returns the same instance.
        /// </summary>
        private readonly Dictionary<string, LibraryBaseProperty> _codeLibraryProperties = new Dictionary<string, LibraryBaseProperty>();

        public LibraryBaseProperty GetCodeLibraryProperty(string id)
        {
            if (this._codeLibraryProperties.ContainsKey(id))
            {
                return this._codeLibraryProperties[id];
            }
            else
            {
                // These ids share one plain property type; every code-defined property is disabled
                // through a false enable function.
                if (id == "IDP_ChildrenArrayProp_OrderNumber"
                    || id == "IDP_ChildrenArrayProp_Offset"
                    || id == "IDP_empty_property_string_instead_voluntary_property")
                {
                    LibraryBaseProperty prop = new LibraryBaseProperty();
                    prop.Id = id;
                    prop.DisplayName = id;
                    prop.EnableFunction = BoolFunction.GetFalseFunction();
                    this._codeLibraryProperties.Add(id, prop);
                    return prop;
                }

                if (id == "IDP_ChildrenArrayProp_Orientation")
                {
                    LibraryPropertyEnum prop = new LibraryPropertyEnum();
                    prop.Id = id;
                    prop.DisplayName = id;
                    prop.ValueToDisplayValue.Add("None", "None");
                    prop.ValueToDisplayValue.Add("Left", "Left");
                    prop.ValueToDisplayValue.Add("Top", "Top");
                    prop.ValueToDisplayValue.Add("Right", "Right");
                    prop.ValueToDisplayValue.Add("Bottom", "Bottom");
                    prop.EnableFunction = BoolFunction.GetFalseFunction();
                    this._codeLibraryProperties.Add(id, prop);
                    return prop;
                }

                // Unknown ids return null and are not cached, so they are checked again on every
                // call.
                return null;
            }
        }

        public LibraryObject GetLibraryObject(string id)
        {
            if (this.LibrarySystem == null)
            {
                return null;
            }
            return this.LibrarySystem.GetLibraryObject(id);
        }

        public bool ContainsLibraryObjectId(string id)
        {
            if (this.LibrarySystem == null)
            {
                return false;
            }
            return this.LibrarySystem.ContainsLibraryObjectId(id);
        }

        public string GetPathToGroupStore()
        {
            // Needs a loaded library; unlike GetLibraryObject there is no null check on
            // LibrarySystem.
            return Path.Combine(this.LibrarySystem.RootPath, "Groups\\Group Store");
        }

        public string GetPathToComplexProfilesStore()
        {
            return Path.Combine(this.LibrarySystem.RootPath, AppInfo.PathSettings.ComplexProfilesStorePath);
        }

        /// <summary>
        /// Proper way of changing LibrarySystem.
        /// </summary>
        /// <param name="rootPath"></param>
        /// <returns>true if successfully loaded library system</returns>
        private bool LoadLibrarySystem(string rootPath, ref string error)
        {
            if (String.IsNullOrEmpty(rootPath))
            {
                throw new ArgumentNullException(rootPath);
            }

            LibraryBaseSystem newSystem = this.GetLibrarySystemFromPath(rootPath);
            if (newSystem == null)
            {
                // A null error means the caller wants no message text, so nothing is appended.
                if (error != null)
                {
                    error += LocalizationMgr.GetString("IDS_Library_Not_Found", true);
                }
                return false;
            }
            // Branding is checked before Load, so this path never loads a library that fails the
            // branding check.
            if (!PublicUtils.ValidateLibraryBranding(newSystem.RootPath, ref error))
            {
                return false;
            }
            return OnChangingLibrarySystem(newSystem, ref error);
        }

        private bool OnChangingLibrarySystem(ILibrarySystem newSystem, ref string error)
        {
            bool isChangingLibrarySystem = this.LibrarySystem != null;
            ILibrarySystem previousSystem = this._librarySystem;

            // The new system replaces the old one before Load runs, because Load reads its files
            // through LibrarySystem; after a failed load the previous system is put back.
            this._librarySystem = newSystem;
            bool isLoaded = this.LibrarySystem != null && this.LibrarySystem.Load(ref error);
            if (!isLoaded)
            {
                this._librarySystem = previousSystem;
            }
            // Only a replacement notifies the library view; the first load does not.
            if (isLoaded && isChangingLibrarySystem)
            {
                MainVM.Singleton.LibraryVM.OnLibrarySystemChanged();
            }
            return isLoaded;
        }

        /// <summary>
        /// Returns null if:
        ///    1) rootPath == null
        ///    2) Directory | Zip File not exist
        /// </summary>
        /// <param name="rootPath"></param>
        /// <returns></returns>
        private LibraryBaseSystem GetLibrarySystemFromPath(string rootPath)
        {
            if (String.IsNullOrEmpty(rootPath))
            {
                return null;
            }
            else if (Directory.Exists(rootPath))
            {
                return new LibraryFileSystem(rootPath);
            }
            else if (File.Exists(rootPath))
            {
                // A folder is tested first; any existing file is treated as a zip archive,
                // whatever its extension.
                return new LibraryZipSystem(rootPath);
            }
            return null;
        }
    }
}
