/*
 * Adds command buttons to the default page category of a ribbon view, creating the named page and
 * group on first use. Callers can later swap a button's icons and caption by key, or remove a
 * whole group. Registration finds or creates the page by the target place's page key, then the
 * group inside it by group key, then appends a keyed button. Later lookups search every page and
 * group of that same category. The key sits on a private button subclass, so only buttons added
 * here can be found again.
 */
namespace SafePmt.Application.Views.Ribbon
{
    using DevExpress.Xpf.Bars;
    using DevExpress.Xpf.Ribbon;
    using SafePlc.Common.Localization.Extensions;
    using SafePmt.Application.Core.ShellInterfaces;
    using System.Linq;

    internal class RibbonService : IRibbonService
    {
        private readonly RibbonView _ribbonView;

        public RibbonService(RibbonView ribbonView)
        {
            _ribbonView = ribbonView;
        }

        public void RegisterApplicationMenuCommand(Core.ShellInterfaces.IRibbonCommand command)
        {
            throw new System.NotImplementedException("Application menu support is not implemented");
        }

        public void RegisterRibbonCommand(IRibbonCommand command)
        {
            // Pages and groups are matched by Name, so commands sharing a page key and group key
            // land in the same group, in registration order.
            var entry = EnsurePage(_ribbonView.DefaultPageCategory, command.TargetPlace);
            var group = EnsureGroup(entry, command.TargetPlace);

            var barButtonItem = new BarButtonItemKeyable
            {
                Content = command.Title.L(),
                Glyph = command.Glyph,
                LargeGlyph = command.LargeGlyph,
                Command = command.Command,
                // The flags share their values with RibbonItemStyles; Subtle, which that lacks, is
                // shown small with its text.
                RibbonStyle = command.CommandStyle == RibbonCommandStyle.Subtle ? RibbonItemStyles.SmallWithText : (RibbonItemStyles)command.CommandStyle,
                Key = command.Key 
            };
            group.Items.Add(barButtonItem);
        }

        public void ChangeCommandIconsAndName(string ribbonCommandKey, System.Windows.Media.ImageSource glyph,
            System.Windows.Media.ImageSource largeGlyph, string newName = null)
        {
            var targetButton = FindTargetButtonByCommandKey(_ribbonView.DefaultPageCategory, ribbonCommandKey);
            // An unknown key is ignored silently, leaving the ribbon unchanged.
            if (targetButton == null)
            {
                return;
            }

            targetButton.Glyph = glyph;
            targetButton.LargeGlyph = largeGlyph;

            // A null or empty name keeps the current caption; a new name is shown as given,
            // without the localization applied to titles at registration.
            if (!string.IsNullOrEmpty(newName))
            {
                targetButton.Content = newName;
            }
        }

        private static BarButtonItemKeyable FindTargetButtonByCommandKey(RibbonPageCategoryBase category, 
            string ribbonCommandKey)
        {
            var pages = category.Pages;
            // The null-conditional chain makes a category without a page collection yield null
            // instead of throwing.
            var groups = pages?.SelectMany(f => f.Groups);
            var buttons = groups?.SelectMany(d => d.Items);

            if (buttons == null)
            {
                return null;
            }

            // Buttons with an empty or null key are filtered out, so asking for "" returns null;
            // two buttons sharing a non-empty key make SingleOrDefault throw.
            var targetButton =
                buttons.OfType<BarButtonItemKeyable>()
                    .Where(d => !string.IsNullOrEmpty(d.Key))
                    .SingleOrDefault(s => s.Key == ribbonCommandKey);
            return targetButton;
        }

        private static RibbonPage EnsurePage(RibbonPageCategoryBase category, IRibbonCommandTargetPlace metadata)
        {
            var pages = category.Pages;
            var entry = pages.FirstOrDefault(x => x.Name == metadata.PageKey);

            if (entry != null)
            {
                return entry;
            }

            entry = new RibbonPage
            {
                Name = metadata.PageKey
            };
            // The caption is set after construction because the localization call takes the page
            // itself and its caption property.
            entry.Caption = metadata.PageTitle.L(entry, RibbonPage.CaptionProperty);
            pages.Add(entry);
            return entry;
        }

        private static RibbonPageGroup EnsureGroup(RibbonPage page, IRibbonCommandTargetPlace metadata)
        {
            var groups = page.Groups;
            var group = groups.FirstOrDefault(x => x.Name == metadata.GroupKey);
            if (group != null)
            {
                return group;
            }

            group = new RibbonPageGroup
            {
                Name = metadata.GroupKey
            };
            group.Caption = metadata.GroupTitle.L(group, RibbonPageGroup.CaptionProperty);
            groups.Add(group);
            return group;
        }

        public bool UnregisterRibbonCommandGroup(string pageName, string groupName)
        {
            // Returns false when the page or group is absent; the page stays even if this empties
            // it, and duplicate page or group names make SingleOrDefault throw.
            var page = _ribbonView.DefaultPageCategory.Pages.SingleOrDefault(x => x.Name == pageName);
            if (page == null)
            {
                return false;
            }

            var group = page.Groups.SingleOrDefault(f => f.Name == groupName);
            if (group == null)
            {
                return false;
            }

            return page.Groups.Remove(group);
        }

        /// <summary>
        /// Adds the lookup key used by the icon and caption update.
        /// </summary>
        private class BarButtonItemKeyable : BarButtonItem
        {
            public string Key { get; set; }
        }
    }
}
