/*
 * Builds compiler output both as plain text, through the base class, and as a list of WPF inlines
 * for display, where hyperlinked pieces run a shared navigate command with their reference and
 * error pieces are shown as error runs and set the error flag. Initialize must run before any Add,
 * since it creates the inline list; joining another result appends its text and, when it is also
 * inline-based, its inlines.
 */
using System.Collections.Generic;
using System.Windows.Documents;
using System.Windows.Input;
using SafePLC.Core.Commands;
using SafePLC.MVVM.ViewModel.Document;

namespace SafePLC.Core.Compiler
{
	internal class InlineCompilerResult : StringCompilerResult
	{
		private DocumentVM _docVM;

		private List<Inline> _inlines;

		public List<Inline> Inlines
		{
			get { return _inlines; }
		}

		public override void Initialize(DocumentVM docVM)
		{
			base.Initialize(docVM);
			_docVM = docVM;

			_inlines = new List<Inline>();
		}

		public override void Add(string text)
		{
			base.Add(text);
			_inlines.Add(new Run(text));
		}

		public override void Add(string text, object hyperlinkReference)
		{
			base.Add(text, hyperlinkReference);
			// Only the inline carries the hyperlink; base.Add keeps the plain-text copy.
			var hyperLinkFor = GetHyperLinkFor(hyperlinkReference, text);
			_inlines.Add(hyperLinkFor);
		}

		/// <summary>
		/// Adds text shown as an error and marks the result as failed.
		/// </summary>
		public void AddError(string text)
		{
			base.Add(text);
			_inlines.Add(new ErrorRun(text));
			SetErrorFlag();
		}

		public override void JoinCompilerResult(ICompilerResult result)
		{
			base.JoinCompilerResult(result);
			var compilerResult = result as InlineCompilerResult;
			if (compilerResult != null)
			{
				foreach (var inline in compilerResult.Inlines)
				{
					_inlines.Add(inline);
				}
			}
		}

		private static Hyperlink GetHyperLinkFor(object hyperlinkReference, string textInHyperlink)
		{
			if (hyperlinkReference == null)
			{
				return null;
			}
			var hyperlink = new Hyperlink
			{
				Command = NavigateToItemInFunctionalCommand.Current,
				CommandParameter = hyperlinkReference
			};
			// Clicking on the preview press fires the command at once, and marking the event
			// handled keeps later handlers of that press from running.
			hyperlink.PreviewMouseLeftButtonDown += HOnPreviewMouseLeftButtonDown;

			hyperlink.Inlines.Add(textInHyperlink);

			return hyperlink;
		}

		private static void HOnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs mouseButtonEventArgs)
		{
			if (sender is Hyperlink)
			{
				((Hyperlink) sender).DoClick();
			}
			mouseButtonEventArgs.Handled = true;
		}
	}
}
