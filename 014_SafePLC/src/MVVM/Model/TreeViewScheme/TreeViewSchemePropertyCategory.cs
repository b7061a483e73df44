/*
 * Bindable category node that pairs an owner and an Id with a name, a selection flag and a list of
 * properties. Each set of the name, the flag or the list raises a change notification.
 */
using System.Collections.Generic;
using SafePLC.Core.Interfaces;
using DevExpress.Mvvm;

namespace SafePLC.MVVM.Model.TreeViewScheme
{
    class TreeViewSchemePropertyCategory : BindableBase, ITreeViewSchemePropertyCategory
    {
        private string _name;
        private bool _isSelected;
        private IList<ITreeViewBaseProperty> _properties;

        public string Name 
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
                this.RaisePropertiesChanged("Name");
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
                this.RaisePropertiesChanged("IsSelected");
            }
        }

        public IList<ITreeViewBaseProperty> Properties 
        {
            get
            {
                return _properties;
            }
            set
            {
                _properties = value;
                this.RaisePropertiesChanged("Properties");
            }
        }
        public IIdentifiable Owner { get; set; }
        public string Id { get; set; }

        public TreeViewSchemePropertyCategory(IIdentifiable owner, string id, string name, IList<ITreeViewBaseProperty> properties)
        {
            Id = id;
            Owner = owner;
            Name = name;
            // Copies into a new ObservableCollection, so later changes to the caller's list are
            // not seen here. A null list throws from the collection constructor.
            Properties = new System.Collections.ObjectModel.ObservableCollection<ITreeViewBaseProperty>(properties);
            // New categories start selected, which the category filter group relies on when it
            // first seeds its names.
            IsSelected = true;
        }
    }
}
