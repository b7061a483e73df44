/*
 * Holds a string property whose effective value is the user value, else the cached default, else
 * an empty string. User text passes through Utils.SanitizeString on set and again before
 * serialization, and changes are recorded through Undo. Validation asks the base class first and
 * then requires a string. ValueAdaptationFunction runs the library property's adaptation function
 * and, when it changes the text, replaces the value and returns the function's Description as the
 * message, if it set one.
 */
using System;
using System.Windows;
using System.Runtime.Serialization;
using SafePLC.Core;
using SafePLC.Core.UndoFw;
using SafePLC.Core.Utilities;
using SafePLC.MVVM.ViewModel.Document;
using SafePLC.MVVM.ViewModel.Document.Base;

namespace SafePLC.MVVM.Model
{
    [DataContract(IsReference = false)]
	internal class PropertyString : BaseProperty
	{
		/// <summary>
		/// User defined value
		/// </summary>
		[DataMember]
		protected string _userStringValue;

		/// <summary>
		/// Inital value
		/// </summary>
		private string _defaultValueCache;


		// Public access
		public string UserStringValue {
			get { return _userStringValue; }
			set 
			{
				// Sanitizing happens before the comparison, so input that sanitizes to the current
				// value records no undo step.
				if (value != null)
					value = Utils.SanitizeString(value);
				if (_userStringValue != value) 
				{ 
                    Undo.OnChangingField(this, "_userStringValue", _userStringValue, value, MakeDocumentDirty, MakeCompilationDirty); 
                    _userStringValue = value; 
                }
			}
		}
		
		// Initial value
		public string DefaultValueCache	
		{ 
			get { return _defaultValueCache; }
			set { if (_defaultValueCache != value) { Undo.OnChangingField(this, "_defaultValueCache", _defaultValueCache, value, MakeDocumentDirty, MakeCompilationDirty); _defaultValueCache = value; } }
		}


		// Overloaded
		public virtual string ValueString
		{
			get
			{
				// An empty user string still counts as set and hides the default; only null falls
				// through.
				if(UserStringValue != null)
					return UserStringValue;

				if(DefaultValueCache != null)
					return DefaultValueCache;

				return (string)DefaultDefaultValue();
			}
			set
			{
				UserStringValue = value;
			}
		}

		public override object Value 
		{ 
			get
			{
				return ValueString;
			}
			set
			{
				// Non-string values are ignored and leave the property unchanged.
				if(value is String)
					ValueString = (string)value;
			}
		}

		public override bool IsUsedDefaultValue ()
		{
			return UserStringValue == null;
		}

		public override void ResetToDefaultValue ()
		{
			UserStringValue = null;
		}

		public override object DefaultValue ()
		{
			return DefaultValueCache;
		}

		public override object DefaultDefaultValue()
		{
			return "";
		}

		public override PropState InputValidation(object value, out string msg, PropertyToEvaluate pto)
		{
			// The base check runs first, and any state other than valid is returned with its
			// message unchanged.
			PropState state = base.InputValidation(value, out msg, pto);
			if (state != PropState.EValid)
				return state;		
			
			if (value is String)
				return PropState.EValid;
			else
				return PropState.EInvalidType;
		}

		public override bool IsEqualValue (object left)
		{
			if(left is String)
				return ((string)left).Equals(ValueString);			
			return false;
		}

		public override string ValueAdaptationFunction(ref object value, ElementObjectVM ownerVM)
		{
			if (value is string)
			{
				LibraryPropertyString libraryString = this.LibraryProperty as LibraryPropertyString;
				if (libraryString == null || libraryString.AdaptationFunction == null)
					return null;

				string errorPropId = null;
				PropertyEvaluator.FillInputsForGlobalFunction(ownerVM, libraryString.AdaptationFunction, ref errorPropId);
				libraryString.AdaptationFunction.Inputs["Value"] = (string)value;
				// Description is cleared before every run, so any text read back afterwards was
				// written by this run.
				libraryString.AdaptationFunction.Inputs["Description"] = "";
				libraryString.AdaptationFunction.Inputs["CurrentCultureName"] = SafePlcApi.Current.LocalizationMgr.CurrentCultureName;

				string funcError = "";
				var result = libraryString.AdaptationFunction.GetStringValue(ref funcError);
				if (result != (string)value)
				{
					// The Description field of the adaptation function overrides the StringFormat from PropertyValueAdaptationFormat
					if (libraryString.AdaptationFunction.Inputs["Description"] != null && !string.IsNullOrEmpty((string)libraryString.AdaptationFunction.Inputs["Description"]))
					{
						value = result;
						return (string)libraryString.AdaptationFunction.Inputs["Description"];
					}

					value = result;
					// Unlike the int version, a changed value without a Description returns null,
					// so the caller gets the new value but no message.
					return null;
				}
			}

			return null;
		}

		[OnSerializing]
		void OnSerializing(StreamingContext context)
		{
			// Sanitizing again here also covers text assigned directly to the protected field,
			// which bypasses the setter.
			if (!string.IsNullOrEmpty(_userStringValue))
				_userStringValue = Utils.SanitizeString(_userStringValue);
		}
	}
}
