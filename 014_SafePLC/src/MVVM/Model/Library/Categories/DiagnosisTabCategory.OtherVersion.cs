/*
 * A library category that carries one settable XML string.
 */
using System;
using System.Windows;
namespace SafePLC.MVVM.Model.Library.Categories
{
    class DiagnosisTabCategory : BaseCategory
    {
        #region Members

        public  String Xml { get; set; }

        #endregion
    }
}
