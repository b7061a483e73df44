/*
 * Walks upward from a framework element to the nearest ancestor of type T. At each step it follows
 * the logical Parent, or the TemplatedParent when Parent is not a FrameworkElement, and it returns
 * null once neither link leads anywhere.
 */
using System.Windows;

namespace SafePLC.Common.Gui.Helpers
{
    public static class FrameworkElementExtensions
    {
        public static T FindTemplatedParent<T>(this FrameworkElement element) where T : FrameworkElement
        {
            // The search starts at the parent, so the element itself is never returned.
            var parent = element.Parent as FrameworkElement ?? element.TemplatedParent as FrameworkElement;
            while (true)
            {
                var t = parent as T;
                if ((parent != null) && (t != null))
                {
                    return t;
                }

                if (parent == null)
                {
                    return null;
                }

                parent = parent.Parent as FrameworkElement ?? parent.TemplatedParent as FrameworkElement;
            }
        }
    }
}
