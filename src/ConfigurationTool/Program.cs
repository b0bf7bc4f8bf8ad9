using System;
using System.Collections.Generic;
using System.Net;
using System.Windows.Forms;

namespace ConfigurationTool
{
    static class Program
    {
        private const string Usage = "Usage: ConfigurationTool [-v] [-r RETRIES] [IP=PORT ...]";

        /// <summary>
        /// "-v" sets verbose mode, "-r N" the number of start-up connection attempts, and each
        /// "IP=PORT" adds a connection that is made at start. Any other argument prints the usage
        /// and exits with 1.
        /// </summary>
        [STAThread]
        static int Main(string[] args)
        {
            bool verboseMode = false;
            int retries = EthernetConfigurationToolForm.STARTUP_CONN_ATTEMPTS_DEFAULT;
            var conns = new Dictionary<IPAddress, string>();

            for (int i = 0; i < args.Length; i++)
            {
                string[] conn = args[i].Split(new[] { '=' }, 2);
                IPAddress ip;
                if (args[i] == "-v")
                {
                    verboseMode = true;
                }
                else if (args[i] == "-r" && i + 1 < args.Length && int.TryParse(args[i + 1], out retries))
                {
                    i++;
                }
                else if (conn.Length == 2 && IPAddress.TryParse(conn[0], out ip) && conn[1].Length > 0)
                {
                    conns[ip] = conn[1];
                }
                else
                {
                    Console.Error.WriteLine(Usage);
                    return 1;
                }
            }

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new EthernetConfigurationToolForm(verboseMode, conns, retries));
            return 0;
        }
    }
}
