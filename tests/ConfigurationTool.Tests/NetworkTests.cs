/*
 * Tests run IpCommunication.Instance against the two devices on the test network, just as the form
 * uses it. A search fills the singleton's device data, and the tests then check MAC lookups,
 * network settings, DHCP state and settings changes. Results arrive through events, so each helper
 * attaches a collecting handler for one call only and removes it in a finally block. The assembly
 * attribute makes every test class run one test at a time, which matters because they share this
 * singleton, CommunicationManager's port and the devices' settings. Tests that move a device or
 * change its DHCP state put it back afterwards.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using ConfigurationTool;
using ConfigurationTool.SocketCommunication;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ConfigurationTool.Tests
{
    /// <summary>
    /// The Ethernet jobs, through IpCommunication as the form uses it, against the device
    /// stand-in (stubs/devices.py) in the project's network namespaces.
    /// </summary>
    public class NetworkTests
    {
        private const string Pfeiffer = "198.51.100.10";
        private const string Nortadex = "198.51.100.11";

        private readonly IpCommunication _ip = IpCommunication.Instance;

        /// <summary>
        /// Only events raised before DoUdpBroadcast returns are collected. DeviceInfoEventArgs
        /// copies its list when it is raised, so later searches leave this result unchanged.
        /// </summary>
        private List<Device> Search()
        {
            var found = new List<Device>();
            IpCommunication.CurrentDeviceInfoChangedEventHandler handler = (sender, args) => found.AddRange(args.Devices);
            _ip.CurrentDeviceInfoChanged += handler;
            try
            {
                _ip.DoUdpBroadcast(true);
            }
            finally
            {
                _ip.CurrentDeviceInfoChanged -= handler;
            }
            return found;
        }

        /// <summary>
        /// Returns null when no DHCP event arrives during GetCmd. Assert.True or Assert.False on
        /// that null then fails.
        /// </summary>
        private bool? QueryDhcp(string address)
        {
            bool? on = null;
            IpCommunication.CurrentDhcpOnOffInfoChangedEventHandler handler = (sender, args) => on = args.On;
            _ip.CurrentDhcpOnOffInfoChanged += handler;
            try
            {
                _ip.GetCmd(IPAddress.Parse(address), "GetDHCPOnOffCmd");
            }
            finally
            {
                _ip.CurrentDhcpOnOffInfoChanged -= handler;
            }
            return on;
        }

        /// <summary>
        /// Runs the Linux ip command. Any exit code other than 0 fails the test.
        /// </summary>
        private static void Ip(string arguments)
        {
            using (Process ip = Process.Start(new ProcessStartInfo("ip", arguments) { UseShellExecute = false }))
            {
                ip.WaitForExit();
                Assert.Equal(0, ip.ExitCode);
            }
        }

        [Fact]
        public void SearchFindsBothDevicesWithTypeAndSerialNumber()
        {
            // Sorting the strings keeps the comparison independent of which device answers first.
            var listed = Search().Select(dev => dev.GetListBoxString()).OrderBy(s => s).ToList();

            Assert.Equal(new[] { "198.51.100.10 - TPG 361 - 44010001", "198.51.100.11 - VGC 502 - 44020002" }, listed);
        }

        [Fact]
        public void SearchGoesOnPastANetworkWithoutDevices()
        {
            // A second network of the PC, listed before the devices' one (stubs/netns.sh gives
            // veth-pc the higher index), where nothing answers.
            Ip("link add veth-quiet index 10 type veth peer name veth-quiet-peer");
            try
            {
                // The quiet link gets its own subnet, where no device can answer. A count of 2
                // shows the search still moved on to the devices' network.
                Ip("addr add 192.0.2.1/24 dev veth-quiet");
                Ip("link set veth-quiet-peer up");
                Ip("link set veth-quiet up");

                Assert.Equal(2, Search().Count);
            }
            finally
            {
                // Deleting one end of a veth pair removes its peer too, so the links are back as
                // they were.
                Ip("link delete veth-quiet");
            }
        }

        [Fact]
        public void DeviceInfoGivesMacAddressAndPicture()
        {
            var devices = Search();

            Assert.Equal("00-A0-41-10-00-01", _ip.GetMacAddr(Pfeiffer));
            Assert.Equal("00-A0-41-20-00-02", _ip.GetMacAddr(Nortadex));
            // An address no search found yields an empty string, not an exception.
            Assert.Equal(string.Empty, _ip.GetMacAddr("198.51.100.99"));
            // A late discovery answer from another host waits in the socket when the query goes
            // out; it is not the device's reply.
            using (var other = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            {
                // The datagram is sent just before the query. The next assert shows GetMacAddr
                // still returns the device's MAC rather than anything read from that datagram.
                other.Send(Commands.GetDiscoveryCmd, 4, new IPEndPoint(IPAddress.Parse("198.51.100.1"), 7000));
                Assert.Equal("00-A0-41-20-00-02", _ip.GetMacAddr(Nortadex));
            }
            // Every device found must have an embedded picture that decodes as an image.
            foreach (Device dev in devices)
            {
                using (var picture = DeviceInfoResource.GetBrandDependentResourceStream(dev.Brand, dev.DeviceId))
                using (var image = System.Drawing.Image.FromStream(picture))
                {
                    Assert.True(image.Width > 0);
                }
            }
        }

        [Fact]
        public void NetworkSettingsAndDhcpStateAreRead()
        {
            // The search first fills the singleton's device data. An address it did not find gives
            // null from GetNetworkSettings rather than an exception.
            Search();

            Device dev = _ip.GetNetworkSettings(Nortadex);

            Assert.Equal(Nortadex, dev.Address.ToString());
            Assert.Equal("255.255.255.0", dev.Netmask.ToString());
            Assert.Equal("198.51.100.254", dev.Gateway.ToString());
            Assert.False(QueryDhcp(Nortadex));
            Assert.Null(_ip.GetNetworkSettings("198.51.100.99"));
        }

        [Fact]
        public void SavedManualSettingsMoveTheDevice()
        {
            Search();
            try
            {
                _ip.SetNetworkSettings(Pfeiffer, "198.51.100.20", "255.255.0.0", "198.51.100.1");

                var listed = Search().Select(dev => dev.Address.ToString()).ToList();
                Device moved = _ip.GetNetworkSettings("198.51.100.20");

                Assert.Contains("198.51.100.20", listed);
                Assert.DoesNotContain(Pfeiffer, listed);
                Assert.Equal("255.255.0.0", moved.Netmask.ToString());
                Assert.Equal("198.51.100.1", moved.Gateway.ToString());
            }
            finally
            {
                // Searching again lets the singleton know the device at its new address before it
                // is moved back. The mask and gateway are restored to the values
                // NetworkSettingsAndDhcpStateAreRead expects.
                Search();
                _ip.SetNetworkSettings("198.51.100.20", Pfeiffer, "255.255.255.0", "198.51.100.254");
            }
        }

        [Fact]
        public void DhcpIsTurnedOnAndOff()
        {
            Search();

            _ip.GetNetworkSettingsFromDhcp(Nortadex, "0.0.0.0");
            // A search between the change and the query refreshes the singleton's data.
            Search();
            Assert.True(QueryDhcp(Nortadex));

            // Saving manual settings turns DHCP off again, which also restores the state the other
            // tests expect.
            _ip.SetNetworkSettings(Nortadex, Nortadex, "255.255.255.0", "198.51.100.254");
            Assert.False(QueryDhcp(Nortadex));
        }
    }
}
