/*
 * Asks a browser item whether objects of a given Type can attach to it.
 */
using System;

namespace SafePLC.Core.Interfaces
{
    interface IDroppableBrowserItem
    {
        bool CanAttachTypeInBrowser(Type type);
    }
}
