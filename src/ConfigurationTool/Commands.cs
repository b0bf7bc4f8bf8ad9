/*
 * Builds the byte telegrams sent to devices, creating a new array on every call. The Get
 * properties pass the Get command byte, a two-byte address taken from DeviceDataAddress or
 * IpConfigAddress, and a fixed length to Command; its Serialize appends the checksum. The Set
 * methods do the same with the Set byte, followed by four bytes parsed from a dotted address
 * string. In every case the length passed in equals the full serialized size, counting the command
 * byte and the checksum. The discovery telegram is written out by hand in the same layout.
 */
using System;

namespace ConfigurationTool
{
    /// <summary>
    /// This static class contains the available commands.
    /// </summary>
    /// <remarks>
    /// The 1 byte command definition:
    /// Bit0 == 0b => GET command
    /// Bit0 == 1b => SET command
    /// </remarks>
    public static class Commands
    {
        #region Fields

        /// <summary>
        /// The two values differ only in bit 0, which follows the remarks above: 0x02 has it clear
        /// for GET and 0x03 has it set for SET.
        /// </summary>
        private const byte Get = 0x02;
        private const byte Set = 0x03;

        #endregion

        #region Discovery Commands

        /// <summary>
        /// This command is used to find all available devices.
        /// </summary>
        public static byte[] GetDiscoveryCmd
        {
            // Same layout that Command.Serialize produces with no data: command 0x01, length
            // 0x0004 written high byte first, then checksum 0x05, which is 0x01 + 0x00 + 0x04.
            get { return new byte[] { 0x01, 0x00, 0x04, 0x05 }; }
        }

        #endregion

        #region DeviceInfo Commands

        /// <summary>
        /// Returns the HwVersion Cmd.
        /// </summary>
        public static byte[] GetHwVersionCmd
        {
            get
            {
                // Two bytes hold the register address and nothing else, because a GET sends no
                // payload.
                byte[] data_Address = new byte[2];
                // The address is written high byte first, so a value of 0x0123 gives { 0x01, 0x23
                // }. Convert.ToInt16 throws OverflowException for an enum value above 32767.
                data_Address[0] = (byte)(Convert.ToInt16(DeviceDataAddress.HwVersion) >> 8);
                data_Address[1] = (byte)(Convert.ToInt16(DeviceDataAddress.HwVersion));
                // 6 is 1 command byte, 2 length bytes, 2 address bytes and 1 checksum byte, which
                // is exactly the array size Serialize returns.
                UInt16 length = 0x06;

                // Serialize sums the command, both length bytes and the address into a wrapping
                // byte checksum, then places it as the last byte.
                Command cmd = new Command(Get, length, data_Address);
                return cmd.Serialize();
            }
        }

        /// <summary>
        /// Returns the FwVersion Cmd.
        /// </summary>
        public static byte[] GetFwVersionCmd
        {
            get
            {
                // Same framing as GetHwVersionCmd; only the firmware address differs.
                byte[] data_Address = new byte[2];
                data_Address[0] = (byte)(Convert.ToInt16(DeviceDataAddress.FwVersion) >> 8);
                data_Address[1] = (byte)(Convert.ToInt16(DeviceDataAddress.FwVersion));
                UInt16 length = 0x06;

                Command cmd = new Command(Get, length, data_Address);
                return cmd.Serialize();
            }
        }

        /// <summary>
        /// Returns the MacAddress Cmd.
        /// </summary>
        public static byte[] GetMacAddressCmd
        {
            get
            {
                // Same framing again, here with the MAC address register.
                byte[] data_Address = new byte[2];
                data_Address[0] = (byte)(Convert.ToInt16(DeviceDataAddress.MacAddress) >> 8);
                data_Address[1] = (byte)(Convert.ToInt16(DeviceDataAddress.MacAddress));
                UInt16 length = 0x06;

                Command cmd = new Command(Get, length, data_Address);
                return cmd.Serialize();
            }
        }
        /// <summary>
        /// Returns the Brand Cmd.
        /// </summary>
        public static byte[] GetBrandCmd
        {
            get
            {
                byte[] data_Address = new byte[2];
                data_Address[0] = (byte)(Convert.ToInt16(DeviceDataAddress.Brand) >> 8);
                data_Address[1] = (byte)(Convert.ToInt16(DeviceDataAddress.Brand));
                UInt16 length = 0x06;

                Command cmd = new Command(Get, length, data_Address);
                return cmd.Serialize();
            }
        }
        /// <summary>
        /// Returns the Channels Cmd.
        /// </summary>
        public static byte[] GetChannelsCmd
        {
            get
            {
                byte[] data_Address = new byte[2];
                data_Address[0] = (byte)(Convert.ToInt16(DeviceDataAddress.Channels) >> 8);
                data_Address[1] = (byte)(Convert.ToInt16(DeviceDataAddress.Channels));
                UInt16 length = 0x06;

                Command cmd = new Command(Get, length, data_Address);
                return cmd.Serialize();
            }
        }               
        /// <summary>
        /// Returns the SerialNr Cmd.
        /// </summary>
        public static byte[] GetSerialNrCmd
        {
            get
            {
                byte[] data_Address = new byte[2];
                data_Address[0] = (byte)(Convert.ToInt16(DeviceDataAddress.SerialNr) >> 8);
                data_Address[1] = (byte)(Convert.ToInt16(DeviceDataAddress.SerialNr));
                UInt16 length = 0x06;

                Command cmd = new Command(Get, length, data_Address);
                return cmd.Serialize();
            }
        }

        #endregion

        #region IpConfig Commands

        /// <summary>
        /// Returns the IpAddress Get Cmd.
        /// </summary>
        public static byte[] GetIpAddressCmd
        {
            get
            {
                byte[] data_Address = new byte[2];
                // IP settings are addressed through IpConfigAddress instead of DeviceDataAddress
                // but are framed identically.
                data_Address[0] = (byte)(Convert.ToInt16(IpConfigAddress.IpAddress) >> 8);
                data_Address[1] = (byte)(Convert.ToInt16(IpConfigAddress.IpAddress));
                UInt16 length = 0x06;

                Command cmd = new Command(Get, length, data_Address);
                return cmd.Serialize();
            }
        }
        
        /// <summary>
        /// Returns the Netmask Get Cmd.
        /// </summary>
        public static byte[] GetNetmaskCmd
        {
            get
            {
                byte[] data_Address = new byte[2];
                // Same six-byte GET with the netmask address.
                data_Address[0] = (byte)(Convert.ToInt16(IpConfigAddress.Netmask) >> 8);
                data_Address[1] = (byte)(Convert.ToInt16(IpConfigAddress.Netmask));
                UInt16 length = 0x06;

                Command cmd = new Command(Get, length, data_Address);
                return cmd.Serialize();
            }
        }
       
        /// <summary>
        /// Returns the Gateway Get Cmd.
        /// </summary>
        public static byte[] GetGatewayCmd
        {
            get
            {
                byte[] data_Address = new byte[2];
                data_Address[0] = (byte)(Convert.ToInt16(IpConfigAddress.Gateway) >> 8);
                data_Address[1] = (byte)(Convert.ToInt16(IpConfigAddress.Gateway));
                UInt16 length = 0x06;

                Command cmd = new Command(Get, length, data_Address);
                return cmd.Serialize();
            }
        }
        
        /// <summary>
        /// Returns the Dhcp On Off Get Cmd.
        /// </summary>
        public static byte[] GetDhcpOnOffCmd
        {
            get
            {
                byte[] data_Address = new byte[2];
                data_Address[0] = (byte)(Convert.ToInt16(IpConfigAddress.Dhcp) >> 8);
                data_Address[1] = (byte)(Convert.ToInt16(IpConfigAddress.Dhcp));
                UInt16 length = 0x06;

                Command cmd = new Command(Get, length, data_Address);
                return cmd.Serialize();
            }
        }
             
        /// <summary>
        /// The IpAddress will be set to the given IP address.
        /// </summary>
        /// <param name="ipAddress">IP address.</param>
        /// <returns>The set IP address command.</returns>
        public static byte[] SetIpAddressCmd(string ipAddress)
        {
            // Expects four dot-separated decimal parts. byte.Parse throws FormatException for
            // non-numeric parts and OverflowException above 255. A fifth part writes past index 5
            // and throws IndexOutOfRangeException. With fewer than four parts, the remaining bytes
            // stay 0.
            string[] ipBytes = ipAddress.Split('.');
            // Two address bytes followed by four address octets.
            byte[] data_Address = new byte[6];
            data_Address[0] = (byte)(Convert.ToInt16(IpConfigAddress.IpAddress) >> 8);
            data_Address[1] = (byte)(Convert.ToInt16(IpConfigAddress.IpAddress));
            for (int i = 0; i < ipBytes.Length; i++)
            {
                data_Address[i + 2] = byte.Parse(ipBytes[i]);
            }
            // 10 is 1 command byte, 2 length bytes, 6 data bytes and 1 checksum byte.
            UInt16 length = 0x0A;

            // The Set byte 0x03 has bit 0 set, which marks a write.
            Command cmd = new Command(Set, length, data_Address);
            return cmd.Serialize();
        }

        /// <summary>
        /// The Netmask will be set to the given Netmask.
        /// </summary>
        /// <param name="netmaskAddress">IP address.</param>
        /// <returns>The Netmask command.</returns>
        public static byte[] SetNetmaskCmd(string netmaskAddress)
        {
            // Same parsing and limits as SetIpAddressCmd; only the target address differs.
            string[] ipBytes = netmaskAddress.Split('.');
            byte[] data_Address = new byte[6];
            data_Address[0] = (byte)(Convert.ToInt16(IpConfigAddress.Netmask) >> 8);
            data_Address[1] = (byte)(Convert.ToInt16(IpConfigAddress.Netmask));
            for (int i = 0; i < ipBytes.Length; i++)
            {
                data_Address[i + 2] = byte.Parse(ipBytes[i]);
            }
            UInt16 length = 0x0A;

            Command cmd = new Command(Set, length, data_Address);
            return cmd.Serialize();
        }

        /// <summary>
        /// The Gateway will be set to the given Gateway.
        /// </summary>
        /// <param name="gatewayAddress">IP address.</param>
        /// <returns>The set Gateway command.</returns>
        public static byte[] SetGatewayCmd(string gatewayAddress)
        {
            // Same parsing and limits as SetIpAddressCmd, aimed at the gateway address.
            string[] ipBytes = gatewayAddress.Split('.');
            byte[] data_Address = new byte[6];
            data_Address[0] = (byte)(Convert.ToInt16(IpConfigAddress.Gateway) >> 8);
            data_Address[1] = (byte)(Convert.ToInt16(IpConfigAddress.Gateway));
            for (int i = 0; i < ipBytes.Length; i++)
            {
                data_Address[i + 2] = byte.Parse(ipBytes[i]);
            }
            UInt16 length = 0x0A;

            Command cmd = new Command(Set, length, data_Address);
            return cmd.Serialize();
        } 

        #endregion
    }
}
