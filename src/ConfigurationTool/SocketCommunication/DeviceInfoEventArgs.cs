using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;

namespace ConfigurationTool.SocketCommunication
{
    /// <summary>
    /// Carries the devices found by a discovery.
    /// </summary>
    public class DeviceInfoEventArgs : EventArgs
    {
        public DeviceInfoEventArgs(Dictionary<IPAddress, Device> devices)
        {
            Devices = devices.Values.ToList();
        }

        /// <summary>
        /// The devices found, copied when the event is raised.
        /// </summary>
        public IEnumerable<Device> Devices { get; private set; }
    }
}
