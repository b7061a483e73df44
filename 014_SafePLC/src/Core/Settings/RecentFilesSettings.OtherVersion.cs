/*
 * The serialized recent-files list as a single string, the maximum number of entries and a default
 * document path. Initialize sets these to empty, 10 and empty on construction and again before
 * deserialization.
 */
using System;
using System.Runtime.Serialization;

namespace SafePLC.Core.Settings
{
    [DataContract]
    public class RecentFilesSettings
    {
        [DataMember]
        private string _recentFilesString;

        [DataMember]
        private int _maxNumberOfFiles;

        [DataMember]
        private String _defaultDocumentPath;

        public RecentFilesSettings()
        {
            Initialize();
        }

        private void Initialize()
        {
            _recentFilesString = "";
            _maxNumberOfFiles  = 10;
            _defaultDocumentPath = "";
        }
        
        [OnDeserializing]
        private void OnDeserializing(StreamingContext context)
        {
            Initialize();
        }

        /// <summary>
        /// The list is kept as one string, and this class neither splits it nor applies
        /// MaxNumberOfFiles to it.
        /// </summary>
        public string RecentFilesString
        {
            get { return _recentFilesString;  }
            set { _recentFilesString = value; }
        }

        public int MaxNumberOfFiles
        {
            get { return _maxNumberOfFiles;  }
            set { _maxNumberOfFiles = value; }
        }

        public String DefaultDocumentPath
        {
            get { return _defaultDocumentPath; }
            set { _defaultDocumentPath = value; }
        }
    }
 
}
