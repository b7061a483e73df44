/*
 * Plain data holder pairing a group identifier with its display name.
 */
namespace SafePLC.MVVM.Model
{
    class DeviceGroup
    {
        public string Id { get; set; }
        public string DisplayName { get; set; }
    }
}
