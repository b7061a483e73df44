/*
 * Base of the library property types. It holds an identity, display texts, optional BoolFunction
 * hooks and a bit-flag set, and an instance may leave each of these unset to inherit it from a
 * definition object. Every getter returns this object's value when non-null and otherwise reads
 * the same field on _definition, one level deep. Because _definition starts as this, an object
 * with no separate definition simply falls back onto itself. Flags follow the same rule as a whole
 * set, not bit by bit. Derived types add typed functions and override UpdateNofitications and
 * GetMigrationFunction.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using SafePLC.Core;
using SafePLC.MVVM.ViewModel.Document;
using SafePLC.MVVM.ViewModel.Document.Base;
using SafePLC.Core.Xml;

namespace SafePLC.MVVM.Model
{
    //**********************************
    // Base LibraryProperty declaration
    //**********************************

    /// <summary>
    /// Describes compilation property
    /// </summary>
    class LibraryBaseProperty
    {
        //**********      STATE      **********

        /// <summary>
        /// Definition object
        /// </summary>
        protected LibraryBaseProperty _definition;

        /// <summary>
        /// Null in the two text fields means inherit from the definition. Id has no such fallback.
        /// </summary>
        private string _id;
        private string _displayName;
        private string _description;

        /// <summary>
        /// True, if according property value should be set to null (use default value)
        /// </summary>
        private BoolFunction _useDefaultValueFunction;

        /// <summary>
        /// As with the fields above, null in an instance means the definition's function is used.
        /// </summary>
        private BoolFunction _visibleFunction;
        private BoolFunction _enableFunction;
        private BoolFunction _inputValidationFunction;
        private BoolFunction _valueValidationFunction;

        /// <summary>
        /// Each value is a distinct power of two, so values combine with bitwise OR into _flags.
        /// None is 0 and therefore always tests false in IsFlag.
        /// </summary>
        internal enum PropertyFlags
        {
            None = 0,
            AcceptsReturn = 1,
            UpdateSourceOnPropChange = 2,
            DoNotMakeDocumentDirty = 4,
            DoNotMakeCompilationDirty = 8,
            CopyAtReplacingDevice = 16,
            IsMacAddress = 32,
            UpdateLocalPropertiesOnChange = 64,
            UpdatePropertyGridOnChange = 128,
            ZeroBasedResourceIndexing = 256,
            LockWhenImported = 512,
            NeverLoseFocus = 1024,
        };

        /// <summary>
        /// Null means this object has never set a flag and defers to the definition. Any value,
        /// even 0, means this object's own set is used.
        /// </summary>
        private int? _flags = null;

        private bool _isActive = false;

        private string _propertyGroupName;

        private bool _isGroupProperty;

        //**********      CTOR      **********

        /// <summary>
        /// Constructor
        /// </summary>
        public LibraryBaseProperty()
        {
            // The self-reference makes every fallback read valid before a separate definition is
            // assigned.
            _definition = this;
        }

        /// <summary>
        /// Property definition
        /// </summary>
        public LibraryBaseProperty Definition
        {
            // Write-only. Derived getters cast the stored object to their own type, so it has to
            // be an instance of that same derived type.
            set { _definition = value; }
        }
        
        /// <summary>
        /// Property id
        /// </summary>
        public string Id
        {
            get { return _id; }
            set { _id = value; }
        }

        /// <summary>
        /// Displayed name
        /// </summary>
        public string DisplayName
        {
            // Example: a definition named "Speed" and an instance with no name shows "Speed".
            // Setting "Speed limit" on the instance overrides it, and setting null restores the
            // fallback.
            get { return _displayName != null ? _displayName : _definition._displayName; }
            set { _displayName = value; }
        }


        /// <summary>
        /// Description of element (for ToolTip)
        /// </summary>
        public string Description
        {
            get {
                 // The chosen text is passed to LocalizationMgr.GetString. Null or empty text is
                 // returned unchanged without a lookup.
                 string desc= _description != null ? _description : _definition._description;
                 if (String.IsNullOrEmpty(desc))
                     return desc;
                 return LocalizationMgr.GetString(desc, true);
            }
            set { _description = value; }
        }

        /// <summary>
        /// True, if according property value should be set to null (use default value)
        /// </summary>
        public BoolFunction UseDefaultValueFunction
        {
            // Falls back only to the definition's field, not its getter, so a definition that also
            // lacks the function yields null.
            get { return _useDefaultValueFunction != null ? _useDefaultValueFunction : _definition._useDefaultValueFunction; }
            set { _useDefaultValueFunction = value; }
        }

        /// <summary>
        /// Where the property stands in the PMT export (its offset table); null for properties
        /// that are not exported.
        /// </summary>
        public PMTExportParameter PMTExportParameter { get; set; }

        public BoolFunction VisibleFunction
        {
            get { return _visibleFunction != null ? _visibleFunction : _definition._visibleFunction; }
            set { _visibleFunction = value; }
        }

        public BoolFunction EnableFunction
        {
            get { return _enableFunction != null ? _enableFunction : _definition._enableFunction; }
            set { _enableFunction = value; }
        }

        public BoolFunction InputValidationFunction
        {
            get { return _inputValidationFunction != null ? _inputValidationFunction : _definition._inputValidationFunction; }
            set { _inputValidationFunction = value; }
        }

        public BoolFunction ValueValidationFunction
        {
            get { return _valueValidationFunction != null ? _valueValidationFunction : _definition._valueValidationFunction; }
            set { _valueValidationFunction = value; }
        }

        /// <summary>
        /// Name of the group 
        /// </summary>
        public string PropertyGroupName
        {
            get { return _propertyGroupName; }
            set
            {
                if (_propertyGroupName == value)
                    return;
                _propertyGroupName = value;
            }
        }

        /// <summary>
        /// Updates notifications in functions
        /// </summary>
        /// <param name="destinationObjectVM"></param>
        /// <param name="destinationProperty"></param>
        public virtual void UpdateNofitications(ElementObjectVM destinationObjectVM, string destinationProperty)
        {
            // Only the four functions checked here are handed the target, each resolved through
            // the instance-or-definition fallback first.
            if (UseDefaultValueFunction != null)
                UseDefaultValueFunction.UpdateNofitications(destinationObjectVM, destinationProperty);
            if (VisibleFunction != null)
                VisibleFunction.UpdateNofitications(destinationObjectVM, destinationProperty);
            if (EnableFunction != null)
                EnableFunction.UpdateNofitications(destinationObjectVM, destinationProperty);
            if (ValueValidationFunction != null)
                ValueValidationFunction.UpdateNofitications(destinationObjectVM, destinationProperty);
        }       

        /// <summary>
        /// Example: definition flags are 33 (AcceptsReturn plus IsMacAddress) and instance flags
        /// are null, so IsFlag(IsMacAddress) is true. After SetFlag(UpdateSourceOnPropChange) on
        /// the instance, it holds 2 and the same query returns false, because the definition is no
        /// longer read.
        /// </summary>
        public bool IsFlag(PropertyFlags flag)
        {
            if (_flags.HasValue)
                return (_flags.Value & (int)flag) != 0;
            else if (_definition._flags.HasValue)
                return (_definition._flags.Value & (int)flag) != 0;
            // Neither object has ever set a flag.
            return false;
        }

        public void SetFlag(PropertyFlags flag)
        {
            // The first SetFlag starts from 0, not from the definition's flags, so the inherited
            // flags stop applying.
            if (!_flags.HasValue)
                _flags = 0;
            _flags |= (int)flag;
        }
        public void ClearFlags()
        {
            // Sets 0 rather than null, so the definition's flags stop applying as well, and IsFlag
            // returns false for every flag.
            _flags = 0;
        }

        /// <summary>
        /// Returns migration function from previous version upto the current one
        /// </summary>
        /// <param name="fromVersion">version from which to convert</param>
        /// <returns></returns>
        public virtual BaseFunction GetMigrationFunction(int fromVersion)
        {
            // The base type has no migrations; typed subclasses override this with their own
            // per-version maps.
            return null;
        }
    }
}
