namespace ConfigurationTool
{
    /// <summary>
    /// The reply to a SET command: command, length and address, then the checksum.
    /// </summary>
    public class SetResponse : DeviceResponse
    {
        #region Deserialize Methods

        /// <summary>
        /// Throws CommunicationException for a NAK or a wrong checksum.
        /// </summary>
        public void Deserialize(byte[] response)
        {
            DeserializeCmdLengthAddress(response);
            VerifyChecksum(response);
        }

        #endregion
    }
}
