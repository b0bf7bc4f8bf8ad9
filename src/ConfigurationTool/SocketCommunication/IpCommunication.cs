/*
 * Finds devices on the local IPv4 networks by UDP broadcast, then queries or changes their
 * settings over unicast UDP. One shared instance keeps two maps: discovered devices keyed by their
 * IP address, and one UDP socket per local interface address, which discovery creates and every
 * later query reuses. Discovery must run first, because each query looks up the device to learn
 * the local address it answered through, and that address selects the socket. Each request is
 * sent, replies are read for a fixed window, and the parsed replies update the stored Device.
 * Results reach callers through return values and two events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using ConfigurationTool.ComCommunication;
using System.Globalization;
using System.Net.NetworkInformation;

namespace ConfigurationTool.SocketCommunication
{
    public class IpCommunication
    {
        #region Delegates & EventArgs

        public delegate void CurrentDeviceInfoChangedEventHandler(object sender, DeviceInfoEventArgs args);
        /// <summary>
        /// Raised by DoUdpBroadcast after discovery and the info queries finish, and only when
        /// those queries were requested.
        /// </summary>
        public event CurrentDeviceInfoChangedEventHandler CurrentDeviceInfoChanged;

        public delegate void CurrentDhcpOnOffInfoChangedEventHandler(object sender, DhcpOnOffInfoEventArgs args);
        /// <summary>
        /// Raised when a GetDHCPOnOffCmd reply carries 0 or 1; the flag travels in the event and is
        /// not stored on the device.
        /// </summary>
        public event CurrentDhcpOnOffInfoChangedEventHandler CurrentDhcpOnOffInfoChanged;

        #endregion

        #region fields

        // Device database
        private readonly Dictionary<IPAddress, Device> _devicesInNetwork = new Dictionary<IPAddress, Device>();

        /// <summary>
        /// Keyed by a local IPv4 interface address; the value holds the UDP socket bound to that
        /// address and the port used both for binding and for reaching devices. Stays null until
        /// the first UdpBroadcast creates it.
        /// </summary>
        private Dictionary<IPAddress, KeyValuePair<Socket, int>> _socketOfNetworkInterface;

        /// <summary>
        /// Length of every receive window: after a send, replies are read until 100 ms have passed,
        /// polling in 50 microsecond steps.
        /// </summary>
        private readonly TimeSpan _timeout = TimeSpan.FromMilliseconds(100);
        #endregion

        #region properties

        private static IpCommunication _instance;
        /// <summary>
        /// Created on first access and returned thereafter, so the device and socket maps are
        /// shared by all users.
        /// </summary>
        public static IpCommunication Instance 
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new IpCommunication();
                }
                return _instance;
            }
        }
        #endregion

        #region methods

        /// <summary>
        /// Runs a full discovery: the device map is emptied, broadcasts refill it, and, if
        /// fetchDevInfo is true, each device is asked for serial, brand, hardware type and channel
        /// count before CurrentDeviceInfoChanged is raised. With fetchDevInfo false no queries are
        /// sent and no event is raised.
        /// </summary>
        public void DoUdpBroadcast(bool fetchDevInfo = true)
        {
            // Devices from an earlier discovery are dropped, but the sockets in
            // _socketOfNetworkInterface are kept and reused.
            if (_devicesInNetwork.Count > 0)
            {
                _devicesInNetwork.Clear();
            }

            // Udp broadcast to find all devices
            UdpBroadcast();

            if (fetchDevInfo)
            {
                foreach (var dev in _devicesInNetwork.Keys)
                {
                    GetCmd(dev, "GetSerialCmd");
                    GetCmd(dev, "GetBrandCmd");
                    // Hardware type must be queried before channels, because SetChannels picks the
                    // DeviceId from the ConnectorType that the hardware type reply sets.
                    GetCmd(dev, "GetHwTypeCmd");
                    GetCmd(dev, "GetChannelsCmd");
                }
                EndDiscovery();
            }
        }

        /// <summary>
        /// Queries the MAC address and returns the value now stored on the device. If no reply came
        /// within the timeout, that is the earlier value. An unknown device gives an empty string,
        /// and a malformed ipAddress makes IPAddress.Parse throw before any lookup.
        /// </summary>
        public string GetMacAddr(string ipAddress)
        {
            if (_devicesInNetwork.ContainsKey(IPAddress.Parse(ipAddress)))
            {
                GetCmd(IPAddress.Parse(ipAddress), "GetMacAddrCmd");
                return _devicesInNetwork[IPAddress.Parse(ipAddress)].MacAddress;
            }
            return string.Empty;
        }

        /// <summary>
        /// Sends the IP, netmask and gateway queries in turn and returns the stored Device object
        /// itself. Returns null for an address that discovery did not find.
        /// </summary>
        public Device GetNetworkSettings(string ipAddress)
        {
            if (_devicesInNetwork.ContainsKey(IPAddress.Parse(ipAddress)))
            {
                GetCmd(IPAddress.Parse(ipAddress), "GetIpCmd");
                GetCmd(IPAddress.Parse(ipAddress), "GetNetmaskCmd");
                GetCmd(IPAddress.Parse(ipAddress), "GetGatewayCmd");
                return _devicesInNetwork[IPAddress.Parse(ipAddress)];
            }
            return null;
        }

        /// <summary>
        /// Sends one query to a discovered device and handles its replies. The device's
        /// BindingEndPoint, the local address it answered through, selects the socket, and the
        /// device is addressed on that socket's port. Any failure, including an unknown device, an
        /// unknown cmd or a reply the parsers reject, surfaces as a CommunicationException carrying
        /// only the original message.
        /// </summary>
        public void GetCmd(IPAddress address, string cmd)
        {
            try
            {
                KeyValuePair<Socket, int> socket;
                _socketOfNetworkInterface.TryGetValue(_devicesInNetwork[address].BindingEndPoint, out socket);
                var s = socket.Key;
                var ep = new IPEndPoint(address, socket.Value);

                // Discovery turns broadcasting on for this same socket; this unicast query turns
                // it off again.
                s.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Broadcast, 0);

                switch (cmd)
                {
                    case "GetSerialCmd":
                        s.SendTo(Commands.GetSerialNrCmd, ep);
                        break;
                    case "GetMacAddrCmd":
                        s.SendTo(Commands.GetMacAddressCmd, ep);
                        break;
                    case "GetIpCmd":
                        s.SendTo(Commands.GetIpAddressCmd, ep);
                        break;
                    case "GetNetmaskCmd":
                        s.SendTo(Commands.GetNetmaskCmd, ep);
                        break;
                    case "GetGatewayCmd":
                        s.SendTo(Commands.GetGatewayCmd, ep);
                        break;
                    case "GetDHCPOnOffCmd":
                        s.SendTo(Commands.GetDhcpOnOffCmd, ep);
                        break;
                    case "GetBrandCmd":
                        s.SendTo(Commands.GetBrandCmd, ep);
                        break;
                    case "GetChannelsCmd":
                        s.SendTo(Commands.GetChannelsCmd, ep);
                        break;
                    case "GetHwTypeCmd":
                        s.SendTo(Commands.GetHwVersionCmd, ep);
                        break;
                    default:
                        // Unknown command names land here, and the catch below turns this into a
                        // CommunicationException.
                        throw new System.NotSupportedException();
                }

                // The loop runs for the full window rather than stopping at the first reply, so
                // every datagram that arrives within 100 ms is read and, if it comes from the
                // device, applied.
                var startTime = DateTime.Now;
                while (DateTime.Now - startTime < _timeout)
                {
                    if (s.Poll(50, SelectMode.SelectRead))
                    {
                        // Available gives the size of the pending data, so the buffer fits the
                        // datagram waiting to be read.
                        var response = new byte[s.Available];
                        // ep is only a starting value; ReceiveFrom replaces endPoint with the
                        // actual sender.
                        EndPoint endPoint = ep;
                        s.ReceiveFrom(response, ref endPoint);
                        // Only a datagram from the queried address is its reply; one from any
                        // other sender, such as a late discovery answer, is dropped.
                        if (((IPEndPoint)endPoint).Address.Equals(address))
                        {
                            CheckResponse(response, cmd, ep, _devicesInNetwork[address].BindingEndPoint);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw new CommunicationException(ex.Message);
            }
        }

        /// <summary>
        /// Changes netmask, gateway and IP, in that order. The IP goes last because an accepted
        /// SetIpCmd moves the device entry to the new key, after which the old address no longer
        /// finds it. Throws CommunicationException for an unknown device.
        /// </summary>
        public void SetNetworkSettings(string ipAddress, string addressNew, string netmask, string gateway)
        {
            if (_devicesInNetwork.ContainsKey(IPAddress.Parse(ipAddress)))
            {
                SetNetworkAddressCmds(IPAddress.Parse(ipAddress), "SetNetmaskCmd", netmask);
                SetNetworkAddressCmds(IPAddress.Parse(ipAddress), "SetGatewayCmd", gateway);
                SetNetworkAddressCmds(IPAddress.Parse(ipAddress), "SetIpCmd", addressNew);
            }
            else
            {
                throw new CommunicationException(string.Format(CultureInfo.InvariantCulture, "The device with the ip address {0} is not available !", ipAddress));
            }
        }

        /// <summary>
        /// Sends only the new IP address; this method sends no netmask or gateway command.
        /// </summary>
        public void GetNetworkSettingsFromDhcp(string ipAddress, string addressNew)
        {
            if (_devicesInNetwork.ContainsKey(IPAddress.Parse(ipAddress)))
            {
                SetNetworkAddressCmds(IPAddress.Parse(ipAddress), "SetIpCmd", addressNew);
            }
            else
            {
                throw new CommunicationException(string.Format(CultureInfo.InvariantCulture, "The device with the ip address {0} is not available !", ipAddress));
            }
        }

        /// <summary>
        /// Sends one set command built from addressNew and reads replies for the timeout window, as
        /// GetCmd does. Unlike GetCmd, it leaves the socket's broadcast option unchanged. Only a
        /// SetIpCmd reply changes the stored data, by moving the device to its new address.
        /// </summary>
        public void SetNetworkAddressCmds(IPAddress address, string cmd, string addressNew)
        {
            try
            {
                KeyValuePair<Socket, int> socket;
                _socketOfNetworkInterface.TryGetValue(_devicesInNetwork[address].BindingEndPoint, out socket);
                var s = socket.Key;
                var ep = new IPEndPoint(address, socket.Value);

                switch (cmd)
                {
                    case "SetNetmaskCmd":
                        s.SendTo(Commands.SetNetmaskCmd(addressNew), ep);
                        break;
                    case "SetGatewayCmd":
                        s.SendTo(Commands.SetGatewayCmd(addressNew), ep);
                        break;
                    case "SetIpCmd":
                        s.SendTo(Commands.SetIpAddressCmd(addressNew), ep);
                        break;
                    default:
                        throw new System.NotSupportedException();
                }

                var startTime = DateTime.Now;
                while (DateTime.Now - startTime < _timeout)
                {
                    if (s.Poll(50, SelectMode.SelectRead))
                    {
                        var response = new byte[s.Available];
                        EndPoint endPoint = ep;
                        s.ReceiveFrom(response, ref endPoint);
                        if (((IPEndPoint)endPoint).Address.Equals(address))
                        {
                            CheckResponse(response, cmd, ep, addressNew, _devicesInNetwork[address].BindingEndPoint);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw new CommunicationException(ex.Message);
            }
        }

        /// <summary>
        /// Closes each interface socket; the entries remain in the map afterwards.
        /// </summary>
        public void CloseSockets()
        {
            if (_socketOfNetworkInterface != null)
            {
                foreach (var socket in _socketOfNetworkInterface)
                {
                    socket.Value.Key.Close();
                }
            }
        }

        /// <summary>
        /// Stores the serial number with surrounding whitespace trimmed. This and the other setters
        /// throw ArgumentException when the address is not in the map, and GetCmd turns that into a
        /// CommunicationException.
        /// </summary>
        private void SetSerialNr(IPAddress address, string serialNr)
        {
            if (_devicesInNetwork.ContainsKey(address))
            {
                _devicesInNetwork[address].SerialNr = serialNr.Trim();
            }
            else
            {
                throw new System.ArgumentException(string.Format(CultureInfo.InvariantCulture, "The ip address: {0} is not available !", address));
            }
        }

        private void SetMacAddr(IPAddress address, string macAddr)
        {
            if (_devicesInNetwork.ContainsKey(address))
            {
                _devicesInNetwork[address].MacAddress = macAddr;
            }
            else
            {
                throw new System.ArgumentException(string.Format(CultureInfo.InvariantCulture, "The ip address: {0} is not available !", address));
            }
        }

        /// <summary>
        /// Re-keys the device when it reports or accepts a new address. A new Device is built for
        /// ipAddressNew with the given local interface, and only MAC, netmask, gateway and serial
        /// are copied from the old entry. Equal addresses or an unknown old address leave the map
        /// unchanged, with no exception.
        /// </summary>
        private void SetIpAddress(IPAddress ipAddressOld, IPAddress ipAddressNew, IPAddress localNetworkIp)
        {
            if (!ipAddressOld.Equals(ipAddressNew))
            {
                if (_devicesInNetwork.ContainsKey(ipAddressOld))
                {
                    var device = new Device(ipAddressNew, localNetworkIp)
                    {
                        MacAddress = _devicesInNetwork[ipAddressOld].MacAddress,
                        Netmask = _devicesInNetwork[ipAddressOld].Netmask,
                        Gateway = _devicesInNetwork[ipAddressOld].Gateway,
                        SerialNr = _devicesInNetwork[ipAddressOld].SerialNr
                    };
                    _devicesInNetwork.Remove(ipAddressOld);
                    _devicesInNetwork.Add(ipAddressNew, device);
                }
            }
        }

        private void SetNetmask(IPAddress address, IPAddress netmask)
        {
            if (_devicesInNetwork.ContainsKey(address))
            {
                _devicesInNetwork[address].Netmask = netmask;
            }
            else
            {
                throw new System.ArgumentException(string.Format(CultureInfo.InvariantCulture, "The ip address: {0} is not available !", address));
            }
        }

        private void SetGateway(IPAddress address, IPAddress gateway)
        {
            if (_devicesInNetwork.ContainsKey(address))
            {
                _devicesInNetwork[address].Gateway = gateway;
            }
            else
            {
                throw new System.ArgumentException(string.Format(CultureInfo.InvariantCulture, "The ip address: {0} is not available !", address));
            }
        }

        private void SetBrand(IPAddress address, string brand)
        {
            if (_devicesInNetwork.ContainsKey(address))
            {
                // Enum.Parse accepts a name or a numeric string. A numeric string such as "2"
                // gives the Brand value numbered 2, and text that is neither throws
                // ArgumentException.
                _devicesInNetwork[address].Brand = (Brand)Enum.Parse(typeof(Brand), brand);
            }
            else
            {
                throw new System.ArgumentException(string.Format(CultureInfo.InvariantCulture, "The ip address: {0} is not available !", address));
            }
        }

        /// <summary>
        /// Turns the channel count into a DeviceId, using the ConnectorType set earlier by
        /// SetHwType.
        /// </summary>
        private void SetChannels(IPAddress address, string channels)
        {
            if (_devicesInNetwork.ContainsKey(address))
            {
                switch (_devicesInNetwork[address].ConnectorType)
                {
                    case ConnectorType.Amphenol:
                        // For example, channels "6" gives Amphenol6, while "4" gives the DeviceId
                        // value numbered 4. Text that is not a decimal number makes int.Parse
                        // throw.
                        if (int.Parse(channels) == 6)
                        {
                            _devicesInNetwork[address].DeviceId = DeviceId.Amphenol6;
                        }
                        else
                        {
                            _devicesInNetwork[address].DeviceId = (DeviceId)Enum.Parse(typeof(DeviceId), channels);
                        }
                        break;
                    // For DSub, channels "2" gives DeviceId value 2 plus 6, which is 8.
                    case ConnectorType.DSub:
                        _devicesInNetwork[address].DeviceId = ((DeviceId)Enum.Parse(typeof(DeviceId), channels)) + 6; // Jump to next device as the device id's are not numerated consequitively
                        break;
                    // These connector types fix the DeviceId whatever the channel count.
                    case ConnectorType.ConnectorTPG500:
                        _devicesInNetwork[address].DeviceId = DeviceId.TPG500;
                        break;
                    case ConnectorType.ConnectorVGC094:
                        _devicesInNetwork[address].DeviceId = DeviceId.VGC094;
                        break;
                    default:
                        _devicesInNetwork[address].DeviceId = DeviceId.Unknown;
                        break;
                }
            }
            else
            {
                throw new System.ArgumentException(string.Format(CultureInfo.InvariantCulture, "The ip address: {0} is not available !", address));
            }
        }

        /// <summary>
        /// Maps the hardware type reply to a ConnectorType. The strings 0A, 0B and 0C are
        /// translated to 10, 11 and 12 by hand, and any other text goes through int.Parse as a
        /// decimal number. So "07" gives 7 (DSub) and "09" gives 9 (Unknown), while other hex
        /// letters make int.Parse throw FormatException.
        /// </summary>
        private void SetHwType(IPAddress address, string hwType)
        {
            if (_devicesInNetwork.ContainsKey(address))
            {
                var type = 0;
                if (hwType.Equals("0C")) type = 12;
                else if (hwType.Equals("0A")) type = 10;
                else if (hwType.Equals("0B")) type = 11;
                else type = int.Parse(hwType);

                if ((type >= 1 && type <= 2) || type == 12) //dec12 = FD-Box PDR2Ch
                {
                    _devicesInNetwork[address].ConnectorType = ConnectorType.Amphenol;
                }
                else if (type >= 5 && type <= 8)
                {
                    _devicesInNetwork[address].ConnectorType = ConnectorType.DSub;
                }
                else if (type == 10) //0A=10
                {
                    _devicesInNetwork[address].ConnectorType = ConnectorType.ConnectorTPG500;
                }
                else if (type == 11) //0B=11
                {
                    _devicesInNetwork[address].ConnectorType = ConnectorType.ConnectorVGC094;
                }
                else
                {
                    _devicesInNetwork[address].ConnectorType = ConnectorType.Unknown;
                }
            }
            else
            {
                throw new System.ArgumentException(string.Format(CultureInfo.InvariantCulture, "The ip address: {0} is not available !", address));
            }
        }

        /// <summary>
        /// Hands the current device map to listeners through CurrentDeviceInfoChanged.
        /// </summary>
        private void EndDiscovery()
        {
            OnDeviceInfoChanged(new DeviceInfoEventArgs(_devicesInNetwork));
        }

        private void DhcpOnOff(bool on)
        {
            OnDhcpOnOffInfoChanged(new DhcpOnOffInfoEventArgs(on));
        }

        /// <summary>
        /// Pairs every IPv4 unicast address on an interface that is up with the broadcast address
        /// of its subnet; discovery then sends to that broadcast address.
        /// </summary>
        private IEnumerable<KeyValuePair<IPAddress, IPAddress>> GetLocalNetworkInterface()
        {
            IDictionary<IPAddress, IPAddress> hostAddresses = new Dictionary<IPAddress, IPAddress>();
            var interfaces = NetworkInterface.GetAllNetworkInterfaces();
            foreach (var networkInterface in interfaces.Where(n=>n.OperationalStatus == OperationalStatus.Up))
            {
                
                foreach (var addr in networkInterface.GetIPProperties().UnicastAddresses)
                {
                    // IPv6 addresses and addresses without a mask are skipped, because the
                    // broadcast calculation needs a four-byte IPv4 mask.
                    if (addr.Address.AddressFamily == AddressFamily.InterNetwork && addr.IPv4Mask != null)
                    {
                        var maskAddress = CalculateBroadcastAddress(addr.Address, addr.IPv4Mask);
                        hostAddresses.Add(addr.Address, maskAddress);
                    }
                }
            }
            return hostAddresses;
        }

        private IPAddress CalculateBroadcastAddress(IPAddress ip, IPAddress subnetmask)
        {
            // Determine inverted-mask from mask
            var invertedSubnetmask = subnetmask.GetAddressBytes();
            InvertArray(invertedSubnetmask);

            // Apply OR operation with inverted-subnetmask on provided IP address to calculate broadcast address
            var ipBytes = ip.GetAddressBytes();
            var broadcastBytes = new Byte[4];

            // Iterate through all 4 bytes of the address
            for (int i = 0; i < 4; i++)
            {
                broadcastBytes[i] = (Byte)(invertedSubnetmask[i] | ipBytes[i]);
            }
            return new IPAddress(broadcastBytes);
        }

        /// <summary>
        /// Inverts each byte in place, so the caller's array is changed and nothing is returned.
        /// </summary>
        private static void InvertArray(byte[] array)
        {
            for (int i = 0; i < array.Length; i++)
            {
                array[i] = (Byte)~array[i];

            }
        }

        /// <summary>
        /// Discovers devices on each local IPv4 interface in turn. The socket for each local
        /// address is created once, bound to that address on port 7000, and kept for all later
        /// calls. The discovery command goes to the subnet broadcast address on the same port, up
        /// to three times, and each reply is checked and recorded with the local address it came
        /// through. An exception on any interface stops the whole loop and surfaces as a
        /// CommunicationException.
        /// </summary>
        private void UdpBroadcast()
        {
            const int port = 7000; // Port for the discovery process is fixed for the gui

            KeyValuePair<Socket, int> socket;

            foreach (var ip in GetLocalNetworkInterface())
            {
                var discoveryFinished = true;
                if (_socketOfNetworkInterface == null)
                {
                    _socketOfNetworkInterface = new Dictionary<IPAddress, KeyValuePair<Socket, int>>();
                }

                if (!_socketOfNetworkInterface.ContainsKey(ip.Key))
                {
                    var s = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
                    _socketOfNetworkInterface.Add(ip.Key, new KeyValuePair<Socket, int>(s, port));
                }

                try
                {
                    _socketOfNetworkInterface.TryGetValue(ip.Key, out socket);
                    var s = socket.Key;
                    var ep = new IPEndPoint(ip.Key, socket.Value);
                    s.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Broadcast, 1);

                    // A socket kept from an earlier discovery is already bound, and binding it
                    // again would throw.
                    if (!s.IsBound)
                    {
                        s.Bind(ep);
                    }

                    // Send 3 Udp broadcasts to gather all the DiscoveryReceivers in the network
                    var recEp = new IPEndPoint(ip.Value, socket.Value);

                    // A further broadcast goes out only if the previous round got at least one
                    // reply. A round with no reply within the timeout leaves discoveryFinished
                    // false, so no further broadcast is sent on this interface.
                    for (var i = 0; i < 3; i++)
                    {
                        if (discoveryFinished)
                        {
                            s.SendTo(Commands.GetDiscoveryCmd, recEp);
                            discoveryFinished = false;

                            var startTime = DateTime.Now;
                            while (DateTime.Now - startTime < _timeout)
                            {
                                if (s.Poll(50, SelectMode.SelectRead))
                                {
                                    var arr = new byte[s.Available];
                                    // Starting value only; ReceiveFrom fills in the sender's
                                    // address and port.
                                    EndPoint endPoint = new IPEndPoint(IPAddress.Any, socket.Value);
                                    var remaining = s.ReceiveFrom(arr, ref endPoint);
                                    // The returned byte count trims the buffer to what was
                                    // actually received before CheckUdpBroadcastResponse compares
                                    // it.
                                    var reply = new byte[remaining];
                                    Array.Copy(arr, 0, reply, 0, reply.Length);
                                    CheckUdpBroadcastResponse(reply, endPoint, ip.Key);
                                    discoveryFinished = true;
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    throw new CommunicationException(ex.Message);
                }
            }
        }

        /// <summary>
        /// Accepts a datagram as a discovery answer only if it equals the discovery command byte
        /// for byte; anything else is ignored silently. A sender equal to the local interface
        /// address is skipped, and so is a device that is already recorded.
        /// </summary>
        private void CheckUdpBroadcastResponse(byte[] response, EndPoint ep, IPAddress localNetworkIp)
        {
            if (response.Length == Commands.GetDiscoveryCmd.Length)
            {
                for (var i = 0; i < response.Length; i++)
                {
                    if (response[i] != Commands.GetDiscoveryCmd[i])
                    {
                        return;
                    }
                }

                var address = ((IPEndPoint)ep).Address;
                // Add discovered Devices to the list of devices in the network
                if (!address.Equals(localNetworkIp) && !_devicesInNetwork.ContainsKey(address))
                {
                    _devicesInNetwork.Add(address, new Device(address, localNetworkIp));
                }
            }
        }

        /// <summary>
        /// Parses a get reply with the decoder suited to the command and stores the result on the
        /// device at ep.Address. Serial is read as ASCII; MAC, brand, channels and hardware type
        /// use the numeric form; IP, netmask and gateway use the IP form. A GetIpCmd reply re-keys
        /// the entry when the device reports a different address.
        /// </summary>
        private void CheckResponse(byte[] response, string cmd, IPEndPoint ep, IPAddress localNetworkIp)
        {
            switch (cmd)
            {
                case "GetSerialCmd":
                    {
                        var reply = InterpretGetResponse(response);
                        SetSerialNr(ep.Address, reply.Data);
                        break;
                    }
                case "GetMacAddrCmd":
                    {
                        var reply = InterpretGetResponseHex(response);
                        SetMacAddr(ep.Address, reply.Data);
                        break;
                    }
                case "GetIpCmd":
                    {
                        var reply = InterpretGetResponseIpAddr(response);
                        SetIpAddress(ep.Address, IPAddress.Parse(reply.Data), localNetworkIp);
                        break;
                    }
                case "GetNetmaskCmd":
                    {
                        var reply = InterpretGetResponseIpAddr(response);
                        SetNetmask(ep.Address, IPAddress.Parse(reply.Data));
                        break;
                    }
                case "GetGatewayCmd":
                    {
                        var reply = InterpretGetResponseIpAddr(response);
                        SetGateway(ep.Address, IPAddress.Parse(reply.Data));
                        break;
                    }
                case "GetDHCPOnOffCmd":
                    {
                        var reply = InterpretGetResponseDhcpOnOff(response);
                        DhcpOnOff(reply);
                        break;
                    }
                case "GetBrandCmd":
                    {
                        var reply = InterpretGetResponseHex(response);
                        SetBrand(ep.Address, reply.Data);
                        break;
                    }
                case "GetChannelsCmd":
                    {
                        var reply = InterpretGetResponseHex(response);
                        SetChannels(ep.Address, reply.Data);
                        break;
                    }
                case "GetHwTypeCmd":
                    {
                        var reply = InterpretGetResponseHex(response);
                        SetHwType(ep.Address, reply.Data);
                        break;
                    }
                default:
                    throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "The Cmd: {0} is not supported !", cmd));
            }
        }

        /// <summary>
        /// Handles replies to set commands. Each reply is passed to SetResponse.Deserialize, and
        /// only SetIpCmd then moves the stored device from ep.Address to addressNew.
        /// </summary>
        private void CheckResponse(byte[] response, string cmd, IPEndPoint ep, string addressNew, IPAddress localNetworkIp)
        {
            switch (cmd)
            {
                case "SetIpCmd":
                    // The new IP is recorded only after the reply is deserialized, so if
                    // Deserialize throws, the map keeps the old address.
                    CheckSetResponse(response);
                    SetIpAddress(ep.Address, IPAddress.Parse(addressNew), localNetworkIp);
                    break;
                case "SetNetmaskCmd":
                    CheckSetResponse(response);
                    break;
                case "SetGatewayCmd":
                    CheckSetResponse(response);
                    break;
                default:
                    throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "The Cmd: {0} is not supported !", cmd));
            }
        }

        private GetResponse InterpretGetResponse(byte[] response)
        {
            var reply = new GetResponse();
            reply.DeserializeAscii(response);
            return reply;
        }

        private GetResponse InterpretGetResponseHex(byte[] response)
        {
            var reply = new GetResponse();
            reply.DeserializeNumeric(response);
            return reply;
        }

        private GetResponse InterpretGetResponseIpAddr(byte[] response)
        {
            var reply = new GetResponse();
            reply.DeserializeIp(response);
            return reply;
        }

        /// <summary>
        /// Reads the DHCP state. The reply data must be exactly "0" or "1"; anything else throws
        /// ArgumentException.
        /// </summary>
        private bool InterpretGetResponseDhcpOnOff(byte[] response)
        {
            var reply = new GetResponse();
            reply.DeserializeDhcpBool(response);
            switch (reply.Data)
            {
                case "0":
                    return false;
                case "1":
                    return true;
                default:
                    throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "The response data should be 0 or 1 !"));
            }
        }

        private void CheckSetResponse(byte[] response)
        {
            var reply = new SetResponse();
            reply.Deserialize(response);
        }

        /// <summary>
        /// Raises CurrentDeviceInfoChanged only when a handler is attached; with none, the call
        /// does nothing.
        /// </summary>
        private void OnDeviceInfoChanged(DeviceInfoEventArgs e)    
        {
            if(CurrentDeviceInfoChanged != null)
            {
                CurrentDeviceInfoChanged(this, e);
            }
        }

        /// <summary>
        /// Raises CurrentDhcpOnOffInfoChanged only when a handler is attached.
        /// </summary>
        private void OnDhcpOnOffInfoChanged(DhcpOnOffInfoEventArgs e)
        {
            if (CurrentDhcpOnOffInfoChanged != null)
            {
                CurrentDhcpOnOffInfoChanged(this, e);
            }
        }
        #endregion
    }
}
