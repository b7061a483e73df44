/*
 * Serves as a base view model whose change notifications also feed the undo framework and the
 * property grid. RaisePropertyChanged raises the normal event, calls the OnPropertyChanged hook,
 * records the name with UndoRoot.Current and passes it to PropertyGridVM.NotifyPropertyGrid.
 * RaisePropertyChangedForUndoProperty lets the undo framework re-raise a change by name.
 * RaisePropertyChangedNoUndo raises only the event.
 */
using GalaSoft.MvvmLight;
using SafePLC.Core.UndoFw;
using System.Reflection;
using System.Runtime.Serialization;

namespace SafePLC.MVVM.ViewModel
{
    [DataContract]
    class ViewModelUndo : ViewModelBase
    {
        public string RaisePropertyChangedForUndoProperty
        {
            set
            {
                RaisePropertyChanged(value);
            }
        }

        protected virtual bool IsPropertyExist(string propertyName)
        {
            if (string.IsNullOrEmpty(propertyName))
            {
                return false;
            }

            // Uses GetProperty(string), which finds public properties on the runtime type.
            return this.GetType().GetProperty(propertyName) != null;
        }

        public override void RaisePropertyChanged(string propertyName)
        {
            // During undo or redo, an unknown name is dropped completely: no event, no hook call,
            // no undo record and no grid refresh.
            if (UndoRoot.Current.IsUndoingOrRedoing && !IsPropertyExist(propertyName))
            {
                // 在Undo/Redo操作中，很有可能属性不存在，不处理入栈
                return;
            }

            base.RaisePropertyChanged(propertyName);
            OnPropertyChanged(propertyName);
            UndoRoot.Current.AddRaisePropertyChange(this, propertyName);

            // The grid view model may not exist yet; when it does, it acts only if this object is
            // the one it shows.
            if (SafePlcApi.Current.PropertyGridVM != null)
            {
                // 只有当前VM是显示在PropertyGrid中才需要循环添加到订阅
                SafePlcApi.Current.PropertyGridVM.NotifyPropertyGrid(this, propertyName);
            }
        }

        /// <summary>
        /// Raises only the event, skipping the hook, the undo record and the property grid.
        /// </summary>
        protected void RaisePropertyChangedNoUndo(string propertyName)
        {
            base.RaisePropertyChanged(propertyName);
        }

        public void RaisePropertyChangedPublic(string propertyName)
        {
            RaisePropertyChanged(propertyName);
        }

        /// <summary>
        /// newValue is passed by reference so an override of OnPropertyChanging can replace the
        /// value about to be stored.
        /// </summary>
        protected virtual void RaisePropertyChanging(string propertyName, object originalValue, ref object newValue)
        {
            base.RaisePropertyChanging(propertyName);
            OnPropertyChanging(propertyName, originalValue, ref newValue);
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
        }

        protected virtual void OnPropertyChanging(string propertyName, object originalValue, ref object newValue)
        {

        }
    }
}
