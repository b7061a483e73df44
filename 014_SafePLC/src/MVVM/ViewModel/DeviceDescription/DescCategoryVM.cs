using GalaSoft.MvvmLight;
using SafePLC.Core;

namespace SafePLC.MVVM.ViewModel.DeviceDescription
{
    /// <summary>
    /// One description field of a device (a sub-category of the description grid): its text
    /// property, its optional lock property, the keys under which report and XML export write it,
    /// and the size of its edit box.
    /// </summary>
    internal class DescCategoryVM : ViewModelBase
    {
        public DescCategoryVM(string displayName, PropertyWrapper valueWrapper, PropertyWrapper lockWrapper, string reportKey,
            string xmlValueKey, string xmlLockKey, double width, double height, bool wrapText, bool acceptsReturn)
        {
            DisplayName = displayName;
            ValueWrapper = valueWrapper;
            LockWrapper = lockWrapper;
            ReportKey = reportKey;
            XmlValueKey = xmlValueKey;
            XmlLockKey = xmlLockKey;
            Width = width;
            Height = height;
            WrapText = wrapText;
            AcceptsReturn = acceptsReturn;
        }

        public string DisplayName { get; private set; }

        public PropertyWrapper ValueWrapper { get; private set; }

        /// <summary>Null when the field has no lock property.</summary>
        public PropertyWrapper LockWrapper { get; private set; }

        public string ReportKey { get; private set; }

        public string XmlValueKey { get; private set; }

        public string XmlLockKey { get; private set; }

        public double Width { get; private set; }

        public double Height { get; private set; }

        public bool WrapText { get; private set; }

        public bool AcceptsReturn { get; private set; }
    }
}
