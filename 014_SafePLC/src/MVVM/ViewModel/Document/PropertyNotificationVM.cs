using SafePLC.MVVM.Model;
using SafePLC.MVVM.ViewModel.Document.Base;

namespace SafePLC.MVVM.ViewModel.Document
{
    /// <summary>
    /// ViewModel for property notification.
    /// </summary>
    internal class PropertyNotificationVM
    {
        private ElementObjectVM _ownerObjectVM;
        private string _nameOfPropertyToNotify;
        private bool _overridePropertyDependence;

        #region Public Properties

        /// <summary>
        /// Owner ViewModel of the property to notify.
        /// </summary>
        public ElementObjectVM OwnerObjectVM
        {
            get { return _ownerObjectVM; }
        }

        /// <summary>
        /// Name of the property to notify.
        /// </summary>
        public string NameOfPropertyToNotify
        {
            get { return _nameOfPropertyToNotify; }
        }

        /// <summary>
        /// Value indicating whether OverrideProperty() method should set value of property to <see cref="NameOfPropertyToNotify"/>.
        /// </summary>
        public bool OverridePropertyDependence
        {
            get { return _overridePropertyDependence; }
        }
        #endregion Public Properties

        #region Constructor

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="owner">Owner ViewModel of the property to notify.</param>
        /// <param name="nameOfPropertyToNotify">Name of the property to notify.</param>
        /// <param name="overrideProperty">Value indicating whether OverrideProperty() method should set value of property to <see cref="NameOfPropertyToNotify"/>.</param>
        public PropertyNotificationVM(ElementObjectVM owner, string nameOfPropertyToNotify, bool overrideProperty)
        {
            _ownerObjectVM = owner;
            _nameOfPropertyToNotify = nameOfPropertyToNotify;
            _overridePropertyDependence = overrideProperty;
        }

        #endregion Constructor

        #region Public Methods

        /// <summary>
        /// Sets a value of the specified property. If <see cref="OverridePropertyDependence"/> is <c>false</c>, nothing is done.
        /// </summary>
        /// <param name="sourceProperty">Property from which its value will be taken.</param>
        public void OverrideProperty(BaseProperty sourceProperty)
        {
            // When overriding is off, calls are no-ops, so callers need not check the flag first.
            if (!_overridePropertyDependence) { return; }

            // Icon properties copy both the icon value string and the folder path. Passing only
            // the value would lose the folder part.
            if (sourceProperty is PropertyIcon)
            {
                var dstPropertyIcon = OwnerObjectVM.GetDynamicProperty(NameOfPropertyToNotify) as PropertyIcon;
                if (dstPropertyIcon != null)
                {
                    dstPropertyIcon.ValueString = ((PropertyIcon)sourceProperty).ValueString;
                    dstPropertyIcon.PathToFolder = ((PropertyIcon)sourceProperty).PathToFolder;
                    return;
                }
            }
            // If the destination is not an icon, or the source is not evaluated, it falls back to
            // the general path. An unevaluated source leaves the destination unchanged.
            if (sourceProperty.IsEvaluated)
            {
                OwnerObjectVM[NameOfPropertyToNotify] = sourceProperty.Value;
            }
        }
        /// <summary>
        /// Sets the specified value to property of <see cref="OwnerObjectVM"/> with name <see cref="NameOfPropertyToNotify"/>. If <see cref="OverridePropertyDependence"/> is <c>false</c>, nothing is done.
        /// </summary>
        /// <param name="newValue">Value to be set.</param>
        public void OverridePropertyWithValue(object newValue)
        {
            if (!_overridePropertyDependence) { return; }

            // Unlike OverrideProperty, the value is written without any evaluation check.
            OwnerObjectVM[NameOfPropertyToNotify] = newValue;
        }
        #endregion Public Methods
    }
}
