/*
 * Lets the user pick an XML description file in the standard open-file dialog and hands the chosen
 * path back through the "FileName" wrapper. FileCommand remembers the selection in a field, and
 * StoreCommand writes it out and closes with a true result. The two commands share only that
 * field, so store has an effect only after a file was chosen.
 */
#region

using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Microsoft.Win32;
using SafePLCBase;
using SafePLCBase.Core.RelayCommands;
using SafePLCBase.Interfaces;
using static SafePLCBase.SafePlcBaseResources;
using SafePLCDialogs.Core.Enums;

#endregion

namespace SafePLCDialogs.Dialogs
{
    /// <summary>
    /// View model for the dialog that lets the user pick an LORRITOR description file.
    /// </summary>
    class PrilaVoDialogVM : BaseDialogVM
    {
        #region Fields

        /// <summary>
        /// Full path from the last confirmed file dialog; stays null until the user confirms one.
        /// </summary>
        private string _fileName;
        private DialogButtons _buttonsMode = DialogButtons.Custom;

        #endregion



        #region Ctor

        public PrilaVoDialogVM()
        {
            StoreCommand = new SafePlcRelayCommand(StoreExecute);
            FileCommand = new SafePlcRelayCommand(FileExecute);
        }

        #endregion

        #region Commands

        public ICommand StoreCommand { get; private set; }
        public ICommand FileCommand { get; private set; }
        #endregion

        #region Properties

        #region Overrides of BaseDialogVM

        public override DialogButtons ButtonsMode
        {
            get
            {
                return _buttonsMode;
            }
            protected set
            {
                SetProperty(ref _buttonsMode, value);
            }
        }

        public override string OkBtnText
        {
            get
            {
                return SafePlcBaseResources.LocalizationMgr.GetStringInstance("IDS_Resolution_Store_Result");
            }
        }
        #endregion

        public string Culture { get; private set; }

        #endregion

        #region Methods
        #region Overrides of BaseDialogVM

        protected override ContentControl GetContent()
        {
            var resource = SafePlcDialogsAdapter.GetResource("PrilaVo_dialog") as FrameworkElement;

            if (resource == null)
            {
                throw new NullReferenceException("Content must not be null!");
            }

            return new ContentControl
            {
                Content = resource,
                Style = SafePlcDialogsAdapter.GetStyle("PropertyDialogStyle"),
                HorizontalContentAlignment = HorizontalAlignment.Stretch,
                VerticalContentAlignment = VerticalAlignment.Stretch
            };
        }

        /// <summary>
        /// Hands the chosen file to the "FileName" wrapper and closes; does nothing while no file
        /// has been chosen.
        /// </summary>
        private void StoreExecute()
        {
            var propertyWrapper = ProvidedData["FileName"] as IPropertyWrapper;
            if (_fileName != null && propertyWrapper != null)
            {
                propertyWrapper.Value = _fileName;
                CloseWindow(true);
            }
        }

        private void FileExecute()
        {
            // XML files are the first filter entry and therefore the default, while "All Files"
            // lets any extension through.
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.DefaultExt = ".xml";
            dlg.Filter = "LORRITOR Files (*.xml)|*.xml|All Files|*.*";
            // ShowDialog returns a nullable bool and only an explicit true is accepted, so
            // cancelling keeps any earlier choice.
            bool? result = dlg.ShowDialog();
            if (result == true)
            {
                _fileName = dlg.FileName;
            }
        }

        #endregion
        #endregion
    }
}
