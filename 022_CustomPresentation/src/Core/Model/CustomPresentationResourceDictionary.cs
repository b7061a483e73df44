using System.Windows;

namespace CustomPresentation.Core.Model
{
    /// <summary>
    /// Designed to keep custom presentation names in the Keys.
    /// </summary>
    internal class CustomPresentationResourceDictionary : ResourceDictionary
    {
        #region Constructors

        /// <summary>
        /// Subclassed so merged dictionaries loaded here can be told apart by type.
        /// </summary>
        public CustomPresentationResourceDictionary()
        {
        }

        #endregion Constructors
    }
}
