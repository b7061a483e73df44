// Stand-in for the hardlock (USB dongle) access of the device interface. No dongle is ever
// found: there is no vendor and no developer key, so everything the dongle unlocks stays locked.
public static class CHardlock
{
    /// <summary>Vendor code of the dongle; 0 = no dongle.</summary>
    public static int GetVendor()
    {
        return 0;
    }

    /// <summary>Whether the dongle is a developer key; no dongle, so never.</summary>
    public static bool IsDevelooper()
    {
        return false;
    }
}
