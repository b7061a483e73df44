/*
 * Builds a context menu and keyboard shortcuts from a list of GuiCommandDescriptor values when the
 * behavior attaches. The menu and bindings go on the nearest focusable element at or above the
 * associated element, because KeyBindings respond only to key events routed through the focused
 * element or its ancestors. Each descriptor becomes one menu item, in the order the sequence
 * yields them, showing its title and gesture text. A descriptor that has a key or a modifier also
 * gets a KeyBinding to the same command.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;
using SafePLC.Common.Gui.Commands;

namespace SafePLC.Common.Gui.Behaviors
{
    public class ElementCommandsBehavior : Behavior<FrameworkElement>
    {
        public static readonly DependencyProperty CommandDescriptorsProperty = DependencyProperty.Register(
            nameof(CommandDescriptors),
            typeof(IEnumerable<GuiCommandDescriptor>),
            typeof(ElementCommandsBehavior),
            new PropertyMetadata(null)
        );

        public IEnumerable<GuiCommandDescriptor> CommandDescriptors
        {
            get => (IEnumerable<GuiCommandDescriptor>)GetValue(CommandDescriptorsProperty);
            set => SetValue(CommandDescriptorsProperty, value);
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            CreateCommands();
        }

        protected override void OnDetaching()
        {
            AssociatedObject.ContextMenu = null;
            base.OnDetaching();
        }

        void CreateCommands()
        {
            // Descriptors are read only here, at attach time; CommandDescriptors has no change
            // callback, so a value that arrives after attaching builds nothing.
            if (CommandDescriptors == null || !CommandDescriptors.Any())
            {
                return;
            }
            var lastFocusableParentOrSelf = GetFocusableParentOrSelf(AssociatedObject);
            if (lastFocusableParentOrSelf == null)
            {
                return;
            }

            // Any existing input bindings and context menu on that element are replaced, not
            // merged.
            lastFocusableParentOrSelf.InputBindings.Clear();
            lastFocusableParentOrSelf.ContextMenu = new ContextMenu();
            foreach (var commandDescriptor in CommandDescriptors)
            {
                var gesture = GetGesture(commandDescriptor.Key, commandDescriptor.Modifiers);
                // Invariant culture keeps the shown shortcut text the same in every locale; a
                // descriptor with no gesture shows an empty string.
                string gestureText = gesture?.GetDisplayStringForCulture(CultureInfo.InvariantCulture) ?? "";
                lastFocusableParentOrSelf.ContextMenu.Items.Add(new MenuItem
                {
                    Header = commandDescriptor.Title,
                    InputGestureText = gestureText,
                    Command = commandDescriptor.Command,
                });

                if (gesture != null)
                {
                    lastFocusableParentOrSelf.InputBindings.Add(new KeyBinding(commandDescriptor.Command, gesture));
                }
            }
        }

        static FrameworkElement GetFocusableParentOrSelf(FrameworkElement element)
        {
            do
            {
                if (element == null)
                {
                    return null;
                }
                if (element.Focusable)
                {
                    return element;
                }
                // Parent is the logical parent; TemplatedParent is the fallback for elements
                // created by a control template. When both are null, or the result is not a
                // FrameworkElement, the walk ends with null.
                element = (element.Parent ?? element.TemplatedParent) as FrameworkElement;
            } while (true);
        }

        static KeyGesture GetGesture(Key key, ModifierKeys modifiers)
        {
            if (key == Key.None && modifiers == ModifierKeys.None)
            {
                return null;
            }
            // KeyGesture throws for combinations it does not support, such as a letter key with no
            // modifier.
            return new KeyGesture(key, modifiers);
        } 
    }
}
