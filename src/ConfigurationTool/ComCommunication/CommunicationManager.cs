using System;
using System.Globalization;
using System.IO.Ports;
using System.Linq;
using Microsoft.Win32;

namespace ConfigurationTool.ComCommunication
{
    /// <summary>
    /// Configures the virtual serial port driver through one of its ports. Each command is one
    /// ASCII line "VSP:&lt;COMMAND&gt;[ &lt;argument&gt;]" ending in CR LF, and the driver answers
    /// with one line, or with "ERROR &lt;text&gt;".
    /// </summary>
    public class CommunicationManager
    {
        #region fields

        /// <summary>
        /// The driver registers each of its ports here, as a string value whose name starts with
        /// VirtualPortPrefix and whose data is the port name.
        /// </summary>
        private const string SerialCommKey = @"HARDWARE\DEVICEMAP\SERIALCOMM";
        private const string VirtualPortPrefix = @"\Device\VSerial";

        /// <summary>
        /// How long an answer of the driver may take.
        /// </summary>
        private const int ReadTimeout = 5000;

        private SerialPort _serialPort;

        #endregion

        #region properties

        private static CommunicationManager _instance;
        /// <summary>
        /// Created on first access. The single instance holds the port that Initialize set up.
        /// </summary>
        public static CommunicationManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new CommunicationManager();
                }
                return _instance;
            }
        }

        #endregion

        #region methods

        /// <summary>
        /// Sets up the port from the texts of its settings, e.g. "9600", "None", "1", "8". The port
        /// is opened by OpenPort.
        /// </summary>
        public void Initialize(string baudRate, string parity, string stopBits, string dataBits, string portName)
        {
            try
            {
                _serialPort = new SerialPort(portName,
                    int.Parse(baudRate, CultureInfo.InvariantCulture),
                    (Parity)Enum.Parse(typeof(Parity), parity),
                    int.Parse(dataBits, CultureInfo.InvariantCulture),
                    (StopBits)Enum.Parse(typeof(StopBits), stopBits));
                _serialPort.NewLine = "\r\n";
                _serialPort.ReadTimeout = ReadTimeout;
                _serialPort.WriteTimeout = ReadTimeout;
            }
            catch (Exception ex)
            {
                throw new CommunicationException(ex.Message);
            }
        }

        public void OpenPort()
        {
            try
            {
                _serialPort.Open();
            }
            catch (Exception ex)
            {
                throw new CommunicationException(ex.Message);
            }
        }

        /// <summary>
        /// Does nothing when no port is open.
        /// </summary>
        public void ClosePort()
        {
            if (_serialPort != null && _serialPort.IsOpen)
            {
                _serialPort.Close();
            }
        }

        /// <summary>
        /// Returns the port names of the driver's ports, sorted. Other serial ports are not listed.
        /// </summary>
        public string[] GetVirtualSerialPorts()
        {
            try
            {
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(SerialCommKey))
                {
                    if (key == null)
                    {
                        return new string[0];
                    }
                    return key.GetValueNames()
                        .Where(name => name.StartsWith(VirtualPortPrefix, StringComparison.Ordinal))
                        .Select(name => key.GetValue(name).ToString())
                        .OrderBy(port => port, StringComparer.Ordinal)
                        .ToArray();
                }
            }
            catch (Exception ex)
            {
                throw new CommunicationException(ex.Message);
            }
        }

        public void SendInitialCmd()
        {
            SendConfigCommand("INIT");
        }

        /// <summary>
        /// Returns "connected" or "disconnected".
        /// </summary>
        public string SendConfigGetStatCommand()
        {
            return SendConfigCommand("GETSTAT");
        }

        /// <summary>
        /// Returns the address the port is mapped to, or an empty string.
        /// </summary>
        public string SendConfigGetIpCommand()
        {
            return SendConfigCommand("GETIP");
        }

        public void SendConfigSetIpCommand(string ip)
        {
            SendConfigCommand("SETIP " + ip);
        }

        public void SendConfigSetPortCommand(string port)
        {
            SendConfigCommand("SETPORT " + port);
        }

        /// <summary>
        /// The driver opens the TCP connection to the address and port set before.
        /// </summary>
        public void SendConfigConnectCommand()
        {
            SendConfigCommand("CONNECT");
        }

        public void SendConfigDisconnectCommand()
        {
            SendConfigCommand("DISCONNECT");
        }

        public void SendConfigReconnectCommand()
        {
            SendConfigCommand("RECONNECT");
        }

        /// <summary>
        /// Writes one command line to the open port and returns the driver's answer. An ERROR
        /// answer, no answer within ReadTimeout or a port that is not open throw
        /// CommunicationException.
        /// </summary>
        private string SendConfigCommand(string command)
        {
            try
            {
                _serialPort.DiscardInBuffer();
                _serialPort.WriteLine("VSP:" + command);
                string answer = _serialPort.ReadLine();
                if (answer.StartsWith("ERROR", StringComparison.Ordinal))
                {
                    throw new CommunicationException(answer.Substring("ERROR".Length).Trim());
                }
                return answer;
            }
            catch (Exception ex)
            {
                throw new CommunicationException(ex.Message);
            }
        }

        #endregion
    }
}
