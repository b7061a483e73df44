using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using SafePLC.Core.Interfaces;

namespace SafePLC.Core.Utilities
{
    /// <summary>
    /// Helpers over the WPF visual tree (walking up to a parent of a type or name, collecting the
    /// children of a type, hit tests) and the list and tree controls of the simple dialogs.
    /// </summary>
    internal static class VisualUtils
    {
        #region Visual tree

        /// <summary>
        /// The nearest element up the visual tree that is a T; the element itself counts when
        /// includeSelf is set. Null when there is none.
        /// </summary>
        public static T FindParentByType<T>(this DependencyObject element, bool includeSelf = false) where T : DependencyObject
        {
            DependencyObject current = includeSelf ? element : GetParent(element);
            while (current != null && !(current is T))
                current = GetParent(current);
            return current as T;
        }

        /// <summary>
        /// The nearest element up the visual tree that is a T or derives from it; the element
        /// itself counts when includeSelf is set.
        /// </summary>
        public static T FindParentKindOfType<T>(this DependencyObject element, bool includeSelf = false) where T : DependencyObject
        {
            return element.FindParentByType<T>(includeSelf);
        }

        /// <summary>
        /// The nearest element up the visual tree whose type is T or derives from T (BaseItemV
        /// finds any item view); the element itself is not looked at.
        /// </summary>
        public static T FindParentByBaseType<T>(this DependencyObject element) where T : DependencyObject
        {
            return element.FindParentByType<T>(false);
        }

        /// <summary>
        /// The first element of type T below the element, breadth first, so the nearest one wins
        /// (the ContentPresenter of a control's template); null when there is none.
        /// </summary>
        public static T GetFirstVisualChild<T>(this DependencyObject element) where T : DependencyObject
        {
            if (element == null)
                return null;

            Queue<DependencyObject> pending = new Queue<DependencyObject>();
            pending.Enqueue(element);
            while (pending.Count > 0)
            {
                DependencyObject current = pending.Dequeue();
                for (int i = 0; i < VisualTreeHelper.GetChildrenCount(current); i++)
                {
                    DependencyObject child = VisualTreeHelper.GetChild(current, i);
                    if (child is T)
                        return (T)child;
                    pending.Enqueue(child);
                }
            }
            return null;
        }

        /// <summary>
        /// The nearest element up the visual tree whose Name is the given one; the element itself
        /// counts when includeSelf is set. Null when there is none.
        /// </summary>
        public static DependencyObject FindParentByName(this DependencyObject element, string name, bool includeSelf = false)
        {
            DependencyObject current = includeSelf ? element : GetParent(element);
            while (current != null && !(current is FrameworkElement && ((FrameworkElement)current).Name == name))
                current = GetParent(current);
            return current;
        }

        /// <summary>
        /// All elements of type T below the element in the visual tree, depth first; the element
        /// itself comes first when includeSelf is set and it is a T.
        /// </summary>
        public static List<T> FindVisualChildren<T>(this DependencyObject element, bool includeSelf = false) where T : DependencyObject
        {
            List<T> found = new List<T>();
            CollectVisualChildren(element, includeSelf, found);
            return found;
        }

        private static void CollectVisualChildren<T>(DependencyObject element, bool includeSelf, List<T> found) where T : DependencyObject
        {
            if (element == null)
                return;

            if (includeSelf && element is T)
                found.Add((T)element);

            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(element); i++)
                CollectVisualChildren(VisualTreeHelper.GetChild(element, i), true, found);
        }

        /// <summary>
        /// The element itself or the nearest element above it that is a T.
        /// </summary>
        public static T FindAncestor<T>(DependencyObject element) where T : DependencyObject
        {
            return element.FindParentByType<T>(true);
        }

        /// <summary>
        /// The element itself or the nearest element above it that is a T named name.
        /// </summary>
        public static T FindAncestor<T>(DependencyObject element, string name) where T : FrameworkElement
        {
            DependencyObject current = element;
            while (current != null && !(current is T && ((T)current).Name == name))
                current = GetParent(current);
            return current as T;
        }

        /// <summary>
        /// Whether a position relative to the element lies inside its rendered size.
        /// </summary>
        public static bool IsPositionOverElement(Point relativePosition, FrameworkElement element)
        {
            return relativePosition.X >= 0d && relativePosition.Y >= 0d
                && relativePosition.X <= element.ActualWidth && relativePosition.Y <= element.ActualHeight;
        }

        /// <summary>
        /// Visual parent, or the logical parent for elements outside a visual tree (such as the
        /// content of a flow document).
        /// </summary>
        private static DependencyObject GetParent(DependencyObject element)
        {
            if (element is Visual || element is System.Windows.Media.Media3D.Visual3D)
            {
                DependencyObject parent = VisualTreeHelper.GetParent(element);
                if (parent != null)
                    return parent;
            }
            return LogicalTreeHelper.GetParent(element);
        }

        #endregion

        #region Dialog controls

        /// <summary>
        /// A list of names with icons, shown with the item template of that name from the
        /// application resources (or as "icon name" when there is none).
        /// </summary>
        public static ListBox CreateListBox(IEnumerable<System.Tuple<string, ImageSource>> nameIconList, int? preselectedIndex, string itemTemplateName)
        {
            ListBox listBox = new ListBox
            {
                ItemsSource = nameIconList.ToList(),
                ItemTemplate = FindTemplate(itemTemplateName) ?? CreateNameIconTemplate(new DataTemplate(), "Item2", "Item1"),
                Margin = new Thickness(10d, 0d, 10d, 0d)
            };
            if (preselectedIndex.HasValue)
                listBox.SelectedIndex = preselectedIndex.Value;
            return listBox;
        }

        /// <summary>
        /// A tree of the items and their Children, with the item selected through IsSelected and
        /// the preselected item selected; all nodes are expanded when expandAll is set.
        /// </summary>
        public static TreeView CreateTreeView(IEnumerable<ISimpleDialogTreeItem> rootItems, ISimpleDialogTreeItem preselectedItem, string itemTemplateName, bool expandAll)
        {
            if (preselectedItem != null)
                preselectedItem.IsSelected = true;

            Style itemStyle = new Style(typeof(TreeViewItem));
            itemStyle.Setters.Add(new Setter(TreeViewItem.IsExpandedProperty, expandAll));
            itemStyle.Setters.Add(new Setter(TreeViewItem.IsSelectedProperty, new Binding("IsSelected") { Mode = BindingMode.TwoWay }));
            itemStyle.Setters.Add(new Setter(FrameworkElement.ToolTipProperty, new Binding("Tooltip")));

            DataTemplate template = FindTemplate(itemTemplateName)
                ?? CreateNameIconTemplate(new HierarchicalDataTemplate { ItemsSource = new Binding("Children") }, "Icon", "Name");

            return new TreeView
            {
                ItemsSource = rootItems.ToList(),
                ItemTemplate = template,
                ItemContainerStyle = itemStyle
            };
        }

        private static DataTemplate FindTemplate(string name)
        {
            if (string.IsNullOrEmpty(name) || Application.Current == null)
                return null;
            return Application.Current.TryFindResource(name) as DataTemplate;
        }

        private static DataTemplate CreateNameIconTemplate(DataTemplate template, string iconPath, string namePath)
        {
            FrameworkElementFactory panel = new FrameworkElementFactory(typeof(StackPanel));
            panel.SetValue(StackPanel.OrientationProperty, System.Windows.Controls.Orientation.Horizontal);

            FrameworkElementFactory icon = new FrameworkElementFactory(typeof(Image));
            icon.SetBinding(Image.SourceProperty, new Binding(iconPath));
            icon.SetValue(FrameworkElement.WidthProperty, 16d);
            icon.SetValue(FrameworkElement.HeightProperty, 16d);
            panel.AppendChild(icon);

            FrameworkElementFactory text = new FrameworkElementFactory(typeof(TextBlock));
            text.SetBinding(TextBlock.TextProperty, new Binding(namePath));
            text.SetValue(FrameworkElement.MarginProperty, new Thickness(3d, 0d, 0d, 0d));
            panel.AppendChild(text);

            template.VisualTree = panel;
            return template;
        }

        #endregion
    }
}
