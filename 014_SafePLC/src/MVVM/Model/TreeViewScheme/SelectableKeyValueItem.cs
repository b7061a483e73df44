/*
 * Key and value string pair that raises PropertyChanged whenever either is set, even when the new
 * value equals the old one.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

using SafePLC.Core;
using SafePLC.Core.Interfaces;

namespace SafePLC.MVVM.Model.TreeViewScheme
{
    class SelectableKeyValueItem : INotifyPropertyChanged
    {
        private string _value;
        private string _key;
        public string Value
        {
            get
            {
                return _value;
            }
            set
            {
                _value = value;
                NotifyPropertyChanged("Value");
            }
        }

        public string Key
        {
            get
            {
                return _key;

            }
            set
            {
                _key = value;
                NotifyPropertyChanged("Key");
            }
        }

        public SelectableKeyValueItem(string key, string value)
        {
            // The setters raise events here too, but no handler can be attached yet.
            Key = key;
            Value = value;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Callers pass the property name explicitly, so the CallerMemberName default does not come
        /// into play in this class.
        /// </summary>
        protected virtual void NotifyPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
