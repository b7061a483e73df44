/*
 * Holds the document, program and library version values that are written and read with a document
 * through the data contract serializer.
 */
namespace SafePLC.MVVM.Model.Document
{
    using System.Runtime.Serialization;

    [DataContract(IsReference = false)]
    internal class DocumentInfoM
    {
        [DataMember]
        private int _documentVersion;

        [DataMember]
        private string _programVersion = "";

        [DataMember]
        private string _libraryVersion = "";

        public int DocumentVersion
        {
            get => _documentVersion;
            set => _documentVersion = value;
        }

        public string ProgramVersion
        {
            get => _programVersion;
            set => _programVersion = value;
        }

        public string LibraryVersion
        {
            get => _libraryVersion;
            set => _libraryVersion = value;
        }

        /// <summary>
        /// The data contract serializer runs no constructors or field initializers, so both strings
        /// are reset to empty before members are read. A stream without them then leaves empty
        /// strings, not null. The int needs no reset because it already starts at zero.
        /// </summary>
        [OnDeserializing]
        private void OnDeserializing(StreamingContext context)
        {
            _programVersion = "";
            _libraryVersion = "";
        }

    }
}
