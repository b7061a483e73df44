using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using Prism.Mvvm;
using SafePLC.LibraryProvider.LibraryObjects.Interfaces;
using SafePLC.LibrarySlaveDeviceEditor.Common;

namespace SafePLC.LibrarySlaveDeviceEditor.View.SlaveDevices
{
    /// <summary>
    /// Base of the nodes of the slave device tree: a library object, its parent node and the path
    /// of display names that leads to it.
    /// </summary>
    public abstract class SlaveDeviceObjectViewModel : BindableBase
    {
        private readonly ILibraryObject _libraryObject;
        private string _path;

        /// <summary>
        /// The root of a tree, which has no parent.
        /// </summary>
        protected SlaveDeviceObjectViewModel(ILibraryObject root)
            : this(null, root)
        {
        }

        protected SlaveDeviceObjectViewModel(SlaveDeviceObjectViewModel parent, ILibraryObject libraryObject)
        {
            Parent = parent;
            _libraryObject = libraryObject;
        }

        public SlaveDeviceObjectViewModel Parent { get; }

        public virtual string DisplayName => _libraryObject?.DisplayName;

        public virtual IEnumerable<SlaveDeviceObjectViewModel> Children => Enumerable.Empty<SlaveDeviceObjectViewModel>();

        /// <summary>
        /// Display names from below the root down to this node, e.g. "Vendor/Group/Device".
        /// </summary>
        public string Path => _path ?? (_path = Parent?.Parent == null ? DisplayName : $"{Parent.Path}/{DisplayName}");

        protected ImageSource LoadImage(string fileName)
        {
            return ResourceProvider.LoadImage(fileName);
        }

        /// <summary>
        /// Drops the cached path of this node and of the nodes below it, e.g. before a rename.
        /// </summary>
        protected void InvalidatePath()
        {
            _path = null;
            RaisePropertyChanged(nameof(Path));

            foreach (var child in Children)
            {
                child.InvalidatePath();
            }
        }
    }

    public abstract class SlaveDeviceObjectViewModel<T> : SlaveDeviceObjectViewModel where T : ILibraryObject
    {
        protected SlaveDeviceObjectViewModel(SlaveDeviceObjectViewModel parent, T libraryObject)
            : base(parent, libraryObject)
        {
            LibraryObject = libraryObject;
        }

        public T LibraryObject { get; }
    }
}
