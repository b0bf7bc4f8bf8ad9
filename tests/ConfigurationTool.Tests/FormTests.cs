/*
 * Tests drive EthernetConfigurationToolForm the way a user would: they call its private click
 * handlers through reflection, read its private controls by field name, and check the status
 * label, the port list and the mapped-device dictionary. xUnit builds a new instance of this
 * class, and so a new form, for each test. Dispose then detaches that form from the shared
 * IpCommunication and sends DISCONNECT on every driver port, so no test starts with another test's
 * mappings. All helpers share CommunicationManager.Instance and its single port, so each one
 * closes what it opens.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using ConfigurationTool.ComCommunication;
using ConfigurationTool.SocketCommunication;
using Xunit;

namespace ConfigurationTool.Tests
{
    /// <summary>
    /// The window's serial jobs, through its own handlers as a user's clicks and choices reach
    /// them, against the device and driver stand-ins.
    /// </summary>
    public class FormTests : IDisposable
    {
        /// <summary>
        /// The form is built with an empty connection list, so it has no start-up mappings of its
        /// own to make.
        /// </summary>
        private readonly EthernetConfigurationToolForm _form = new EthernetConfigurationToolForm(false, new Dictionary<IPAddress, string>(), 0);

        public void Dispose()
        {
            Unregister(_form);
            // Each pass sets up the singleton's single port again, so the port is closed before
            // the next one is initialized. A driver answer of ERROR makes
            // SendConfigDisconnectCommand throw CommunicationException.
            foreach (string port in CommunicationManager.Instance.GetVirtualSerialPorts())
            {
                CommunicationManager.Instance.Initialize("9600", "None", "1", "8", port);
                CommunicationManager.Instance.OpenPort();
                CommunicationManager.Instance.SendConfigDisconnectCommand();
                CommunicationManager.Instance.ClosePort();
            }
        }

        /// <summary>
        /// A window registers itself with the shared IpCommunication; later searches must not
        /// reach it.
        /// </summary>
        private static void Unregister(EthernetConfigurationToolForm form)
        {
            // Pairs each IpCommunication event name with the name of the form method that handles
            // it.
            var handlers = new Dictionary<string, string>
            {
                { "CurrentDeviceInfoChanged", "OnDeviceInfoChanged" },
                { "CurrentDhcpOnOffInfoChanged", "OnDhcpOnOffInfoChanged" },
            };
            foreach (KeyValuePair<string, string> handler in handlers)
            {
                EventInfo info = typeof(IpCommunication).GetEvent(handler.Key);
                // RemoveEventHandler only removes a delegate equal to the one that was added,
                // meaning the same target and method. CreateDelegate rebuilds such a delegate from
                // the form and the method name.
                info.RemoveEventHandler(IpCommunication.Instance, Delegate.CreateDelegate(info.EventHandlerType, form, handler.Value));
            }
        }

        /// <summary>
        /// GetField returns null for an unknown name, which makes the call throw. Passing a form
        /// reads that window instead of the test's own.
        /// </summary>
        private T Get<T>(string field, EthernetConfigurationToolForm form = null)
        {
            return (T)typeof(EthernetConfigurationToolForm).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form ?? _form);
        }

        /// <summary>
        /// The finally block closes the port even when GETIP answers ERROR and the call throws.
        /// </summary>
        private static string MappedAddress(string port)
        {
            CommunicationManager.Instance.Initialize("9600", "None", "1", "8", port);
            CommunicationManager.Instance.OpenPort();
            try
            {
                return CommunicationManager.Instance.SendConfigGetIpCommand();
            }
            finally
            {
                CommunicationManager.Instance.ClosePort();
            }
        }

        /// <summary>
        /// Calls the handler with a null sender and empty args. The exception reflection wraps
        /// around the handler's own is unwrapped, so a failing test shows the handler's error.
        /// </summary>
        private void Click(string handler)
        {
            try
            {
                typeof(EthernetConfigurationToolForm).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(_form, new object[] { null, EventArgs.Empty });
            }
            catch (TargetInvocationException ex)
            {
                throw ex.InnerException;
            }
        }

        private ListBox Devices { get { return Get<ListBox>("_listBoxDevices"); } }

        private ComboBox Ports { get { return Get<ComboBox>("_comboBoxVirtualSerialPort"); } }

        /// <summary>
        /// The text stays empty until a job writes a message. StartupTryWaitsWhileTheWindowIsBusy
        /// waits on exactly that.
        /// </summary>
        private string Status { get { return Get<ToolStripStatusLabel>("_toolStripStatusLabel").Text; } }

        private void Select(string address)
        {
            foreach (string entry in Devices.Items)
            {
                if (entry.StartsWith(address + " ", StringComparison.Ordinal))
                {
                    Devices.SelectedItem = entry;
                }
            }
        }

        [Fact]
        public void CreateComAddsAPortToTheList()
        {
            int before = Ports.Items.Count;

            // Setting SelectedItem raises the combo box's selection events just as a user's choice
            // would. That lets the form run the driver setup without a click handler.
            Ports.SelectedItem = "Create COM...";

            Assert.Equal(before + 1, Ports.Items.Count);
            Assert.Equal("Driver successfully installed !", Status);
        }

        [Fact]
        public void DisconnectingAPortMappedToAnotherDeviceRemovesThatMapping()
        {
            // The search fills the device list that Select looks through.
            Click("_buttonSearchDevices_Click");
            Select("198.51.100.10");
            Ports.SelectedIndex = 0;
            Click("_buttonMapPort_Click");
            Assert.True(Get<IDictionary>("_mappedDevices").Contains(IPAddress.Parse("198.51.100.10")));

            Select("198.51.100.11");
            Ports.SelectedIndex = 0;
            // The second device is selected, but the port is the one mapped to the first. The
            // asserts show that the port decides what is disconnected: the first device's mapping
            // and its grid cell are cleared.
            Click("_buttonDisconnectComPort_Click");

            Assert.Empty(Get<IDictionary>("_mappedDevices"));
            Assert.Equal(string.Empty, Get<DataGridView>("_dataGridViewMappedDevices").Rows[0].Cells[0].Value);
        }

        [Fact]
        public void ConnectToADeviceThatDoesNotAnswerShowsTheError()
        {
            Click("_buttonSearchDevices_Click");
            // A device listed by an earlier search that has left the network since.
            Devices.Items.Add("198.51.100.99 - TPG 361 - 44010009");
            Select("198.51.100.99");
            Ports.SelectedIndex = 0;

            // The map attempt must fail with an error status and must not record the address in
            // _mappedDevices.
            Click("_buttonMapPort_Click");

            Assert.StartsWith("ERROR:", Status);
            Assert.Empty(Get<IDictionary>("_mappedDevices"));
        }

        [Fact]
        public void StartupTryWaitsWhileTheWindowIsBusy()
        {
            // Nothing answers at .98, so the one try takes the driver's connect timeout.
            string port = CommunicationManager.Instance.GetVirtualSerialPorts()[1];
            // One start-up connection on the second driver port, with zero retries.
            var conns = new Dictionary<IPAddress, string> { { IPAddress.Parse("198.51.100.98"), port } };
            using (var form = new EthernetConfigurationToolForm(false, conns, 0))
            {
                try
                {
                    // A click that keeps the window busy past the time of the first try.
                    Thread.Sleep(2000);
                    // Sleeping on the thread that created the window holds it busy. This check
                    // confirms the start-up try has not set the port's address during that time.
                    Assert.NotEqual("198.51.100.98", MappedAddress(port));

                    // Pumps the message loop for at most ten seconds. DoEvents lets the form's
                    // waiting start-up work run on this thread until it writes a status.
                    DateTime end = DateTime.Now.AddSeconds(10);
                    while (Get<ToolStripStatusLabel>("_toolStripStatusLabel", form).Text.Length == 0 && DateTime.Now < end)
                    {
                        Application.DoEvents();
                        Thread.Sleep(50);
                    }
                    Assert.Equal("ERROR: Unable to establish all connections.", Get<ToolStripStatusLabel>("_toolStripStatusLabel", form).Text);
                    // The connect fails because nothing answers, yet the address was already set
                    // on the port.
                    Assert.Equal("198.51.100.98", MappedAddress(port));
                }
                finally
                {
                    // Runs even when an assert fails, so this second form is never left subscribed
                    // to the singleton.
                    Unregister(form);
                }
            }
        }
    }
}
