/*
 * Named on/off filter entry used by the filter groups. The name is fixed at construction, and the
 * selection starts true unless the caller passes otherwise. Every IsSelected assignment raises a
 * change notification, even when the value does not change.
 */
using DevExpress.Mvvm;

namespace SafePLC.MVVM.Model.TreeViewScheme
{
    class TreeViewPropertyFilter : BindableBase, ITreeViewPropertyFilter
    {
        private readonly string _name;
        private bool _isSelected;

        public string Name 
        {
            get
            {
                return _name;
            }
        }

        public bool IsSelected 
        {
            get
            {
                return _isSelected;
            }
            set
            {
                _isSelected = value;
                RaisePropertyChanged("IsSelected");
            }
        }

        public TreeViewPropertyFilter(string name, bool isSelected = true)
        {
            _name = name;
            IsSelected = isSelected;
        }
    }
}
