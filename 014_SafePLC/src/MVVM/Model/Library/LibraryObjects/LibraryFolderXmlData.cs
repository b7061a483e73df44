/*
 * Serializable record of a library folder's display name, expanded flag and child folders, applied
 * back onto a library view model tree by Apply.
 */
namespace SafePLC.MVVM.Model.Library.LibraryObjects
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.Serialization;
    using SafePLC.MVVM.ViewModel.Library;

    [DataContract(IsReference = false)]
    internal class LibraryFolderXmlData
    {
        private List<LibraryFolderXmlData> _children = new List<LibraryFolderXmlData>();

        [DataMember]
        public string DisplayName { get; set; }

        [DataMember]
        public bool IsExpanded { get; set; }

        [DataMember]
        public List<LibraryFolderXmlData> Children
        {
            get => _children;
            set => _children = value;
        }

        public void Apply(LibraryObjectVM libObjVM)
        {
            // A different display name stops the whole subtree, children included.
            if (DisplayName != libObjVM.LibObject.DisplayName)
                return;
            if (libObjVM.IsExpanded != IsExpanded)
                libObjVM.IsExpanded = IsExpanded;
            for (int i = 0; i < Children.Count; i++)
            {
                // Children pair up by index; saved entries beyond the view model's children get
                // null and are skipped.
                var child = libObjVM.Children.ElementAtOrDefault(i);
                if (child != null)
                    Children[i].Apply(child);
            }
        }
    }
}
