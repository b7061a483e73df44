/*
 * Searches WPF element trees. It goes up the visual tree for the first ancestor that matches a
 * type or predicate, down the visual tree for the first descendant of a type (optionally with a
 * given Name), and through the logical tree to collect every descendant of a type.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace SafePLC.Common.Gui.Helpers
{
    public class VisualTreeTraversalHelper
    {
        public static T FindAncestor<T>(DependencyObject dependencyObject) where T : class
        {
            var isInstanceOf = SpecialCasePredicate.IsAssignable<DependencyObject, T>();
            // The double cast lets a null result, or an object that passed the type test, convert
            // to T, which is constrained only to class.
            return (T) (object) FindAncestor(dependencyObject, isInstanceOf);
        }

        public static DependencyObject FindAncestor(DependencyObject dependencyObject,
            Predicate<DependencyObject> predicate)
        {
            // VisualTreeHelper.GetParent works only on visual or 3-D visual objects, so other
            // objects such as content elements give null.
            if (!(dependencyObject is Visual) && !(dependencyObject is Visual3D))
            {
                return null;
            }

            var parent = dependencyObject;
            // Testing starts at the parent, so the object passed in is never returned; null comes
            // back when the root is reached without a match.
            do
            {
                parent = VisualTreeHelper.GetParent(parent);
            } while ((parent != null) && !predicate(parent));

            return parent;
        }

        /// <summary>
        /// Depth-first search in child order, where a non-T child's subtree is searched before its
        /// later siblings. Example: for a Grid holding a Border that wraps TextBox A, followed by
        /// TextBox B, FindDescendant&lt;TextBox&gt; returns A. With childName "B", A fails the name
        /// test and only its inside is searched, so B is returned.
        /// </summary>
        public static T FindDescendant<T>(DependencyObject dependencyObject, string childName = null)
            where T : DependencyObject
        {
            if (dependencyObject == null)
            {
                return default;
            }

            var descendant = default(T);

            var numChildren = VisualTreeHelper.GetChildrenCount(dependencyObject);
            for (var i = 0; i < numChildren; i++)
            {
                var child = VisualTreeHelper.GetChild(dependencyObject, i);

                var childT = child as T;
                if (childT == null)
                {
                    descendant = FindDescendant<T>(child, childName);
                    if (descendant == null)
                    {
                        continue;
                    }

                    break;
                }

                if (!string.IsNullOrEmpty(childName))
                {
                    var childElement = childT as FrameworkElement;
                    if ((childElement != null) && (childElement.Name == childName))
                    {
                        descendant = childT;
                        break;
                    }

                    descendant = FindDescendant<T>(childT, childName);
                    if (descendant == null)
                    {
                        continue;
                    }

                    break;
                }

                descendant = childT;
                break;
            }

            return descendant;
        }

        /// <summary>
        /// Collects logical descendants of type T in pre-order, including T items nested inside
        /// other T items; children that are not DependencyObjects, such as plain string content,
        /// are skipped.
        /// </summary>
        public static List<T> GetLogicalChildCollection<T>(object parent) where T : DependencyObject
        {
            var logicalCollection = new List<T>();
            GetLogicalChildCollection(parent as DependencyObject, logicalCollection);
            return logicalCollection;
        }

        private static void GetLogicalChildCollection<T>(DependencyObject parent, List<T> logicalCollection)
            where T : DependencyObject
        {
            foreach (var child in LogicalTreeHelper.GetChildren(parent))
            {
                if (!(child is DependencyObject depChild))
                {
                    continue;
                }

                if (child is T item)
                {
                    logicalCollection.Add(item);
                }

                GetLogicalChildCollection(depChild, logicalCollection);
            }
        }
    }
}
