using System.Windows;

namespace SafePLC.Core
{
    /// <summary>
    /// Holder of an optional point that can be shared by reference.
    /// </summary>
    class PointReference
    {
        /// <summary>
        /// A null value means no point is set; all holders of the same instance see any change.
        /// </summary>
        public Point? Point;
    }
}
