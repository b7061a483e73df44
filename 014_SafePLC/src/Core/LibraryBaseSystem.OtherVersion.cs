/*
 * Gives access to the SafePLC library: an abstract base loads the library tree from XML into an
 * id-keyed dictionary, attaches deferred includes, merges user-stored objects and caches images,
 * and a file-system backend maps relative paths onto RootPath. Load has to run before any lookup.
 * It parses def_folder_library.xml into LibDictionary, attaches the objects named in the static
 * LibraryObjectIncludes, prunes failed includes together with their ancestors, and then reads user
 * folders, library_structure.xml and the DiDyn enum and dict files. Branding metadata is parsed
 * from the library info file on first property read. ParseObjectRest completes partially parsed
 * elements on demand and recurses into the ids they include.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Media;
using System.Xml;
using GalaSoft.MvvmLight;
using SafePLC.Core.Interfaces;
using SafePLC.Core.UndoFw;
using AlneZo;
using SafePLC.MVVM.Model;
using System.Windows.Media.Imaging;
using SafePLC.Core.Utilities;


namespace SafePLC.Core
{
    internal abstract class LibraryBaseSystem : ILibrarySystem
    {
        /// <summary>
        /// Static, so every instance shares it. Load reads and then clears it after the root XML is
        /// parsed. Each pair names the object that receives a child and the id of the object to
        /// attach, so an include can point at an object parsed later.
        /// </summary>
        public static List<KeyValuePair<LibraryObject, string>> LibraryObjectIncludes = new List<KeyValuePair<LibraryObject, string>>(); //library object with global scope that has an Include tag to fetch a library object through an id (LibraryObjectId, global scope): this resolution is done as last one

        //Dictionaries
        private readonly Dictionary<string, LibraryObject> _libDictionary = new Dictionary<string, LibraryObject>();
        /// <summary>
        /// The getter hands out the live map. Load passes it by ref into the XML parser as tmp and
        /// then looks include ids up in that same map.
        /// </summary>
        public Dictionary<string, LibraryObject> LibDictionary
        {
            get
            {
                return _libDictionary;
            }
        }

        /// <summary>
        /// Keyed by relPath exactly as the caller passed it, not by the resolved path. A later call
        /// with the same string is served from here without touching the file system.
        /// </summary>
        private readonly Dictionary<string, ImageSource> _imageCache = new Dictionary<string, ImageSource>();

        public LibraryObject RootObject { get; protected set; }
        public string RootPath { get; protected set; }
        public LibraryStructures LibraryStructures { get; protected set; }

        private string _branding;
        /// <summary>
        /// Lazy: the first read while _branding is null parses the library info file. Its out
        /// parameters set all four cached fields at once, and its error text is discarded.
        /// </summary>
        public string Branding
        {
            get
            {
                if (this._branding == null)
                {
                    string error = null;
                    PublicUtils.ParseLibraryInfo(this.RootPath, PropertiesProvider.LibraryInfoPath, out this._branding, out this._version, out this._defaulttheme, out this._brandingkey, ref error);
                }
                return this._branding;
            }
        }

        private string _version;
        /// <summary>
        /// The same lazy parse, keyed on _version. Because one parse fills every field, reading
        /// Version first also fills Branding and DefaultTheme.
        /// </summary>
        public string Version
        {
            get
            {
                if (this._version == null)
                {
                    string error = null;
                    PublicUtils.ParseLibraryInfo(this.RootPath, PropertiesProvider.LibraryInfoPath, out this._branding, out this._version, out this._defaulttheme, out this._brandingkey, ref error);
                }
                return this._version;
            }
        }
        private string _defaulttheme;
        /// <summary>
        /// The same lazy parse, keyed on _defaulttheme.
        /// </summary>
        public string DefaultTheme
        {
            get
            {
                if (this._defaulttheme == null)
                {
                    string error = null;
                    PublicUtils.ParseLibraryInfo(this.RootPath, PropertiesProvider.LibraryInfoPath, out this._branding, out this._version, out this._defaulttheme, out this._brandingkey, ref error);
                }
                return this._defaulttheme;
            }
        }
        private bool _brandingkey;
        /// <summary>
        /// There is no loaded check here, so every read re-parses the library info file and
        /// overwrites all four cached fields.
        /// </summary>
        public bool BrandingKey
        {
            get
            {
                string error = null;
                PublicUtils.ParseLibraryInfo(this.RootPath, PropertiesProvider.LibraryInfoPath, out this._branding, out this._version, out this._defaulttheme, out this._brandingkey, ref error);
                return this._brandingkey;
            }
        }

        /// <summary>
        /// Only stores the path. Nothing is read until Load runs or a lazy property is accessed.
        /// </summary>
        protected LibraryBaseSystem(String rootPath)
        {
            this.RootPath = rootPath;
        }

        public abstract T ParseXaml<T>(String relPath, ref string error) where T : class;

        public abstract Stream GetStream(string relPath, ref String error);
        public abstract string GetText(string relPath);

        /// <summary>
        /// Resolution order is the cache first, then relPath as given, then relPath with a leading
        /// "Library\" stripped and combined with RootPath. For example, "Library\img\a.png" under
        /// root "C:\Lib" is checked as "C:\Lib\img\a.png". The method returns null when neither
        /// location exists. A null result is not cached, so a missing image is probed again on
        /// every call.
        /// </summary>
        public virtual ImageSource GetImage(String relPath)
        {
            //try get item from cache
            if (_imageCache.ContainsKey(relPath))
            {
                return _imageCache[relPath];
            }

            //"Library" path for now has no meaning, so we need to remove it
            var path = relPath;
            if (!FileExists(path))
            {
                if (path.StartsWith("Library\\"))
                {
                    path = path.Substring("Library\\".Length);
                }

                //Set current LibraryFolder path to picture path resolution
                path = System.IO.Path.Combine(this.RootPath, path);

                //Check if there is a file at location of lib object
                if (!this.FileExists(path))
                {
                    //Element with no image
                    return null;
                }
            }

            //Get Image
            string error = null;
            BitmapImage result = Utils.GetImage(GetStream(path, ref error), true);
            // Freezing makes the bitmap immutable, so the one cached instance can be shared by
            // every caller and across threads.
            result.Freeze(); //improve performance

            //Add image to cache
            _imageCache.Add(relPath, result);

            return result;
        }


        /// <summary>
        /// These path primitives are implemented by each storage backend. In LibraryFileSystem they
        /// take paths relative to RootPath.
        /// </summary>
        public abstract bool FileExists(string relPath);
        public abstract bool DirectoryExists(String relPath);

        public abstract List<String> EnumerateFiles(string directoryRelPath, string fileNamePrefix, string extension);
        public abstract List<String> EnumerateFilesRecursive(string directoryRelPath, string fileNamePrefix, string extension);
        public abstract List<String> EnumerateDirectories(string directoryRelPath);

        public abstract DateTime GetFileLastModifiedTime(string relPath);

        public abstract bool ExportLibrary(string outputPath);

        /// <summary>
        /// Must run before any lookup. It builds the tree, attaches includes, prunes failures, adds
        /// user objects, then loads the library structure and the DynEnums and DynDicts files. It
        /// returns false when the root path is missing, the root XML fails or is not a folder, or
        /// library_structure.xml fails. Include errors and DiDyn load errors only append text to
        /// error, and the method still returns true.
        /// </summary>
        public bool Load(ref string error)
        {
            var rootObjXmlFile = "def_folder_library.xml";
            //load library structure
            if (!(Directory.Exists(RootPath) || File.Exists(RootPath)))
            {
                error += LocalizationMgr.GetString("IDS_File_System_Library_Not_Found");
                return false;
            }

            //root element is not undoable
            var undoEnabled = UndoRoot.Current.IsUndoEnabled;
            // Undo recording is switched off while the tree is built, so that parsing records no
            // undo steps. The previous value is kept in undoEnabled.
            UndoRoot.Current.IsUndoEnabled = false;

            //parse root (normally only does something with folders)
            var tmp = LibDictionary;
            // The parser gets a null base path and the root file name, and fills tmp, which is the
            // same dictionary as LibDictionary, with the objects it parses.
            RootObject = XmlExtension.GetLibraryObjectFromXml(null, rootObjXmlFile, null, ref tmp, ref error);
            if (RootObject == null)
            {
                return false;
            }

            //param description view not yet active, cannot show error...
            if (!(RootObject is LibraryFolder))
            {
                error += LocalizationMgr.GetString("IDS_File_System_Library_Not_Found");
                return false;
            }

            //handle library object includes
            var remove = new List<LibraryObject>();
            // Each include is attached as a child of the object that declared it. An id that is
            // absent or maps to null is reported with the id and the including object's path, and
            // the includer is queued for removal.
            foreach (var paramLibObjId in LibraryObjectIncludes)
            {
                var includeLibObj = paramLibObjId.Key;
                var libObjId = paramLibObjId.Value;

                if (!tmp.ContainsKey(libObjId) || tmp[libObjId] == null)
                {
                    error += LocalizationMgr.GetStringFormat("IDS_Error_Include_Lib_Object_Not_Found", paramLibObjId.Value, paramLibObjId.Key.Path) + Environment.NewLine;
                    remove.Add(includeLibObj);
                    continue;
                }

                includeLibObj.AddChild(tmp[libObjId]);
            }
            // Cleared unconditionally, including failed entries, so a later Load does not apply
            // stale pairs again.
            LibraryObjectIncludes.Clear();

            //delete library objects that are not in the tree structure (e.g. because of errors) - not really needed at this point...
            while (remove.Count > 0)
            {
                // Worklist pruning. Each pass takes one queued object, queues every dictionary
                // entry not already queued that lists it as a direct child, and then drops it from
                // the dictionary by Id. Example: a failed include in element E inside folder F
                // under root R: E queues F, F queues R, so the whole ancestor chain leaves the
                // dictionary.
                var libObjToDel = remove.First();
                foreach (var loEntry in tmp)
                {
                    var id = loEntry.Key;
                    var curLibObj = loEntry.Value;
                    //objects already marked for removal are skipped
                    if (remove.Contains(curLibObj))
                    {
                        continue;
                    }
                    // Only direct children are compared, by reference. Deeper ancestors are
                    // reached on later passes, once their child has been queued.
                    if (curLibObj.Children.Any(ch => ch == libObjToDel))
                    {
                        remove.Add(curLibObj);//we have to remove it and then the objects under it
                    }
                }
                if (tmp.ContainsKey(libObjToDel.Id))
                {
                    tmp.Remove(libObjToDel.Id);
                }
                remove.Remove(libObjToDel);
            }

            //load user libraries
            ParseUserStoredObjects(tmp, ref error);

            //enable undo
            UndoRoot.Current.IsUndoEnabled = undoEnabled;

            //load library structure
            LibraryStructures = LibraryStructures.ParseLibraryStructureXml("library_structure.xml", ref error);
            if (LibraryStructures == null)
            {
                return false;
            }

            //load dynamic enums and dicts
            DynEnums.Reset();
            DynEnums.Parse(XmlExtension.LoadXmlWithVersionCheck(null, System.IO.Path.Combine("Devices", "Connection", "DiDyn", "di_dyn_enums.xml"), ref error, "Root"), null, ref error);
            DynDicts.Reset();
            DynDicts.Parse(XmlExtension.LoadXmlWithVersionCheck(null, System.IO.Path.Combine("Devices", "Connection", "DiDyn", "di_dyn_dicts.xml"), ref error, "Root"), null, ref error);

            //done
            return true;
        }

        /// <summary>
        /// Removes only the LibraryStoredObject entries with IsUserObject set, then rescans the
        /// user folders. ToArray takes a snapshot, so removing entries inside the loop does not
        /// break the enumeration. Parse errors from the rescan are discarded.
        /// </summary>
        public void ReloadUserStoredObjects()
        {
            //delete old items (user library only)
            foreach (var paramLo in LibDictionary.ToArray())
            {
                var id = paramLo.Key;
                var lo = paramLo.Value;
                if (lo is LibraryStoredObject && ((LibraryStoredObject)lo).IsUserObject)
                {
                    LibDictionary.Remove(id);
                }
            }

            string error = null;
            ParseUserStoredObjects(LibDictionary, ref error);
        }

        /// <summary>
        /// Scans three root folders, each paired with the logical type given to every object found
        /// under it; user groups and example groups share "StoredUserGroup". Each direct subfolder
        /// contributes the first file matching def*.xml, which is parsed relative to the root as
        /// "subfolder\def....xml". Roots that are missing are skipped. Failures while listing or
        /// parsing a subfolder are swallowed, so one bad folder does not stop the others.
        /// </summary>
        private static void ParseUserStoredObjects(Dictionary<string, LibraryObject> libDictionary, ref string error)
        {
            //all user groups
            var dirsToCheck = new Dictionary<string, string>
            {
                {PropertiesProvider.PathUserGroups, "StoredUserGroup"},
                {PropertiesProvider.PathUserComplexProfiles, "StoredUserProfile" },
                {PropertiesProvider.PathExampleGroups, "StoredUserGroup" },
            };
            foreach (var paramDirNameType in dirsToCheck)
            {
                var dirpath = paramDirNameType.Key;
                var type = paramDirNameType.Value;

                if (!Directory.Exists(dirpath))
                {
                    continue;
                }

                var directoryEnum = Enumerable.Empty<DirectoryInfo>();
                try
                {
                    directoryEnum = new DirectoryInfo(dirpath).EnumerateDirectories();
                }
                catch (Exception)
                {
                }

                foreach (var di in directoryEnum)
                {
                    try
                    {
                        var file = di.EnumerateFiles("def*.xml").FirstOrDefault();
                        if (file == null)
                        {
                            continue;
                        }

                        var lo = XmlExtension.GetLibraryObjectFromXml(dirpath, System.IO.Path.Combine(di.Name, file.Name), null, ref libDictionary, ref error);
                        if (lo == null)
                        {
                            continue;
                        }
                        // Replaces whatever logical types the XML gave the object with the single
                        // type of its folder.
                        lo.LogicalTypes = new[] { type };
                    }
                    catch (UnauthorizedAccessException)
                    {
                        //not a problem since not important for the system...
                    }
                    catch (Exception)
                    {
                    }
                }

            }
        }
        /// <summary>
        /// The same scan as ParseUserStoredObjects, but only over the example-groups folder, and
        /// found objects are tagged "StoredExampleGroup".
        /// </summary>
        private static void ParseUserStoredObjects2(Dictionary<string, LibraryObject> libDictionary, ref string error)
        {
            //all example groups
            var dirsToCheck = new Dictionary<string, string>
            {
                {PropertiesProvider.PathExampleGroups, "StoredExampleGroup" },
            };
            foreach (var paramDirNameType in dirsToCheck)
            {
                var dirpath = paramDirNameType.Key;
                var type = paramDirNameType.Value;

                if (!Directory.Exists(dirpath))
                {
                    continue;
                }

                var directoryEnum = Enumerable.Empty<DirectoryInfo>();
                try
                {
                    directoryEnum = new DirectoryInfo(dirpath).EnumerateDirectories();
                }
                catch (Exception)
                {
                }

                foreach (var di in directoryEnum)
                {
                    try
                    {
                        var file = di.EnumerateFiles("def*.xml").FirstOrDefault();
                        if (file == null)
                        {
                            continue;
                        }

                        var lo = XmlExtension.GetLibraryObjectFromXml(dirpath, System.IO.Path.Combine(di.Name, file.Name), null, ref libDictionary, ref error);
                        if (lo == null)
                        {
                            continue;
                        }
                        lo.LogicalTypes = new[] { type };
                    }
                    catch (UnauthorizedAccessException)
                    {
                        //not a problem since not important for the system...
                    }
                    catch (Exception)
                    {
                    }
                }

            }
        }

        /// <summary>
        /// Returns null for an unknown id instead of throwing. A null id still throws, from
        /// Dictionary.ContainsKey.
        /// </summary>
        public LibraryObject GetLibraryObject(string id)
        {
            if (LibDictionary == null || !LibDictionary.ContainsKey(id))
            {
                return null;
            }

            return LibDictionary[id];
        }

        public bool ContainsLibraryObjectId(String id)
        {
            return LibDictionary.ContainsKey(id);
        }

        /// <summary>
        /// Completes a partially parsed element. ParseElementRest fills in the rest of the element
        /// and collects referenced ids in plErrors, and every such id that is known and still
        /// partial is completed recursively before returning. The method returns true for
        /// non-elements, or when ParseElementRest returns non-null. Parse text is stored on the
        /// element and appended to error. Undo stays off during the call and is restored at the
        /// end.
        /// </summary>
        public bool ParseObjectRest(ref LibraryObject libO, ref string error)
        {
            //partially parsed, we have to parse the whole element to add IOUsages and so on.
            var plErrors = new List<string>();
            var success = false;
            //library element is not undoable
            var undoEnabled = UndoRoot.Current.IsUndoEnabled;
            UndoRoot.Current.IsUndoEnabled = false;

            var ele = libO as LibraryElement;
            if (ele != null)
            {
                var parseErrors = "";
                if (XmlExtension.ParseElementRest(null, ele.Path, ele, ref parseErrors, plErrors) != null)
                {
                    success = true;
                }
                if (!String.IsNullOrEmpty(parseErrors))
                {
                    ele.ParseErrorsRest = parseErrors;
                }
                if (!String.IsNullOrEmpty(parseErrors))
                {
                    error += parseErrors;
                }
            }
            else
            {
                success = true;
            }

            foreach (var id in plErrors)
            {
                if (ContainsLibraryObjectId(id))
                {
                    var libObj = GetLibraryObject(id);
                    // Only objects still marked partially parsed are recursed into, so an include
                    // that is already complete is not parsed again.
                    if (libObj.IsParsedPartially)
                    {
                        //parse this element before going on...
                        ParseObjectRest(ref libObj, ref error);
                    }
                }
            }

            //restore undo state
            UndoRoot.Current.IsUndoEnabled = undoEnabled;
            return success;
        }

        /// <summary>
        /// Looks in a "Desc" folder next to the last segment of libEleFolderPath, among files named
        /// fileBaseName*.extension. It prefers a name containing the current culture, then one
        /// containing "en-US", then any file; matching is a case-insensitive substring test.
        /// Example: "Elems\Valve\def.xml" with culture "de-DE" searches "Elems\Valve\Desc" and
        /// picks "desc.de-DE.xaml" if it exists. Returns null when there is no folder or no
        /// matching file.
        /// </summary>
        public string GetDescriptionFile(string libEleFolderPath, string fileBaseName, string extension)
        {
            var descfolder = Path.GetDirectoryName(libEleFolderPath);
            if (descfolder == null)
            {
                return null;
            }
            descfolder = Path.Combine(descfolder, "Desc");
            if (!DirectoryExists(descfolder))
            {
                return null;
            }

            var filenamesInDir = EnumerateFiles(descfolder, fileBaseName, extension);

            var file = filenamesInDir.FirstOrDefault(f => (f.ToLowerInvariant()).Contains(SafePlcApi.Current.LocalizationMgr.CurrentCultureName.ToLowerInvariant())) ??
                       filenamesInDir.FirstOrDefault(f => (f.ToLowerInvariant()).Contains("en-US".ToLowerInvariant())) ??
                       filenamesInDir.FirstOrDefault();
            if (file == null)
            {
                return null;
            }
            return Path.Combine(descfolder, file);
        }
    }


    /// <summary>
    /// File-system backend. Instance members combine their relative paths with RootPath and read
    /// straight from disk.
    /// </summary>
    internal class LibraryFileSystem : LibraryBaseSystem
    {
        public LibraryFileSystem(string path)
            : base(path)
        {
        }

        /// <summary>
        /// Any read failure, including a missing file, returns null instead of throwing.
        /// </summary>
        public override string GetText(string relPath)
        {
            try
            {
                return File.ReadAllText(System.IO.Path.Combine(RootPath, relPath));
            }
            catch (Exception)
            {
            }
            return null;
        }

        /// <summary>
        /// A missing file adds a not-found message and returns null. A XamlParseException adds the
        /// path and the exception message. Any other exception propagates. The result is cast with
        /// as, so a XAML root of a different type also yields null.
        /// </summary>
        public override T ParseXaml<T>(string relPath, ref string error)
        {
            var path = System.IO.Path.Combine(RootPath, relPath);

            if (!File.Exists(path))
            {
                XmlExtension.AddError(ref error, LocalizationMgr.GetString("IDS_Error_File_Not_Found") + " " + path);
                return null;
            }

            try
            {
                var xtr = XmlReader.Create(path);

                var parsedObj = System.Windows.Markup.XamlReader.Load(xtr) as T;
                return parsedObj;
            }
            catch (System.Windows.Markup.XamlParseException e)
            {
                XmlExtension.AddError(ref error, LocalizationMgr.GetStringFormat("IDS_Error_Parsing_XML_File_Failed", path) + e.Message);
                return null;
            }
        }

        /// <summary>
        /// How failures are reported depends on error. When it is non-null, messages are appended
        /// to it; when it is null, an error dialog is shown instead. Callers that want silent
        /// failure therefore pass an empty string. The caller owns the returned stream.
        /// </summary>
        public override Stream GetStream(string relPath, ref String error)
        {
            //Full path to file
            string file = System.IO.Path.Combine(RootPath, relPath);

            //Check if file exists
            if (!File.Exists(file))
            {
                if (error != null)
                {
                    error += LocalizationMgr.GetString("IDS_Error_File_Not_Found") + " " + file + "\n";
                }
                else
                {
                    SafePlcApi.Current.SimpleDialogProvider.ShowError(LocalizationMgr.GetString("IDS_Error_File_Not_Found") + " " + file);
                }
                return null;
            }

            try
            {
                FileInfo fi = new FileInfo(file);
                return fi.OpenRead();
            }
            catch (Exception exc)
            {
                if (error != null)
                {
                    error += LocalizationMgr.GetString("IDS_Error_Could_Not_Read_File") + " " + file + "\n";
                }
                else
                {
                    SafePlcApi.Current.SimpleDialogProvider.ShowError(LocalizationMgr.GetString("IDS_Error_Could_Not_Read_File") + " " + file + ", " + exc.Message);
                }
                return null;
            }
        }

        public override bool FileExists(string relPath)
        {
            return System.IO.File.Exists(System.IO.Path.Combine(RootPath, relPath));
        }

        public override bool DirectoryExists(String relPath)
        {
            return Directory.Exists(System.IO.Path.Combine(RootPath, relPath));
        }

        /// <summary>
        /// Returns bare file names without their directory, matching prefix*.extension. For
        /// example, prefix "desc" and extension "xaml" give the pattern "desc*.xaml". Throws
        /// DirectoryNotFoundException when the folder is missing.
        /// </summary>
        public override List<String> EnumerateFiles(string directoryRelPath, string fileNamePrefix, string extension)
        {
            var fullPath = System.IO.Path.Combine(RootPath, directoryRelPath);

            //need an exception if directory does not exist, so unlike DirectoryExists and FileExists we do not ignore the rootpath here...
            if (!DirectoryExists(directoryRelPath))
            {
                throw new DirectoryNotFoundException();
            }

            var dirInfo = new DirectoryInfo(fullPath);

            return dirInfo.EnumerateFiles(String.Format("{0}*.{1}", fileNamePrefix, extension)).Select(fi => fi.Name).ToList();
        }

        /// <summary>
        /// Unlike EnumerateFiles, this searches every subfolder and returns full paths as
        /// Directory.EnumerateFiles produces them, not bare names.
        /// </summary>
        public override List<string> EnumerateFilesRecursive(string directoryRelPath, string fileNamePrefix, string extension)
        {
            var fullPath = System.IO.Path.Combine(RootPath, directoryRelPath);

            //need an exception if directory does not exist, so unlike DirectoryExists and FileExists we do not ignore the rootpath here...
            if (!DirectoryExists(directoryRelPath))
            {
                throw new DirectoryNotFoundException();
            }

            var pattern = String.Format("{0}*.{1}", fileNamePrefix, extension);

            return Directory.EnumerateFiles(fullPath, pattern, SearchOption.AllDirectories).ToList();
        }

        /// <summary>
        /// Static variant that takes an absolute directory. It uses the same pattern and returns
        /// names only.
        /// </summary>
        public static List<string> EnumerateFilesAbs(string absPath, string fileNamePrefix, string extension)
        {
            //need an exception if directory does not exist
            if (!Directory.Exists(absPath))
            {
                throw new DirectoryNotFoundException();
            }

            var dirInfo = new DirectoryInfo(absPath);

            return dirInfo.EnumerateFiles(String.Format("{0}*.{1}", fileNamePrefix, extension)).Select(fi => fi.Name).ToList();
        }

        /// <summary>
        /// Returns only the names of the immediate subdirectories, one level deep.
        /// </summary>
        public override List<String> EnumerateDirectories(string directoryRelPath)
        {
            var fullPath = System.IO.Path.Combine(RootPath, directoryRelPath);

            //need an exception if directory does not exist, so unlike DirectoryExists and FileExists we do not ignore the rootpath here...
            if (!DirectoryExists(directoryRelPath))
            {
                throw new DirectoryNotFoundException();
            }

            var dirInfo = new DirectoryInfo(fullPath);

            return dirInfo.EnumerateDirectories().Select(di => di.Name).ToList();
        }

        /// <summary>
        /// Lists the subdirectories of the parent of absPath, not of absPath itself. For
        /// "C:\Lib\Groups" it lists the folders in "C:\Lib". An empty path or a drive root has no
        /// parent and gives an empty list.
        /// </summary>
        public static List<string> EnumerateDirectoriesAbs(string absPath)
        {
            var directory = Path.GetDirectoryName(absPath);
            if (String.IsNullOrEmpty(directory))
            {
                return new List<string>();
            }

            //need an exception if directory does not exist
            if (!Directory.Exists(directory))
            {
                throw new DirectoryNotFoundException();
            }

            var dirInfo = new DirectoryInfo(directory);

            return dirInfo.EnumerateDirectories().Select(di => di.Name).ToList();
        }

        /// <summary>
        /// Static opener that accepts flexible inputs. If both arguments are empty it returns null
        /// without a message; if only one is empty, the other is used as the whole path; otherwise
        /// the two are combined. Errors are appended to error when it is non-null, and shown in a
        /// dialog when it is null.
        /// </summary>
        public static Stream GetStream(string rootPath, string relPath, ref String error)
        {
            string file = null;
            if (String.IsNullOrEmpty(rootPath))
            {
                if (String.IsNullOrEmpty(relPath))
                {
                    return null;//empty, invalid parameters
                }
                file = relPath;
            }
            else if (String.IsNullOrEmpty(relPath))
            {
                file = rootPath;
            }
            else
            {
                file = System.IO.Path.Combine(rootPath, relPath);
            }

            //Check if file exists
            if (!File.Exists(file))
            {
                if (error != null)
                {
                    error += LocalizationMgr.GetString("IDS_Error_File_Not_Found") + " " + file + "\n";
                }
                else
                {
                    SafePlcApi.Current.SimpleDialogProvider.ShowError(LocalizationMgr.GetString("IDS_Error_File_Not_Found") + " " + file);
                }
                return null;
            }

            try
            {
                FileInfo fi = new FileInfo(file);
                return fi.OpenRead();
            }
            catch (Exception exc)
            {
                if (error != null)
                {
                    error += LocalizationMgr.GetString("IDS_Error_Could_Not_Read_File") + " " + rootPath + "\n";
                }
                else
                {
                    SafePlcApi.Current.SimpleDialogProvider.ShowError(LocalizationMgr.GetString("IDS_Error_Could_Not_Read_File") + " " + rootPath + ", " + exc.StackTrace);
                }
                return null;
            }
        }

        /// <summary>
        /// Returns DateTime.MinValue when the file does not exist.
        /// </summary>
        public override DateTime GetFileLastModifiedTime(string relPath)
        {
            if (FileExists(relPath))
            {
                return File.GetLastWriteTime(Path.Combine(RootPath, relPath));
            }
            return DateTime.MinValue;
        }

        /// <summary>
        /// Searches rootPath\Desc for desc.&lt;currentCulture&gt;.xaml, then
        /// desc.&lt;defaultCulture&gt;.xaml, then desc.xaml, and returns the first one found as
        /// UTF-8 text. Returns null when rootPath is not a directory, no candidate exists, or
        /// reading throws. The first and last of these cases also append to error.
        /// </summary>
        public static string GetLibraryDescriptionXamlText(string rootPath, string currentCulture, string defaultCulture, ref String error)
        {
            try
            {
                if (!Directory.Exists(rootPath))
                {
                    error += "Given directory not found or file is not a zip file: " + rootPath;
                    return null;
                }

                //Full path to file
                String file = null;
                if (File.Exists(Path.Combine(rootPath, "Desc\\desc." + currentCulture + ".xaml")))
                {
                    file = Path.Combine(rootPath, "Desc\\desc." + currentCulture + ".xaml");
                }
                else if (File.Exists(Path.Combine(rootPath, "Desc\\desc." + defaultCulture + ".xaml")))
                {
                    file = Path.Combine(rootPath, "Desc\\desc." + defaultCulture + ".xaml");
                }
                else if (File.Exists(Path.Combine(rootPath, "Desc\\desc.xaml")))
                {
                    file = Path.Combine(rootPath, "Desc\\desc.xaml");
                }
                if (file != null)
                {
                    FileInfo fi = new FileInfo(file);
                    using (Stream stream = fi.OpenRead())
                    {
                        using (var sr = new StreamReader(stream, System.Text.Encoding.UTF8))
                        {
                            return sr.ReadToEnd();
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                error += "Could not read Library description: " + exc.StackTrace;
            }

            return null;
        }

        /// <summary>
        /// Delegates to ZipMgr.LibraryToZip. Its error text is dropped and only the success flag is
        /// returned.
        /// </summary>
        public override bool ExportLibrary(string outputPath)
        {
            string error;
            return ZipLib.ZipMgr.LibraryToZip(RootPath, outputPath, out error);
        }
    }
}
