/*
 * Wraps a compiler PmtFile as the application's read-only model: the constructor copies its data
 * once, building an export descriptor, PmtResource wrappers and bitmap icons keyed by asset name.
 * CreatePmtFile then builds a separate PmtFile from FilePath with a logger adapter, and
 * CompilePmtFile compiles that instance, so they must run in that order. If creation fails,
 * PmtFile stays null and compiling returns false. UserEditedPmtData relays edits reported through
 * OnUserChangedPmtData.
 */
using SafePLC.Common.Logger.Interfaces;
using SafePmt.Model.Interfaces;
using IxbeNor.SafePmt.Compiler.Core;
using IxbeNor.SafePmt.Compiler.Core;
using IxbeNor.SafePmt.Compiler.Core.Localization;
using Microsoft.Extensions.Localization;
using SafePLC.LibraryProvider.Model.Descriptors.PmtExport;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Ionic.Zip;
using Microsoft.Extensions.Logging;

namespace SafePmt.Application.Core.Pmt.Model
{
    internal class PmtModel : IPmtModel
    {
        private PmtFileLoggerAdapter _pmtFileLogger;
        public event Action<bool, Guid?, string> UserEditedPmtData;

        public PmtModel(PmtFile pmtFile)
        {
            ExportTreeView = new PmtExportDescriptor(pmtFile.ExportTreeView);
            MetaDataView = pmtFile.MetaDataView;
            Configuration = pmtFile.Configuration;
            CrcTable = pmtFile.CrcTable;
            StructureDefinition = pmtFile.StructureDefinition;
            // Reads from the descriptor built above, so ExportTreeView must be assigned first.
            Normalization = ExportTreeView.GetPmtNormalization();
            DispatchFile = pmtFile.DispatchFile;
            FilePath = pmtFile.FilePath;
            // Select is deferred: each enumeration of Resources reads pmtFile.Resources again and
            // creates new PmtResource objects.
            Resources = pmtFile.Resources.Select(x => new PmtResource(x.Name, x.Content));
            // Icons are decoded now; two assets with the same name make ToDictionary throw and the
            // constructor fail.
            Icons = pmtFile.Assets.ToDictionary(x => x.Name, x => LoadIcon(x.Content));

            ViewsDirectoryPath = pmtFile.ViewsDirectoryPath;
            ReportDirectoryPath = pmtFile.ReportDirectoryPath;
            ReportOutputsDirectoryPath = pmtFile.ReportOutputsDirectoryPath;
        }

        public PmtExportDescriptor ExportTreeView { get; }

        public IPmtData MetaDataView { get; }

        public byte[] Configuration { get; }

        public byte[] CrcTable { get; }

        public byte[] StructureDefinition { get; }

        public byte[] DispatchFile { get; }

        public string Normalization { get; }

        public string FilePath { get; }

        public string ViewsDirectoryPath { get; }

        public string ReportDirectoryPath { get; }

        public string ReportOutputsDirectoryPath { get; }

        public IEnumerable<PmtResource> Resources { get; }

        public IDictionary<string, ImageSource> Icons { get; }

        public IxbeNor.SafePmt.Compiler.Core.PmtFile PmtFile { get; private set; }

        private static ImageSource LoadIcon(byte[] content)
        {
            var stream = new MemoryStream(content) { Position = 0 };

            var result = new BitmapImage();
            result.BeginInit();
            // OnLoad makes EndInit decode the whole stream at once, so the bitmap no longer reads
            // from it afterwards.
            result.CacheOption = BitmapCacheOption.OnLoad;
            result.StreamSource = stream;
            result.EndInit();

            return result;
        }

        public void OnUserChangedPmtData(bool isDataChanged, Guid? propertyOwnerId, string propertyId)
        {
            UserEditedPmtData?.Invoke(isDataChanged, propertyOwnerId, propertyId);
        }

        public void CreatePmtFile(SafePLC.Common.Logger.Interfaces.ILogger safeLogger)
        {
            _pmtFileLogger = new PmtFileLoggerAdapter(safeLogger);
            try
            {
                PmtFile = new IxbeNor.SafePmt.Compiler.Core.PmtFile(FilePath, new DefaultPmtStringLocalizer(null), _pmtFileLogger);
            }
            catch (Exception ex)
            {
                // Only the message is logged; PmtFile keeps its previous value, which is null
                // after a first failed call.
                safeLogger.LogError(ex.Message);
            }
        }

        public bool CompilePmtFile()
        {
            // Both PmtFile and the adapter are set in CreatePmtFile, so this guard also keeps
            // _pmtFileLogger from being null below.
            if (PmtFile is null) return false;
            _pmtFileLogger.Redirect("PMT Compilation");

            var isSuccessful = false;
            try
            {
                // A compile that throws is logged and reported as false, the same as an
                // unsuccessful result.
                isSuccessful = PmtFile.Compile().IsSuccessful;
            }
            catch (Exception e)
            {
                _pmtFileLogger.LogError(e.Message);
            }

            return isSuccessful;
        }

        internal class PmtFileLoggerAdapter : Microsoft.Extensions.Logging.ILogger
        {
            private readonly SafePLC.Common.Logger.Interfaces.ILogger _safeLogger;

            public IDisposable BeginScope<TState>(TState state)
            {
                throw new NotImplementedException();
            }

            public bool IsEnabled(Microsoft.Extensions.Logging.LogLevel logLevel)
            {
                // Enabled for every level below None, that is Trace through Critical.
                return logLevel < Microsoft.Extensions.Logging.LogLevel.None;
            }

            public void Log<TState>(Microsoft.Extensions.Logging.LogLevel logLevel, Microsoft.Extensions.Logging.EventId eventId, TState state, Exception exception, Func<TState, Exception, string> formatter)
            {
                // Error and Critical count as errors; for example, Warning is below Error, so it
                // goes to LogInfo.
                bool IsError(Microsoft.Extensions.Logging.LogLevel level)
                {
                    return level >= Microsoft.Extensions.Logging.LogLevel.Error;
                }

                // The exception reaches the wrapped logger only through what the formatter puts
                // into the message text.
                var message = formatter.Invoke(state, exception);
                if (!IsError(logLevel))
                {
                    _safeLogger.LogInfo(message);
                }
                else
                {
                    _safeLogger.LogError(message);
                }
            }

            public void Redirect(string newComponent)
            {
                // Does nothing when the adapter was built with a null logger.
                _safeLogger?.Redirect(newComponent);
            }

            public PmtFileLoggerAdapter(SafePLC.Common.Logger.Interfaces.ILogger safeLogger)
            {
                _safeLogger = safeLogger;
            }
        }
    }
}
