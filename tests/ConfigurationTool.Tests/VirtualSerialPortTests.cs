/*
 * Drives CommunicationManager's serial commands end to end over a virtual serial port, and also
 * runs the tool's executable under mono. The constructor picks the first listed port, and each
 * test reaches it through Open, which closes the port and then initializes it at 9600 baud, no
 * parity, one stop bit and eight data bits. Map sends the mapping sequence in order: the initial
 * command, then the IP, the TCP port and connect. Dispose reopens the same port and disconnects,
 * so a mapping made by one test does not leak into the next one run on the shared manager.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using ConfigurationTool.ComCommunication;
using Microsoft.Win32;
using Xunit;

namespace ConfigurationTool.Tests
{
    /// <summary>
    /// The serial jobs, through CommunicationManager and the program, against the virtual serial
    /// port driver stand-in (stubs/vserial.py) and the device stand-in.
    /// </summary>
    public class VirtualSerialPortTests : IDisposable
    {
        private const string Device = "198.51.100.11";

        private readonly CommunicationManager _manager = CommunicationManager.Instance;
        private readonly string _port;

        public VirtualSerialPortTests()
        {
            // Index 0 means the constructor throws when no virtual ports are listed, which fails
            // every test in the class before it runs.
            _port = _manager.GetVirtualSerialPorts()[0];
        }

        public void Dispose()
        {
            // The port is reopened because a test may have closed it or left the manager on
            // another path, such as the pseudo-terminal or the missing device.
            Open(_port);
            _manager.SendConfigDisconnectCommand();
            _manager.ClosePort();
        }

        private void Open(string port)
        {
            // Closing first lets Open be called again on an open port or switch to a different
            // path, as Map, Dispose and the error test all do.
            _manager.ClosePort();
            _manager.Initialize("9600", "None", "1", "8", port);
            _manager.OpenPort();
        }

        private void Map(string ip, string tcpPort)
        {
            Open(_port);
            _manager.SendInitialCmd();
            _manager.SendConfigSetIpCommand(ip);
            _manager.SendConfigSetPortCommand(tcpPort);
            _manager.SendConfigConnectCommand();
        }

        [Fact]
        public void PortListHoldsOnlyTheDriversPortsSorted()
        {
            const string key = @"HARDWARE\DEVICEMAP\SERIALCOMM";
            using (RegistryKey serialComm = Registry.LocalMachine.CreateSubKey(key))
            {
                // Registers an ordinary serial device that the list must leave out; the finally
                // block deletes it again, even when an assertion fails.
                serialComm.SetValue(@"\Device\Serial0", "/dev/ttyS0");
            }
            try
            {
                string[] ports = _manager.GetVirtualSerialPorts();

                Assert.True(ports.Length >= 2);
                Assert.DoesNotContain("/dev/ttyS0", ports);
                // Compares the list with an ordinal-sorted copy of itself, so a name ending in
                // "10" must come before one ending in "2".
                Assert.Equal(ports.OrderBy(p => p, StringComparer.Ordinal), ports);
            }
            finally
            {
                using (RegistryKey serialComm = Registry.LocalMachine.CreateSubKey(key))
                {
                    serialComm.DeleteValue(@"\Device\Serial0");
                }
            }
        }

        [Fact]
        public void MappingConnectsThePortToTheDevice()
        {
            Map(Device, "8000");

            Assert.Equal("connected", _manager.SendConfigGetStatCommand());
            Assert.Equal(Device, _manager.SendConfigGetIpCommand());
        }

        [Fact]
        public void DisconnectClosesTheConnection()
        {
            Map(Device, "8000");

            _manager.SendConfigDisconnectCommand();

            Assert.Equal("disconnected", _manager.SendConfigGetStatCommand());
        }

        [Fact]
        public void ReconnectKeepsThePortConnected()
        {
            Map(Device, "8000");
            _manager.SendConfigDisconnectCommand();

            _manager.SendConfigReconnectCommand();

            Assert.Equal("connected", _manager.SendConfigGetStatCommand());
        }

        [Fact]
        public void DriverInstallerAddsAPort()
        {
            int before = _manager.GetVirtualSerialPorts().Length;

            Assert.Equal(0, DriverInstallation.InstallVirtualSerialDriver());
            // The installer must report 0 and add exactly one port to the list.
            Assert.Equal(before + 1, _manager.GetVirtualSerialPorts().Length);
        }

        [Fact]
        public void ProgramStartedWithConnectionsConnectsAndCloses()
        {
            string exe = typeof(EthernetConfigurationToolForm).Assembly.Location;
            // The single argument pairs a device with a port as "ip=port"; the executable path is
            // quoted so that spaces in it survive.
            using (Process program = Process.Start(new ProcessStartInfo("mono", "\"" + exe + "\" " + Device + "=" + _port) { UseShellExecute = false }))
            {
                // WaitForExit returns false if the program is still running after 60 seconds,
                // which fails the test.
                Assert.True(program.WaitForExit(60000));
                Assert.Equal(0, program.ExitCode);
            }

            // The program has exited, so reopening the port checks that its mapping persists after
            // it closes.
            Open(_port);
            Assert.Equal("connected", _manager.SendConfigGetStatCommand());
            Assert.Equal(Device, _manager.SendConfigGetIpCommand());
        }

        [Fact]
        public void ProgramRejectsAnArgumentThatDoesNotParse()
        {
            string exe = typeof(EthernetConfigurationToolForm).Assembly.Location;
            var startInfo = new ProcessStartInfo("mono", "\"" + exe + "\" -r x") { UseShellExecute = false, RedirectStandardError = true };
            using (Process program = Process.Start(startInfo))
            {
                // Standard error is read to the end before waiting, so a full pipe cannot stall
                // both the child and the wait.
                string error = program.StandardError.ReadToEnd();
                Assert.True(program.WaitForExit(60000));
                Assert.Equal(1, program.ExitCode);
                Assert.StartsWith("Usage:", error);
            }
        }

        [Fact]
        public void ErrorAnswerAndSilentOrMissingPortRaiseCommunicationException()
        {
            // Nothing listens on port 1 of the PC's own address, so the driver answers ERROR.
            Assert.Throws<CommunicationException>(() => Map("198.51.100.1", "1"));
            // A failed mapping must leave the status at disconnected.
            Assert.Equal("disconnected", _manager.SendConfigGetStatCommand());

            // The slave side of a new pseudo-terminal opens like a serial port but never answers,
            // so the initial command gets no reply.
            int master = posix_openpt(2 /* O_RDWR */);
            try
            {
                // grantpt and unlockpt must both succeed before the slave named by ptsname can be
                // opened.
                Assert.Equal(0, grantpt(master));
                Assert.Equal(0, unlockpt(master));
                Open(Marshal.PtrToStringAnsi(ptsname(master)));
                Assert.Throws<CommunicationException>(() => _manager.SendInitialCmd());
            }
            finally
            {
                // The managed port is closed before the master descriptor that backs it.
                _manager.ClosePort();
                close(master);
            }

            // Initialize accepts a path that does not exist; the exception is expected only from
            // OpenPort.
            _manager.Initialize("9600", "None", "1", "8", "/dev/no-such-port");
            Assert.Throws<CommunicationException>(() => _manager.OpenPort());
        }

        [DllImport("libc")]
        private static extern int posix_openpt(int flags);

        [DllImport("libc")]
        private static extern int grantpt(int fd);

        [DllImport("libc")]
        private static extern int unlockpt(int fd);

        [DllImport("libc")]
        private static extern IntPtr ptsname(int fd);

        [DllImport("libc")]
        private static extern int close(int fd);
    }
}
