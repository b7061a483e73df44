/*
 * Collects log lines in a private StringBuilder and can echo each entry to the main message window
 * and to a dialog. AddAction, AddWarning and AddError each append one line tagged with the kind's
 * description, then forward it as their flags allow. HasError searches that accumulated text, so
 * Clear resets it.
 */
using System;
using System.Text;
using SafePLC.Core.Utilities;
using static AlneZo.SharedEnums;

namespace SafePLC.Core.Log
{
    class BaseLog
    {
        /// <summary>
        /// True once any line since the last Clear contains the Error kind's description, searched
        /// from position 0.
        /// </summary>
        public bool HasError => _sb.IndexOf(MessageKind.Error.GetDescription(), 0, true) != -1;

        public virtual void AddAction(string text, bool writeTimeStamp = true, bool writeToOutput = true)
        {
            AppendLine(text, MessageKind.ApplicationMessage, writeTimeStamp);
            if (writeToOutput)
            {
                SafePlcApi.Current.Main.MessageWindow.AddApplicationLine(text, MessageKind.ApplicationMessage);
            }
        }

        public virtual void AddWarning(string text, bool writeTimeStamp = true, bool writeToOutput = true, bool showMessageBox = false)
        {
            AppendLine(text, MessageKind.ApplicationWarning, writeTimeStamp);
            if (writeToOutput)
            {
                SafePlcApi.Current.Main.MessageWindow.AddApplicationLine(text, MessageKind.ApplicationWarning);
            }

            if (showMessageBox)
            {
                SafePlcApi.Current.SimpleDialogProvider.ShowWarning(text, false);
            }
        }

        /// <summary>
        /// Unlike the other two methods, errors show a dialog by default.
        /// </summary>
        public virtual void AddError(string text, bool writeTimeStamp = true, bool writeToOutput = true, bool showMessageBox = true)
        {
            AppendLine(text, MessageKind.Error, writeTimeStamp);
            // Errors can be logged before the main window exists; the output step is then skipped,
            // while AddAction and AddWarning have no such check.
            if (writeToOutput && SafePlcApi.Current.IsMainConstructed)
            {
                SafePlcApi.Current.Main.MessageWindow.AddApplicationLine(text, MessageKind.Error);
            }

            if (showMessageBox)
            {
                SafePlcApi.Current.SimpleDialogProvider.ShowError(text, false);
            }
        }

        public void Clear()
        {
            _sb.Clear();
        }

        private void AppendLine(string text, MessageKind kind, bool writeTimeStamp = true)
        {
            string timestamp = "";
            if (writeTimeStamp)
            {
                // Example: 14:05:09.123, with hours in 24-hour form and milliseconds after the
                // dot.
                timestamp = DateTime.Now.ToString("HH:mm:ss.fff");
            }
            // Gives "14:05:09.123  <kind>: text"; without a timestamp the line starts with the two
            // spaces.
            _sb.AppendLine($"{timestamp}  {kind.GetDescription()}: {text}");
        }
        
        private readonly StringBuilder _sb = new StringBuilder();
    }
}
