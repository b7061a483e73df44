/*
 * Holds a library element's categories and property definitions, each in a string-keyed
 * dictionary, and refuses duplicate keys when adding through its methods.
 */
using SafePLC.Core.Utilities;
using System.Collections.Generic;

namespace SafePLC.MVVM.Model {
    internal class LibraryElementData {

        private Dictionary<string, BaseCategory> _categories = new Dictionary<string, BaseCategory>();
        private Dictionary<string, LibraryBaseProperty> _libraryProperties = new Dictionary<string, LibraryBaseProperty>();

        public Dictionary<string, BaseCategory> Categories {
            get { return _categories; }
        }

        public Dictionary<string, LibraryBaseProperty> LibraryProperties {
            get { return _libraryProperties; }
        }

        /// <summary>
        /// A repeated key is ignored silently, so the first category added under a key is the one
        /// kept.
        /// </summary>
        public void AddCategory(string key, BaseCategory cat) {
            if (Categories.ContainsKey(key)) 
                return;
            Categories.Add(key, cat);

        }

        /// <summary>
        /// Returns false for a null property or for an Id already present, and the stored property
        /// stays in place. A null Id makes the dictionary lookup throw ArgumentNullException.
        /// </summary>
        public bool AddProperty(LibraryBaseProperty prop) {
           

            if (prop == null)
                return false;
            if (LibraryProperties.ContainsKey(prop.Id))
                return false;

            LibraryProperties.Add(prop.Id, prop);
            return true;


        }
    }



}
