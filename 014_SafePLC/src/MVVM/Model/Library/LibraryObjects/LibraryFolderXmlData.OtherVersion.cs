/*
 * Serializable snapshot of a library folder tree's display names and expanded states. Its Apply
 * method walks a folder view model tree and restores the expanded flags.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using SafePLC.MVVM.Model.Library;
using System.Runtime.Serialization;
using SafePLC.MVVM.ViewModel.Library;

namespace SafePLC.MVVM.Model.Library.LibraryObjects
{
    [DataContract]
    class LibraryFolderXmlData
    {
        [DataMember]
        public string DisplayName { get; set; }

        [DataMember]
        public bool IsExpanded { get; set; }

        private List<LibraryFolderXmlData> _children = new List<LibraryFolderXmlData>();

        [DataMember]
        public List<LibraryFolderXmlData> Children 
        {
            get { return _children; }
            set { _children = value;
            }
        }

        /// <summary>
        /// Nothing is applied to a subtree whose display name differs from the saved one.
        /// </summary>
        public void Apply(LibraryObjectVM libObjVM)
        {
            // Make sure it's the same folder.
            if (this.DisplayName != libObjVM.LibObject.DisplayName)
                return;

            // Apply any changes
            if (libObjVM.IsExpanded != this.IsExpanded)
                libObjVM.IsExpanded = this.IsExpanded;

            // Make sure there arn't more saved items than in the library
            for (int i = 0; i < this.Children.Count; i++)
            {
                // Matching is by index, so saved child i goes to view model child i; extra saved
                // entries find null and are skipped.
                LibraryObjectVM childVM = libObjVM.Children.ElementAtOrDefault(i);
                if (childVM != null)
                    this.Children[i].Apply(childVM);
            }
        }
    }
}
