/*
 * Adds to a logical item its scheme type, set once in the constructor and exposed read-only.
 */
using System;
using System.Runtime.Serialization;

namespace SafePLC.MVVM.Model
{
    [DataContract(IsReference = false)]
    internal class LogicalTerminalOutM : LogicalItemM
    {
        /// <summary>
        /// Readonly: only the constructor or the serializer sets it.
        /// </summary>
        [DataMember]
        private readonly SchemeTypeM _type;

        public LogicalTerminalOutM(int version, ElementData elementData, string instanceLogicalType, SchemeTypeM type)
            : base(version, elementData, instanceLogicalType)
        {
            _type = type;
        }

        public SchemeTypeM Type { get { return _type; } }
    }
}
