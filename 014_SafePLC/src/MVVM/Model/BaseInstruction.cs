/*
 * Provides the common base for instructions that take a right-hand expression. It stores that
 * expression as raw text in Right, which subclasses fill in their Parse methods and resolve during
 * Evaluate. Its own Evaluate does nothing and returns null. GetDefaultVariableValue maps a type
 * name to a zero value of the matching CLR type.
 */
using System;
using System.Collections.Generic;
using SafePLC.Core.Xml;
using SafePLC.MVVM.ViewModel.Document;

namespace SafePLC.MVVM.Model
{
    class BaseInstruction : BaseCode
    {
        #region Public properties
        /// <summary>
        /// Raw right-hand text exactly as read from the XML. It is resolved only at evaluation
        /// time.
        /// </summary>
        string _right;
        public string Right
        {
            get
            {
                return _right;
            }
            set
            {
                _right = value;
            }
        }
        #endregion

        #region Constructors
        public BaseInstruction()
        {
        }
        #endregion

        #region Execute

        /// <summary>
        /// A null result lets an enclosing Code sequence continue with its next child.
        /// </summary>
        public override object Evaluate(Dictionary<string, object> inputs, LogicalDeviceVM device, ObjectVM item, ref string error)
        {
            return null;
        }

        /// <summary>
        /// Examples: "Int" or "Int32" gives boxed int 0, "UShort" gives UInt16 0, "Float" gives
        /// double 0.0, and "String" gives "". Names are matched case-sensitively, and any unmatched
        /// name, including "bool", returns null.
        /// </summary>
        protected object GetDefaultVariableValue(string targetType)
        {
            if (targetType == "Bool")
            {
                return false;
            }
            else if (targetType == "Short" || targetType == "Int16")
            {
                return (Int16)0;
            }
            else if (targetType == "UShort" || targetType == "UInt16")
            {
                return (UInt16)0;
            }
            else if (targetType == "Int" || targetType == "Int32")
            {
                return 0;
            }
            else if (targetType == "UInt" || targetType == "UInt32")
            {
                return (UInt32)0;
            }
            else if (targetType == "UInt64")
            {
                return (UInt64)0;
            }
            if (targetType == "Int64")
            {
                return (Int64)0;
            }
            else if (targetType == "Float")
            {
                return (double)0;
            }
            else if (targetType == "String")
            {
                return "";
            }
            return null;
        }

        #endregion
    }
}
