using System;

namespace SafePLC.LibraryProvider.Services
{
    //This is an abstraction of what non-library specific components should know about extracted library
    public interface ILibraryExternalChangesHandler : IDisposable
    {
        /// <summary>
        /// Raised when the extracted library changes on disk.
        /// </summary>
        event Action Changed;
        void Initialize(string path);
        /// <summary>
        /// Suspend stops Changed from being raised until Resume is called.
        /// </summary>
        void Suspend();
        void Resume();
    }
}
