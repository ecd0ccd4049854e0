namespace Common.Version
{
    /// <summary>
    /// Build of the client; it travels as the login version. The high nibble groups the builds:
    /// 0x0xxx full clients, 0x1xxx small-machine clients, 0x2xxx customer builds, 0xFxxx tools.
    /// </summary>
    public enum ClientVersion : ushort
    {
        /// <summary>Tool build that logs in without the device list.</summary>
        E_CLIENT_VERSION_OOO = 0x0000,
        /// <summary>Reduced client: no temperature map, IP or device info requests.</summary>
        Com1 = 0x0101,
        /// <summary>The standard client.</summary>
        BTS80 = 0x0800,
        /// <summary>Customer build that does not use the PLC status.</summary>
        Test2112 = 0x2112,
    }
}
