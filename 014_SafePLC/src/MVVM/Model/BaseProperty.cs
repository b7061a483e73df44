using System;
using SafePLC.Core;
using SafePLC.Core.Interfaces;
using SafePLC.Core.Utilities;
using SafePLC.MVVM.ViewModel.Document.Base;
using SafePLC.MVVM.ViewModel.Document;
using SafePLC.Core.UndoFw;
using System.Runtime.Serialization;
using SafePLCBase.Interfaces;
using System.Diagnostics;

namespace SafePLC.MVVM.Model
{
    /// <summary>
    /// Every concrete property type must be listed here. Otherwise DataContract serialisation of a
    /// BaseProperty field fails for that type.
    /// </summary>
    [DebuggerDisplay("ID={_libraryProperty.Id}")]
    [DataContract(IsReference = false)]
    [KnownType(typeof(PropertyBool))]
    [KnownType(typeof(PropertyEnum))]
    [KnownType(typeof(PropertyEnumDynamic))]
    [KnownType(typeof(PropertyEnumDynamicDisplayName))]
    [KnownType(typeof(PropertyString))]
    [KnownType(typeof(PropertyIcon))]
    [KnownType(typeof(PropertyContent))]
    [KnownType(typeof(PropertyInt))]
    [KnownType(typeof(PropertyUInt))]
    [KnownType(typeof(PropertyFloat))]
    [KnownType(typeof(PropertyDialog))]
    [KnownType(typeof(PropertyTable))]
    [KnownType(typeof(PropertyTableString))]
    [KnownType(typeof(ElementData))]
    abstract partial class BaseProperty : ICloneableObj, IBaseProperty
    {
        #region Fields
        // Caches Visible property result.  This is done for speed not because it guarantees correct values.
        // Whenever Visible result is needed, we first check the cache, 
        // and if it's NOT there we evaluate the property and get the result
        bool? _visibleCache;

        // Caches Enable property result.  This is done for speed not because it guarantees correct values.
        // Whenever Enable result is needed, we first check the cache, 
        // and if it's NOT there we evaluate the property and get the result
        bool? _enableCache;

        // Caches ValueValidation property result.  This is done for speed not because it guarantees correct values.
        // Whenever ValueValidation result is needed, we first check the cache, 
        // and if it's NOT there we evaluate the property and get the result
        bool? _valueValidationCache;

        /// <summary>
        /// This holds the validation message that is shown in the tooltip.
        /// </summary>
        string _validationResultCache;

        bool _isEvaluated; // We need this because on object creation DefaultValue not yet assigned.		

        /// <summary>
        /// The flag only takes effect while a layout is loaded. See the LockWhenImported getter.
        /// </summary>
        bool _lockWhenImported;

        //Stores the name of the group for this property
        String _groupName;

        //Used to tell if this property model is active. 
        bool _isActive;

        //Used to tell if this Property is a group. 
        bool _isGroupProperty;

        //Stores the original name before it was turned into a valid name, so we can reference it if needed
        String _originalChildName;

        LibraryBaseProperty _libraryProperty;
        #endregion


        #region Abstract functions

        public abstract object Value { get; set; }

        /// <summary>
        /// Determines whether the value is the default value. This is not considered 
        /// </summary>
        /// <returns></returns>
        public abstract bool IsUsedDefaultValue();

        // Resets the value to default 
        public abstract void ResetToDefaultValue();

		/// <summary>
		/// Gets the Default value.  First positive results to returns match or deny priority tables.  Then library DefaultValue, then EvaluateFormula, 
		/// and finally if both those things are missing we return legacy DefaultValue
		/// </summary>
		/// <returns></returns>
        public abstract object DefaultValue();

		/// <summary>
		/// This function is used to se if 'left' is equal to the 'Value' of the property.
		/// The function instead of directly checking whether it is equal to the value of the
		/// property, it checks it to the matching type, for example
		/// if this is a boolean property, then cast the left to a Bool and check.
		/// </summary>
        /// <param name="left">The object to test</param>
        /// <returns></returns>
        public abstract bool IsEqualValue(object left);

        /// <summary>
        /// This is used when set the default values for properties. It is abstract so each class can return the Resource
        /// string ID. The point of this call is when there is an exception thrown (currently I think it gets thrown only
        /// when a C# formula throws an exception) then the function can set it's Value to this function to return an
        /// ID for a string to be displayed by the C# formula
        /// </summary>
        /// <returns></returns>
        public abstract object DefaultDefaultValue();
        #endregion

        public virtual LibraryBaseProperty LibraryProperty
        {
            get { return _libraryProperty; }
            set 
            {
                if(_libraryProperty == value)
                    return;

                // The first assignment is not recorded for undo. At that point MakeDocumentDirty
                // would dereference a null library property.
                if(_libraryProperty != null)
                    Undo.OnChangingField(this, "_libraryProperty", _libraryProperty, value, MakeDocumentDirty, MakeCompilationDirty);

                _libraryProperty = value;
            }
        }

        #region Properties
        
        public bool? ValueValidationCache 
        { 
            get { return _valueValidationCache; }
            set
            {
                if (_valueValidationCache == value)
                    return;
                Undo.OnChangingField(this, "_valueValidationCache", _valueValidationCache, value, MakeDocumentDirty, MakeCompilationDirty);
                _valueValidationCache = value;
            }
        }

        public string ValidationResultCache { 
            get { return _validationResultCache; }
            set
            {
                if (_validationResultCache == value)
                    return;
                // All the cache setters go through undo, so an undo also restores the cached
                // evaluation results.
                Undo.OnChangingField(this, "_validationResultCache", _validationResultCache, value, MakeDocumentDirty, MakeCompilationDirty);
                _validationResultCache = value;
            }
        }

        public String GroupName
        {
            get { return _groupName; }
            set
            {
                if (_groupName == value)
                    return;
                // Group name changes are undoable but never mark the document or compilation
                // dirty.
                Undo.OnChangingField(this, "_groupName", _groupName, value, false, false);
                _groupName = value;
            }
        }
        public String OriginalChildName
        {
            get { return _originalChildName; }
            set
            {
                if (_originalChildName == value)
                    return;
                Undo.OnChangingField(this, "_originalChildName", _originalChildName, value, false, false);
                _originalChildName = value;
            }
        }
        /// <summary>
        /// Tells whether the parent element is active.  This is not the same as Visible - though greater control of the
        /// property.  Moreover, an item can be Not Active if its parent is active, but it's visibility flows from its
        /// ParentProperty.PropertyArray's visibility.  
        /// 
        /// For example
        ///         Actuator (isActive) Cylinder               ---> This property should return true becase Cylinder is Active.
        ///             Cylinder (not  active)  Cylinder       ---> This property should return false.
        /// 
        ///  A classic example would be Limit Switch which is visible but not active.  It also happens that many of its
        ///  properties are Enabled, though the element is set as Not Active in System Schematic, besides.
        /// 
        /// </summary>
        public bool IsActived
        {
            // This is not undo-tracked, so undoing another change does not restore the active
            // state.
            get { return _isActive; }
            set
            {
                if (_isActive == value)
                    return;
                _isActive = value;
            }
        }

        /// <summary>
        /// Tells whether this property is a group type for one of the group elements.
        /// </summary>
        public bool IsGroupProperty
        {
            get { return _isGroupProperty; }
            set
            {
                if (_isGroupProperty == value)
                    return;
                _isGroupProperty = value;
            }
        }
        
        public bool IsEvaluated 
        { 
            get { return _isEvaluated; }
            set
            {
                if (_isEvaluated == value)
                    return;

                Undo.OnChangingField(this, "_isEvaluated", _isEvaluated, value, MakeDocumentDirty, MakeCompilationDirty);
                _isEvaluated = value;
            }
        }
               
        public string Id
        { 
            get
            {
                // Null until a library property is assigned. The derived ids below then become the
                // bare suffixes, for example "_TOOLTIP".
                if (_libraryProperty == null)
                    return null;
                return _libraryProperty.Id;
            }
        }

        public string IdWithUnit 
        { 
            get 
            {
                return Id + "_WITH_UNIT";
            }
        }

        public string IdWithValueValidation 
        {
            get
            {
                return Id + "_VALUE_VALIDATION";
            }
        }

        public string IdWithTooltip 
        { 
            get 
            { 
                return Id + "_TOOLTIP";
            }
        }

        /// <summary>
		/// Returns the element friendly to the UI
		/// </summary>
        public virtual string DisplayName 
		{ 
			get 
			{
				// This throws if no library property has been assigned. Description does the same.
				return _libraryProperty.DisplayName; 
			} 
		}
        public virtual object PropertyGridValue
        {
            get
            {
                return Value;
            }
            // Text entered for a plain property (such as the IDP_Comment text) is its value.
            set
            {
                Value = value;
            }
        }

        public virtual bool HasUnit
        {
            get { return false; }
        }

        public virtual bool LockWhenImported 
        {
            get
            {
                if (SafePlcApi.isLayoutLoaded && _lockWhenImported)
                    return true;
                else
                    return false;
            }
            set { _lockWhenImported = value; }
        }

        /// <summary>
        /// Element description friendly to the UI, it can be replaced by Resources
        /// </summary>
        public virtual string Description
        {
            get { return _libraryProperty.Description; }
        }

        public bool? VisibleCache
        {
            get { return _visibleCache; }
            set
            {
                if (_visibleCache == value)
                    return;
                Undo.OnChangingField(this, "_visibleCache", _visibleCache, value, MakeDocumentDirty, MakeCompilationDirty);
                _visibleCache = value;
            }
        }

        public bool? EnableCache
        {
            get { return _enableCache; }
            set
            {
                if (_enableCache == value)
                    return;
                Undo.OnChangingField(this, "_enableCache", _enableCache, value, MakeDocumentDirty, MakeCompilationDirty);
                _enableCache = value;
            }
        }

        public bool MakeDocumentDirty
        {
            // Throws if LibraryProperty is null, so every undo-tracked setter in this class needs
            // the library property set first.
            get { return !LibraryProperty.IsFlag(LibraryBaseProperty.PropertyFlags.DoNotMakeDocumentDirty); }
        }
	    
        public bool MakeCompilationDirty
        {
            get { return !LibraryProperty.IsFlag(LibraryBaseProperty.PropertyFlags.DoNotMakeCompilationDirty); }
        }
        #endregion

        #region Clone Methods

        public virtual ICloneableObj Clone(CloneMgr mgr)
        {
            // create a shallow copy of this element, and add to the clone manager (to fix all the deep copy references)
            BaseProperty copy = (BaseProperty)MemberwiseClone();
            copy.AfterMemberwiseClone();
            // The shared reference fields are fixed up later by the clone manager, so the copy
            // must be registered here.
            mgr.AddMap(this, copy);
            return copy;
        }

        /// <summary>
        /// Called on a fresh memberwise copy, so that a subclass can give it its own instances of
        /// what must not be shared with the original.
        /// </summary>
        protected virtual void AfterMemberwiseClone()
        {
        }

        public virtual IBaseProperty GetClone()
        {
            // This is a plain shallow copy that is not registered with a clone manager. The
            // library property and any reference fields stay shared with the original.
            return (BaseProperty)MemberwiseClone();
        }

        public virtual IBaseProperty GetPropertyForGroup(string propertyName)
        {
            BaseProperty copy = (BaseProperty)MemberwiseClone();
            copy.SetIsGroupProperty(true);
            // The copy already shares the same library property, so the setter's equality check
            // returns early and no undo record is made.
            copy.LibraryProperty = LibraryProperty;
            return copy;
        }

        private void SetIsGroupProperty(bool isGroup)
        {
            IsGroupProperty = isGroup;
        }

        #endregion

        #region Validation Methods

        /// <summary>
        /// Evaluates the Element, returns Element State
        /// </summary>
        public bool Visible()
        {
            // An empty cache counts as true. Visible, Enable and ValueValidation all default to
            // permissive until they have been evaluated.
            return !_visibleCache.HasValue || _visibleCache.Value;
        }

        // Evaluates the Element State, for Enable = true go to Visibility how validated
        public bool Enable()
        {
            return !_enableCache.HasValue || _enableCache.Value;
        }

        // Evaluates the Value.  Obtained from either posvalues or negvalues for Enum properties as well as
        // the return of the Value_Validation CF for all property types.
        public bool ValueValidation()
        {
            return !_valueValidationCache.HasValue || _valueValidationCache.Value;
        }

        public string Tooltip()
        {
            string strTooptip;
            string strLibraryDescription = LibraryProperty.Description;
            string strDynamicDescription = Description;
            
            // The dynamic description is shown only when it differs from the library text. The
            // validation result always comes last, and Trim drops empty trailing lines.
            if (strLibraryDescription != strDynamicDescription)
                strTooptip = string.Format("{0}\r\n{1}\r\n{2}", strLibraryDescription, strDynamicDescription, ValidationResultCache);
            else
                strTooptip = string.Format("{0}\r\n{1}", strLibraryDescription, ValidationResultCache);

            return strTooptip.Trim();
        }

        /// <summary>
        /// Similar to DefaultValue, but where if exists returns actual value versus 
        /// </summary>
        /// <returns></returns>
        public virtual object DefaultPropertyGridValue()
        {
            // Falls back to the type's resource-string default when no default can be found.
            object objValue = DefaultValue();
            if (objValue == null)
                objValue = DefaultDefaultValue(); 
            return objValue;
        }

        /// <summary>
        /// Evaluates the static version of the Value for that particular element
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public virtual String ValueAdaptationFunction(ref object value, ElementObjectVM ownerVM)
        {
            return null;
        }

        /// <summary>
        /// Run default-value migration function if it exists
        /// </summary>
        /// <param name="fromVersion"></param>
        public void MigrationFunction(int fromVersion, ElementObjectVM ownerVM)
        {
            var function = LibraryProperty.GetMigrationFunction(fromVersion);
            if (function == null)
                return;

            string strCompileError = null;
            PropertyEvaluator.FillInputsForGlobalFunction(ownerVM, function, ref strCompileError);

            // These are the inputs the migration function receives. They are set after the global
            // inputs so that they take precedence.
            function.Inputs["Value"] = Value;
            function.Inputs["IsUsedDefaultValue"] = IsUsedDefaultValue();


            string resultVerificationString = "";
            object migratedValue = function.GetValue(ref resultVerificationString);

            // This is a reference comparison on boxed objects. Boxed value types almost never
            // compare equal, so the owner is usually reassigned even when the value is unchanged.
            if (migratedValue != Value)
            {
                ownerVM[Id] = migratedValue;
            }
        }

        public virtual void SetGroupID(string key)
        {
            // The description, id and group name are captured before the library property is replaced, because
            // the new instance starts empty.
            string description = _libraryProperty.Description;
            string id = _libraryProperty.Id;
            string groupName = GetPropertGroupName();

            // The property gets its own fresh LibraryBaseProperty, so renaming it for the group
            // does not change the shared library definition. Flags are not copied, so they take
            // the defaults of a new instance.
            _libraryProperty = new LibraryBaseProperty();
            _libraryProperty.Description = description;
            // GroupName is read before the library property changes. When GroupName is null this
            // is the display name of the previous library property.
            _libraryProperty.DisplayName = groupName;
            _libraryProperty.PropertyGroupName = groupName;
            _libraryProperty.Id = getNewGroupId(key, id);
        }

        internal string getNewGroupId(string key, string id = null)
        {
            if (id == null)
            {
                id = _libraryProperty.Id;
            }
            // For example, id "Speed" and key "A" give Utils.StringToId("Group_Speed!A").
            return Utils.StringToId("Group_" + id + "!" + key);
        }

        // Used to determine if the user input value is valid
        public virtual PropState InputValidation(object value, out string msg, PropertyToEvaluate pto)
        {
            msg = null;

            // The base check rejects only null. Derived types add their own type and range checks.
            if (value == null)
                return PropState.ENullValue;

            return PropState.EValid;
        }
        #endregion

        public IPropertyWrapper GetWrapper(ElementObjectVM ownerVM)
        {
            return new PropertyWrapper(ownerVM, Id);
        }        
        #region Helper Methods

        public virtual string ValueToLocalizedValue(object value)
        {
            if (value == null)
                return LocalizationMgr.GetString("IDS_Null");
            return value.ToStringInvariant();
        }

        #region IBaseProperty Methods
        // This Method is used fro PropertyGrid.
        public virtual string GetDisplayName()
        {
			return DisplayName;
        }       
        public virtual string GetMaximumCache()
        {
            // Range caches exist only on numeric types, so other property types return null. The
            // values are formatted with the current culture, not invariant.
            if (this is PropertyFloat && (this as PropertyFloat).MaximumCache != null) { return (this as PropertyFloat).MaximumCache.Value.ToString(); }
            if (this is PropertyInt && (this as PropertyInt).MaximumCache != null) { return (this as PropertyInt).MaximumCache.Value.ToString(); }
            if (this is PropertyUInt && (this as PropertyUInt).MaximumCache != null) { return (this as PropertyUInt).MaximumCache.Value.ToString(); }
            return null;
        }

        public virtual string GetMinimumCache()
        {
            if (this is PropertyFloat && (this as PropertyFloat).MinimumCache != null) { return (this as PropertyFloat).MinimumCache.Value.ToString(); }
            if (this is PropertyInt && (this as PropertyInt).MinimumCache != null) { return (this as PropertyInt).MinimumCache.Value.ToString(); }
            if (this is PropertyUInt && (this as PropertyUInt).MinimumCache != null) { return (this as PropertyUInt).MinimumCache.Value.ToString(); }
            return null;
        }

        public virtual bool? GetValueBool()
        {
            if (this is PropertyBool)
                return (this as PropertyBool).ValueBool;
            else return null;
        }
        // This Method is used for Icon on the Property Grid
        public virtual bool IsActive()
        {
            return IsActived;
        }

        public void SetIsActive(bool active)
        {
            IsActived = active;
        }

        public String GetPropertGroupName()
        {
            return GroupName != null ? GroupName : DisplayName;
        }

        public void SetPropertGroupName(string propertyGroupName) 
        {
            GroupName = propertyGroupName;
            // This writes into the library property. Unless SetGroupID has given this property its
            // own copy first, the change reaches every property that shares it.
            _libraryProperty.PropertyGroupName = propertyGroupName;
        }

        public bool GetIsGroupProperty()
        {
            return IsGroupProperty;
        }
        #endregion

        #endregion

        internal enum PropState
        {
            EValid = 0,
            EInvalidValue = 1,
            ENullValue = 2,
            EInvalidType = 3,
            EOutOfRange = 4,
            EInvalidRange = 5,
            EInvalidSource = 6,
        }
    }
}
