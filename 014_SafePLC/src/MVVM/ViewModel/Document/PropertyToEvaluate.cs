using SafePLC.MVVM.ViewModel.Document.Base;
using SafePLC.MVVM.Model;
using SafePLC.Core;
using System;

namespace SafePLC.MVVM.ViewModel.Document
{
    /// <summary>
    /// ViewModel for being property to evaluate.
    /// </summary>
    internal class PropertyToEvaluate
    {
        #region Public Properties
        /// <summary>
        /// VM which holds 'this' property.
        /// </summary>
        public ElementObjectVM Owner { get; set; }
        /// <summary>
        /// Name of this property.
        /// </summary>
        public string PropertyName { get; set; }
        #endregion Public Properties
        /// <summary>
        /// Constructor.
        /// </summary>
        public PropertyToEvaluate(ElementObjectVM owner, string propertyName)
        {
            this.Owner = owner;
            this.PropertyName = propertyName;
        }
        /// <summary>
        /// Type-safe equality testing.
        /// </summary>
        /// <param name="obj">Object to test the equality with.</param>
        /// <returns>Indicated whether actual instance is equal with object <paramref name="obj"/>.</returns>
        public override bool Equals(object obj)
        {
            PropertyToEvaluate toCompare = obj as PropertyToEvaluate;
            // Two instances are equal when they hold the same owner reference and the same
            // property name (ordinal string comparison).
            return (toCompare != null && this.Owner == toCompare.Owner && this.PropertyName == toCompare.PropertyName);
        }
        /// <summary>
        /// Provides the hash value for instances of this class.
        /// </summary>
        /// <returns>The hash value.</returns>
        public override int GetHashCode()
        {
            // The hash uses only the owner, which stays consistent with Equals because equal
            // instances share an owner. A null owner throws here.
            return Owner.GetHashCode();
        }
    }
}
