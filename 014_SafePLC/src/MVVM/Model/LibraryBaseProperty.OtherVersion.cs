using SafePLC.Core;
using SafePLC;

using SafePLC.MVVM.ViewModel.Document.Base;
using System.Linq;
using System.Text;

using GalaSoft.MvvmLight.Command;
using SafePLC.MVVM.Model.Compilation.Code;
using SafePLC.Core.UndoFw;
using SafePLC.MVVM.View;

namespace SafePLC.MVVM.Model {
      /// <summary>
      /// Shared base for library properties. An instance may override any setting. A setting left
      /// null is read from the definition, which is the instance itself unless one is assigned.
      /// </summary>
      internal class LibraryBaseProperty {

        protected LibraryBaseProperty _definition;
        public LibraryBaseProperty() {
            // Pointing at itself lets every getter fall back without a null check. A root property
            // simply reads its own empty field.
            _definition = this;
        }

        public LibraryBaseProperty Definition {
            set {
                // Must not be set to null, since every inherited getter dereferences it.
                _definition = value;
            }
        }
        
        private string _id;
        public string Id {
            get { return _id; }
            set {
                _id = value;
            }
        }

        private string _displayName;
        public string DisplayName {
            get {
                if (_displayName != null) {
                    return _displayName;
                }
                // This reads the definition's field, not its property. Inheritance therefore goes
                // one level only, and a definition that itself inherits is not followed.
                return _definition._displayName;
            }
            set {
                _displayName = value;
            }
        }

        private string _description;
        public string Description {

            get {
                string desc;
                if (_description != null) {
                    desc = _description ;
                } else {
                    desc = _definition._description;
                }

                // Null or empty text is returned as it is. Anything else is treated as a
                // localization key.
                if (string.IsNullOrEmpty(desc))
                    return desc;

                return LocalizationMgr.GetString(desc, true);
            }

            set {
                _description = value;
            }
        }

        private BoolFunction _useDefaultValueFunction;
        public BoolFunction UseDefaultValueFunction {
            get {
                if (_useDefaultValueFunction != null)
                    return _useDefaultValueFunction;

                return _definition._useDefaultValueFunction;
            }
            set {
                _useDefaultValueFunction = value;
            }
        }

        private BoolFunction _visibleFunction;
        public BoolFunction VisibleFunction {
            get {
                if (_visibleFunction != null)
                    return _visibleFunction;
                return _definition._visibleFunction;
            }
            set {
                _visibleFunction = value;
            }
        }

        private BoolFunction _enableFunction;
        public BoolFunction EnableFunction {
            get {
                if (_enableFunction != null)
                    return _enableFunction;
                return _definition._enableFunction;
            }
            set {
                _enableFunction = value;
            }
        }

        private BoolFunction _inputValidationFunction;
        public BoolFunction InputValidationFunction {
            get {
                if (_inputValidationFunction != null)
                    return _inputValidationFunction;
                return _definition._inputValidationFunction;
            }
            set {
                _inputValidationFunction = value;
            }
        }

        private BoolFunction _valueValidationFunction;
        public BoolFunction ValueValidationFunction {
            get {
                if (_valueValidationFunction != null)
                    return _valueValidationFunction;
                return _definition._valueValidationFunction;
            }
            set {
                _valueValidationFunction = value;
            }
        }

        
        /// <summary>
        /// Registers each function that is present, own or inherited, for change notifications on
        /// the destination property.
        /// </summary>
        public virtual void UpdateNofitications(ElementObjectVM destinationObjectVM, string destinationProperty) {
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
        /// Sets the property state that will pass to the view model. It is a set of boolean flags.
        /// <example>The property that uses a dialog will TextBoxButtonVM instead of a TextBoxVM.</example>
        /// </summary>
        internal enum PropertyFlags {
            /// <summary>
            /// Each value is a single bit, so flags can be combined in one integer.
            /// </summary>
            None = 0,
            /// <summary>
            /// TextBoxVM should receive the flag of AcceptReturn.
            /// </summary>
            AcceptsReturn = 1,
            /// <summary>
            /// Makes the source update the model and make the document dirty when the change
            /// is received, without waiting for lost focus. Should only be used for special cases.
            /// </summary>
            UpdateSourceOnPropChange = 2,
            /// <summary>
            /// After the property value changes, the document will not become dirty.
            /// This is useful when updating a hidden (or visible) property because of a related change.
            /// </summary>
            DoNotMakeDocumentDirty = 4,
            /// <summary>
            /// This property would not need to recompile exe.
            /// i.e. Port Number change doesn't need to recompile exe (but needs to update the device.)
            /// </summary>
            DoNotMakeCompilationDirty = 8,
            /// <summary>
            /// Property will also be copied when replaced device.
            /// </summary>
            CopyAtReplacingDevice = 16,
            /// <summary>
            /// For now, this is only used for mac addresses.
            /// </summary>
            IsMacAddress = 32,
            /// <summary>
            /// This flag causes other properties to update their values when this property updates.
            /// </summary>
            UpdateLocalPropertiesOnChange = 64,
            /// <summary>
            /// Causes the property grid to update when the property changes.
            /// </summary>
            UpdatePropertyGridOnChange = 128,
            /// <summary>
            /// Zero-based resource indexing begins index with zero.
            /// </summary>
            ZeroBasedResourceIndexing = 256,
        }

        /// <summary>
        /// Checks whether this flag is set on the Property Instance or, if no flags were set there, on its definition.
        /// </summary>
        public bool IsFlag(PropertyFlags flag) {
            // Instance flags replace the definition's flags as a whole; they are not merged. For
            // example, if the definition has 4 | 8 = 12 and the instance has 1, then
            // IsFlag(DoNotMakeDocumentDirty) is false.
            if (_flags != null) {
                return (_flags.Value & (int)flag) != 0;
            }
            return (_definition._flags != null) && (_definition._flags.Value & (int)flag) != 0;
        }

        /// <summary>
        /// Set (copy) this flag for Property Instance.
        /// </summary>
        public void SetFlag(PropertyFlags flag) {
            // The first flag set starts from zero, not from the definition's flags. From then on
            // the inherited flags are hidden.
            if (_flags == null) {
                _flags = 0;
            }
            _flags |= (int)flag;
        }

        /// <summary>
        /// Clears all flags of the Property Instance.
        /// </summary>
        public void ClearFlags() {
            // This sets zero rather than null. Afterwards no flag is set, and the definition's
            // flags are no longer consulted.
            _flags = 0;
        }

        private int? _flags = null;

        /// <summary>
        /// Returns a function that migrates the property from a specific version.
        /// If the function is not found it returns null value.
        /// </summary>
        public virtual BaseFunction GetMigrationFunction(int fromVersion) {
            // The base class has no migrations; the typed subclasses look up their own tables.
            return null;
        }
    }
}
