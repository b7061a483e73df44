/*
 * Accumulates compiler output as one string and tracks whether any error occurred; subclasses
 * override the virtual Add overloads to build richer output while still calling these.
 */
using System;
using System.Text;
using SafePLC.MVVM.ViewModel.Document;

namespace SafePLC.Core.Compiler
{
	internal class StringCompilerResult : ICompilerResult
	{
		private readonly StringBuilder _text = new StringBuilder();

		private bool _errorOccured;

		public string Text
		{
			get { return _text.ToString(); }
		}

		public bool ErrorOccured
		{
			get { return _errorOccured; }
		}

		public virtual void Initialize(DocumentVM docVM) { }

		public virtual void Add(string text)
		{
			_text.Append(text);
		}

		public virtual void Add(string text, object hyperlinkReference)
		{
			_text.Append(text);
		}

		public void AddLine(string text)
		{
			// Goes through the virtual Add, so subclass overrides also receive the
			// newline-terminated text.
			Add(text + Environment.NewLine);
		}

		public void AddLine(string text, object hyperlinkReference)
		{
			Add(text + Environment.NewLine, hyperlinkReference);
		}

		public virtual void JoinCompilerResult(ICompilerResult result)
		{
			var compilerResult = result as StringCompilerResult;
			if (compilerResult != null)
			{
				_text.Append(compilerResult.Text);
				// The error flag only ever turns on: joining a clean result never clears an
				// earlier error.
				_errorOccured = _errorOccured || compilerResult.ErrorOccured;
			}
		}

		public void SetErrorFlag()
		{
			_errorOccured = true;
		}
	}
}
