/*
 * Carries a document's version number and its program and library version strings as serialized
 * data members with plain get and set properties.
 */
using System;
using SafePLC.Core;
using SafePLC.Core.UndoFw;
using System.Windows;
using System.Runtime.Serialization;
using System.Security;
using SafePLC.MVVM.Model.Library;

namespace SafePLC.MVVM.Model.Document
{
    [DataContract]
    class DocumentInfoM
    {
        #region Member Variables

        /// <summary>
        /// Not reset before deserializing, so it stays 0 when the stream lacks it.
        /// </summary>
        [DataMember]
        private int _documentVersion;

        #endregion

        #region Public Properties

        public int DocumentVersion
        {
            get { return _documentVersion; }
            set { _documentVersion = value; }
        }

        [DataMember]
        private String _programVersion = "";

        public String ProgramVersion
        {
            get { return _programVersion; }
            set { _programVersion = value; }
        }

        [DataMember]
        private String _libraryVersion = "";

        public String LibraryVersion
        {
            get { return _libraryVersion; }
            set { _libraryVersion = value; }
        }

        #endregion // Public Properties

        #region Constructors

        public DocumentInfoM() { }

        #endregion // Constructors

        #region Data

        /// <summary>
        /// DataContract deserialization runs no constructors or field initializers, so both strings
        /// are reset to empty here before reading. Values missing from the stream then stay empty
        /// instead of null.
        /// </summary>
        [OnDeserializing]
        void OnDeserializing(StreamingContext context)
        {
            _programVersion = "";
            _libraryVersion = "";
        }

        #endregion
    }
}
