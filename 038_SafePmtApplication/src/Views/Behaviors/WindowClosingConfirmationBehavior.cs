/*
 * Asks the user to confirm when a window is closing, but only while the bound
 * ConfirmationCondition is true. The dialog shows Caption and MessageboxText. The answer is
 * reported to SaveProjectCallback and decides whether the close goes ahead. The condition, the
 * texts and the callback are dependency properties, so they can be bound in XAML.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Interactivity;
using SafePLC.Common.Gui.Interactions;

namespace SafePmt.Application.Views.Behaviors;

class WindowClosingConfirmationBehavior : Behavior<Window>
{
    public static readonly DependencyProperty ConfirmationConditionProperty =
        System.Windows.DependencyProperty.Register("ConfirmationCondition",
            typeof(bool),
            typeof(WindowClosingConfirmationBehavior),
            new PropertyMetadata(false));

    public static readonly DependencyProperty MessageboxTextProperty =
        System.Windows.DependencyProperty.Register("MessageboxText",
            typeof(string),
            typeof(WindowClosingConfirmationBehavior),
            new PropertyMetadata(null));

    public static readonly DependencyProperty CaptionProperty =
        System.Windows.DependencyProperty.Register("Caption",
            typeof(string),
            typeof(WindowClosingConfirmationBehavior),
            new PropertyMetadata(null));

    public static readonly DependencyProperty SaveProjectCallbackProperty =
        System.Windows.DependencyProperty.Register("SaveProjectCallback",
            typeof(Action<bool>),
            typeof(WindowClosingConfirmationBehavior),
            new PropertyMetadata(null));

    public bool ConfirmationCondition
    {
        get => (bool)GetValue(ConfirmationConditionProperty);
        set => SetValue(ConfirmationConditionProperty, value);
    }

    public string MessageboxText
    {
        get => (string)GetValue(MessageboxTextProperty);
        set => SetValue(MessageboxTextProperty, value);
    }

    public string Caption
    {
        get => (string)GetValue(CaptionProperty);
        set => SetValue(CaptionProperty, value);
    }

    public Action<bool> SaveProjectCallback
    {
        get => (Action<bool>)GetValue(SaveProjectCallbackProperty);
        set => SetValue(SaveProjectCallbackProperty, value);
    }

    protected override void OnAttached()
    {
        AssociatedObject.Closing += AssociatedObjectClosing;
        base.OnAttached();
    }

    private void AssociatedObjectClosing(object sender, CancelEventArgs e)
    {
        // When false, which is the default, the window closes with no dialog and no callback.
        if (!ConfirmationCondition)
        {
            return;
        }

        // A new handler and dialog provider are created for each closing attempt.
        var interactionHandler = new InteractionHandler(new DialogProvider());
        ResultOptions result = interactionHandler.ShowWarningConfirmationMessage(Caption, MessageboxText);
        // The callback is called for every answer, with true only for Yes, so it also runs, with
        // false, when the user cancels.
        SaveProjectCallback?.Invoke(result == ResultOptions.Yes);
        // Only Cancel keeps the window open; Yes and No both let the close continue.
        e.Cancel = result == ResultOptions.Cancel;
    }
}
