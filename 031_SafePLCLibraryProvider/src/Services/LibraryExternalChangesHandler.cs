/*
 * Watches the folder of a library file, including its subfolders, for changes to files matching
 * *.splib.rev, and turns each change into a Changed event raised on the WPF UI thread. Initialize
 * must run before Suspend, Resume or Dispose. Suspend and Resume only detach and reattach the
 * handler, so the watcher keeps running in between.
 */
using System;
using System.IO;
using System.Windows;

namespace SafePLC.LibraryProvider.Services
{
    public class LibraryExternalChangesHandler : ILibraryExternalChangesHandler, IDisposable
    {
        private FileSystemWatcher? _watcher;

        public event Action Changed = () => { };

        public void Initialize(string path)
        {
            _watcher = CreateWatcher(path);
            _watcher.Changed += FileSystemWatcher_OnChanged;
        }

        public void Suspend()
        {
            _watcher.Changed -= FileSystemWatcher_OnChanged;
        }

        public void Resume()
        {
            _watcher.Changed += FileSystemWatcher_OnChanged;
        }

        private static FileSystemWatcher CreateWatcher(string path)
        {
            // A path with no directory part, such as a drive root, makes GetDirectoryName return
            // null, which raises an exception here.
            FileSystemWatcher watcher = new FileSystemWatcher(Path.GetDirectoryName(path) ?? throw new ApplicationException($"Can't get directory path from '{path}'"))
            {
                NotifyFilter = NotifyFilters.FileName | NotifyFilters.DirectoryName | NotifyFilters.Attributes | NotifyFilters.Size | NotifyFilters.LastWrite | NotifyFilters.LastAccess | NotifyFilters.CreationTime,
                Filter = "*.splib.rev",
                IncludeSubdirectories = true,
                EnableRaisingEvents = true
            };
            return watcher;
        }

        private void FileSystemWatcher_OnChanged(object sender, FileSystemEventArgs e)
        {
            try
            {
                // Raising is switched off while listeners run synchronously on the dispatcher, so
                // changes they make to the watched files do not trigger nested events; the finally
                // block turns it back on even if a listener throws.
                _watcher!.EnableRaisingEvents = false;
                Application.Current.Dispatcher.Invoke(Changed);
            }
            finally
            {
                _watcher!.EnableRaisingEvents = true;
            }
        }

        public void Dispose()
        {
            if (_watcher is null)
                return;

            _watcher.Changed -= FileSystemWatcher_OnChanged;
            _watcher.Dispose();
        }
    }
}
