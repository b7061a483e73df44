/*
 * Describes a loaded PMT file as read-only data: export tree, metadata, raw byte blocks, paths,
 * resources and named icons. It also has hooks to report user edits and to build and compile a
 * compiler-side PmtFile.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media;
using SafePLC.Common.Logger.Interfaces;
using SafePmt.Model.Interfaces;
using IxbeNor.SafePmt.Compiler.Core;
using SafePLC.LibraryProvider.Model.Descriptors.PmtExport;

namespace SafePmt.Application.Core.Pmt.Model
{
    public interface IPmtModel
    {
        PmtExportDescriptor ExportTreeView { get; }

        IPmtData MetaDataView { get; }

        byte[] Configuration { get; }

        byte[] CrcTable { get; }

        byte[] StructureDefinition { get; }

        byte[] DispatchFile { get; }

        string Normalization { get; }

        string FilePath { get; }

        string ViewsDirectoryPath { get; }

        string ReportDirectoryPath { get; }

        string ReportOutputsDirectoryPath { get; }

        IEnumerable<PmtResource> Resources { get; }

        IDictionary<string, ImageSource> Icons { get; }

        void OnUserChangedPmtData(bool isDataChanged, Guid? propertyOwnerId, string propertyId);
        
        IxbeNor.SafePmt.Compiler.Core.PmtFile PmtFile { get; }
        
        /// <summary>
        /// Builds PmtFile and routes the compiler's log output to the given logger; in PmtModel,
        /// CompilePmtFile returns false until this has produced a PmtFile.
        /// </summary>
        void CreatePmtFile(ILogger safeLogger);
        
        bool CompilePmtFile();
    }
}
