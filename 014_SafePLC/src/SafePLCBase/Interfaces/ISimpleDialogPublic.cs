/*
 * Basic OK and OK/Cancel dialogs, shown by message or by title and message. ShowOKCancelDialog
 * returns a bool, and one ShowOKDialog overload hands showNextTime back by ref.
 */
using System.Diagnostics.CodeAnalysis;

namespace SafePLCBase.Interfaces
{
    [SuppressMessage("StyleCop.CSharp.DocumentationRules",
                     "SA0001:XmlCommentAnalysisDisabled",
                     Justification = "Reviewed. Suppression is OK here.")]
    public interface ISimpleDialogPublic
    {
        void ShowOKDialog(string idsMessage);
        void ShowOKDialog(string idsMessage, ref bool showNextTime);
        void ShowOKDialog(string idsTitle, string idsMessage);
        bool ShowOKCancelDialog(string idsMessage);
        bool ShowOKCancelDialog(string idsTitle, string idsMessage);
    }
}
