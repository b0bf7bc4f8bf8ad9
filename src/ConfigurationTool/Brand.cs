namespace ConfigurationTool
{
    /// <summary>
    /// The brand a device reports in its Brand register. The device sends one byte, which
    /// IpCommunication reads as two hex digits and parses as the raw value, so every value lies
    /// between 0 and 9.
    /// </summary>
    public enum Brand
    {
        PfeifferVacuum = 1,
        Nortadex = 2,
        Agilent = 3,
        Ebara = 4,
        OerlikonLeyboldVacuum = 5,
        AMAT = 6,
        PfeifferVacuum_Prototyp = 9
    }
}
