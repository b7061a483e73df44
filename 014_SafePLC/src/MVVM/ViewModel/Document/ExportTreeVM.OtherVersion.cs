/*
 * View model for the export tree node. It wraps an ExportTreeM and reports a fixed icon and the
 * default name "Export tree". The user cannot delete it, it is marked as selection-set friendly,
 * and its only allowed child type is ExportElementVM.
 */
using System;
using System.Collections.Generic;
using SafePLC.Core;
using SafePLC.Core.Utils;
using System.Windows.Media;
using SafePLC.MVVM.Model;
using SafePLC.MVVM.Model.Document;
using SafePLC.MVVM.Model.Export;
using SafePLC.MVVM.ViewModel.Document.Base;
using SafePLC.MVVM.ViewModel.Document.Export;

namespace SafePLC.MVVM.ViewModel.Document
{
    class ExportTreeVM : ObjectVM
    {
        public ExportTreeVM(ExportTreeM exportTreeM, Dictionary<ICloneableObj, IObjectVM> modelToViewModelMap)
            : base(exportTreeM, modelToViewModelMap, false)
        {

        }

        # region Implementation of abstract methods

        public override ImageSource Icon
        {
            get
            {
                return Branding.Icon_ExportLibrary_16;
            }
        }

        public override string DefaultNameIDS
        {
            get
            {
                return "Export tree";
            }
        }

        public override bool CanBeDeletedByUser
        {
            get
            {
                return false;
            }
        }

        public override bool IsDocSelSetFriendly
        {
            get
            {
                return true;
            }
        }
        # endregion

        #region Overrides

        /// <summary>
        /// A new array is built on every read, so changing the returned array does not affect later
        /// reads.
        /// </summary>
        public override Type[] SupportedChildTypes
        {
            get
            {
                return new Type[] { typeof(ExportElementVM) };
            }
        }

        #endregion
    }
}
