/*
 * Abstract tree node for the browser: subclasses supply the id, name, icon keys and children, and
 * the base class resolves and caches the icon.
 */
using System.Collections.Generic;
using System.Windows.Media;
using SafePmt.Application.Core.ShellInterfaces;
using SafePmt.Application.Views.Actions;

namespace SafePmt.Application.Views.Browser;

public abstract class BrowserViewModelNode
{
    private ImageSource _icon;

    protected BrowserViewModelNode(IIconProvider iconProvider)
    {
        IconProvider = iconProvider;
    }

    public virtual IEnumerable<BrowserNodeAction> ContextMenuActions => null;

    /// <summary>
    /// Computed on first read and cached; a null result is tried again on the next read.
    /// </summary>
    public ImageSource Icon => _icon ?? (_icon = GetIcon());

    public abstract string Id { get; }

    public abstract string IconKey { get; }

    public abstract string DefaultIconKey { get; }

    public abstract string DisplayName { get; }

    public bool IsExpanded { get; set; } = true;

    public abstract IEnumerable<BrowserViewModelNode> Children { get; }

    protected IIconProvider IconProvider { get; }

    private ImageSource GetIcon()
    {
        // Looks the key up in the library icons first and falls back to the default key.
        return IconProvider.GetIcon(IconKey, IconSource.Library) ?? IconProvider.GetIcon(DefaultIconKey);
    }
}
