using System;
using System.ComponentModel;

namespace AlneZo { 
    public class SharedEnums {

        public enum MessageKind
        {
            /// <summary>
            /// The descriptions are short tags per message kind.
            /// </summary>
            [Description("[None]")]
            None,
            [Description("[A]")]      // Action
            Action,
            [Description("[W]")]      // Warning
            Warning,
            [Description("[E]")]      // Error
            Error
        }

        public enum ReportFileType {
            Pdf, Excel
        }
    }
}
