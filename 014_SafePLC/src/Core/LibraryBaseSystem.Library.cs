using System;
using System.Collections.Generic;

namespace SafePLC.Core
{
    /// <summary>
    /// The library systems also serve the library handler (Core.Library.ILibrarySystem): the same
    /// members, the profile look-ups under their other spelling, the revision of the library and
    /// the release of the library files.
    /// </summary>
    internal abstract partial class LibraryBaseSystem : Library.ILibrarySystem
    {
        /// <summary>File in the library that records each change of the library (one time stamp a line).</summary>
        public const string RevisionFileName = "library.splib.rev";

        public List<string> GetExistingProfiles(string profilesLibraryPath)
        {
            return getExistingProfiles(profilesLibraryPath);
        }

        public List<string> GetExistingProfilesIDs(string profilesLibraryPath)
        {
            return getExistingProfilesIDs(profilesLibraryPath);
        }

        /// <summary>
        /// Appends the current time to the library's revision file.
        /// </summary>
        public bool UpdateLibraryRevision()
        {
            string revisions = FileExists(RevisionFileName) ? GetText(RevisionFileName) : string.Empty;
            string error = null;
            AddFile(RevisionFileName, revisions + DateTime.Now.ToString("O") + Environment.NewLine, ref error);
            return string.IsNullOrEmpty(error);
        }

        public virtual void Dispose()
        {
        }
    }
}
