namespace IPAddressAdministrator
{
    /// <summary>
    /// DHCP message types, the value of option 53 (RFC 2131).
    /// </summary>
    public enum DHCPType
    {
        Empty = 0,
        DHCPDISCOVER = 1,
        DHCPOFFER = 2,
        DHCPREQUEST = 3,
        DHCPDECLINE = 4,
        DHCPACK = 5,
        DHCPNAK = 6,
        DHCPRELEASE = 7,
        DHCPINFORM = 8
    }

    /// <summary>
    /// The DHCP option codes the stack reads and writes (RFC 2132).
    /// </summary>
    public enum DHCPOptionEnum
    {
        SubnetMask = 1,
        Router = 3,
        DomainNameServer = 6,
        LogServer = 7,
        DomainName = 15,
        NetBIOSoverTCPIPNameServer = 44,
        IPAddressLeaseTime = 51,
        DHCPMessageTYPE = 53,
        ServerIdentifier = 54,
        ParameterRequestList = 55,
        RenewalTimeValue_T1 = 58,
        RebindingTimeValue_T2 = 59
    }
}
