namespace IxbeNor.SafePmt.Compiler.Core.Constants
{
    /// <summary>
    /// File names used inside the compiled package; changing them breaks readers expecting these
    /// names.
    /// </summary>
    public static class PmtCompilerConstants
    {
        /// <summary>
        /// file holding the pmt values
        /// </summary>
        public const string PmtValuesFileName = "PMTValues.bin";

        /// <summary>
        /// file holding the toc initial data
        /// </summary>
        public const string PmtConfigFileName = "configNew.toc";
    }
}
