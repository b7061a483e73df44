namespace SafePLC.Core.Compiler
{
    using System.Windows.Documents;

    /// <summary>
    /// ErrorRun class.
    /// </summary>
    internal class ErrorRun : Run
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ErrorRun"/> class.
        /// </summary>
        /// <param name="text">
        /// The text of the run.
        /// </param>
        public ErrorRun(string text) : base(text)
        {
        }
    }
}
