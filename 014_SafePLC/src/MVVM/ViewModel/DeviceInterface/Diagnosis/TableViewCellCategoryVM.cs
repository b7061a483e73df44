using GalaSoft.MvvmLight;
using SafePLC.Core;
using SafePLC.MVVM.ViewModel.Document.Base;

namespace SafePLC.MVVM.ViewModel.DeviceInterface.Diagnosis
{
    /// <summary>
    /// One cell of a diagnosis table. Its definition is a property path of the tab (device data
    /// "Data..." or a property of the tab); a definition that is no path is shown as text (a
    /// header), localized where it is a text key.
    /// </summary>
    class TableViewCellCategoryVM : ViewModelBase
    {
        private readonly DiagnosisTabVM _tab;

        public TableViewCellCategoryVM(string id, string definition, DiagnosisTabVM tab)
        {
            Definition = definition;
            _tab = tab;
        }

        public string Definition { get; private set; }

        public object Value
        {
            get
            {
                if (string.IsNullOrEmpty(Definition))
                    return string.Empty;
                ElementObjectVM owner;
                string dynamicPropertyName;
                object value = _tab.GetValueFromPropertyPath(Definition, out owner, out dynamicPropertyName, false);
                if (value != null)
                    return value;
                return Definition.StartsWith("IDS_") ? LocalizationMgr.GetString(Definition) : Definition;
            }
        }

        public void NotifyValueChanged()
        {
            RaisePropertyChanged("Value");
        }
    }
}
