/*
 * A logical device's name and its device interface view model.
 */
namespace SafePLC.Core.Interfaces
{
    public interface ILogicalDeviceVM
    {
        string Name { get; }
        IDeviceInterfaceVM DeviceInterface { get; }
    }
}
