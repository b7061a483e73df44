/*
 * Plain data holder for a group's identifier, display name and DongleNotRequired flag.
 */
namespace SafePLC.MVVM.Model
{
    class DeviceGroup
    {
        public string Id { get; set; }
        public string DisplayName { get; set; }
        public bool DongleNotRequired { get; set; }
    }
}
