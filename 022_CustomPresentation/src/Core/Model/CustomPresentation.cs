/*
 * Immutable pair set once in the constructor: for the loading service, the xaml file name without
 * extension and the name of the subdirectory that contained it.
 */
namespace CustomPresentation.Core.Model
{
    /// <summary>
    /// Keeps parameters of custom presentation.
    /// </summary>
    public class CustomPresentation
    {
        #region Properties

        public string Name { get; }

        public string AssociatedObjectName { get; }

        #endregion Properties

        #region Constructors

        public CustomPresentation(string name, string associatedObjectName)
        {
            Name = name;
            AssociatedObjectName = associatedObjectName;
        }

        #endregion Constructors
    }
}
