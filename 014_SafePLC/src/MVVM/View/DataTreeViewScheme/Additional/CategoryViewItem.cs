/*
 * Two small data holders for the tree-view scheme: CategoryViewItem is a bindable name-and-width
 * pair that raises a change notification on each set, and CellCopyItem is a serializable record
 * that pairs a type's full name with an arbitrary payload.
 */
using System;
using DevExpress.Mvvm;

namespace SafePLC.MVVM.View.DataTreeViewScheme.Additional
{
    internal class CategoryViewItem : BindableBase, ICategoryViewItem
    {
        private double _width;
        private string _name;

        public double Width
        {
            get { return _width; }
            set { _width = value; RaisePropertyChanged("Width"); }
        }

        public string Name
        {
            get { return _name; }
            set { _name = value; RaisePropertyChanged("Name"); }
        }

        public CategoryViewItem(string name, double width = 0)
        {
            Width = width;
            Name = name;
        }
    }

    [Serializable]
    internal class CellCopyItem
    {
        private string _typeFullName;
        private object _payload;

        public string TypeFullName
        {
            get { return _typeFullName; }
            set { _typeFullName = value; }
        }

        public object Payload
        {
            get { return _payload; }
            set { _payload = value; }
        }

        /// <summary>
        /// The type is kept only as its full name string; a null type throws NullReferenceException
        /// here.
        /// </summary>
        public CellCopyItem(Type type, object payload = null)
        {
            TypeFullName = type.FullName;
            Payload = payload;
        }
    }
}
