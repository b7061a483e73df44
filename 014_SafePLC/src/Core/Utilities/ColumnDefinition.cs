/*
 * Describes one table column by its default cell value and a header stored as a key that is passed
 * through LocalizationMgr on each read; Clone is a shallow member copy.
 */
using System;
using SafePLCBase.Interfaces;

namespace SafePLC.Core.Utilities
{
    internal class ColumnDefinition : IColumnDefinition, ICloneable
    {
        #region IColumnDefinition impl

        private string _header;

        public object DefaultValue
        { get; set; }

        public string Header
        {
            get { return LocalizationMgr.GetString(_header, true); }
            set { _header = value; }
        }



        #endregion

        #region ICloneable impl

        public object Clone()
        { return MemberwiseClone(); }

        #endregion
    }
}
