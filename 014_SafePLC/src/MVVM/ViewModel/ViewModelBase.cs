using System;
using System.Collections.Generic;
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

        public static bool IsInDesignModeStatic
        {
            get { return ViewModelBaseDesignMode.IsInDesignMode; }
        }

        public bool IsInDesignMode
        {
            get { return IsInDesignModeStatic; }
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

        protected bool Set<T>(ref T field, T newValue, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, newValue))
                return false;
            RaisePropertyChanging(propertyName);
            field = newValue;
            RaisePropertyChanged(propertyName);
            return true;
        }

        protected bool Set<T>(string propertyName, ref T field, T newValue)
        {
            return Set(ref field, newValue, propertyName);
        }

        protected bool Set<T>(Expression<Func<T>> propertyExpression, ref T field, T newValue)
        {
            return Set(ref field, newValue, GetPropertyName(propertyExpression));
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

        private static class ViewModelBaseDesignMode
        {
            public static readonly bool IsInDesignMode =
                (bool)DependencyPropertyDescriptor.FromProperty(System.ComponentModel.DesignerProperties.IsInDesignModeProperty, typeof(System.Windows.FrameworkElement)).Metadata.DefaultValue;
        }
    }
}
