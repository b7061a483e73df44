using System;
using System.ComponentModel;
using System.Dynamic;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;

namespace SafePLC.MVVM.ViewModel
{
    /// <summary>
    /// Base of the view models of the core. Like MvvmLight's ViewModelBase it raises property
    /// change notifications and cleans up its messenger registrations; unlike it, it is a
    /// DynamicObject, so that the element view models can serve their dynamic (library defined)
    /// properties to bindings and commands by name (TryGetMember/TrySetMember).
    /// </summary>
    public abstract class ViewModelBase : DynamicObject, INotifyPropertyChanged, INotifyPropertyChanging, ICleanup
    {
        private IMessenger _messengerInstance;

        public event PropertyChangedEventHandler PropertyChanged;

        public event PropertyChangingEventHandler PropertyChanging;

        /// <summary>The handlers of PropertyChanged, for raising it without the RaisePropertyChanged overrides.</summary>
        protected PropertyChangedEventHandler PropertyChangedHandler
        {
            get { return PropertyChanged; }
        }

        protected IMessenger MessengerInstance
        {
            get { return _messengerInstance ?? Messenger.Default; }
            set { _messengerInstance = value; }
        }

        public virtual void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public virtual void RaisePropertyChanged<T>(Expression<Func<T>> propertyExpression)
        {
            RaisePropertyChanged(GetPropertyName(propertyExpression));
        }

        public virtual void RaisePropertyChanging([CallerMemberName] string propertyName = null)
        {
            PropertyChanging?.Invoke(this, new PropertyChangingEventArgs(propertyName));
        }

        /// <summary>
        /// Unregisters this instance from the messenger.
        /// </summary>
        public virtual void Cleanup()
        {
            MessengerInstance.Unregister(this);
        }

        protected static string GetPropertyName<T>(Expression<Func<T>> propertyExpression)
        {
            var body = propertyExpression.Body as MemberExpression;
            if (body == null)
                throw new ArgumentException("Invalid argument", "propertyExpression");
            return body.Member.Name;
        }
    }
}
