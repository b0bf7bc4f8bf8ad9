namespace ConfigurationTool
{
    /// <summary>
    /// The 16-bit register addresses of the device's IP configuration.
    /// </summary>
    public static class IpConfigAddress
    {
        public const int IpAddress = 0x0101;
        public const int Netmask = 0x0102;
        public const int Gateway = 0x0103;
        public const int Dhcp = 0x0104;
    }
}
