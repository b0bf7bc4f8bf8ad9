/*
 * Parses the fixed header of a device reply and checks its checksum; subclasses call the protected
 * methods. DeserializeCmdLengthAddress reads the command byte, a two-byte length and a two-byte
 * address. VerifyChecksum compares the last byte with the sum of all earlier bytes.
 */
using System;
using System.Globalization;
using ConfigurationTool.ComCommunication;

namespace ConfigurationTool
{
    public class DeviceResponse
    {
        #region Properties

        public byte Cmd { get; private set; }
        public UInt16 Length { get; private set; }
        public byte[] Address { get; private set; }
        public byte Checksum { get; private set; }  

        #endregion

        #region Verification Methods

        protected void DeserializeCmdLengthAddress(byte[] response)
        {
            Cmd = response[0]; // CMD
            // The NAK value 0xFF is checked before the length and address are read, so such a
            // reply throws even if it is shorter than five bytes.
            CheckCmdOnNak();

            // Cmd lenght
            byte[] cmdLength = new byte[2];
            cmdLength[0] = response[1];
            cmdLength[1] = response[2];
            Length = BitConverter.ToUInt16(cmdLength, 0);

            // Cmd Address
            Address = new byte[2];
            Array.Copy(response, 3, Address, 0, 2);
        }
        protected void VerifyChecksum(byte[] response)
        {
            Checksum = response[response.Length - 1]; //Checksum

            byte checksum = 0;
            for (int i = 0; i < response.Length - 1; i++)
            {
                // Byte addition wraps modulo 256, so 0xF0 + 0x20 gives 0x10.
                checksum += response[i];
            }
            if (Checksum != checksum)
                throw new CommunicationException(string.Format(CultureInfo.InvariantCulture, "The checksum of the response: {0} is invalid !", Checksum));
        }

        private void CheckCmdOnNak()
        {
            if (Cmd == 0xFF)
            {
                throw new CommunicationException("The Cmd has not been successful ! The answer is NAK !");
            }
        }  
        #endregion
    }
}
