/*
 * Holds enums used across the program: the kinds of user message, each tagged with a short marker
 * through a Description attribute, and the formats of report files.
 */
using System;
using System.ComponentModel;

namespace AlneZo { 
    public class SharedEnums {

        public enum MessageKind
        {
            [Description("[None]")]
            None,
            [Description("[A]")]      // Action
            Action,
            [Description("[W]")]      // Warning
            Warning,
            [Description("[E]")]      // Error
            Error,
            [Description("[I]")]      // Info
            Info,
            [Description("[I]")]
            Information,
            /// <summary>
            /// Normal has an empty tag, unlike None, which shows "[None]".
            /// </summary>
            [Description("")]
            Normal,
            /// <summary>
            /// Error, Failure and mkError all carry "[E]", and Info and Information both carry
            /// "[I]", so the tag alone cannot tell these kinds apart.
            /// </summary>
            [Description("[E]")]
            Failure,
            [Description("[E]")]
            mkError,
            [Description("[A]")]      // Application message
            ApplicationMessage,
            [Description("[W]")]      // Application warning
            ApplicationWarning
        }

        public enum ReportFileType {
            Pdf, Excel, CRD
        }
    }
}
