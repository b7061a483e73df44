using SafePLC.MVVM.ViewModel.Document.Base;
using SafePLC.MVVM.Model;

namespace SafePLC.MVVM.ViewModel.Document
{
    /// <summary>
    /// ViewModel for being property to notify.
    /// </summary>
    internal class PropertyToNotify
    {
        #region Public Properties
        /// <summary>
        /// Owner of the property to notify.
        /// </summary>
        public ElementObjectVM Owner { get; set; }
        /// <summary>
        /// Property to notify.
        /// </summary>
        public BaseProperty Property { get; set; }
        #endregion Public Properties

        #region Constructor

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="owner">Owner of the property to notify.</param>
        /// <param name="property">Property to notify.</param>
        public PropertyToNotify(ElementObjectVM owner, BaseProperty property)
        {
            // Holds a property object reference together with its owner, unlike
            // PropertyToEvaluate, which stores only the property name.
            this.Owner = owner;
            this.Property = property;
        }
        #endregion Constructor
    }
}
