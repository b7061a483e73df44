/*
 * Builds the print-preview document and stores it on the main view model. Only visible schemes
 * that are marked for print preview contribute. Their child view models are laid out into a fixed
 * document by PrintUtils, and that document is wrapped in a one-entry document sequence.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using SafePLC.Core.UndoFw;
using SafePLC.Core.Utilities.Printing;
using SafePLC.MVVM.ViewModel.Document;
using SafePLC.MVVM.ViewModel;

namespace SafePLC.Core.Commands
{
    sealed class CreatePreviewDocumentCommand : BaseCommand
    {
        protected override bool OnExecute(object parameter)
        {
            var schemes = ActiveDocument.Schemes.Cast<SchemeVM>().Where
                (scheme =>
            {
                return scheme.IsVisible && scheme.IsIncludedInPrintPreview;
            });
            // The direct ChildrenVM of each chosen scheme are flattened in scheme order; deeper
            // descendants are left to PrintUtils.
            List<ObjectVM> descendants = schemes.SelectMany(scheme => scheme.ChildrenVM).ToList();

            FixedDocument doc = PrintUtils.CreateFixedDocumentWithPages(ActiveDocument, descendants);

            DocumentReference docRef = new DocumentReference();

            docRef.SetDocument(doc);
            // The preview property holds a FixedDocumentSequence, so the single fixed document is
            // added as its only reference.
            FixedDocumentSequence seq = new FixedDocumentSequence();
            seq.References.Add(docRef);
            this.MainVM.PrintPreviewDocument = seq;
            return true;
        }
    }
}
