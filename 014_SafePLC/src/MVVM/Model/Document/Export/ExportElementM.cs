/*
 * Models an export element that carries an undo-aware dictionary of configuration values keyed by
 * string, created in the constructor and serialized with the element.
 */
using System.Runtime.Serialization;

using SafePLC.Core.UndoFw;

namespace SafePLC.MVVM.Model.Document.Export
{
    [DataContract(IsReference = false)]
    internal class ExportElementM : ElementObjectM
    {
        public ExportElementM(int version, ElementData elementData)
            : base(version, elementData)
        {
            _configurationCache = new UndoObservableDictionary<string, object>();
        }

        #region Serilization

        [DataMember]
        private UndoObservableDictionary<string, object> _configurationCache;

        public UndoObservableDictionary<string, object> ConfigurationCache
        {
            get { return _configurationCache; }
        }

        /// <summary>
        /// Deserialization skips the constructor, so a stream without the cache would leave it
        /// null; this puts an empty one in its place.
        /// </summary>
        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            if (_configurationCache == null)
            {
                _configurationCache = new UndoObservableDictionary<string, object>();
            }
        }

        #endregion
    }
}
