/*
 * The recent-files string, its maximum count and a default document path, kept for the settings
 * XML, with Initialize supplying defaults for new and deserialized objects. Two setters ignore new
 * values once SafePlcApi.isLayoutLoaded is true.
 */
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace SafePLC.Core.Settings
{
    [DataContractAttribute(IsReference = false)]
    public class RecentFilesSettings
    {
        #region Private Fields
        [DataMemberAttribute]
        private string _recentFilesString;
        [DataMemberAttribute]
        private int _maxNumberOfFiles;
        [DataMemberAttribute]
        private string _defaultDocumentPath;
        #endregion

        public RecentFilesSettings()
        {
            Initialize();
        }

        private void Initialize()
        {
            _recentFilesString = "";
            _maxNumberOfFiles = 10;
            _defaultDocumentPath = "";
        }

        [OnDeserializing]
        void OnDeserializing(StreamingContext context)
        {
            Initialize();
        }

        public string RecentFilesString
        {
            get { return _recentFilesString; }
            set
            {
                // An assignment made while the flag is true is dropped without any error, so the
                // old value stays. Deserialization writes the fields directly and bypasses this
                // check.
                if (!SafePlcApi.isLayoutLoaded)
                {
                    _recentFilesString = value;
                }
            }
        }
        /// <summary>
        /// Not guarded by the flag, unlike the two string setters.
        /// </summary>
        public int MaxNumberOfFiles { get { return _maxNumberOfFiles; } set { _maxNumberOfFiles = value; } }
        public string DefaultDocumentPath
        {
            get { return _defaultDocumentPath; }
            set
            {
                if (!SafePlcApi.isLayoutLoaded)
                {
                    _defaultDocumentPath = value;
                }
            }
        }
    }
}
