/*
 * Saves to the current file by passing its path into the save-as command's pipeline; while a
 * JALSANOR topology is loaded, the path is redirected to a .k2s name.
 */
namespace SafePLC.Core.Commands
{
    using System;
    using System.Windows;
    using System.Windows.Input;
    using Microsoft.Win32;
    using System.IO;
    using System.Text;
    using SafePLC.MVVM.ViewModel;
    using SafePLC.Core.Utilities;
    using SafePLC.MVVM.Model.Document;
    using SafePLC.Core.UndoFw;
    using SafePLC.MVVM.Model;
    using SafePLC.Core.Interfaces;
    using System.IO.Compression;

    sealed class SaveDocumentCommand : SaveDocumentAsCommand
    {
        public SaveDocumentCommand()
        {
            Gesture = new KeyGesture(Key.S, ModifierKeys.Control, LocalizationMgr.GetString("IDS_Key_Ctrl") + "+S");
        }

        public override bool CanExecute(object parameter)
        {
            // With a topology loaded the command is enabled at once, bypassing the base checks
            // that disable save-as in that mode.
            if (SafePlcApi.isJALSANORTopologyLoaded)
                return true;
            return base.CanExecute(parameter);
        }

        protected override bool OnPreExecute(object parameter)
        {
            string fileName = MainVM.CurrentFilePath;
            // Every ".spl2" in the path becomes ".k2s", so "C:\p\a.spl2" turns into "C:\p\a.k2s"
            // and the base extension dispatch can pick the K2S writer.
            if (SafePlcApi.isJALSANORTopologyLoaded && fileName != null)
                fileName = fileName.Replace(".spl2", ".k2s");
            string directory = !string.IsNullOrEmpty(fileName) ? Path.GetDirectoryName(fileName) : null;
            // A path whose folder is missing is passed on as null.
            if (directory == null || !Directory.Exists(directory))
                fileName = null;
            return base.OnPreExecute(fileName);
        }
    }
}
