/*
 * Sets every page of the print preview document to the paper size for the current orientation,
 * fits a centred viewbox with a 1.375 width-to-height ratio into each page, then resets the
 * document property so the preview picks up the change.
 */
using System.Linq;
using System.Printing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Markup;

namespace SafePLC.Core.Commands
{
	internal class ResizePreviewDocumentCommand : BaseCommand
	{
		protected override bool OnExecute(object parameter)
		{
			if (MainVM.PrintPreviewDocument == null) { return false; }

			var contentSize = (MainVM.PrintPreviewPageOrientation == PageOrientation.Portrait)
								  ? new Size(MainVM.PrintPreviewPageMediaSizeWidth, MainVM.PrintPreviewPageMediaSizeHeight)
								  : new Size(MainVM.PrintPreviewPageMediaSizeHeight, MainVM.PrintPreviewPageMediaSizeWidth);

			Size viewboxContentSize;
			Point viewboxPosition;
			double viewboxAspectRatio = 1.375;//There is no any other fixed size object so we are using aspect ratio

			// The box is width-limited when it fits the height at full width: for 800 x 1100 it is
			// 800 x 581.8, moved (1100 - 581.8) * 0.5 ≈ 259.1 down. Otherwise it takes the full
			// height and is centred horizontally.
			if (contentSize.Width / viewboxAspectRatio < contentSize.Height)
			{
				viewboxContentSize = new Size(contentSize.Width, contentSize.Width / viewboxAspectRatio);
				viewboxPosition = new Point(0, (contentSize.Height - viewboxContentSize.Height) * 0.5);
			}
			else
			{
				viewboxContentSize = new Size(contentSize.Height * viewboxAspectRatio, contentSize.Height);
				viewboxPosition = new Point((contentSize.Width - viewboxContentSize.Width) * 0.5, 0);
			}
			var documentSequence = MainVM.PrintPreviewDocument;
			var document = documentSequence.References.First().GetDocument(false);
			document.DocumentPaginator.PageSize = contentSize;
			foreach (var p in document.Pages.Select(t => t.Child))
			{
				p.Width = contentSize.Width;
				p.Height = contentSize.Height;
				var background = (Canvas)p.Children[0];
				background.Width = contentSize.Width;
				background.Height = contentSize.Height;
				var content = (Viewbox)background.Children[0];
				content.Width = viewboxContentSize.Width;
				content.Height = viewboxContentSize.Height;
				Canvas.SetLeft(content, viewboxPosition.X);
				Canvas.SetTop(content, viewboxPosition.Y);
			}

			// Assigning null and then the same document changes the property twice, so bound views
			// update.
			MainVM.PrintPreviewDocument = null;
			MainVM.PrintPreviewDocument = documentSequence;
			return true;
		}

		/// <summary>
		/// Left empty, so nothing is written to the script for this command.
		/// </summary>
		protected override void WriteCommnadToScript(object parameter)
		{
		}
	}
}
