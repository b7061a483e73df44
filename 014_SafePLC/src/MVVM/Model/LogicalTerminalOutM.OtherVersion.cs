/*
 * Adds to a logical item the scheme type it belongs to, set once in the constructor and read-only
 * afterwards.
 */
using System;
using System.Runtime.Serialization;
using Xceed.Wpf.Toolkit;

namespace SafePLC.MVVM.Model
{
    [DataContract]
    class LogicalTerminalOutM : LogicalItemM
    {
        public LogicalTerminalOutM(int version, ElementData elementData, string instanceLogicalType, SchemeTypeM type)
            : base(version, elementData, instanceLogicalType)
        {
            _type = type;
        }

        public SchemeTypeM Type
        {
            get
            {
                return _type;
            }
        }

        /// <summary>
        /// Readonly and serialized, so only construction or loading sets it.
        /// </summary>
        [DataMember]
        private readonly SchemeTypeM _type;
    }
}
