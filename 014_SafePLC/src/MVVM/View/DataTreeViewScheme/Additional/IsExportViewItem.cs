/*
 * A bindable selection flag tied to an owner identifier fixed at construction; setting IsSelected
 * always raises a change notification, even when the value is unchanged.
 */
using System;
using DevExpress.Mvvm;

namespace SafePLC.MVVM.View.DataTreeViewScheme.Additional
{
    public class IsExportViewItem : BindableBase
    {
        private bool _isSelected;

        public Guid OwnerId { get; }

        public bool IsSelected
        {
            get { return _isSelected; }
            set { _isSelected = value; RaisePropertiesChanged("IsSelected"); }
        }

        public IsExportViewItem(Guid ownerId)
        {
            OwnerId = ownerId;
        }
    }
}
