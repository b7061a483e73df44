/*
 * Collects a library element's categories and properties in two string-keyed dictionaries, with
 * adding methods that skip duplicates.
 */
using System.Collections.Generic;


namespace SafePLC.MVVM.Model
{
    class LibraryElementData
    {
        #region Fields
        Dictionary<string, BaseCategory> _categories = new Dictionary<string, BaseCategory>();

        /// <summary>
        /// The dictionary is exposed directly, so adding through it bypasses the duplicate check of
        /// AddCategory.
        /// </summary>
        public Dictionary<string, BaseCategory> Categories { get { return _categories; } }

        

        Dictionary<string, LibraryBaseProperty> _libraryProperties = new Dictionary<string, LibraryBaseProperty>();

        public Dictionary<string, LibraryBaseProperty> LibraryProperties { get { return _libraryProperties; } }

        #endregion Fields

        #region Methods

        /// <summary>
        /// Does nothing when the key already exists, keeping the earlier category.
        /// </summary>
        public void AddCategory(string key, BaseCategory cat)
        {
            if (Categories.ContainsKey(key)) return;
            Categories.Add(key, cat);
        }

        /// <summary>
        /// False means nothing was stored, because prop was null or its Id was already present.
        /// </summary>
        public bool AddProperty(LibraryBaseProperty prop)
        {
            if (prop == null) return false;
            if (LibraryProperties.ContainsKey(prop.Id)) return false;
            LibraryProperties.Add(prop.Id, prop);
            return true;
        }

        #endregion Methods
    }
}
