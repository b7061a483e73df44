/*
 * Compiles bundled PMT inputs into a values file and a table-of-contents file in an existing
 * output directory, and returns the TOC bytes as a stream. Compile packs the configuration,
 * structure and normalization bytes into a PmtCompilationHelper layout, loads the elements as
 * metadata, runs compilation, then reads the compiled values and the layout entry named newConfig.
 * A private logger records every message the helper logs into the returned CompilationResult and
 * forwards it to the injected logger. Both outputs must be non-empty before anything is written to
 * disk.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using IxbeNor.SafePmt.Compiler.Core.Exceptions;
using IxbeNor.SafePmt.Compiler.Core.Extensions;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;

namespace IxbeNor.SafePmt.Compiler.Core.Services
{
    /// <summary>
    ///     Implements logic for compiling configured PMT data into raw binary PMT data
    ///     that can be flashed onto the device.
    /// </summary>
    internal class CompilationService
    {
        /// <summary>
        /// Holds the TOC taken from the helper's newConfig layout entry; its bytes also become the
        /// returned program stream.
        /// </summary>
        private const string NewTocFileName = "configNew.toc";
        private const string PmtValuesFileName = "PMTValues.bin";
        private readonly IStringLocalizer _loc;
        private readonly ILogger _linkedLogger;

        /// <summary>
        /// The linked logger may be null, in which case CompilationLogger records messages into the
        /// result only.
        /// </summary>
        public CompilationService(IStringLocalizer loc, ILogger linkedLogger)
        {
            _linkedLogger = linkedLogger;
            _loc = loc;
        }

        /// <summary>
        /// Compiles the input PMT data into a <see cref="CompilationResult"/> object.
        /// </summary>
        /// <param name="compilationData"><see cref="CompilationInData"/> bundle, containing files and elements to compile.</param>
        /// <param name="outputDirectoryPath">Absolute path to the output directory.</param>
        /// <returns>A <see cref="CompilationResult"/> containing the resulting stream and/or compilation messages.</returns>
        public CompilationResult Compile(CompilationInData compilationData, string outputDirectoryPath)
        {
            if (compilationData == null) throw new ArgumentNullException(nameof(compilationData));

            // Checked before any compilation work so a missing target fails early; the directory
            // is never created here.
            if (!Directory.Exists(outputDirectoryPath))
                throw new DirectoryNotFoundException(_loc.L("IDS_Pmt_Compiler_Save_Directory_Not_Found"));

            var result = new CompilationResult();
            // Created per call so each result collects only the messages of its own run; the
            // helper logs through it.
            var logger = new CompilationLogger(result, _linkedLogger);

            logger.LogInformation(_loc.L("IDS_Compiling"));

            var compilationHelper = new PmtCompilationHelper(logger, _loc);
            // Pack the required files
            compilationHelper.PackFileToLayout("config", compilationData.Configuration);
            // Copying through a MemoryStream and ToArray hands the helper a new array rather than
            // the caller's own.
            var memBuf = new MemoryStream();
            memBuf.Write(compilationData.StructureDefinition, 0, compilationData.StructureDefinition.Length);
            compilationHelper.PackFileToLayout("structure", memBuf.ToArray());
            memBuf.Close();
            memBuf = new MemoryStream();
            memBuf.Write(compilationData.Normalization, 0, compilationData.Normalization.Length);
            compilationHelper.PackFileToLayout("normalization", memBuf.ToArray());
            memBuf.Close();

            // Process metadata & Compile
            compilationHelper.ClearPmt();
            // Metadata is loaded only after the three layout files are packed and ClearPmt has
            // run, and Compile follows it.
            compilationHelper.PutMetadata(compilationData.Elements);
            compilationHelper.Compile(string.Empty);

            // Store output
            var pmtData = compilationHelper.GetPmtConfig();
            // The compiled TOC is read from the layout under newConfig, separate from the config
            // entry packed above.
            var toc = compilationHelper.GetFileFromLayout("newConfig");

            // Both checks run before any file is written, so a run yielding no values or no TOC
            // throws PmtCompilationException and writes nothing.
            if (pmtData == null || !pmtData.Any())
                throw new PmtCompilationException(_loc.L("IDS_Pmt_Compiler_Export_Config_Not_Found"));

            if (toc == null || !toc.Any())
                throw new PmtCompilationException(_loc.L("IDS_Compilation_Failed_See_Compilation_Output"));
            
            // Write output
            using (var configFileStream =
                new FileStream(Path.Combine(outputDirectoryPath, PmtValuesFileName), FileMode.Create))
            {
                // Disposing the writer also closes the FileStream, and FileMode.Create truncates
                // any existing file.
                using (var binaryWriter = new BinaryWriter(configFileStream))
                {
                    binaryWriter.Write(pmtData, 0, pmtData.Length);
                }
            }
            
            var pathToToc = Path.Combine(outputDirectoryPath, NewTocFileName);
            using (var tocFileStream =
                new FileStream(pathToToc, FileMode.Create))
            {
                using (var binaryWriter = new BinaryWriter(tocFileStream))
                {
                    binaryWriter.Write(toc, 0, toc.Length);
                }
            }

            // The TOC is read back from the file just written, so PmtProgram holds the bytes as
            // stored on disk, positioned at 0.
            var program = new MemoryStream(File.ReadAllBytes(pathToToc));
            result.PmtProgram = program;

            return result;
        }

        /// <summary>
        ///     Combined PMT compilation data.
        /// </summary>
        internal class CompilationInData
        {
            public IEnumerable<PmtFileElement> Elements { get; }
            public byte[] Configuration { get; }
            public byte[] StructureDefinition { get; }
            public byte[] DispatchFile { get; }
            public byte[] Normalization { get; }

            /// <summary>
            /// Stores the arrays and the element sequence as given.
            /// </summary>
            public CompilationInData(byte[] configuration, byte[] structureDefinition, byte[] dispatchFile,
                byte[] normalization, IEnumerable<PmtFileElement> elements)
            {
                StructureDefinition = structureDefinition;
                DispatchFile = dispatchFile;
                Normalization = normalization;
                Configuration = configuration;
                Elements = elements;
            }
        }

        internal class TocElementItem
        {
            public string Path { get; set; }
            public string StructName { get; set; }
            public ushort ClassId { get; set; }
            public ushort Count { get; set; }

            public TocElementItem(string path, string structName, ushort classId, ushort count)
            {
                Path = path;
                StructName = structName;
                ClassId = classId;
                Count = count;
            }
        }

        /// <summary>
        /// Turns every log call into a CompilationMessage on the result, so compiler diagnostics
        /// reach the caller with the program stream.
        /// </summary>
        private class CompilationLogger : ILogger
        {
            private readonly CompilationResult _compilationResult;
            private readonly ILogger _linkedLogger;

            public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception exception,
                Func<TState, Exception, string> formatter)
            {
                var logMessage = formatter(state, exception);
                // The level is stored as its integer value, e.g. LogLevel.Warning becomes 3 and
                // LogLevel.Error becomes 4.
                var message = new CompilationMessage((int) logLevel, logMessage);
                _compilationResult.AddMessage(message);
                
                // Forwarded after recording, and only when a linked logger was supplied.
                _linkedLogger?.Log(logLevel, eventId, state, exception, formatter);
            }

            public bool IsEnabled(LogLevel logLevel)
            {
                // True for every level from Trace through Critical; only LogLevel.None is
                // disabled.
                return logLevel < LogLevel.None;
            }

            public IDisposable BeginScope<TState>(TState state)
            {
                // Scopes exist only on the linked logger; without one this returns null.
                return _linkedLogger?.BeginScope(state);
            }

            public CompilationLogger(CompilationResult compilationResult, ILogger linkedLogger)
            {
                _linkedLogger = linkedLogger;
                // The result is required because every Log call writes to it; the linked logger is
                // optional.
                _compilationResult = compilationResult ?? throw new ArgumentNullException(nameof(compilationResult));
            }
        }
    }
}
