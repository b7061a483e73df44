using System;
using SafePLC.Core;

namespace SafePLC.MVVM.Model
{
    interface ILibExportableObjectM : SafePLC.Core.ICloneableObj
    {
        string Name { get;  set; }
        /// <summary>
        /// Id of the stored library object this object was created from, if there is one.
        /// </summary>
        string CreatedFromLibStoredObjectId { get; set; }
        bool IsCreatingFromStoredObject { get; set; }

        void BeforeSave();

        bool CanExportToLibrary { get; }

        /// <summary>
        /// Exports models end advisable viemodel for its own library folder
        /// (if __LibraryId field is null!).
        /// If forceToOverrideExisting is false (and __LibraryId is null), it exports new object, else
        /// it overrides existing files in its own folder (and do not export advisable viewmodel).
        /// </summary>
        /// <param name="exportedLibraryType">
        /// Contains type of the exported object
        /// OR TYPE OF THE OBJECT THAT IS GOING TO TO BE OVERRIDDEN!!!!!!!!!!!
        /// </param>
        /// <param name="forceToOverrideExisting">
        /// forceOverride - when export object containing other stored objects;
        /// nested stored objects have set __LibraryId field correctly.
        /// </param>
        bool ExportToLibrary(out Type exportedLibraryType, bool forceToOverrideExisting = false);

        /// <summary>
        /// Takes a folder and a file name with extension. CustomIconName holds the icon name.
        /// </summary>
        void SetCustomIconForVisuals(string pathToFolder, string nameWithExt);

        string CustomIconName { get; set; }

        void MigrateExportableObjectByLibrary();
    }
}
