/*
 * Entry in the TOC tree, extending IToc with child management, identity, binary reading from a
 * BinaryReader with recorded offsets, an owning head, optional data and array indexes, and access
 * to entries of unknown type.
 */
using System;
using System.Collections.Generic;
using System.IO;
using DranoVex.Common.TocParser.Exceptions;
using DranoVex.Common.TocParser.Extensions;

namespace DranoVex.Common.TocParser.Model
{
    public interface ITocEntry : IToc
    {
        string EntryPath { get; }

        /// <summary>
        /// Settable and used by GetChildren to flatten the tree recursively.
        /// </summary>
        List<ITocEntry> Children { get; set; }

        Guid Id { get; }

        List<string> GetStringComposition(string parent);

        ushort? DataIndex { get; }

        int Offset { get; set; }

        void Read(BinaryReader binaryReader);

        void AddChild(ITocEntry child);

        long ReaderOffset { get; set; }

        void OrderChildren();

        TocHead Head { get; set; }

        ushort? ArrayIndex { get; }

        List<TocEntryUnknown> GetUnknownEntries();
    }



}
