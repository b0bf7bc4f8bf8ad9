using System;
using System.Diagnostics;
using System.IO;

namespace ConfigurationTool.ComCommunication
{
    /// <summary>
    /// Runs the setup of the virtual serial port driver, which makes a new virtual port.
    /// </summary>
    public static class DriverInstallation
    {
        private const string SetupProgram = "VirtualSerialDriverSetup";

        /// <summary>
        /// Starts the setup program in the application's folder and waits for it. Returns its exit
        /// code (0: a new port was made, 1: a reboot is needed, other: failed), or -1 when it
        /// cannot be started.
        /// </summary>
        public static int InstallVirtualSerialDriver()
        {
            try
            {
                var startInfo = new ProcessStartInfo(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, SetupProgram))
                {
                    UseShellExecute = false
                };
                using (Process setup = Process.Start(startInfo))
                {
                    setup.WaitForExit();
                    return setup.ExitCode;
                }
            }
            catch (Exception)
            {
                return -1;
            }
        }
    }
}
