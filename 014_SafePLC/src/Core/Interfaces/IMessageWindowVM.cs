/*
 * Message window with one output for each MessageWindowOutputType value: application lines,
 * compilation content given as WPF inlines, and device-interface lines.
 */
using System.Collections.Generic;
using System.Windows.Documents;
using static AlneZo.SharedEnums;

namespace SafePLC.Core.Interfaces
{
    public interface IMessageWindowVM
    {
        void AddApplicationLine(string text, MessageKind kind);
        void SetCompilationContent(List<Inline> inlines);
        /// <summary>
        /// kind defaults to MessageKind.None here, while AddApplicationLine requires it.
        /// </summary>
        void AddDiLine(string text, MessageKind kind = MessageKind.None);
        void SetActiveOutputType(MessageWindowOutputType type);
    }
}
