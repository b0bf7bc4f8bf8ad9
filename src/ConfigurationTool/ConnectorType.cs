namespace ConfigurationTool
{
    /// <summary>
    /// The connector type derived from the device's hardware type.
    /// </summary>
    public enum ConnectorType
    {
        Unknown,
        Amphenol,
        DSub,
        ConnectorTPG500,
        ConnectorVGC094
    }
}
