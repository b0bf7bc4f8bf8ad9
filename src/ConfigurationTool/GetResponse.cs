using System;
using System.Globalization;
using System.Net;
using System.Text;

namespace ConfigurationTool
{
    /// <summary>
    /// The reply to a GET command: command, length and address, the register's data, then the
    /// checksum.
    /// </summary>
    public class GetResponse : DeviceResponse
    {
        #region Properties

        /// <summary>
        /// The register's data as text, in the form the Deserialize method called gives it.
        /// </summary>
        public string Data { get; private set; }

        #endregion

        #region Deserialize Methods

        /// <summary>
        /// The data is ASCII text.
        /// </summary>
        public void DeserializeAscii(byte[] response)
        {
            Data = Encoding.ASCII.GetString(GetData(response));
        }

        /// <summary>
        /// Each data byte as two upper-case hex digits, joined by '-'.
        /// </summary>
        public void DeserializeNumeric(byte[] response)
        {
            Data = BitConverter.ToString(GetData(response));
        }

        /// <summary>
        /// The four data bytes as a dotted IPv4 address.
        /// </summary>
        public void DeserializeIp(byte[] response)
        {
            Data = new IPAddress(GetData(response)).ToString();
        }

        /// <summary>
        /// The first data byte as "0" or "1".
        /// </summary>
        public void DeserializeDhcpBool(byte[] response)
        {
            Data = GetData(response)[0].ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Checks the reply and returns the bytes between the two-byte address and the checksum.
        /// </summary>
        private byte[] GetData(byte[] response)
        {
            DeserializeCmdLengthAddress(response);
            VerifyChecksum(response);

            byte[] data = new byte[response.Length - 6];
            Array.Copy(response, 5, data, 0, data.Length);
            return data;
        }

        #endregion
    }
}
