/*
 * Checks the byte frames built by Commands and the reply parsing in GetResponse and SetResponse,
 * using byte arrays made here. The tests then check how a hardware type and channel count become a
 * DeviceId, through IpCommunication's private setters. Finally they check the type name and
 * embedded picture for each Brand and DeviceId pair. Only the DeviceId test touches the network:
 * it runs a search so the singleton holds a Device for the first address.
 */
using System;
using System.Linq;
using System.Net;
using System.Reflection;
using ConfigurationTool;
using ConfigurationTool.ComCommunication;
using ConfigurationTool.SocketCommunication;
using Xunit;

namespace ConfigurationTool.Tests
{
    /// <summary>
    /// The rules the Ethernet jobs rest on: frames, replies, the device type mapping and names.
    /// </summary>
    public class ProtocolTests
    {
        /// <summary>
        /// Sums every byte except the last, and byte addition wraps modulo 256. For 0x01, 0x00,
        /// 0x04 the sum is 0x05, the last byte of the discovery command. For the NAK below, 0xFF +
        /// 0x06 + 0x06 = 0x10B, which wraps to 0x0B.
        /// </summary>
        private static byte Checksum(byte[] frame)
        {
            byte sum = 0;
            foreach (byte b in frame.Take(frame.Length - 1))
            {
                sum += b;
            }
            return sum;
        }

        [Fact]
        public void CommandsAreFramedWithLengthAddressAndChecksum()
        {
            // Layout: a command byte, then the whole frame's length in two bytes (0x0004 here),
            // then the register address high byte first, any data, and the checksum. The SET frame
            // has 5 header bytes, 4 address bytes and the checksum, giving a length of 0x0A.
            Assert.Equal(new byte[] { 0x01, 0x00, 0x04, 0x05 }, Commands.GetDiscoveryCmd);

            byte[] get = Commands.GetSerialNrCmd;
            Assert.Equal(new byte[] { 0x02, 0x00, 0x06, 0x00, 0x06 }, get.Take(5));
            Assert.Equal(Checksum(get), get[5]);

            byte[] set = Commands.SetIpAddressCmd("198.51.100.20");
            Assert.Equal(new byte[] { 0x03, 0x00, 0x0A, 0x01, 0x01, 198, 51, 100, 20 }, set.Take(9));
            Assert.Equal(Checksum(set), set[9]);

            // Bytes 3 and 4 hold the address high byte first, so 0x01 << 8 | 0x02 gives 0x0102,
            // IpConfigAddress.Netmask.
            Assert.Equal(0x0102, Commands.SetNetmaskCmd("255.255.0.0")[3] << 8 | Commands.SetNetmaskCmd("255.255.0.0")[4]);
            Assert.Equal(0x0103, Commands.SetGatewayCmd("198.51.100.1")[3] << 8 | Commands.SetGatewayCmd("198.51.100.1")[4]);
        }

        [Fact]
        public void NakAndWrongChecksumRaiseCommunicationException()
        {
            byte[] nak = { 0xFF, 0x00, 0x06, 0x00, 0x06, 0x0B };
            // A GET reply with a length of 8 and address 0x0102. GetData copies 8 - 6 = 2 bytes
            // starting at index 5, which are 0x41 0x42, or "AB" in ASCII.
            byte[] reply = { 0x02, 0x00, 0x08, 0x01, 0x02, 0x41, 0x42, 0x00 };
            reply[7] = Checksum(reply);
            byte[] wrong = (byte[])reply.Clone();
            // Raising the checksum by one leaves everything else correct, so only the checksum
            // check can reject the reply.
            wrong[7]++;

            Assert.Throws<CommunicationException>(() => new GetResponse().DeserializeAscii(nak));
            Assert.Throws<CommunicationException>(() => new SetResponse().Deserialize(nak));
            Assert.Throws<CommunicationException>(() => new GetResponse().DeserializeAscii(wrong));
            var get = new GetResponse();
            get.DeserializeAscii(reply);
            Assert.Equal("AB", get.Data);
        }

        [Fact]
        public void HardwareTypeAndChannelsGiveTheDeviceId()
        {
            IpCommunication.Instance.DoUdpBroadcast(false);
            var address = IPAddress.Parse("198.51.100.10");
            // dev is the object the private setters update, so it is read again after each pair of
            // calls.
            Device dev = IpCommunication.Instance.GetNetworkSettings(address.ToString());
            MethodInfo setHwType = typeof(IpCommunication).GetMethod("SetHwType", BindingFlags.NonPublic | BindingFlags.Instance);
            MethodInfo setChannels = typeof(IpCommunication).GetMethod("SetChannels", BindingFlags.NonPublic | BindingFlags.Instance);
            Func<string, string, DeviceId> map = (hwType, channels) =>
            {
                setHwType.Invoke(IpCommunication.Instance, new object[] { address, hwType });
                setChannels.Invoke(IpCommunication.Instance, new object[] { address, channels });
                return dev.DeviceId;
            };

            // The hex text is passed as a device would send it. Here "0C" with "02" gives
            // Amphenol2 (2, the channel count itself), and "05" with "06" gives DSub6 (12, which
            // is 6 + 6).
            Assert.Equal(DeviceId.Amphenol1, map("01", "01"));
            Assert.Equal(DeviceId.Amphenol2, map("0C", "02"));
            Assert.Equal(DeviceId.Amphenol6, map("02", "06"));
            Assert.Equal(DeviceId.DSub3, map("08", "03"));
            Assert.Equal(DeviceId.DSub6, map("05", "06"));
            Assert.Equal(DeviceId.TPG500, map("0A", "01"));
            Assert.Equal(DeviceId.VGC094, map("0B", "01"));
            Assert.Equal(DeviceId.Unknown, map("03", "01"));
        }

        [Fact]
        public void DeviceTypeDependsOnBrandAndListedPicturesAreEmbedded()
        {
            // The addresses and the serial number do not matter here; only brand and id choose the
            // type name.
            Func<Brand, DeviceId, string> type = (brand, id) => new Device(IPAddress.Loopback, IPAddress.Loopback, "1", brand, id).GetDeviceType();

            Assert.Equal("CenterOne", type(Brand.PfeifferVacuum_Prototyp, DeviceId.DSub1));
            Assert.Equal("VGC 501", type(Brand.Nortadex, DeviceId.DSub1));
            Assert.Equal("AGC 100", type(Brand.Agilent, DeviceId.DSub1));
            Assert.Equal("EGC 3001", type(Brand.Ebara, DeviceId.DSub3));
            Assert.Equal("Center One", type(Brand.OerlikonLeyboldVacuum, DeviceId.DSub1));
            Assert.Equal("GHC102", type(Brand.AMAT, DeviceId.DSub2));
            Assert.Equal("VGC 556", type(Brand.Nortadex, DeviceId.DSub6));
            // The same id can have a name under one brand and none under another. Brand value 0 is
            // not a member, so it has no name.
            Assert.Equal("Unknown device", type(Brand.PfeifferVacuum, DeviceId.DSub6));
            Assert.Equal("Unknown device", type(Brand.Agilent, DeviceId.DSub2));
            Assert.Equal("Unknown device", type((Brand)0, DeviceId.DSub1));

            // Tries all 7 × 10 Brand and DeviceId pairs. A pair with no picture throws
            // ArgumentException, and only pairs that return a stream are counted, which gives
            // exactly 29.
            int pictures = 0;
            foreach (Brand brand in Enum.GetValues(typeof(Brand)))
            {
                foreach (DeviceId id in Enum.GetValues(typeof(DeviceId)))
                {
                    try
                    {
                        Assert.NotNull(DeviceInfoResource.GetBrandDependentResourceStream(brand, id));
                        pictures++;
                    }
                    catch (ArgumentException)
                    {
                    }
                }
            }
            Assert.Equal(29, pictures);
            Assert.Throws<ArgumentException>(() => DeviceInfoResource.GetBrandDependentResourceStream((Brand)0, DeviceId.DSub1));
        }
    }
}
