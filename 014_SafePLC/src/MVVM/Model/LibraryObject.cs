using System;
using System.Collections.Generic;
using System.Linq;
using SafePLC.MVVM.ViewModel.Document;
using SafePLC.MVVM.ViewModel.Document.Base;
using System.Windows;
using CommonServiceLocator;
using SafePLC.Core;
using SafePLC.Core.Interfaces;
using System.Windows.Media;
using System.Windows.Controls;
using System.IO;
using SafePLC.MVVM.ViewModel;

namespace SafePLC.MVVM.Model
{
	/// <summary>
	/// Base of the library tree: groups and elements hang under one another through Children, and
	/// lookups and parse-error collection walk that tree.
	/// </summary>
	abstract class LibraryObject
	{
        #region Properties

		public LibraryObject Parent { get; set; }

        public int Version { get; set; }
        
        public string Id { get; set; }

        public string[] LogicalTypes { get; set; }

        public string[] AllowedChildrenLogTypes { get; set; }

        public string DisplayName { get; set; }

        public string LibraryIcon { get; set; }

        public string Path { get; set; }

        public bool Invisible { get; set; }
        
        public virtual string Description { get; set; }

        public bool IsParsedPartially { get; set; }

        public string HelpKeyword { get; set; }

        public string[] CustomAttribs { get; set; }

        public string ParseErrorsRest { get; set; }

        /// <summary>
        /// Getter for list of library children. (library nodes)
        /// </summary>
        public System.Collections.Generic.List<LibraryObject> Children
        {
            get { return _children; }
        }

        /// <summary>
        /// Get icon for library element. (16x16 px)
        /// </summary>
        public ImageSource Icon
        {
            get { return GetIcon(); }
        }

        #endregion

        #region Econfig properties

        public string ECatVendorID { get; internal set; }

        public string ECatRevision { get; internal set; }

        public string ECatProductCode { get; internal set; }

		public string ModuleIdent { get; internal set; }

		public string ProfileModuleIdent { get; internal set; }

		#endregion

        private System.Collections.Generic.List<LibraryObject> _children = new System.Collections.Generic.List<LibraryObject>();

	    /// <summary>
	    /// Add new child to library object.
	    /// </summary>
	    /// <param name="libraryObject">Library object.</param>
        public void AddChild(LibraryObject libraryObject)
        {
            _children.Add(libraryObject);
        }

        /// <summary>
        /// Get sub library object with Id property same as requested. 
        /// </summary>
        /// <param name="id">Id of requested library object.</param>
        /// <returns>Founded library object or null.</returns>
        public virtual LibraryObject GetLibraryObject(string id)
        {
            // Depth-first search: the first child whose subtree yields a match wins, so with
            // duplicate Ids the earlier child in insertion order is returned. The base type never
            // matches itself; overrides must supply that.
            foreach (LibraryObject gr in _children)
            {
                LibraryObject lib = gr.GetLibraryObject(id);

                if (lib != null)
                {
                    return lib;
                }
            }

            return null;
        }

        /// <summary>
        /// Does this library element contain requested logical type?
        /// </summary>
        public bool HasLogicalType(string logType)
        {
            if(LogicalTypes == null || LogicalTypes.Length == 0 )
                return false;

            return LogicalTypes.Contains(logType);
        }

        /// <summary>
        /// Does logical types contains some substring.
        /// </summary>
        /// <param name="logType"></param>
        /// <returns></returns>
        public bool ContainsAnyLogicalType(string logType)
        {
            if (LogicalTypes == null || LogicalTypes.Length == 0)
                return false;

            // Substring match, not equality: "Device" matches both "MasterDevice" and
            // "SlaveDevice" entries. An empty logType matches any entry.
            return LogicalTypes.Any(t => t.Contains(logType));
        }

        /// <summary>
        /// Does this library element contains any of requested logical types.
        /// </summary>
        public bool HasAnyLogicalType(params string[] logTypes)
        {
            if (LogicalTypes == null || LogicalTypes.Length == 0)
                return false;

            if (logTypes == null || logTypes.Length == 0)
                return false;

            // True when at least one requested type is also in LogicalTypes; order and duplicates
            // on either side do not matter.
            return LogicalTypes.Intersect(logTypes).Any();
        }

        /// <summary>
        /// Does this library element contains logical type.
        /// </summary>
        public bool HasAnyLogicalType(IEnumerable<string> logTypes)
        {
            if (LogicalTypes == null || LogicalTypes.Length == 0)
                return false;

            // Any() on a lazy sequence runs it once here and again in Intersect, so a sequence
            // with side effects is enumerated twice.
            if (logTypes == null || !logTypes.Any())
                return false;

            return LogicalTypes.Intersect(logTypes).Any();
        }

        /// <summary>
        /// Checks whether library element allows some type of child or not.
        /// </summary>
        public bool AllowChildLogType(string childLogType)
        {
            if (AllowedChildrenLogTypes == null || AllowedChildrenLogTypes.Length == 0)
                return false;

            return AllowedChildrenLogTypes.Contains(childLogType);
        }

        /// <summary>
        /// Checks whether library element allows any types of child log types.
        /// </summary>
        public bool AllowChildAnyLogType(IEnumerable<string> childLogTypes)
        {
            // A null or empty allow-list means no child type is allowed, never all of them.
            if (AllowedChildrenLogTypes == null || AllowedChildrenLogTypes.Length == 0 || childLogTypes == null)
                return false;

            return AllowedChildrenLogTypes.Intersect(childLogTypes).Any();
        }

        #region Flags API

        /// <summary>
        /// Bit set keyed by the Flags enum values; each flag must map to its own bit or IsFlag and
        /// ResetFlag will touch other flags too.
        /// </summary>
        private ulong _flags;

        public ulong GetFlags()
        {
            return _flags;
        }

        public void SetFlag(SafePLC.Core.Flags flag)
        {
            // Setting an already set flag changes nothing.
            _flags |= (ulong)flag;
        }

        public bool IsFlag(Flags flag)
        {
            return (_flags & (ulong)flag) != 0;
        }

        public bool IsAnyFlag(ulong flags)
        {
            // True when any bit of the mask is set, e.g. _flags 0b0100 and mask 0b0110 gives true;
            // a mask of 0 always gives false.
            return (_flags & flags) != 0;
        }

        public void ResetFlag(Flags flag)
        {
            _flags &= ~(ulong)flag;
        }

        public void ResetFlags()
        {
            _flags = 0;
        }

        #endregion

        /// <summary>
        /// Get image for library element. (16x16 px)
        /// </summary>
        public virtual ImageSource GetIcon()
        {
            // The icon file name is resolved against the folder of the library file, e.g. Path
            // "lib\dev.xml" and LibraryIcon "a.png" give "lib\a.png".
            string path = System.IO.Path.GetDirectoryName(Path);

            if (path == null || LibraryIcon == null)
            {
                return null;
            }

            ILibrarySystem ls = SafePlcApi.Current.LibraryProvider.LibrarySystem;

            if (ls == null)
            {
                return null;
            }

            // A missing image falls back to the default item icon, but a missing library system or
            // icon name returns null, so callers must handle both.
            return ls.GetImage(System.IO.Path.Combine(path, LibraryIcon)) ?? Branding.Icon_Item_16;
        }

	    /// <summary>
	    /// Icon full path as relative uri.
	    /// </summary>
	    public string GetIconFullPathUri()
        {
            string path = System.IO.Path.GetDirectoryName(Path);

            if (path == null || LibraryIcon == null)
            {
                return null;
            }

	        var iconFullPath = System.IO.Path.Combine(path, LibraryIcon);

	        // UriKind.Relative throws UriFormatException when the combined path is absolute, e.g.
	        // when Path is rooted with a drive letter.
	        return new Uri(iconFullPath, UriKind.Relative).ToString();
        }

		public string GetIconFullPath()
		{
			string path = System.IO.Path.GetDirectoryName(Path);

			if (path == null || LibraryIcon == null)
			{
				return null;
			}

			return System.IO.Path.Combine(path, LibraryIcon);
		}

		/// <summary>
		/// Get Library visual element for library description.
		/// </summary>
		public abstract FrameworkElement GetDescriptionContent();

        /// <summary>
        /// Creates the model of one instance of this library object from the given data; null when
        /// the object cannot be placed by itself.
        /// </summary>
        protected virtual ObjectM CreateInstance(VisualData visualData, ElementData elementData, ObjectM logicalParent, LogicalDeviceVM activeMaster)
        {
            return null;
        }

        /// <summary>
        /// Creates the models to insert when this object is dropped into a scheme; none for objects
        /// that cannot be placed.
        /// </summary>
        public virtual IEnumerable<ObjectM> CreateInstances(LibraryProvider library, Point insertPoint, SchemeTypeM requestTo, bool preview,
            ObjectM logicalParent, ObjectM visualParent, ChildCategory childCat, LogicalDeviceVM activeMaster)
        {
            return Enumerable.Empty<ObjectM>();
        }

        /// <summary>
        /// Returns a new copy of the property definition with the given id; the definitions of a
        /// node hold for every node below it, so the base looks it up in the parent.
        /// </summary>
        public virtual BaseProperty GetPropertyDefinition(LibraryBaseProperty libProp, string id)
        {
            return Parent?.GetPropertyDefinition(libProp, id);
        }

        /// <summary>
        /// Returns the library property definition with the given id, looked up towards the root.
        /// </summary>
        public virtual LibraryBaseProperty GetLibraryPropertyDefinition(string id)
        {
            return Parent?.GetLibraryPropertyDefinition(id);
        }

        #region Logical

        /// <summary>
        /// Does obj contain custom attribute?
        /// </summary>
        public bool HasCustomAttrib(string attrib)
        {
            return CustomAttribs != null && CustomAttribs.Contains(attrib);
        }

        /// <summary>
        /// Checks whether library element allows any master device logicaltype.
        /// </summary>
        /// <returns>Can lib obj be master device?</returns>
        public bool CanBeMasterDevice()
        {
            // Derived from logical type names: any type containing "MasterDevice" makes this
            // element a possible master.
            return GetPossibleMasterDevLogicalTypes().Any();
        }

        /// <summary>
        /// Checks whether library element allows any slave device logicaltype.
        /// </summary>
        /// <returns>Can lib obj be slave device?</returns>
        public bool CanBeSlaveDevice()
        {
            return GetPossibleSlaveDevLogicalTypes().Any();
        }

        /// <summary>
        /// Checks whether library element allows any complex device logicaltype.
        /// </summary>
        /// <returns>Can lib obj be complex device?</returns>
        public bool CanBeComplexDevice()
        {
            return GetPossibleComplexDevLogicalTypes().Any();
        }

        /// <summary>
        /// Checks whether library element allows any slave device child logicaltype.
        /// </summary>
        public bool CanHaveSlaveChildren()
        {
            return GetPossibleChildrenSlaveDevLogicalTypes().Any();
        }

        /// <summary>
        /// Checks whether library element allows any complex device child logicaltype.
        /// </summary>
        public bool CanHaveComplexChildren()
        {
            return GetPossibleChildrenComplexDevLogicalTypes().Any();
        }

        /// <summary>
        /// Checks whether library element allows any peripheral child logicaltype.
        /// </summary>
        public bool CanHavePeripheralChildren()
        {
            return GetPossibleChildrenPeripheralLogicalTypes().Any();
        }

        /// <summary>
        /// Gets only master device logical type from library element.
        /// </summary>
        public IEnumerable<string> GetPossibleMasterDevLogicalTypes()
        {
            if (LogicalTypes != null)
                return LogicalTypes.Where(logType => logType.Contains("MasterDevice"));

            return Enumerable.Empty<string>();
        }

        /// <summary>
        /// Gets only slave device logical type from library element.
        /// </summary>
        public IEnumerable<string> GetPossibleSlaveDevLogicalTypes()
        {
            if (LogicalTypes != null)
                return LogicalTypes.Where(logType => logType.Contains("SlaveDevice"));

            return Enumerable.Empty<string>();
        }

        /// <summary>
        /// Gets only complex device logical type from library element.
        /// </summary>
        public IEnumerable<string> GetPossibleComplexDevLogicalTypes()
        {
            if (LogicalTypes != null)
                return LogicalTypes.Where(logType => logType.Contains("ComplexDevice"));

            return Enumerable.Empty<string>();
        }

        /// <summary>
        /// Gets only peripheral logical type from library element.
        /// </summary>
        public IEnumerable<string> GetPossiblePeripheralsLogicalTypes()
        {
            if (LogicalTypes != null)
                return LogicalTypes.Where(Constants.IsPeripheral);

            return Enumerable.Empty<string>();
        }

        /// <summary>
        /// Gets only slave device child logical types from library element.
        /// </summary>
        public IEnumerable<string> GetPossibleChildrenSlaveDevLogicalTypes()
        {
            if (AllowedChildrenLogTypes != null)
                return AllowedChildrenLogTypes.Where(logType => logType.Contains("SlaveDevice"));

            return Enumerable.Empty<string>();
        }

        /// <summary>
        /// Gets only complex device child logical types from library element.
        /// </summary>
        public IEnumerable<string> GetPossibleChildrenComplexDevLogicalTypes()
        {
            if (AllowedChildrenLogTypes != null)
                return AllowedChildrenLogTypes.Where(logType => logType.Contains("ComplexDevice"));

            return Enumerable.Empty<string>();
        }

        /// <summary>
        /// Gets only peripheral child logical types from library element.
        /// </summary>
        public IEnumerable<string> GetPossibleChildrenPeripheralLogicalTypes()
        {
            if (AllowedChildrenLogTypes != null)
                return AllowedChildrenLogTypes.Where(Constants.IsPeripheral);

            return Enumerable.Empty<string>();
        }

        #endregion

		#region Parse errors

		/// <summary>
        /// Get all parse errors from this library and all his children.
        /// </summary>
		public string GetMyAndChildrenParsingErrors()
		{
			// Null when neither this object nor its children have errors. Only direct children are
			// included, not deeper descendants, and messages are concatenated without a separator.
			string message = this.ParseErrorsRest;

			foreach (var child in this.Children)
			{
				var childMsg = child.ParseErrorsRest;
				if (!string.IsNullOrEmpty(childMsg))
				{
					message += childMsg;
				}
			}

			return message;
		} 

		#endregion

		#region Identity
		/// <summary>
		/// Identity for checking compatibility between DTMs.
		/// </summary>
		public int ModuleIdentInt()
		{
			// All three identities go through the same module-ident parser, so the revision string
			// must have the format that parser accepts.
			return PrilaVo.LORRITORModel.parseModuleIdent(this.ModuleIdent);
		}

		/// <summary>
		/// Identity for checking compatibility between DTMs.
		/// </summary>
		public int ProfileModuleIdentInt()
		{
			return PrilaVo.LORRITORModel.parseModuleIdent(this.ProfileModuleIdent);
		}

		/// <summary>
		/// Revision number.
		/// </summary>
		public int ECatRevisionInt()
		{
			return PrilaVo.LORRITORModel.parseModuleIdent(this.ECatRevision);
		} 
		#endregion
	}
}
