/*
 * Shows user messages either directly in a WinForms message box or, in library mode, hands them to
 * the host application through static events. Every ShowMessage overload passes its arguments to
 * ShowMessageInternal. The mode is kept in two static flags. If the first message arrives before
 * any Initialize call, the helper sets itself to direct message-box mode. In library mode, OK-only
 * messages go to ShowMessageRequest and all others go to ShowMessageBoxRequest, whose handler
 * writes the user's choice back into the shared MessageData.
 */
using System;
using System.Windows.Forms;
using AlneZo;

namespace AlneZo
{
    public class DiMessageHelper
    {
        /// <summary>
        /// Payload for both events. A ShowMessageBoxRequest handler sets Result to report the
        /// choice; if it leaves Result unset, the value stays DialogResult.None, the enum default.
        /// </summary>
        public class MessageData : EventArgs
        {
            public string Text { get; set; }
            public string Caption { get; set; }
            public MessageBoxButtons Buttons { get; set; }
            public MessageBoxIcon Icon { get; set; }
            public DialogResult Result { get; set; }
            public SharedEnums.MessageKind Kind { get; set; }

            public MessageData() { }

            public MessageData(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, SharedEnums.MessageKind kind)
            {
                Text = text;
                Caption = caption;
                Buttons = buttons;
                Icon = icon;
                Kind = kind;
            }
        }

        static bool _isInitialized;
        static bool _isLibrary;

        public static event EventHandler<MessageData> ShowMessageRequest;
        public static event EventHandler<MessageData> ShowMessageBoxRequest;

        /// <summary>
        /// Can be called at any time and just overwrites both flags. The default here is library
        /// mode, while the lazy call in ShowMessageInternal chooses direct mode.
        /// </summary>
        public static void Initialize(bool isLibrary = true)
        {
            _isInitialized = true;
            _isLibrary = isLibrary;
        }

        /// <summary>
        /// The result is discarded, so this overload only suits notices.
        /// </summary>
        public static void ShowMessage(string text)
        {
            ShowMessageInternal(text, string.Empty, MessageBoxButtons.OK, MessageBoxIcon.None, SharedEnums.MessageKind.None);
        }

        public static DialogResult ShowMessage(string text, MessageBoxButtons MessageBoxButtons, MessageBoxIcon icon)
        {
            return ShowMessageInternal(text, string.Empty, MessageBoxButtons, icon, SharedEnums.MessageKind.None);
        }

        public static DialogResult ShowMessage(string message, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            return ShowMessageInternal (message, caption, buttons, icon, SharedEnums.MessageKind.None);
        }

        static DialogResult ShowMessageInternal(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, SharedEnums.MessageKind kind)
        {
            if (!_isInitialized)
            {
                Initialize(false);
            }

            if (_isLibrary == false)
            {
                return MessageBox.Show(text, caption, buttons, icon);
            }

            // Both events are raised with a null sender.
            var data = new MessageData (text, caption, buttons, icon, GetKind (icon, kind));

            if (buttons == MessageBoxButtons.OK)
            {
                if (ShowMessageRequest != null)
                {
                    ShowMessageRequest(null, data);
                    // With a single OK button there is no choice to report, so OK is returned
                    // without reading data.Result.
                    return DialogResult.OK;
                }
            }
            else
            {
                if (ShowMessageBoxRequest != null)
                {
                    ShowMessageBoxRequest(null, data);
                    return data.Result;
                }
            }

            // Reached in library mode when the matching event has no subscriber, so nothing is
            // shown.
            return DialogResult.None;
        }

        /// <summary>
        /// An explicit kind takes priority. Otherwise the icon decides: MessageBoxIcon.Error has
        /// the same value as Hand and gives Error, Warning has the same value as Exclamation and
        /// gives Warning, and Information or Question give None.
        /// </summary>
        static SharedEnums.MessageKind GetKind(MessageBoxIcon icon, SharedEnums.MessageKind originalKind)
        {
            if (originalKind != SharedEnums.MessageKind.None)
            {
                return originalKind;
            }
            switch (icon)
            {
                case MessageBoxIcon.Hand:
                    return SharedEnums.MessageKind.Error;
                case MessageBoxIcon.Exclamation:
                    return SharedEnums.MessageKind.Warning;
            }
            return SharedEnums.MessageKind.None;
        }
    }
}
