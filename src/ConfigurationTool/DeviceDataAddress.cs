namespace ConfigurationTool
{
    /// <summary>
    /// The 16-bit register addresses of the device data.
    /// </summary>
    public static class DeviceDataAddress
    {
        public const int HwVersion = 0x0001;
        public const int FwVersion = 0x0002;
        public const int MacAddress = 0x0003;
        public const int Brand = 0x0004;
        public const int Channels = 0x0005;
        public const int SerialNr = 0x0006;
    }
}
