/*
 * The logical devices held by a logical tree, as an array.
 */
namespace SafePLC.Core.Interfaces
{
    public interface ILogicalTree
    {
        ILogicalDeviceVM[] LogicalDevices { get; }
    }
}
