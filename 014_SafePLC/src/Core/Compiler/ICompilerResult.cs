/*
 * Sink for compiler output text, optionally linked to a hyperlink target, with an error flag.
 */
namespace SafePLC.Core.Compiler
{
  interface ICompilerResult
  {
    void Add(string text);
    void Add(string text, object hyperlinkReference);
    void AddLine(string text);
    void AddLine(string text, object hyperlinkReference);

    void SetErrorFlag();
  }
}
