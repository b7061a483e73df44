using System;
using System.Windows.Input;
using System.Windows.Media;

namespace SafePmt.Application.Core.ShellInterfaces
{
    public interface IRibbonCommand
    {
        string Key { get; }
        string Title { get; }
        ImageSource Glyph { get; }
        ImageSource LargeGlyph { get; }
        ICommand Command { get; }
        IRibbonCommandTargetPlace TargetPlace { get; }
        RibbonCommandStyle CommandStyle { get; }
    }

    /// <summary>
    /// Flags, so styles combine; All is 7 (1|2|4) and Default is 0, meaning no style bit is set.
    /// Subtle marks a minor command and is not among All; the shell shows it small with its text.
    /// </summary>
    [Flags]
    public enum RibbonCommandStyle
    {
        Default          = 0,
        Large            = 1 << 0,
        SmallWithText    = 1 << 1,
        SmallWithoutText = 1 << 2,
        All              = Large | SmallWithText | SmallWithoutText,
        Subtle           = 1 << 3,
    }
    
    public interface IRibbonCommandTargetPlace
    {
        string PageKey { get; }
        string PageTitle { get; }
        string GroupKey { get; }
        string GroupTitle { get; }
    }
    
    /// <summary>
    /// Area of the ribbon where a command is placed.
    /// </summary>
    public enum RibbonCommandTargetSection
    {
        MainArea,
        ApplicationMenu,
    }
    
    public interface IRibbonService
    {
        /// <summary>
        /// Adds the command to the application menu rather than a ribbon page.
        /// </summary>
        void RegisterApplicationMenuCommand(IRibbonCommand command);
        /// <summary>
        /// Places the command on the page and group named by its TargetPlace.
        /// </summary>
        void RegisterRibbonCommand(IRibbonCommand command);
        /// <summary>
        /// Returns whether a group was removed.
        /// </summary>
        bool UnregisterRibbonCommandGroup(string pageName, string groupName);
        /// <summary>
        /// Swaps the icons of the command with this key; a null newName leaves the title as it is.
        /// </summary>
        void ChangeCommandIconsAndName(string ribbonCommandKey, ImageSource glyph, ImageSource largeGlyph, string newName = null);
    }
}
