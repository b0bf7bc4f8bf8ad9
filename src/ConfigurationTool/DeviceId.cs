namespace ConfigurationTool
{
    /// <summary>
    /// The device model, combined from the connector type and the channel count. An Amphenol
    /// channel count is taken as the value itself, and a DSub count lies 6 above it.
    /// </summary>
    public enum DeviceId
    {
        Unknown = 0,
        Amphenol1 = 1,
        Amphenol2 = 2,
        Amphenol6 = 6,
        DSub1 = 7,
        DSub2 = 8,
        DSub3 = 9,
        DSub6 = 12,
        TPG500 = 20,
        VGC094 = 21
    }
}
