/*
 * Holds the title block data of a project: a visual item pattern, project name, file path and
 * date, and records changes through the undo system. The date is serialized only as a round-trip
 * ("O") string and is parsed back lazily on first read. Cloning leaves the copy with no visual
 * children and only a cloned pattern.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
using SafePLC.Core;
using SafePLC.Core.UndoFw;

namespace SafePLC.MVVM.Model
{
    [DataContract(IsReference = false)]
    class LogicalTitleM : LogicalElementM
    {
        #region Fields

        [DataMember]
        private VisualTitleItemM _visualChildPattern;
        [DataMember]
        private string _projectName;
        [DataMember]
        private string _filePath;
        [DataMember]
        private string _dateAsString;
        /// <summary>
        /// Not a data member, so it is null after deserialization until Date parses _dateAsString.
        /// </summary>
        private DateTime? _date;

        #endregion

        #region Properties

        public VisualTitleItemM VisualChildPattern
        {
            get { return _visualChildPattern; }
            set
            {
                if (value == _visualChildPattern)
                    return;

                Undo.OnChangingField(this, "_visualChildPattern", _visualChildPattern, value);
                _visualChildPattern = value;
            }
        }
        /// <summary>
        /// The setter records undo even when the value is unchanged, unlike VisualChildPattern.
        /// </summary>
        public string ProjectName
        {
            get
            {
                return _projectName;
            }
            set
            {
                Undo.OnChangingField(this, "_projectName", _projectName, value);
                _projectName = value;
            }
        }

        /// <summary>
        /// A missing or unparsable string yields null, and a failed parse is tried again on later
        /// reads.
        /// </summary>
        public DateTime? Date
        {
            get
            {
                DateTime result;
                if (!_date.HasValue && !string.IsNullOrEmpty(_dateAsString) && DateTime.TryParseExact(_dateAsString, "O", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out result))
                    _date = result;

                if (!_date.HasValue)
                    return null;

                return _date.Value;
            }
            set
            {
                Undo.OnChangingProperty(this, "Date", this._date, value);
                _date = value;
                // The string is kept in sync with the value so the date survives serialization;
                // clearing the date stores an empty string.
                _dateAsString = value.HasValue ? value.Value.ToString("O") : string.Empty;
            }
        }

        public string FilePath
        {
            get
            {
                return _filePath;
            }
            set
            {
                Undo.OnChangingField(this, "_filePath", _filePath, value);
                _filePath = value;
            }
        }

        #endregion

        #region Constructors
        public LogicalTitleM(int version, ElementData elementData)
            : base(version, elementData, "LogicalTitle")
        {
        }

        /// <summary>
        /// Visual children are removed from the clone, and the pattern is cloned separately through
        /// the manager.
        /// </summary>
        public override ICloneableObj Clone(CloneMgr mgr)
        {
            var clone = (LogicalTitleM)base.Clone(mgr);

            // ToList takes a snapshot, so removing children does not change the collection being
            // iterated.
            foreach (VisualElementM v in clone.VisualElementsM.ToList())
            {
                clone.RemoveVisualChild(v);
            }

            if (VisualChildPattern != null)
                clone.VisualChildPattern = (VisualTitleItemM)mgr.Clone(this.VisualChildPattern);

            return clone;
        }

        public override bool SetReferencesToLibraryObjects()
        {
            if (!base.SetReferencesToLibraryObjects())
                return false;

            if (VisualChildPattern != null && !VisualChildPattern.SetReferencesToLibraryObjects())
                return false;

            return true;
        }

        #endregion
    }
}
