/*
 * Stages edits to a library in memory and applies them on save. Each create, copy or remove call
 * appends a LibraryAction to an ordered queue, stores file content in _pendingData and records a
 * create or remove marker in _pendingMonikers. Reads and existence checks consult these before the
 * committed structure, so callers see their own unsaved edits. SaveLibrary replays the queue in
 * order against the data provider and the structure, then asks the provider to persist; every path
 * through it empties all three pending collections.
 */
using SafePLC.LibraryProvider.Services.LibraryActions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using SafePLC.LibraryDataProvider.Shared;
using System.IO;
using ZipLib;

namespace SafePLC.LibraryProvider.Services
{
    public class LibraryService : ILibraryService, IDisposable
    {
        /// <summary>
        /// Both separators are listed so the library name can be taken from Windows-style and
        /// forward-slash URIs alike.
        /// </summary>
        private static readonly string[] SlashSeparators = { "\\", "/" };

        private readonly string _libraryUri;
        private readonly ILibraryDataProvider _libraryProvider;
        private readonly LibraryStructureService _structure;
        /// <summary>
        /// Replayed in insertion order on save; whether it is empty alone decides
        /// HasPendingChanges.
        /// </summary>
        private readonly List<LibraryAction> _pendingActions;
        /// <summary>
        /// The methods below add at most one entry per moniker; that entry's action answers
        /// ContainsFile, ContainsDirectory and FindFiles until a save or cancel.
        /// </summary>
        private readonly List<PendingMoniker> _pendingMonikers;
        /// <summary>
        /// Latest content per moniker, keyed exactly as passed; a later write to the same moniker
        /// replaces the earlier content.
        /// </summary>
        private readonly IDictionary<string, PendingData> _pendingData;

        public LibraryService(string libraryUri, ILibraryDataProvider libraryProvider)
        {
            _libraryUri = libraryUri;
            _libraryProvider = libraryProvider;
            _pendingActions = new List<LibraryAction>();
            _pendingMonikers = new List<PendingMoniker>();
            _pendingData = new Dictionary<string, PendingData>();

            _structure = new LibraryStructureService();
            _structure.SetStructure(_libraryProvider.GetLibraryStructure());
        }

        public bool HasPendingChanges => _pendingActions.Any();

        /// <summary>
        /// Pending content takes precedence over the provider, so a file that was created or copied
        /// but not yet saved can already be read.
        /// </summary>
        public byte[] GetBinaryData(string moniker) => TryGetPendingData(moniker, out PendingData? data) ? data!.BinaryData : _libraryProvider.GetBinaryData(moniker);

        public string GetStringData(string moniker) => TryGetPendingData(moniker, out PendingData? data) ? data!.StringData : _libraryProvider.GetStringData(moniker);

        public DateTime GetFileLastModifiedTime(string moniker) => _libraryProvider.GetFileLastModifiedTime(moniker);

        public void CreateFile(string moniker, byte[] content)
        {
            // The content is overwritten on each call and the marker is added only once, but every
            // call still queues its own action, so saving replays all writes in order.
            _pendingData[moniker] = new PendingData(content);
            if (_pendingMonikers.All(x => x.SourceMoniker != moniker))
                _pendingMonikers.Add(new PendingMoniker(moniker, PendingMoniker.Kinds.File, PendingMoniker.Actions.Create));
            _pendingActions.Add(new LibraryCreateFileFromBinaryContentAction(_libraryProvider, _structure, moniker, content));
        }

        public void CreateFile(string moniker, string content)
        {
            _pendingData[moniker] = new PendingData(content);
            if (_pendingMonikers.All(x => x.SourceMoniker != moniker))
                _pendingMonikers.Add(new PendingMoniker(moniker, PendingMoniker.Kinds.File, PendingMoniker.Actions.Create));
            _pendingActions.Add(new LibraryCreateFileFromStringContentAction(_libraryProvider, _structure, moniker, content));
        }

        public bool SaveLibrary()
        {
            try
            {
                // Actions run in the order they were queued; the first exception stops the loop
                // and makes the method return false without calling the provider's save.
                _pendingActions.ForEach(x => x.Execute());
            }
            catch
            {
                return false;
            }
            finally
            {
                // Runs on success and on failure alike, so after a failed save neither the
                // executed nor the remaining actions stay queued.
                ClearPendingChanges();
            }

            return _libraryProvider.SaveLibrary();
        }

        public void CancelPendingChanges() => ClearPendingChanges();

        public bool UpdateLibraryRevision() => _libraryProvider.UpdateLibraryRevision();

        public void CreateDirectory(string moniker)
        {
            PendingMoniker? pending = _pendingMonikers.FirstOrDefault(x => x.SourceMoniker == moniker);
            // A directory that is already tracked only has its action switched; its recorded kind
            // stays as it was.
            if (pending is not null)
                pending.Action = PendingMoniker.Actions.Create;
            else
                _pendingMonikers.Add(new PendingMoniker(moniker, PendingMoniker.Kinds.Directory, PendingMoniker.Actions.Create));

            _pendingActions.Add(new LibraryCreateDirectoryAction(_libraryProvider, _structure, moniker));
        }

        public void RemoveDirectory(string moniker)
        {
            PendingMoniker? pending = _pendingMonikers.FirstOrDefault(x => x.SourceMoniker == moniker);
            if (pending is not null)
                pending.Action = PendingMoniker.Actions.Remove;
            else
                _pendingMonikers.Add(new PendingMoniker(moniker, PendingMoniker.Kinds.Directory, PendingMoniker.Actions.Remove));

            _pendingActions.Add(new LibraryRemoveDirectoryAction(_libraryProvider, _structure, moniker));
        }

        public void CopyFile(string source, string target)
        {
            // The source is read at copy time, pending content first, so a pending edit to the
            // source is carried to the target.
            _pendingData[target] = new PendingData(GetBinaryData(source));
            if (_pendingMonikers.All(x => x.SourceMoniker != target))
                _pendingMonikers.Add(new PendingMoniker(target, PendingMoniker.Kinds.File, PendingMoniker.Actions.Create));
            _pendingActions.Add(new LibraryCopyFileAction(_libraryProvider, _structure, source, target));
        }

        public bool ContainsFile(string moniker)
        {
            PendingMoniker? pending = _pendingMonikers.FirstOrDefault(x => x.SourceMoniker == moniker && x.Kind == PendingMoniker.Kinds.File);
            // A pending marker of the same kind overrides the committed structure. For example, a
            // file created but not yet saved reports true, and a moniker whose last pending call
            // was a removal reports false even if the structure still lists it.
            return pending is null ? _structure.ContainsFileMoniker(moniker) : pending.Action == PendingMoniker.Actions.Create;
        }

        public bool ContainsDirectory(string moniker)
        {
            PendingMoniker? pending = _pendingMonikers.FirstOrDefault(x => x.SourceMoniker == moniker && x.Kind == PendingMoniker.Kinds.Directory);
            // Applies the same rule as ContainsFile, using directory markers.
            return pending is null ? _structure.ContainsDirectoryMoniker(moniker) : pending.Action == PendingMoniker.Actions.Create;
        }

        public IEnumerable<string> EnumerateFiles(string path, string prefix, string extension)
        {
            // Directory listings and FindFile read only _structure, not the pending collections.
            return _structure.EnumerateFiles(path, prefix, extension);
        }

        public IEnumerable<string> EnumerateDirectories(string path)
        {
            return _structure.EnumerateDirectories(path);
        }

        public string? FindFile(string name)
        {
            return _structure.FindFileMoniker(name);
        }

        public IEnumerable<string> FindFiles(string prefix, string extension)
        {
            IEnumerable<string> monikers = _structure.FindFileMonikers(prefix, extension);
            // Pending files are appended when they are not marked removed, were not already found,
            // have a non-empty file name, end with the extension and have a file name starting
            // with the prefix. For example, prefix "Dev" and extension ".xml" accept a pending
            // "lib/Dev1.xml" but not "lib/old/Sub.xml".
            IEnumerable<string> pending = _pendingMonikers
                .Where(x => x.Kind == PendingMoniker.Kinds.File && x.Action != PendingMoniker.Actions.Remove)
                .Select(x => x.SourceMoniker)
                .Where(x => !monikers.Contains(x))
                .Where(x => !string.IsNullOrEmpty(Path.GetFileName(x)))
                .Where(x => x.EndsWith(extension))
                .Where(x => Path.GetFileName(x).StartsWith(prefix));
            return monikers.Concat(pending);
        }

        public bool ExportFileLibraryToZipFile(string path)
        {
            // A folder library is packed with ZipMgr and its output message is discarded. A
            // single-file library is copied as is, and File.Copy throws if the target already
            // exists. Any other URI returns false.
            if (Directory.Exists(_libraryUri))
            {
                string output;
                return ZipMgr.LibraryToZip(_libraryUri, path, out output);
            }
            else if (File.Exists(_libraryUri))
            {
                File.Copy(_libraryUri, path);
                return true;
            }
            else
            {
                return false;
            }
        }

        public void Dispose()
        {
            // Unregisters under the same empty key that LibraryServiceFactory uses when
            // registering the provider.
            _libraryProvider?.Unregister(string.Empty);
        }

        /// <summary>
        /// Drops the queued actions, the content and the markers together, so the three collections
        /// stay in step.
        /// </summary>
        private void ClearPendingChanges()
        {
            _pendingActions.Clear();
            _pendingData.Clear();
            _pendingMonikers.Clear();
        }

        private bool TryGetPendingData(string moniker, out PendingData? data)
        {
            if (_pendingData.TryGetValue(moniker, out data))
            {
                return true;
            }

            // The library name is the last path segment of the URI; for example, for
            // "D:\libs\Main" it is "Main".
            string libraryName = _libraryUri.Split(SlashSeparators, StringSplitOptions.RemoveEmptyEntries).LastOrDefault() ?? string.Empty;
            // A moniker that already starts with the library name gets no second lookup.
            if (moniker.StartsWith(libraryName))
            {
                return false;
            }

            // Otherwise the library-qualified form is tried, so "devices/a.xml" also finds content
            // stored under "Main/devices/a.xml".
            string similarKey = $"{libraryName}/{moniker}";
            return _pendingData.TryGetValue(similarKey, out data);
        }

        /// <summary>
        /// Tracks the last pending create or remove for one moniker; Action is settable so a later
        /// directory call can override it.
        /// </summary>
        private class PendingMoniker
        {
            public PendingMoniker(string moniker, Kinds kind, Actions action)
            {
                SourceMoniker = moniker;
                Kind = kind;
                Action = action;
            }

            public string SourceMoniker { get; }
            public Kinds Kind { get; }
            public Actions Action { get; set; }

            public enum Kinds
            {
                File,
                Directory
            }

            public enum Actions
            {
                Create,
                Remove
            }
        }

        /// <summary>
        /// Holds content in whichever form it was written and converts it to the other form as
        /// UTF-8 on each read.
        /// </summary>
        private class PendingData
        {
            private readonly string? _stringData;
            private readonly byte[]? _binaryData;

            public PendingData(string stringData)
            {
                _stringData = stringData;
            }

            public PendingData(byte[] binaryData)
            {
                _binaryData = binaryData;
            }

            public string StringData => _stringData ?? Encoding.UTF8.GetString(_binaryData!);
            public byte[] BinaryData => _binaryData ?? Encoding.UTF8.GetBytes(_stringData!);
        }
    }
}
