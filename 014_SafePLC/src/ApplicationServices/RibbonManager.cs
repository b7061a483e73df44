/*
 * Turns registered command descriptors into buttons in the ribbon's application menu. Registration
 * only stores descriptors, so buttons appear only once CreateRegisteredCommands runs on the
 * window, and each further call adds another set of buttons.
 */
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Ribbon;
using SafePLC.Common.Gui.Commands;
using SafePLC.Common.Gui.Interactions.Ribbon;
using SafePLC.Core;
using System;
using System.Collections.Generic;
using SafePlc.Common.Localization.Extensions;
using System.Windows;

namespace SafePLC.ApplicationServices
{
    public class RibbonManager : IRibbonManager
    {
        private readonly IList<GuiCommandDescriptor> _commandDescriptors;

        public RibbonManager()
        {
            _commandDescriptors = new List<GuiCommandDescriptor>();
        }

        public void RegisterGuiCommandInApplicationMenu(GuiCommandDescriptor descriptor)
        {
            _commandDescriptors.Add(descriptor);
        }

        public void CreateRegisteredCommands(Window window)
        {
            // The window must be a DXRibbonWindow whose ribbon menu is an ApplicationMenu, or
            // these casts throw InvalidCastException.
            var ribbonWindow = (DXRibbonWindow)window;
            var applicationMenu = (ApplicationMenu)ribbonWindow.ActualRibbon.ApplicationMenu;
            foreach (var command in _commandDescriptors)
            {
                var button = new BarButtonItem();
                button.Command = command.Command;
                button.Glyph = Branding.GetIcon(command.IconKey);
                button.LargeGlyph = Branding.GetIcon(command.LargeIconKey);
                button.Content = command.Title.L(button, BarItem.ContentProperty);
                
                // An Index at or past the end appends. For example, with 2 items, Index 5 appends
                // at position 2, while Index 1 inserts before the second item.
                if (applicationMenu.Items.Count <= command.Index)
                {
                    applicationMenu.Items.Add(button);
                } else {
                    applicationMenu.Items.Insert(command.Index, button);
                }
            }
        }
    }
}
