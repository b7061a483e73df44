/*
 * Holds the immutable result of one TOC compilation: the compiler log text, an exception when
 * compilation failed, and optional paths to a reference TOC, a comparison TOC and a structures
 * file. The constructor fixes every value, and everything except the text is optional and defaults
 * to null.
 */
using System;

namespace SafePLC.Providers.Model
{
    public class TocCompilationResult
    {
        public string CompileResultsText { get; }

        public string OriginFilePath { get; }

        public string ToCompareFilePath { get; }

        public string TocStructuresFilePath { get; }

        /// <summary>
        /// A non-null value marks a failed compilation; the log text may still be filled.
        /// </summary>
        public Exception Except { get; }

        public TocCompilationResult(string compileResultsText, Exception ex = null, string originFilePath = null,
            string toCompareFilePath = null, string tocStructuresFilePath = null)
        {
            Except = ex;
            CompileResultsText = compileResultsText;
            OriginFilePath = originFilePath;
            ToCompareFilePath = toCompareFilePath;
            TocStructuresFilePath = tocStructuresFilePath;
        }
    }
}
