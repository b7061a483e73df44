/*
 * Selection modes passed to UpdatePropertiesOnBrowserSelection, deciding which objects' properties
 * the tree view shows.
 */
namespace SafePLC.Core
{
    public enum TreeViewBrowserSelectionStrategy
    {
        ThisObjects,
        ThisObjectsChildren,
        MasterDeviceAllChildrenProperties
    }
}
