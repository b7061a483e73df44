/*
 * Tree-view group node with a three-state export checkbox over its properties. Setting
 * IsSelectedForExport to true or false pushes that choice down to every property that is an
 * IBaseProperty. UpdateProperties works the other way and derives the group state from the
 * properties. It runs at construction and whenever PropertySelectionForExportChanged is executed.
 */
using System.Collections.Generic;
using System.Linq;
using DevExpress.Mvvm;
using SafePLC.Core.Interfaces;

namespace SafePLC.MVVM.Model.TreeViewScheme
{
    class TreeViewHierarchyPropertyGroup : BindableBase, ITreeViewHierarchyPropertyGroup, ITreeViewHierarchyItem
    {
        private bool? _isSelectedForExport;
        private bool _isExpanded;
        private bool _isFocused;

        public DelegateCommand PropertySelectionForExportChanged { get; private set; }

        public IIdentifiable Owner { get; set; }

        public IEnumerable<ITreeViewBaseProperty> Properties { get; set; }

        public bool? IsSelectedForExport
        {
            get
            {
                return _isSelectedForExport;
            }
            set
            {
                _isSelectedForExport = value;
                this.RaisePropertiesChanged("IsSelectedForExport");

                // A null (mixed) value is only stored and shown; the properties stay unchanged.
                // Properties that are not IBaseProperty are skipped.
                if (Properties != null && value.HasValue)
                {
                    foreach (IBaseProperty prop in Properties.OfType<IBaseProperty>())
                    {
                        prop.IsSelectedForExport = value == true;
                    }
                }
            }
        }

        public bool IsExpanded
        {
            get
            {
                return _isExpanded;
            }
            set
            {
                _isExpanded = value;
                this.RaisePropertiesChanged("IsExpanded");
            }
        }

        public bool IsTreeViewFocused
        {
            get
            {
                return _isFocused;
            }
            set
            {
                // Raises only on an actual change, unlike IsExpanded.
                if (_isFocused != value)
                {
                    _isFocused = value;
                    this.RaisePropertiesChanged("IsTreeViewFocused");
                }
            }
        }

        public int HierarchyParentNodeId { get; set; }
        public int HierarchyNodeId { get; set; }

        public TreeViewHierarchyPropertyGroup(IIdentifiable owner, IEnumerable<ITreeViewBaseProperty> properties)
        {
            Owner = owner;
            Properties = properties;
            UpdateProperties(properties);

            PropertySelectionForExportChanged = new DelegateCommand(() =>
            {
                UpdateProperties(Properties);
            });
        }

        /// <summary>
        /// Writes the field directly instead of going through the setter, so deriving the state
        /// does not push it back onto the properties. Three properties with one selected give null,
        /// and all selected give true. An empty collection also gives true, because All holds for
        /// no elements.
        /// </summary>
        private void UpdateProperties(IEnumerable<ITreeViewBaseProperty> properties)
        {
            if (properties != null)
            {
                if (properties.All(p => p.IsSelectedForExport))
                {
                    _isSelectedForExport = true;
                }
                else if (properties.Any(p => p.IsSelectedForExport))
                {
                    _isSelectedForExport = null;
                }
                else
                {
                    _isSelectedForExport = false;
                }

                this.RaisePropertiesChanged("IsSelectedForExport");
            }
        }
    }
}
