using System;
using System.Collections.Generic;

using SafePLC.Core;
using SafePLC.Core.Utilities;
using SafePLC.Core.CommunicationProtocols;

using SafePLC.MVVM.Model;
using SafePLC.MVVM.Model.Library;

using SafePLC.MVVM.Model.Library.Programs;
using SafePLC.MVVM.Model.Library.ProGroups;
using SafePLC.MVVM.Model.Library.Modules;
using SafePLC.MVVM.Model.Library.LibraryObjects;
using SafePLC.MVVM.Model.Library.LibraryObjects.LibraryProperties;
using SafePLC.MVVM.Model.Library.LibraryObjects.LibraryProperties.PropertyInstruction;
using SafePLC.MVVM.Model.Library.LibraryObjects.LibraryProperties.PropertyContent;


namespace SafePLC.MVVM.Model {
    /// <summary>
    /// Base class for all instructions.
    /// </summary>
    class BaseInstruction : BaseCode {
        #region Public Properties

        /// <summary>
        /// Raw instruction text. Placeholders stay unresolved here and are evaluated on each call
        /// to Evaluate.
        /// </summary>
        private string _right;

        /// <summary>
        /// Right side of instruction.
        /// </summary>
        public string Right {
            get { return _right; }
            set {
                _right = value;
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Evaluate instruction without for loop counter.
        /// </summary>
        /// <param name="inputs"></param>
        /// <param name="error"></param>
        /// <returns></returns>
        public override object Evaluate(Dictionary<string, object> inputs, ref string error) {
            // A null result makes Code continue with the next child, so an instruction never ends
            // a sequence.
            return null;
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Accepts both short type names and CLR type names, case-sensitively. "Float" maps to
        /// double. An unknown name returns null.
        /// </summary>
        protected object GetDefaultVariableValue(string targetType) {
            switch (targetType) {
                case "Bool": return false;
                case "Short":
                case "Int16": return (Int16)0;
                case "UShort":
                case "UInt16": return (UInt16)0;
                case "Int":
                case "Int32": return (Int32)0;
                case "Int64": return (Int64)0;
                case "UInt":
                case "UInt32": return (UInt32)0;
                case "UInt64": return (UInt64)0;
                case "Float": return (double)0;
                case "String": return "";
            }
            return null;
        }

        #endregion
    }
}
