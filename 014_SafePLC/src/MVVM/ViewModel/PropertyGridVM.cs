/*
 * Lets a property grid bind directly to the dynamic properties of the selected element and routes
 * its edits through commands. PropertyGridVM keeps one PropertyGridWrapper for its whole life and
 * swaps the wrapped element when a ShowInPropertyGridMessage arrives. It records each swap with
 * UndoRoot.Current. The grid reads values through the wrapper's TryGetMember and property
 * descriptor lists. Edits arrive at TrySetMember, which looks up a command from
 * PropertyCommandManager and executes it instead of writing the value.
 * ViewModelUndo.RaisePropertyChanged calls NotifyPropertyGrid, which re-raises the change on the
 * wrapper when the changed object is the one shown, so the grid refreshes.
 */
using SafePLC.Core;
using SafePLC.Core.Interfaces;
using SafePLC.Core.UndoFw;
using SafePLC.MVVM.Messages;
using SafePLC.MVVM.Model;
using SafePLC.MVVM.ViewModel.Document;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Dynamic;
using System.Reflection;
using System.Windows.Input;
using Xceed.Wpf.Toolkit.PropertyGrid;
using ElementObjectVM = SafePLC.MVVM.ViewModel.Document.Base.ElementObjectVM;

namespace SafePLC.MVVM.ViewModel
{
    /// <summary>
    /// 包裹一层，对象是可撤销的
    /// </summary>
    class PropertyGridWrapper : DynamicObject, INotifyPropertyChanged, IPropertyGridItem
    {
        /// <summary>
        /// The wrapped element; the dynamic-member paths cast it to IPropertyGridItemWrapper and
        /// the indexer to ElementObjectVM, so it is expected to be both.
        /// </summary>
        private DynamicObject _instance;
        /// <summary>
        /// When true, every Instance swap is reported to Undo.OnChangingField. The parameterless
        /// constructor sets it, and child wrappers built in TryGetMember clear it.
        /// </summary>
        private bool _isUnderUndo;

        public PropertyGridWrapper()
        {
            _isUnderUndo = true;
        }

        public PropertyGridWrapper(bool isUnderUndo)
        {
            this._isUnderUndo = isUnderUndo;
        }

        public DynamicObject Instance
        {
            get
            {
                return _instance;
            }
            set
            {
                if (_instance == value)
                {
                    return;
                }
                if (_isUnderUndo)
                {
                    // Reported before the assignment, while the old value is still in the field.
                    Undo.OnChangingField(this, "_instance", _instance, value);
                }

                _instance = value;
            }
        }

        /// <summary>
        /// IndexerName sets the metadata name of this indexer to DynamicInstanceProperty; reads and
        /// writes are passed to the ElementObjectVM indexer.
        /// </summary>
        [System.Runtime.CompilerServices.IndexerName("DynamicInstanceProperty")]
        public object this[string key]
        {
            get
            {
                return (Instance as ElementObjectVM)[key];
            }
            set
            {
                (Instance as ElementObjectVM)[key] = value;
            }
        }

        /// <summary>
        /// A name the element knows as a dynamic property goes straight to the element. An unknown
        /// name starting with "Children_" yields a wrapper around a child element. Any other name
        /// also goes to the element.
        /// </summary>
        public override bool TryGetMember(GetMemberBinder binder, out object result)
        {
            if (Instance == null)
            {
                // With nothing wrapped, every member read succeeds and yields the boolean true.
                result = true;
                return true;
            }

            var prop = (Instance as IPropertyGridItemWrapper).GetDynamicProperty(binder.Name) as BaseProperty;
            if (prop == null)
            {
                // For example "Children_42" has the prefix removed to give "42", which is passed
                // as the instance id to the element's public GetLogicalChildAccordingInstanceId
                // method, found by reflection.
                if (binder.Name.IndexOf("Children_") == 0)
                {
                    // 子元素属性，包装一层后返回
                    PropertyGridWrapper wrapper = new PropertyGridWrapper(false);
                    wrapper.Instance = (DynamicObject)Instance.GetType().GetMethod("GetLogicalChildAccordingInstanceId").Invoke(Instance, new object[]{ binder.Name.Substring("Children_".Length) });
                    result = wrapper;
                    return true;
                }
            }

            return Instance.TryGetMember(binder, out result);
        }

        /// <summary>
        /// Values are never written directly: the name is mapped to the dynamic property's Id when
        /// one matches, and the command registered for that name is executed with the value. A
        /// command must exist for the name, since cmd is used without a null check. With nothing
        /// wrapped, the value is dropped and true is still returned.
        /// </summary>
        public override bool TrySetMember(SetMemberBinder binder, object value)
        {
            if (Instance == null)
            {
                return true;
            }

            string name = binder.Name;
            var prop = (Instance as IPropertyGridItemWrapper).GetDynamicProperty(name) as BaseProperty;
            if (prop != null)
            {
                name = prop.Id;
            }

            Core.Commands.IBaseCommand cmd = Core.Commands.PropertyCommandManager.CommandOf(name);
            if (cmd is Core.Commands.BasePropertyChangeCommand)
            {
                var propertyChangeCmd = (Core.Commands.BasePropertyChangeCommand)cmd;
                propertyChangeCmd.Instance = this.Instance;
                // The command gets the binder name the grid used, not the Id that was used to find
                // the command.
                propertyChangeCmd.PropertyName = binder.Name;
            }
            cmd.Execute(value);

            return true;
        }

        /// <summary>
        /// Returns an empty string, so the grid shows no text for the wrapper object itself.
        /// </summary>
        public override string ToString()
        {
            return "";
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void RaisePropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        /// <summary>
        /// Write-only: assigning a property name raises PropertyChanged for it;
        /// PropertyGridVM.NotifyPropertyGrid uses this to refresh the grid.
        /// </summary>
        public string RaisePropertyChangedForUndoProperty
        {
            set
            {
                RaisePropertyChanged(value);
            }
        }

        public System.Collections.Generic.List<PropertyDescriptor> GetPropertyGridProperties()
        {
            if (Instance is IPropertyGridItemWrapper)
            {
                return (Instance as IPropertyGridItemWrapper).GetPropertyGridProperties();
            }

            // No wrapped item gives an empty list, while the static variant below gives null.
            return new List<PropertyDescriptor>();
        }

        public System.ComponentModel.PropertyDescriptorCollection GetStaticPropertyGridProperties()
        {
            if (Instance is IPropertyGridItemWrapper)
            {
                return (Instance as IPropertyGridItemWrapper).GetStaticPropertyGridProperties();
            }

            return null;
        }

        public ICommand ExportPropertyCommand
        {
            get
            {
                IPropertyGridItem propGridItem = Instance as IPropertyGridItem;
                if (propGridItem != null)
                {
                    return propGridItem.ExportPropertyCommand;
                }

                return null;
            }
        }
        public ICommand DeleteExportedProperty
        {
            get
            {
                IPropertyGridItem propGridItem = Instance as IPropertyGridItem;
                if (propGridItem != null)
                {
                    return propGridItem.DeleteExportedProperty;
                }

                return null;
            }
        }

        object IPropertyGridItem.Instance
        {
            get { return Instance; }
        }
    }

    /// <summary>
    /// PropertyGrid对应VM，使用动态对象，便于直接绑定动态属性
    /// </summary>
    class PropertyGridVM : INotifyPropertyChanged, IPropertyGridVM
    {
        /// <summary>
        /// Built with the parameterless constructor, so swaps of the wrapped element are recorded
        /// for undo.
        /// </summary>
        private PropertyGridWrapper _instance = new PropertyGridWrapper();

        public object Instance
        {
            get
            {
                // Exposes the wrapper rather than the element so the grid binds to dynamic
                // members; null when nothing is shown.
                return _instance.Instance == null ? null : _instance;
            }
            set
            {
                // Compares against the wrapped element, not the wrapper the getter returns.
                if (_instance.Instance == value)
                {
                    return;
                }

                if (value != null)
                {
                    // A non-null value that is not both an IPropertyGridItemWrapper and a
                    // DynamicObject is ignored, and the current selection stays.
                    if(!(value is IPropertyGridItemWrapper)) return;
                    if (!(value is DynamicObject)) return;
                }

                _instance.Instance = value as DynamicObject;
                RaisePropertyChanged("Instance");
                // Recorded after the event so undo and redo can later replay "Instance" through
                // RaisePropertyChangedForUndoProperty.
                UndoRoot.Current.AddRaisePropertyChange(this, "Instance");
            }
        }

        public PropertyGridVM()
        {
            // Stays registered with the default messenger; only messages with the identifier
            // "showComponentInPropertyGrid" change the selection.
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Register<ShowInPropertyGridMessage>(this, OnShowInPropertyGrid);
        }

        private void OnShowInPropertyGrid(ShowInPropertyGridMessage msg)
        {
            if (msg.Identifier.Equals("showComponentInPropertyGrid"))
            {
                Instance = msg.Content == null ? null : msg.Content;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void RaisePropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        /// <summary>
        /// 由Undo调用
        /// </summary>
        public string RaisePropertyChangedForUndoProperty
        {
            set
            {
                // Only "Instance" is handled. When something is shown, setting null and then the
                // old element forces the grid to rebuild. Each assignment passes through the
                // setter, so each raises Instance and is added to UndoRoot.
                if (value == "Instance")
                {
                    if (Instance == null)
                    {
                        RaisePropertyChanged("Instance");
                    }
                    else
                    {
                        object old = _instance.Instance;
                        Instance = null;
                        Instance = old;
                    }
                }
            }
        }

        /// <summary>
        /// Called for every ViewModelUndo change; forwarded only when that object is the one
        /// currently wrapped, compared by reference.
        /// </summary>
        public void NotifyPropertyGrid(object instance, string propertyName)
        {
            if (_instance.Instance == instance)
            {
                _instance.RaisePropertyChangedForUndoProperty = propertyName;
            }
        }
    }
}
