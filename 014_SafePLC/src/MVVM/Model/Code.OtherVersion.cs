/*
 * Represents a sequence of child nodes parsed from an XmlNode's children and evaluated in document
 * order. Parse passes each child node to BaseCode.Parse with this object as the error reporter and
 * keeps the non-null results. Evaluate stops at the first child that returns a non-null value and
 * returns that value. If no child does, or the list is empty, it returns null.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml;

using SafePLC.Core;
using SafePLC.Core.Utilities;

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
    /// Sequence of codes evaluated in order.
    /// </summary>
    class Code : BaseCode {
        #region Public Properties

        /// <summary>
        /// Child nodes in document order. Parse fills the list, and Evaluate reads it.
        /// </summary>
        private List<SafePLC.MVVM.Model.BaseCode> _codes = new List<SafePLC.MVVM.Model.BaseCode>();
        public List<BaseCode> Codes {
            get { return _codes; }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Evaluate child codes and return the first non-null result.
        /// </summary>
        /// <param name="inputs"></param>
        /// <param name="error"></param>
        /// <returns></returns>
        public override object Evaluate(Dictionary<string, object> inputs, ref string error) {
            object evaluationResult = null;
            // Instructions that return null, such as Add, let the loop continue. The first
            // non-null result, for example a comparison from a condition, ends the sequence early.
            foreach (BaseCode code in _codes) {
                evaluationResult = code.Evaluate(inputs, ref error);
                if (evaluationResult != null) {
                    return evaluationResult;
                }
            }
            return evaluationResult;
        }
        #endregion

        #region Public Static Methods

        /// <summary>
        /// Parse Code from XmlNode.
        /// </summary>
        /// <param name="parentNode"></param>
        /// <returns></returns>
        public static BaseCode Parse(XmlNode parentNode, Dictionary<string, object> inputs, ref string error) {
            Code code = new Code();
            // ChildNodes includes comment nodes. BaseCode.Parse returns null for those, so they
            // are dropped here.
            foreach (XmlNode node in parentNode.ChildNodes) {
                // This Code object is passed as the error target, so unknown child names are
                // reported through its AddErrorLine.
                BaseCode childCode = BaseCode.Parse(node, inputs, ref error, code);
                if (childCode != null) {
                    code.Codes.Add(childCode);
                }
            }
            return code;
        }
        #endregion
    }
}
