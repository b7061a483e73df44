/*
 * Saves to the current file without asking, reusing the save-as logic with the current path as the
 * parameter.
 */
using System;
using System.IO;
using System.Windows.Input;

namespace SafePLC.Core.Commands
{
    /// <summary>
    /// Saves current document.
    /// </summary>
    internal sealed class SaveDocumentCommand : SaveDocumentAsCommand
    {
        #region constructor

        public SaveDocumentCommand()
        {
            Gesture = new KeyGesture(Key.S, ModifierKeys.Control, LocalizationMgr.GetString("IDS_Key_Ctrl") + "+S");
        }
        #endregion

        protected override bool OnPreExecute(object parameter)
        {
            // The current path is used only when its folder still exists; otherwise null is passed
            // on, just as for a document that was never saved.
            var filename = MainVM.CurrentFilePath;

            var directory = !String.IsNullOrEmpty(filename) ? Path.GetDirectoryName(filename) : null;

            if (directory == null || !Directory.Exists(directory))
            {
                // Path does not exist, go to second part of function
                filename = null;
            }

            return base.OnPreExecute(filename);
        }

    }
}
