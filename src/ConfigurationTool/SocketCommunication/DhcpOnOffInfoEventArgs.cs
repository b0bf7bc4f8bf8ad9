using System;

namespace ConfigurationTool.SocketCommunication
{
    /// <summary>
    /// Carries the DHCP state a device reported.
    /// </summary>
    public class DhcpOnOffInfoEventArgs : EventArgs
    {
        public DhcpOnOffInfoEventArgs(bool on)
        {
            On = on;
        }

        /// <summary>
        /// True when the device takes its network settings from DHCP.
        /// </summary>
        public bool On { get; private set; }
    }
}
