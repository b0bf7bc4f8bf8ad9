/*
 * Runs a Windows Forms window that finds devices on the local network by UDP broadcast, shows
 * their picture, serial number and MAC address, reads and writes their IP settings, and maps each
 * device to a virtual serial port by sending configuration commands over that port. Found devices
 * arrive through IpCommunication events into _devicesInNetwork and the list box, whose entry text
 * is split on '-' wherever a device's IP or serial number is needed. _mappedDevices records device
 * IP to port name and drives the mapping grid and the port combobox lock. Every serial step goes
 * through the shared CommunicationManager instance: initialize with a port name, open, send
 * commands with short pauses, close in a finally block. When the constructor gets startup pairs, a
 * UI timer resends connect commands each tick, removes pairs whose port reports "connected", and
 * exits the application once none remain or stops with an error after the retry budget.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using ElnoVio.Controls;
using ConfigurationTool.ComCommunication;
using ConfigurationTool.SocketCommunication;
using System.Net;
using System.Net.NetworkInformation;

using System.Text.RegularExpressions;
using System.IO;
using System.Reflection;
using System.Diagnostics;
using System.Globalization;
using System.Drawing;
using System.Threading;

namespace ConfigurationTool 
{
    public class EthernetConfigurationToolForm : System.Windows.Forms.Form
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Button _buttonSearchDevices;
        private System.Windows.Forms.ListBox _listBoxDevices;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Label _labelNetworkDevices;
        private System.Windows.Forms.TabControl _tabControl;
        private System.Windows.Forms.TabPage _tabPageNetworkSettings;
        private System.Windows.Forms.TabPage _tabPageVirtualSerialPort;
        private System.Windows.Forms.Button _buttonMapPort;
        private System.Windows.Forms.ComboBox _comboBoxVirtualSerialPort;
        private System.Windows.Forms.StatusStrip _statusStripEthernetConfiguration;
        private System.Windows.Forms.ToolStripStatusLabel _toolStripStatusLabel;
        private System.Windows.Forms.Label _MapDevicesLabel;
        private System.Windows.Forms.Label _labelMappedDevices;
        /// <summary>
        /// Filled only through OnDeviceInfoChanged and replaced entry-by-entry in
        /// UpdateDeviceAddress.
        /// </summary>
        private IList<Device> _devicesInNetwork; // list of devices found in network
        /// <summary>
        /// Holds one port name per device IP. CheckPortMappingPreconditions also refuses a port
        /// that any entry already uses, so mappings made by the Connect button keep ports distinct
        /// as well.
        /// </summary>
        private IDictionary<IPAddress, string> _mappedDevices; // list of mapped devices and used COM Port
        private System.Windows.Forms.Label _labelSelectedDevice;
        private System.Windows.Forms.Label _labelSeparator;
        private System.Windows.Forms.Button _buttonDisconnectComPort;
        private System.Windows.Forms.Button _buttonReconnect;
        private System.Windows.Forms.GroupBox _groupBoxNetworkSettings;
        private System.Windows.Forms.Label _labelDefaultGateway;
        private System.Windows.Forms.Label _labelSubnetMask;
        private System.Windows.Forms.Label _labelIpAddress;
        
        private ElnoVio.Controls.IPAddressControl _ipAddrControl;
        private ElnoVio.Controls.IPAddressControl _subnetMaskControl;
        private ElnoVio.Controls.IPAddressControl _defaultGatewayControl;
        private System.Windows.Forms.Label _labelMacAdresse;
        private System.Windows.Forms.Label _labelDevice;
        private System.Windows.Forms.ImageList imageList1;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
        private System.Windows.Forms.Label _labelMacAddressContent;
        private System.Windows.Forms.Label _labelDeviceContent;
        private System.Windows.Forms.Button _buttonCancelNetworkSettings;
        private System.Windows.Forms.Button _buttonSaveSettings;
        private System.Windows.Forms.RadioButton _radioButtonDHCP;
        private System.Windows.Forms.RadioButton _radioButtonManual;
        private System.Windows.Forms.TabPage _tabPageDeviceInfo;
        private System.Windows.Forms.Panel _panelDeviceTypeImg;
        /// <summary>
        /// Its text matches IPAddress.Any. It is sent as the new address when the device is told to
        /// take its settings from DHCP.
        /// </summary>
        private const string IPFROMDHCP = "0.0.0.0";      
        /// <summary>
        /// Stays open while its picture is shown, because an Image made by Image.FromStream reads
        /// from its stream for as long as the image lives. UpdateDeviceInfo swaps it and Dispose
        /// releases the last one.
        /// </summary>
        private System.IO.Stream _streamPicDevice;
        private System.Windows.Forms.DataGridView _dataGridViewMappedDevices;
        private System.Windows.Forms.DataGridViewTextBoxColumn ColDevice;
        private System.Windows.Forms.DataGridViewTextBoxColumn ColPort;

        /// <summary>
        /// When set, failure reports also carry the exception type and stack trace, and each
        /// startup tick shows its attempt number in the status strip.
        /// </summary>
        private bool verboseMode;

        /// <summary>
        /// Created only when startup pairs are given. Both exit paths in startupConnEstablish
        /// dispose it.
        /// </summary>
        private System.Windows.Forms.Timer startupConn_timer;
        /// <summary>
        /// Remaining startup attempts. It is set from startupConn_attempts when the timer starts
        /// and decremented once per tick.
        /// </summary>
        private int startupConn_counter;
        private const int startupConn_intervalSecs = 3;
        /// <summary>
        /// The constructor overwrites this default with its retries argument before any timer
        /// starts.
        /// </summary>
        private int startupConn_attempts = STARTUP_CONN_ATTEMPTS_DEFAULT;
        /// <summary>
        /// Device IP to port name pairs still waiting to report "connected". Entries are removed as
        /// they connect.
        /// </summary>
        private Dictionary<IPAddress, string> startupConns;

        public const int STARTUP_CONN_ATTEMPTS_DEFAULT = 20;

        /// <summary>
        /// Lets the status helpers pass themselves to Control.Invoke with one string argument.
        /// </summary>
        delegate void StringArgReturningVoidDelegate(string text);

        /// <summary>
        /// conns maps device IPs to the port names they are to be connected to at startup, and
        /// retries sets how many timer ticks may try before giving up.
        /// </summary>
        public EthernetConfigurationToolForm(bool verboseMode, Dictionary<IPAddress, string> conns, int retries)
        {
            this.verboseMode = verboseMode;
            InitializeComponent();
            SetFormStyle();
            // Fills the port combobox before any mapping exists. This step reads no mapping state.
            GetVirtualComPortToTCPAdapter();
            _mappedDevices = new Dictionary<IPAddress, string>();
            InitializeTitle();
            // The address controls must exist before the radio buttons change, because the DHCP
            // radio handler writes into them.
            InitializeIpAddressControls();
            InitializeRadioButtonSelection();
                 
            // All tabs stay disabled until UpdateSelectedDevice finds a selected device and
            // enables them.
            EnableTabControl(false);
            EnableVirtualSerialPortTab(false);
            EnableNetworkSettingsTab(false);
           

            this._tabControl.SelectedTab = this._tabPageDeviceInfo;

            _devicesInNetwork = new List<Device>();
            // The form subscribes to the shared IpCommunication instance. Found devices and DHCP
            // answers reach it only through these two handlers.
            IpCommunication.Instance.CurrentDeviceInfoChanged += OnDeviceInfoChanged;
            IpCommunication.Instance.CurrentDhcpOnOffInfoChanged += OnDhcpOnOffInfoChanged;


            // This must come before startIntervalToConnect, which copies the value into the tick
            // counter.
            startupConn_attempts = retries;
            // With an empty dictionary no timer is created and the form only waits for the user.
            if (conns.Count > 0)
            {
                startIntervalToConnect(conns);
            }
        }

        /// <summary>
        /// Joins items with ", " and puts " and " before the last one: ["a","b","c"] gives "a, b
        /// and c", and ["a"] gives "a". It reads list[0] without a check, so callers pass only
        /// non-empty lists.
        /// </summary>
        private string languageMergeList(List<string> list)
        {
            string str = list[0];

            for (int i = 1; i < list.Count; i++)
            {
                string cat = "";
                if (i + 1 == list.Count)
                {
                    cat = " and ";
                } else
                {
                    cat = ", ";
                }
                str += cat + list[i];
            }

            return str;
        }

        /// <summary>
        /// Runs on every startup tick and sends the full connect sequence to each pending pair
        /// again. It reports the outcome only on the tick where startupConn_counter has just
        /// reached 0, which is the final budgeted tick.
        /// </summary>
        private void HandleInitialConnections()
        {
            if (startupConns.Count > 0)
            {

                var succLog = new List<string>();
                var faillog = new List<string>();

                string logExceptions = "";
                foreach (IPAddress ip in startupConns.Keys)
                {
                    String port = startupConns[ip];
                    try
                    {
                        // Each pair reuses the shared manager: it is re-initialized for this port
                        // at 9600 baud, no parity, one stop bit and eight data bits before
                        // opening.
                        CommunicationManager.Initialize("9600", "None", "1", "8", port);
                        CommunicationManager.OpenPort();
                        // The pauses give the device time between commands. The sequence sets the
                        // target IP, sets TCP port 8000 and then asks it to connect.
                        Thread.Sleep(200);
                        CommunicationManager.SendConfigSetIpCommand(ip.ToString());
                        Thread.Sleep(100);
                        CommunicationManager.SendConfigSetPortCommand("8000");
                        Thread.Sleep(100);
                        CommunicationManager.SendConfigConnectCommand();
                        Thread.Sleep(500);
                        // A pair counts as a success here once the commands were sent without an
                        // exception. Whether it actually connected is checked later in
                        // startupConnEstablish.
                        succLog.Add(ip.ToString() + " to " + port);
                    }
                    catch (Exception e)
                    {
                        faillog.Add(ip.ToString() + " to " + port);
                        logExceptions +=
                        ("Failed to connect " + ip.ToString() + " to " + port +
                          "\n# MESSAGE: " + e.Message +
                          "\n");
                        // Without verbose mode only the message is collected. Verbose mode appends
                        // the exception type and stack trace, followed by a separator.
                        if (this.verboseMode)
                        {
                            logExceptions += "Type: " + e.GetType().Name + "\n" +
                          "# STACKTRACE: " + e.StackTrace + "\n" +
                          "#######################\n\n";
                        }
                    }
                    finally
                    {
                        // The port closes on success and on failure alike, so the next pair can
                        // initialize the shared manager again.
                        CommunicationManager.ClosePort();
                    }
                }
                string succStr = "";
                if (succLog.Count > 0)
                {
                    succStr = "Connected " + languageMergeList(succLog) + ". ";
                }
                string failStr = "";
                if (faillog.Count > 0)
                {
                    failStr = "Failed to connect " + languageMergeList(faillog) + ". ";
                }

                // If any pair failed, the error text wins over the success text in the status
                // strip. The collected exception details then open in a message box, through
                // ShowMessageBox so the call also works off the UI thread.
                if (startupConn_counter == 0)
                {
                    if (failStr.Length > 0)
                    {
                        this.SetErrorMessage(failStr);
                    }
                    else if (succStr.Length > 0)
                    {
                        this.SetSuccessMessage(succStr);
                    }
                    if (logExceptions.Length > 0)
                    {
                        ShowMessageBox(logExceptions, "Error on Automatic Connection", MessageBoxButtons.OK,
                                   MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, 0);
                    }
                }
            }
        }

        private void EnableTabControl(bool doEnable)
        {
            this._tabControl.Enabled = doEnable;
        }

        private void EnableVirtualSerialPortTab(bool doEnable)
        {
            this._tabPageVirtualSerialPort.Enabled = doEnable;
        }

        private void EnableNetworkSettingsGroupBox(bool doEnable)
        {
            this._groupBoxNetworkSettings.Enabled = doEnable;
        }

        /// <summary>
        /// Turns off the whole Network Settings page. UpdateSelectedDevice turns it on again
        /// through GetNetworkSettingsGuiRefresh(false, …).
        /// </summary>
        private void EnableNetworkSettingsTab(bool doEnable)
        {
            this._tabPageNetworkSettings.Enabled = doEnable;
        }

        /// <summary>
        /// Gives the window a fixed size with no maximize, minimize or sizing grip, so the absolute
        /// control positions used here stay valid.
        /// </summary>
        private void SetFormStyle()
        {
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this._statusStripEthernetConfiguration.SizingGrip = false;
        }

        /// <summary>
        /// Places the three address controls at x 150 with rows at y 30, 60 and 90. These rows line
        /// up with the IP, subnet mask and gateway labels that InitializeComponent puts in the same
        /// group box.
        /// </summary>
        private void InitializeIpAddressControls()
        {           
            this._ipAddrControl = new ElnoVio.Controls.IPAddressControl();
            this._ipAddrControl.Location = new System.Drawing.Point(150, 30);
            this._ipAddrControl.Size = new System.Drawing.Size(150, 25);
            this._groupBoxNetworkSettings.Controls.Add(this._ipAddrControl);
     
            this._subnetMaskControl = new ElnoVio.Controls.IPAddressControl();
            this._subnetMaskControl.Location = new System.Drawing.Point(150, 60);
            this._subnetMaskControl.Size = new System.Drawing.Size(150, 25);
            this._groupBoxNetworkSettings.Controls.Add(this._subnetMaskControl);

            this._defaultGatewayControl = new ElnoVio.Controls.IPAddressControl();
            this._defaultGatewayControl.Location = new System.Drawing.Point(150, 90);
            this._defaultGatewayControl.Size = new System.Drawing.Size(150, 25);
            this._groupBoxNetworkSettings.Controls.Add(this._defaultGatewayControl);
        }

        private void InitializeTitle()
        {
            _labelNetworkDevices.ForeColor = SystemColors.MenuText;
        }

        /// <summary>
        /// Builds the mapping grid from scratch. Every mapping whose IP matches a found device gets
        /// one row with that device's list text and the port name, and mappings for devices not
        /// found in the last search are left out.
        /// </summary>
        private void InitializeTable()
        {           
            int count = 0;
            if (_devicesInNetwork != null)
            {
                
                if (this._dataGridViewMappedDevices.RowCount > 0)
                {
                    this._dataGridViewMappedDevices.Rows.Clear();
                }                     
                foreach (KeyValuePair<IPAddress, String> entry in _mappedDevices)
                {
                    foreach (Device dev in _devicesInNetwork)
                    {
                        // IPAddress.Equals compares address values, so a parsed IP matches a
                        // device address with the same value.
                        if (dev.Address.Equals(entry.Key))
                        {
                            string[] row = { dev.GetListBoxString(), entry.Value };
                            this._dataGridViewMappedDevices.Rows.Add(row);
                            count++;
                        }
                    }
                }
            }

            // Pads the grid to six rows with blank ones. With two mappings this adds four blank
            // rows, and with six or more it adds none.
            for (int i = count; i < 6; i++)
            {
                string[] row = { "", "" };
                this._dataGridViewMappedDevices.Rows.Add(row);
            }

        }

        /// <summary>
        /// Starts with manual entry chosen. A later DHCP answer from the device may switch this.
        /// </summary>
        private void InitializeRadioButtonSelection()
        {
            SetManualNetworkSettings(true);
        }

        /// <summary>
        /// Lists the virtual serial ports and puts the "Create COM..." entry last.
        /// GetMappedComPorts and the combobox handler both rely on that order. The first port, if
        /// any, ends up selected.
        /// </summary>
        private void GetVirtualComPortToTCPAdapter()
        {
            foreach (string port in CommunicationManager.GetVirtualSerialPorts())
            {
                this._comboBoxVirtualSerialPort.Items.Add(port);
                this._comboBoxVirtualSerialPort.SelectedItem = this._comboBoxVirtualSerialPort.Items[0];
            }
            // This entry has to stay the last item: GetMappedComPorts skips exactly the final
            // item, and the SelectedIndexChanged handler treats choosing it as a request to
            // install a driver.
            this._comboBoxVirtualSerialPort.Items.Add("Create COM...");
        }

        /// <summary>
        /// Rebuilds _mappedDevices by asking every listed port, except the final "Create COM..."
        /// entry, whether it is connected and to which IP. The result is recorded only when that IP
        /// belongs to a device from the current search, so the search has to run first.
        /// </summary>
        private void GetMappedComPorts()
        {
            _mappedDevices.Clear();
            for (int i = 0; i < this._comboBoxVirtualSerialPort.Items.Count - 1; i++)  // only check virtual COM ports that are not "Create COM..."
            {
                try
                {
                    CommunicationManager.Initialize("9600", "None", "1", "8", this._comboBoxVirtualSerialPort.Items[i].ToString());
                    CommunicationManager.OpenPort();
                    Thread.Sleep(10);
                    CommunicationManager.SendInitialCmd();
                    Thread.Sleep(10);
                    CommunicationManager.SendConfigGetStatCommand();
                    // Port connected ?
                    if (CommunicationManager.SendConfigGetStatCommand().Equals("connected"))
                    {
                        Thread.Sleep(10);
                        string deviceIP = CommunicationManager.SendConfigGetIpCommand();
                        // An empty answer means the port reported no device IP. The port is then
                        // left unmapped.
                        if (!deviceIP.Equals(string.Empty))
                        {
                            foreach (Device dev in _devicesInNetwork)
                            {
                                if (dev.Address.ToString().Equals(deviceIP))
                                {
                                    // Adding an IP that is already in the dictionary throws. The
                                    // catch below reports it for this port and the loop moves on.
                                    _mappedDevices.Add(new KeyValuePair<IPAddress, String>(IPAddress.Parse(deviceIP), this._comboBoxVirtualSerialPort.Items[i].ToString()));
                                }
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    MessageBox.Show(this, "# MESSAGE: " + e.Message +
                        "\n# STACKTRACE: " + e.StackTrace,
                        "Unable to check port " + this._comboBoxVirtualSerialPort.Items[i].ToString());
                    // A failing port shows a message box and the loop goes on to the next one. The
                    // finally block still closes the port first.
                    continue;
                }
                finally
                {
                    CommunicationManager.ClosePort();
                }
            }
        }

        /// <summary>
        /// Clears both the list box and _devicesInNetwork before broadcasting, so both are refilled
        /// together in OnDeviceInfoChanged and keep the same order.
        /// </summary>
        private void SearchDevices()
        {
            if (this._listBoxDevices.Items.Count > 0)
            {
                this._listBoxDevices.Items.Clear();
            }
            if (this._devicesInNetwork.Count > 0)
            {
                this._devicesInNetwork.Clear();
            }
            // The status text is painted before the broadcast, because the broadcast blocks the UI
            // thread while it runs.
            SearchDevicesGuiRefresh(true);
            // Only the entries that OnDeviceInfoChanged added before this call returns count in
            // the check below.
            IpCommunication.Instance.DoUdpBroadcast(true);
            SearchDevicesGuiRefresh(false);

            // With results, the first device is selected and its tabs are loaded. With none, the
            // info and address fields are blanked.
            if (this._listBoxDevices.Items.Count > 0)
            {
                this._listBoxDevices.SelectedIndex = 0;
                UpdateSelectedDevice();
            }
            else
            {
                ResetDeviceInfo();
                ResetNetworkSettings();
            }
        }

        private void SetNetworkSettings_Device()
        {
            if (this._listBoxDevices.Items != null)
            {
                if (this._listBoxDevices.SelectedItem != null)
                {
                    // transmit query to device
                    string ip = this._listBoxDevices.SelectedItem.ToString().Trim().Split('-')[0];
                    ip = ip.Trim();                                      
                    string macAddr = IpCommunication.Instance.GetMacAddr(ip);                                      
                    this._labelMacAddressContent.Text = macAddr;
                    this._labelDeviceContent.Text = (this._listBoxDevices.SelectedItem.ToString().Split('-')[2]).Trim();                                                           
                    Device dev = IpCommunication.Instance.GetNetworkSettings(ip);                   
                    // If no settings come back, the address controls keep what they held before.
                    // The Cancel button clears them first so that nothing stale is shown.
                    if(dev != null)
                    {                       
                        this._ipAddrControl.Text = dev.Address.ToString();
                        this._subnetMaskControl.Text = dev.Netmask.ToString();
                        this._defaultGatewayControl.Text = dev.Gateway.ToString();
                    }                                  
                }
                else
                {
                    SetErrorMessage("Please select a device !");
                }
            }
        }

        /// <summary>
        /// Runs four checks in order and stops at the first failure with a status message: a device
        /// must be selected, a port must be selected, the device must not be mapped yet, and the
        /// port must not be in use by another device.
        /// </summary>
        private bool CheckPortMappingPreconditions()
        {           
            if (this._listBoxDevices.SelectedItem == null)
            {
                SetErrorMessage("Please select an available device before mapping !");
                return false;
            }
            if (this._comboBoxVirtualSerialPort.SelectedItem == null)
            {
                SetErrorMessage("Please select an available COM Port before mapping !");
                return false;
            }
            // Parses field 0 of the list text as the IP, as the other handlers do, so the lookup
            // uses the same key that _buttonMapPort_Click stores.
            if (_mappedDevices.ContainsKey(IPAddress.Parse((this._listBoxDevices.SelectedItem.ToString().Trim().Split('-')[0]).Trim())))
            {
                var ip = (this._listBoxDevices.SelectedItem.ToString().Trim().Split('-')[0]).Trim();
                string port;
                _mappedDevices.TryGetValue(IPAddress.Parse(ip), out port);
                SetErrorMessage(String.Format(CultureInfo.InvariantCulture,
                                "The device {0} is already mapped to {1} !", 
                                (this._listBoxDevices.SelectedItem.ToString().Trim().Split('-')[0]).Trim(),
                                port));
                return false;
            }
            // Compares port names as exact strings against every existing mapping.
            foreach (KeyValuePair<IPAddress, String> entry in _mappedDevices)
            {
                if (entry.Value.Equals(this._comboBoxVirtualSerialPort.SelectedItem.ToString()))
                {
                    SetErrorMessage(String.Format(CultureInfo.InvariantCulture,
                                    "{0} is already mapped to device {1} !", 
                                    this._comboBoxVirtualSerialPort.SelectedItem.ToString(), entry.Key.ToString()));
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// The regex matches each CR LF pair, and the replacement text has no escapes in .NET, so
        /// each line break becomes the four visible characters \r\n. A device answer therefore
        /// stays on one line in the status strip.
        /// </summary>
        private void _SetErrorMessage(string msg)
        {
            // Regex to translate device message answer 
            msg = System.Text.RegularExpressions.Regex.Replace(msg, @"\r\n", @"\r\n");
            // Error text uses a fixed colour. _SetSuccessMessage sets the colour back to
            // ControlText.
            this._statusStripEthernetConfiguration.ForeColor = System.Drawing.Color.FromArgb(221, 0, 59);
            this._statusStripEthernetConfiguration.Font = new Font(this.Font, FontStyle.Regular);
            ToolStripControlInvoker(String.Format(CultureInfo.InvariantCulture, "ERROR: {0}", msg));
            
        }

        /// <summary>
        /// Called from the UI thread. Invoke would block a caller on another thread until the UI
        /// thread has run the update.
        /// </summary>
        private void SetErrorMessage(string msg)
        {
            if (this._statusStripEthernetConfiguration.InvokeRequired)
            {
                StringArgReturningVoidDelegate d = new StringArgReturningVoidDelegate(_SetErrorMessage);
                this.Invoke(d, new object[] { msg });
            }
            else
            {
                _SetErrorMessage(msg);
            }
        }

        /// <summary>
        /// Puts the message in the status label with the normal text colour and the form's font in
        /// regular style.
        /// </summary>
        private void _SetSuccessMessage(string msg)
        {
            this._statusStripEthernetConfiguration.ForeColor = SystemColors.ControlText;
            this._statusStripEthernetConfiguration.Font = new Font(this.Font, FontStyle.Regular);
            ToolStripControlInvoker(String.Format(CultureInfo.InvariantCulture, "{0}", msg));
            
        }

        private void SetSuccessMessage(string msg)
        {
            if (this._statusStripEthernetConfiguration.InvokeRequired)
            {
                StringArgReturningVoidDelegate d = new StringArgReturningVoidDelegate(_SetSuccessMessage);
                this.Invoke(d, new object[] { msg });
            }
            else
            {
                _SetSuccessMessage(msg);
            }
        }

        delegate void MessageBoxDelegate(string message, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton, MessageBoxOptions options);
        /// <summary>
        /// Calls itself again through Invoke when off the UI thread, so the dialog is always shown
        /// on the UI thread and owned by the form. A caller passing 0 for options asks for no extra
        /// options.
        /// </summary>
        private void ShowMessageBox(string message, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton, MessageBoxOptions options)
        {
            if (this._statusStripEthernetConfiguration.InvokeRequired)
            {
                MessageBoxDelegate d = new MessageBoxDelegate(ShowMessageBox);
                this.Invoke(d, new object[] { message, caption, buttons, icon, defaultButton, options });
            }
            else
            {
                MessageBox.Show(this, message, caption, buttons, icon, defaultButton, options);
            }
        }

        /// <summary>
        /// Sets only the label text, marshalling through the status strip when needed. Colour and
        /// font are set by the callers first.
        /// </summary>
        private void ToolStripControlInvoker(string text)
        {
            if (this._statusStripEthernetConfiguration.InvokeRequired)
            {
                this._statusStripEthernetConfiguration.Invoke(new MethodInvoker(() => this._toolStripStatusLabel.Text = text));
            }
            else
            {
                this._toolStripStatusLabel.Text = text;
            }
        } 
     
        /// <summary>
        /// An empty success message both clears the text and sets the colour back to normal.
        /// </summary>
        private void ResetStatusStrip()
        {
            this.SetSuccessMessage(string.Empty);
        }

        /// <summary>
        /// Refresh paints the status change right away, because the work that follows runs on the
        /// UI thread and would delay the next paint.
        /// </summary>
        private void SearchDevicesGuiRefresh(bool start)
        {
            if (start)
            {                
                this.SetSuccessMessage("Searching Devices in local area network");
            }
            else
            {
                this.ResetStatusStrip();
            }
            this.Refresh();             
        }

        /// <summary>
        /// Get selects the "Get" or the "Save" wording. The Network Settings page stays disabled
        /// between the start and end calls, and the end call always enables it, even if it was
        /// disabled before.
        /// </summary>
        private void GetNetworkSettingsGuiRefresh(bool start, bool get)
        {
            if (start)
            {
                if (get)
                {                
                    this.SetSuccessMessage("Get device network settings");
                }
                else
                {
                   this.SetSuccessMessage("Save device network settings");
                }
                EnableNetworkSettingsTab(false);
            }
            else
            {
                EnableNetworkSettingsTab(true);
                this.ResetStatusStrip();
            }
            this.Refresh();
        }
               
        /// <summary>
        /// Shows or clears the mapping status and repaints at once.
        /// </summary>
        private void MapPortGuiRefresh(bool start)
        {            
            if (start)
            {
                this.SetSuccessMessage("Mapping: Virtual Serial Port - IP Address");
            }
            else
            {
                this.ResetStatusStrip();
            }
            this.Refresh();
        }      

        /// <summary>
        /// Rebuilds the grid the same way InitializeTable does, padding to six rows. It then shows
        /// the mapping status, or the disconnect message when mapped is false.
        /// </summary>
        private void SetMappingData(bool mapped)
        {
            if (this._dataGridViewMappedDevices.RowCount > 0)
            {
                this._dataGridViewMappedDevices.Rows.Clear();
            }

            int count = 0;

            foreach (KeyValuePair<IPAddress, String> entry in _mappedDevices)
            {
                foreach (Device dev in _devicesInNetwork)
                {
                    if (dev.Address.Equals(entry.Key))
                    {
                        string[] row = { dev.GetListBoxString(), entry.Value };
                        this._dataGridViewMappedDevices.Rows.Add(row);
                        count++;
                    }
                }
            }

            for (int i = count; i < 6; i++)
            {
                string[] row = { "", "" };
                this._dataGridViewMappedDevices.Rows.Add(row);
            }

            if (mapped)
            {
                MapPortGuiRefresh(true);
            }
            else
            {
                this.SetSuccessMessage("Disconnected: Virtual Serial Port - IP Address");
                this.Refresh();
            }
        }

        /// <summary>
        /// Order matters here: the combobox lock is set first, the tabs are enabled, the network
        /// settings are queried while their page is disabled, and the picture is loaded last from
        /// the IP in field 0.
        /// </summary>
        private void UpdateSelectedDevice()
        {
            if (this._listBoxDevices.SelectedItem != null)
            {
                this._labelSelectedDevice.Text = this._listBoxDevices.SelectedItem.ToString();
                // Locks the combobox to the device's port when the device is already mapped.
                UpdateComPortCombobox();

                this.EnableTabControl(true);
                this.EnableVirtualSerialPortTab(true);

                this.GetNetworkSettingsGuiRefresh(true, true);

                UpdateNetworkSettings();

                this.GetNetworkSettingsGuiRefresh(false, true);

                // The picture lookup goes through _devicesInNetwork, so an entry whose IP no
                // longer matches any stored device keeps the previous picture.
                UpdateDeviceInfo((this._listBoxDevices.SelectedItem.ToString().Split('-')[0]).Trim());
            }
            else
            {
                this.EnableTabControl(false);
                this.EnableVirtualSerialPortTab(false);

                this.SetErrorMessage("Please select a device!");
            }
            
        }

        /// <summary>
        /// If the selected device has a mapping, its port is selected and the combobox is locked.
        /// Otherwise the combobox is unlocked and the current choice is kept. The selection change
        /// fires the combobox handler, which acts only on "Create COM...".
        /// </summary>
        private void UpdateComPortCombobox()
        {
            if (this._listBoxDevices.SelectedItem != null)
            {
                IPAddress selectedDevice = IPAddress.Parse((this._listBoxDevices.SelectedItem.ToString().Split('-')[0]).Trim());
                if (_mappedDevices.Keys.Contains(selectedDevice))
                {
                    string port;
                    _mappedDevices.TryGetValue(selectedDevice, out port);
                    this._comboBoxVirtualSerialPort.SelectedIndex = this._comboBoxVirtualSerialPort.Items.IndexOf(port);
                    this._comboBoxVirtualSerialPort.Enabled = false;
                }
                else
                {
                    this._comboBoxVirtualSerialPort.Enabled = true;
                }
            }
        }

        /// <summary>
        /// Looks at every stored device with this IP. Each match replaces the picture with the
        /// resource for that device's brand and id, or clears it when there is none.
        /// </summary>
        private void UpdateDeviceInfo(string ipAddress)
        {           
            foreach (Device dev in _devicesInNetwork)
            {
                if (dev.Address.ToString().Equals(ipAddress))
                {
					 Image previousPicture = this._panelDeviceTypeImg.BackgroundImage;
					 System.IO.Stream previousStream = this._streamPicDevice;
					 // The old image and stream are held in locals because the field is
					 // overwritten here and both must be released after the panel has switched.
					 this._streamPicDevice = DeviceInfoResource.GetBrandDependentResourceStream(dev.Brand, dev.DeviceId);                    
						if (this._streamPicDevice != null)
						{
						   this._panelDeviceTypeImg.BackgroundImage = Image.FromStream(_streamPicDevice);
						   this._panelDeviceTypeImg.BackgroundImageLayout = ImageLayout.Zoom;   
						}
						else
						{
							this._panelDeviceTypeImg.BackgroundImage = null;
						}
					 // The panel no longer shows the previous picture, so it and its stream are
					 // released.
					 if (previousPicture != null) previousPicture.Dispose();
					 if (previousStream != null) previousStream.Dispose();
                }
            }
        }

        /// <summary>
        /// Blanks only the Device Info tab. The address fields are cleared separately by
        /// ResetNetworkSettings.
        /// </summary>
        private void ResetDeviceInfo()
        {
            this._panelDeviceTypeImg.BackgroundImage = null;
            this._labelDeviceContent.Text = "";
            this._labelMacAddressContent.Text = "";
        }

        /// <summary>
        /// DHCP state is asked for first. If that answer switches the radios to DHCP, the DHCP
        /// handler zeroes the address fields, and SetNetworkSettings_Device then writes the
        /// device's values over them.
        /// </summary>
        private void UpdateNetworkSettings()
        {
            // Get DHCP On/Off
            GetDhcpOnOffInfo();

            // set network settings
            SetNetworkSettings_Device();
        }


        /// <summary>
        /// Rebuilds the combobox from the current virtual ports, with "Create COM..." appended last
        /// again. If listing fails, the combobox is left empty and an error is shown.
        /// </summary>
        private void UpdateDriverComboBox()
        {
             if (this._comboBoxVirtualSerialPort.Items.Count > 0)
                {
                    this._comboBoxVirtualSerialPort.Items.Clear();
                }
                    try
                    {
                        // Get Virtual Serial Ports
                        GetVirtualComPortToTCPAdapter();
                    }
                    catch (ConfigurationTool.ComCommunication.CommunicationException)
                    {
                        SetErrorMessage(string.Format(CultureInfo.InvariantCulture,
                                        "The serial port names could not be requested!"));
                    }                                                 
        }

        /// <summary>
        /// Needs a selected list entry, because it parses field 0 of its text as the IP. Only a
        /// request is sent here: the answer reaches the radio buttons through
        /// OnDhcpOnOffInfoChanged.
        /// </summary>
        private void GetDhcpOnOffInfo()
        {           
            string ip = this._listBoxDevices.SelectedItem.ToString().Trim().Split('-')[0];
            ip = ip.Trim();                            
            try
            {
                // A CommunicationException is swallowed, so the radio buttons keep their current
                // state.
                IpCommunication.Instance.GetCmd(IPAddress.Parse(ip), "GetDHCPOnOffCmd");
            }
            catch (ConfigurationTool.ComCommunication.CommunicationException)
            {
            }                                                     
        }

        /// <summary>
        /// Empties the three address controls without touching the device.
        /// </summary>
        private void ResetNetworkSettings()
        {
             this._ipAddrControl.Clear();
             this._subnetMaskControl.Clear();
             this._defaultGatewayControl.Clear();
        }

        /// <summary>
        /// Sends the entered IP, mask and gateway to the device at its current address. The local
        /// list is then patched to the new IP instead of running a new search.
        /// </summary>
        private void SaveNetworkSettingsDevice()
        {
            if (this._listBoxDevices.Items != null && this._listBoxDevices.SelectedItem != null)
            {
                string ip = this._listBoxDevices.SelectedItem.ToString().Trim().Split('-')[0];
                ip = ip.Trim();                
                IpCommunication.Instance.SetNetworkSettings(ip, this._ipAddrControl.Text, this._subnetMaskControl.Text, this._defaultGatewayControl.Text);
                UpdateDeviceAddress();
            }
            else
            {
                SetErrorMessage("Please select a device !");
            }
        }

        /// <summary>
        /// Sends the all-zero address as the new IP. The device's next address is not known here,
        /// so a fresh search replaces the list.
        /// </summary>
        private void GetDeviceNetworkSettingsFromDhcp()
        {
            if (this._listBoxDevices.Items != null && this._listBoxDevices.SelectedItem != null)
            {
                string ip = this._listBoxDevices.SelectedItem.ToString().Trim().Split('-')[0];
                ip = ip.Trim();
                IpCommunication.Instance.GetNetworkSettingsFromDhcp(ip, IPFROMDHCP);
                SearchDevices();     // Start a new search to update ip address               
            }
            else
            {
                SetErrorMessage("Please select a device !");
            }
        }

        /// <summary>
        /// Finds the device by serial number, which is field 2 of the list text, because its IP is
        /// what just changed. The device is rebuilt with the new IP from the address control and
        /// the other values kept.
        /// </summary>
        private void UpdateDeviceAddress()
        {
            string id = this._listBoxDevices.SelectedItem.ToString().Trim().Split('-')[2].Trim();
            foreach (Device dev in _devicesInNetwork)
            {
                if (dev.SerialNr.Equals(id))
                {
                    Device device = new Device(IPAddress.Parse(this._ipAddrControl.Text), 
                        dev.BindingEndPoint, dev.SerialNr, dev.Brand, dev.DeviceId);
                    device.SerialNr = id;

                    // Remove followed by Add moves the edited device to the end of both the list
                    // and the list box.
                    this._devicesInNetwork.Remove(dev);
                    this._devicesInNetwork.Add(device);

                    this._listBoxDevices.Items.Clear();

                    foreach (Device newDev in _devicesInNetwork)
                    {
                        this._listBoxDevices.Items.Add(newDev.GetListBoxString());
                    }
                    // Clearing the list lost the selection; the saved device is selected again.
                    this._listBoxDevices.SelectedItem = device.GetListBoxString();
                    // Returns at once, because changing _devicesInNetwork inside its own foreach
                    // would make the next step of the loop throw.
                    return;
                }
            }
        }

        /// <summary>
        /// True calls Select on the manual radio button, and false calls it on the DHCP button.
        /// </summary>
        private void SetManualNetworkSettings(bool enable)
        {
            if (enable)
            {
                this._radioButtonManual.Select();
            }
            else
            {
                this._radioButtonDHCP.Select();
            }
        }

        private void ResetIpAddressControls()
        {
            this._ipAddrControl.Text = IPAddress.Any.ToString();
            this._subnetMaskControl.Text = IPAddress.Any.ToString();
            this._defaultGatewayControl.Text = IPAddress.Any.ToString();
        }

        private void startIntervalToConnect(Dictionary<IPAddress, string> conns)
        {
            // The caller's dictionary object itself is kept, not a copy, so entries removed as
            // they connect also disappear from the caller's dictionary.
            startupConns = conns;
            startupConn_counter = startupConn_attempts;
            startupConn_timer = null;
            // First tick after 1000 ms, then every startupConn_intervalSecs × 1000 = 3000 ms.
            // A Windows Forms timer ticks on the UI thread, so a tick never runs at the same time
            // as the next one or as a button handler that uses the serial manager. A tick spends
            // about 0.9 s per entry in pauses alone, and a slow tick delays the next.
            startupConn_timer = new System.Windows.Forms.Timer();
            startupConn_timer.Interval = 1000;
            startupConn_timer.Tick += (sender, e) =>
                {
                    startupConn_timer.Interval = startupConn_intervalSecs * 1000;
                    startupConnEstablish();

                };
            startupConn_timer.Start();
        }

        /// <summary>
        /// Runs on the UI thread once per timer tick. The counter is decremented first, so the
        /// verbose status shows "#1" on the first tick. With the default 20 attempts, ticks fall
        /// at 1 s, 4 s, 7 s and so on, or later after slow ticks. The counter reaches 0 on tick 20
        /// and -1 on tick 21 (about 61 s at the earliest), where the timer is stopped. With
        /// retries 0 there is exactly one try and no summary.
        /// </summary>
        private void startupConnEstablish()
        {
            startupConn_counter--;
            // Sends the connect sequence first and then checks the status of every remaining port
            // in the same tick.
            HandleInitialConnections();
            if (this.verboseMode)
            {
                SetSuccessMessage("Connecting ... #" + (startupConn_attempts - startupConn_counter).ToString());
            }

            // Connected IPs are collected first and removed after the loop, because removing them
            // while enumerating startupConns would throw.
            List<IPAddress> subsetConnected = new List<IPAddress>();
            foreach (KeyValuePair<IPAddress, string> kvp in startupConns)
            {
                try
                {
                    CommunicationManager.Initialize("9600", "None", "1", "8", kvp.Value);
                    CommunicationManager.OpenPort();
                    Thread.Sleep(10);
                    CommunicationManager.SendInitialCmd();
                    Thread.Sleep(10);
                    if (CommunicationManager.SendConfigGetStatCommand().Equals("connected"))
                    {
                        subsetConnected.Add(kvp.Key);
                    }
                }
                catch (Exception e)
                {
                    Console.WriteLine("Error doing connection check for port " + kvp.Value + ": "
                          + e.Message + "\n# STACKTRACE: " + e.StackTrace);
                    continue;
                }
                finally
                {
                    CommunicationManager.ClosePort();
                }
            }
            // A removed pair is never sent commands again on later ticks.
            foreach (IPAddress ip in subsetConnected)
            {
                startupConns.Remove(ip);
                Console.WriteLine("Removing " + ip.ToString() + " from check-list");
            }

            // With 20 attempts and everything connected on tick 3, the counter is 17 there, so
            // this branch ends the timer early and the application exits.
            if (startupConns == null || startupConns.Count == 0)
            {
                startupConn_timer.Dispose();
                SetSuccessMessage("All connections have been setup successfully. Closing application.");
                // Declared before assignment so the callback can capture the variable and dispose
                // its own timer. An infinite period fires once, 1.5 s later, which leaves the success
                // message visible before Application.Exit.
                System.Threading.Timer timer = null; // declare here
                timer = new System.Threading.Timer(

                    obj =>
                    {
                        timer.Dispose();
                        Application.Exit();
                    },
                    null, 1500, Timeout.Infinite);

            } else if (this.startupConn_counter < 0)
            {
                // Unable to automatically configure all ports in time
                this.startupConn_timer.Dispose();
                SetErrorMessage("Unable to establish all connections.");
            }
        }

        /// <summary>
        /// The order is required: the search fills _devicesInNetwork, GetMappedComPorts matches
        /// port IPs against it, the grid is drawn from both, and the combobox lock comes last. Any
        /// exception here ends in a single generic status error.
        /// </summary>
        private void _buttonSearchDevices_Click(object sender, EventArgs e)
        {
            try
            {
                SearchDevices();
                GetMappedComPorts(); 
                InitializeTable();
                UpdateComPortCombobox();
            }
            catch(Exception)
            {
                SetErrorMessage("Search device failed !");
            }                                   
        }

        /// <summary>
        /// Sends the connect sequence, with target IP and TCP port 8000, over the chosen port. The
        /// mapping is recorded only after all three commands went out without an exception.
        /// </summary>
        private void _buttonMapPort_Click(object sender, EventArgs e)
        {
            try
            {
                if (CheckPortMappingPreconditions())
                {
                    string[] deviceIp = this._listBoxDevices.SelectedItem.ToString().Trim().Split('-');
                    string ip = (deviceIp[0]).Trim();
                    CommunicationManager.Initialize("9600", "None", "1", "8", this._comboBoxVirtualSerialPort.SelectedItem.ToString());
                    CommunicationManager.OpenPort();
                    CommunicationManager.SendConfigSetIpCommand(ip);
                    Thread.Sleep(100);
                    CommunicationManager.SendConfigSetPortCommand("8000");
                    Thread.Sleep(100);
                    CommunicationManager.SendConfigConnectCommand();
                    // Adds through the KeyValuePair collection interface. The precondition check
                    // has already ruled out a duplicate IP or port.
                    _mappedDevices.Add(new KeyValuePair<IPAddress, string>(IPAddress.Parse((deviceIp[0]).Trim()),this._comboBoxVirtualSerialPort.SelectedItem.ToString()));
                    SetMappingData(true);
                    UpdateComPortCombobox();
                    MapPortGuiRefresh(false);
                }
            }
            catch (CommunicationException exception)
            {
                SetErrorMessage(exception.Message);
            }
            finally
            {
                CommunicationManager.ClosePort();
            }          
        }

        /// <summary>
        /// Disconnects only a port that appears among the mapping values. The mapping is removed
        /// after the disconnect command is sent, and then the lock and the grid are refreshed.
        /// </summary>
        private void _buttonDisconnectComPort_Click(object sender, EventArgs e)
        {
            try
            {
                if(this._comboBoxVirtualSerialPort.SelectedItem == null)
                {
                    SetErrorMessage("Please select a mapped COM Port to disconnect !");
                    return;
                }
                bool portMapped = false;
                // Scans every mapping without stopping early. One match is enough.
                foreach(var port in _mappedDevices.Values)
                {
                    if(port.Equals(this._comboBoxVirtualSerialPort.SelectedItem.ToString()))
                    {
                        portMapped = true;
                    }
                }
                if(!portMapped)
                {
                    SetErrorMessage("Please select a mapped COM Port to disconnect !");
                }
                else
                {
                    CommunicationManager.Initialize("9600", "None", "1", "8", this._comboBoxVirtualSerialPort.SelectedItem.ToString());
                    CommunicationManager.OpenPort();
                    CommunicationManager.SendConfigDisconnectCommand();
                    // The key is the device the port is mapped to, which need not be the
                    // selected device while the combobox is unlocked.
                    _mappedDevices.Remove(_mappedDevices.First(entry => entry.Value.Equals(this._comboBoxVirtualSerialPort.SelectedItem.ToString())).Key);
                    UpdateComPortCombobox();
                    SetMappingData(false);
                }
                         
            }
            catch (CommunicationException exception)
            {
                SetErrorMessage(exception.Message);
            }
            finally
            {
                CommunicationManager.ClosePort();
            }          
        }

        /// <summary>
        /// Applies the same mapped-port check as Disconnect, then sends the reconnect command.
        /// _mappedDevices and the grid stay as they were.
        /// </summary>
        private void _buttonReconnect_Click(object sender, EventArgs e)
        {
            try
            {
                if (this._comboBoxVirtualSerialPort.SelectedItem == null)
                {
                    SetErrorMessage("Please select a mapped COM Port to reconnect !");
                    return;
                }
                bool portMapped = false;
                foreach (var port in _mappedDevices.Values)
                {
                    if (port.Equals(this._comboBoxVirtualSerialPort.SelectedItem.ToString()))
                    {
                        portMapped = true;
                    }
                }
                if (!portMapped)
                {
                    SetErrorMessage("Please select a mapped COM Port to reconnect !");
                }
                else
                {
                    CommunicationManager.Initialize("9600", "None", "1", "8", this._comboBoxVirtualSerialPort.SelectedItem.ToString());
                    CommunicationManager.OpenPort();
                    CommunicationManager.SendConfigReconnectCommand();
                }
            }
            catch (CommunicationException exception)
            {
                SetErrorMessage(exception.Message);
            }
            finally
            {
                CommunicationManager.ClosePort();
            }          
        }

        /// <summary>
        /// Every change of selection reloads all tabs for the new device, and this includes talking
        /// to the device.
        /// </summary>
        private void _listBoxDevices_SelectedValueChanged(object sender, EventArgs e)
        {
            this.UpdateSelectedDevice();
        }

        /// <summary>
        /// Manual mode writes the entered values, and DHCP mode hands the device over to DHCP and
        /// searches again. If neither radio is checked, nothing is sent. The page is disabled for
        /// the duration and re-enabled at the end.
        /// </summary>
        private void buttonSaveSettings_Click(object sender, EventArgs e)
        {
            GetNetworkSettingsGuiRefresh(true, false);
            if (this._radioButtonManual.Checked)
            {
                SaveNetworkSettingsDevice();
            }
            else if(this._radioButtonDHCP.Checked)
            {
                GetDeviceNetworkSettingsFromDhcp();
            }
            GetNetworkSettingsGuiRefresh(false, false);
        }

        private void _buttonCancelNetworkSettings_Click(object sender, EventArgs e)
        {
            GetNetworkSettingsGuiRefresh(true, true);
            ResetNetworkSettings();
            UpdateNetworkSettings();
            GetNetworkSettingsGuiRefresh(false, true);
        }

        /// <summary>
        /// Disabling the group box and zeroing the fields keeps the manual values from being edited
        /// while DHCP is chosen.
        /// </summary>
        private void _radioButtonDHCP_CheckedChanged(object sender, EventArgs e)
        {
            if (this._radioButtonDHCP.Checked)
            {
                EnableNetworkSettingsGroupBox(false);               
                ResetIpAddressControls();
                // The two buttons are cleared in code as well as by their grouping, because
                // OnDhcpOnOffInfoChanged sets them directly.
                this._radioButtonManual.Checked = false;
            }
        }

        /// <summary>
        /// Re-enables the group box but keeps whatever values are in the fields, including the
        /// zeros left by DHCP mode.
        /// </summary>
        private void _radioButtonManual_CheckedChanged(object sender, EventArgs e)
        {
            if (this._radioButtonManual.Checked)
            {
                EnableNetworkSettingsGroupBox(true);
                this._radioButtonDHCP.Checked = false;
            }
        }

        private void _comboBoxVirtualSerialPort_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Return code 0 reloads the port list so the new port appears. Code 1 asks for a
            // reboot, and any other value is reported as a failure. The list reload and a locked
            // port that is no longer listed leave no item selected.
            if ("Create COM...".Equals(this._comboBoxVirtualSerialPort.SelectedItem))
            {              
                int ret = DriverInstallation.InstallVirtualSerialDriver();
             
                switch (ret)
                {
                    case 0:
                    {
                        SetSuccessMessage(String.Format(CultureInfo.InvariantCulture, "Driver successfully installed !"));                      
                        UpdateDriverComboBox();
                        break;
                    }
                    case 1:
                    {
                        SetErrorMessage(String.Format(CultureInfo.InvariantCulture, "Please reboot to finîsh installation."));
                        break;
                    }
                    default:
                        SetErrorMessage(String.Format(CultureInfo.InvariantCulture, "Driver installation failed ! Please reboot and try again."));
                        break;
                }
            }
        }
          
        /// <summary>
        /// Closes the sockets of the shared IpCommunication instance when the window closes.
        /// </summary>
        private void EthernetConfigurationToolForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            IpCommunication.Instance.CloseSockets();
        }        

        /// <summary>
        /// Appends each reported device to both the stored list and the list box in the same order.
        /// Duplicates are not filtered, so a device reported twice appears twice.
        /// </summary>
        private void OnDeviceInfoChanged(object sender, DeviceInfoEventArgs args)
        {
            foreach (Device dev in args.Devices)
            {
                this._devicesInNetwork.Add(dev);
                this._listBoxDevices.Items.Add(dev.GetListBoxString());
            } 
        }

        /// <summary>
        /// Setting Checked here fires the radio handlers, so a DHCP answer also disables the group
        /// box and zeroes the address fields.
        /// </summary>
        private void OnDhcpOnOffInfoChanged(object sender, DhcpOnOffInfoEventArgs args)
        {
            if(args.On)
            {
                this._radioButtonDHCP.Checked = true;
                this._radioButtonManual.Checked = false;
            }
            else
            {
                this._radioButtonDHCP.Checked = false;
                this._radioButtonManual.Checked = true;
            }
        }

        /// <summary>
        /// Calls such as CommunicationManager.OpenPort() in this class go through this property to
        /// the single shared instance. The open, send and close pattern used here handles one port
        /// at a time.
        /// </summary>
        private CommunicationManager CommunicationManager
        {
            get { return CommunicationManager.Instance; }
        }

        private void _tableLayoutPanelMappedDev_CellPaint(object sender, TableLayoutCellPaintEventArgs e)
        {

        }

        private void _dataGridViewMappedDevices_SelectionChanged(object sender, EventArgs e)
        {
            // Workaround: deselect row from table
            this._dataGridViewMappedDevices.CurrentRow.Selected = false;
        }

        /// <summary>
        /// Switching tabs clears any status text left by the previous page.
        /// </summary>
        private void _tabControl_SelectedIndexChanged(object sender, EventArgs e)
        {
            ResetStatusStrip();
        }
 
        /// <summary>
        /// Wired to SelectedIndexChanged but does nothing. The selection work happens in
        /// _listBoxDevices_SelectedValueChanged.
        /// </summary>
        private void _listBoxDevices_SelectedIndexChanged(object sender, EventArgs e)
        {

        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            // Releases the stream behind the picture that is shown last. Earlier streams were
            // released in UpdateDeviceInfo.
            if (disposing && (_streamPicDevice != null))
            {
                _streamPicDevice.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates and lays out the fixed controls and wires their event handlers. The three
        /// address controls are not made here: InitializeIpAddressControls adds them to the group
        /// box after this runs.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle3 = new System.Windows.Forms.DataGridViewCellStyle();
            this._buttonSearchDevices = new System.Windows.Forms.Button();
            this._listBoxDevices = new System.Windows.Forms.ListBox();
            this.panel1 = new System.Windows.Forms.Panel();
            this._labelNetworkDevices = new System.Windows.Forms.Label();
            this._tabControl = new System.Windows.Forms.TabControl();
            this._tabPageDeviceInfo = new System.Windows.Forms.TabPage();
            this._labelDevice = new System.Windows.Forms.Label();
            this._labelDeviceContent = new System.Windows.Forms.Label();
            this._panelDeviceTypeImg = new System.Windows.Forms.Panel();
            this._labelMacAdresse = new System.Windows.Forms.Label();
            this._labelMacAddressContent = new System.Windows.Forms.Label();
            this._tabPageNetworkSettings = new System.Windows.Forms.TabPage();
            this._buttonCancelNetworkSettings = new System.Windows.Forms.Button();
            this._buttonSaveSettings = new System.Windows.Forms.Button();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this._radioButtonDHCP = new System.Windows.Forms.RadioButton();
            this._radioButtonManual = new System.Windows.Forms.RadioButton();
            this._groupBoxNetworkSettings = new System.Windows.Forms.GroupBox();
            this._labelDefaultGateway = new System.Windows.Forms.Label();
            this._labelSubnetMask = new System.Windows.Forms.Label();
            this._labelIpAddress = new System.Windows.Forms.Label();
            this._tabPageVirtualSerialPort = new System.Windows.Forms.TabPage();
            this._dataGridViewMappedDevices = new System.Windows.Forms.DataGridView();
            this.ColDevice = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ColPort = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this._buttonDisconnectComPort = new System.Windows.Forms.Button();
            this._buttonReconnect = new System.Windows.Forms.Button();
            this._labelSeparator = new System.Windows.Forms.Label();
            this._labelSelectedDevice = new System.Windows.Forms.Label();
            this._buttonMapPort = new System.Windows.Forms.Button();
            this._MapDevicesLabel = new System.Windows.Forms.Label();
            this._labelMappedDevices = new System.Windows.Forms.Label();
            this._comboBoxVirtualSerialPort = new System.Windows.Forms.ComboBox();
            this._statusStripEthernetConfiguration = new System.Windows.Forms.StatusStrip();
            this._toolStripStatusLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.panel1.SuspendLayout();
            this._tabControl.SuspendLayout();
            this._tabPageDeviceInfo.SuspendLayout();
            this._tabPageNetworkSettings.SuspendLayout();
            this._groupBoxNetworkSettings.SuspendLayout();
            this._tabPageVirtualSerialPort.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._dataGridViewMappedDevices)).BeginInit();
            this._statusStripEthernetConfiguration.SuspendLayout();
            this.SuspendLayout();
            // 
            // _buttonSearchDevices
            // 
            this._buttonSearchDevices.Font = new System.Drawing.Font("Arial", 8.25F);
            this._buttonSearchDevices.Location = new System.Drawing.Point(10, 23);
            this._buttonSearchDevices.Name = "_buttonSearchDevices";
            this._buttonSearchDevices.Size = new System.Drawing.Size(92, 23);
            this._buttonSearchDevices.TabIndex = 0;
            this._buttonSearchDevices.Text = "Search Devices";
            this._buttonSearchDevices.UseVisualStyleBackColor = true;
            this._buttonSearchDevices.Click += new System.EventHandler(this._buttonSearchDevices_Click);
            // 
            // _listBoxDevices
            // 
            this._listBoxDevices.FormattingEnabled = true;
            this._listBoxDevices.Location = new System.Drawing.Point(10, 52);
            this._listBoxDevices.Name = "_listBoxDevices";
            this._listBoxDevices.ScrollAlwaysVisible = true;
            this._listBoxDevices.Size = new System.Drawing.Size(408, 56);
            this._listBoxDevices.TabIndex = 1;
            this._listBoxDevices.SelectedIndexChanged += new System.EventHandler(this._listBoxDevices_SelectedIndexChanged);
            this._listBoxDevices.SelectedValueChanged += new System.EventHandler(this._listBoxDevices_SelectedValueChanged);
            // 
            // panel1
            // 
            this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel1.Controls.Add(this._buttonSearchDevices);
            this.panel1.Controls.Add(this._listBoxDevices);
            this.panel1.Controls.Add(this._labelNetworkDevices);
            this.panel1.Location = new System.Drawing.Point(10, 10);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(428, 120);
            this.panel1.TabIndex = 3;
            // 
            // _labelNetworkDevices
            // 
            this._labelNetworkDevices.AutoSize = true;
            this._labelNetworkDevices.Font = new System.Drawing.Font("Arial", 10F, System.Drawing.FontStyle.Bold);
            this._labelNetworkDevices.Location = new System.Drawing.Point(10, 5);
            this._labelNetworkDevices.Name = "_labelNetworkDevices";
            this._labelNetworkDevices.Size = new System.Drawing.Size(231, 16);
            this._labelNetworkDevices.TabIndex = 2;
            this._labelNetworkDevices.Text = "Search Devices (Local Network)";
            // 
            // _tabControl
            // 
            this._tabControl.Controls.Add(this._tabPageDeviceInfo);
            this._tabControl.Controls.Add(this._tabPageNetworkSettings);
            this._tabControl.Controls.Add(this._tabPageVirtualSerialPort);
            this._tabControl.Location = new System.Drawing.Point(10, 150);
            this._tabControl.Name = "_tabControl";
            this._tabControl.SelectedIndex = 0;
            this._tabControl.Size = new System.Drawing.Size(428, 350);
            this._tabControl.TabIndex = 4;
            this._tabControl.SelectedIndexChanged += new System.EventHandler(this._tabControl_SelectedIndexChanged);
            // 
            // _tabPageDeviceInfo
            // 
            this._tabPageDeviceInfo.BackColor = System.Drawing.SystemColors.Control;
            this._tabPageDeviceInfo.Controls.Add(this._labelDevice);
            this._tabPageDeviceInfo.Controls.Add(this._labelDeviceContent);
            this._tabPageDeviceInfo.Controls.Add(this._panelDeviceTypeImg);
            this._tabPageDeviceInfo.Controls.Add(this._labelMacAdresse);
            this._tabPageDeviceInfo.Controls.Add(this._labelMacAddressContent);
            this._tabPageDeviceInfo.Location = new System.Drawing.Point(4, 22);
            this._tabPageDeviceInfo.Name = "_tabPageDeviceInfo";
            this._tabPageDeviceInfo.Size = new System.Drawing.Size(420, 324);
            this._tabPageDeviceInfo.TabIndex = 2;
            this._tabPageDeviceInfo.Text = "Device Info";
            // 
            // _labelDevice
            // 
            this._labelDevice.AutoSize = true;
            this._labelDevice.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Bold);
            this._labelDevice.Location = new System.Drawing.Point(12, 285);
            this._labelDevice.Name = "_labelDevice";
            this._labelDevice.Size = new System.Drawing.Size(87, 15);
            this._labelDevice.TabIndex = 0;
            this._labelDevice.Text = "Serialnumber:";
            // 
            // _labelDeviceContent
            // 
            this._labelDeviceContent.AutoSize = true;
            this._labelDeviceContent.Location = new System.Drawing.Point(102, 285);
            this._labelDeviceContent.Name = "_labelDeviceContent";
            this._labelDeviceContent.Size = new System.Drawing.Size(0, 13);
            this._labelDeviceContent.TabIndex = 4;
            // 
            // _panelDeviceTypeImg
            // 
            this._panelDeviceTypeImg.Location = new System.Drawing.Point(10, 22);
            this._panelDeviceTypeImg.Name = "_panelDeviceTypeImg";
            this._panelDeviceTypeImg.Size = new System.Drawing.Size(400, 250);
            this._panelDeviceTypeImg.TabIndex = 5;
            // 
            // _labelMacAdresse
            // 
            this._labelMacAdresse.AutoSize = true;
            this._labelMacAdresse.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Bold);
            this._labelMacAdresse.Location = new System.Drawing.Point(12, 303);
            this._labelMacAdresse.Name = "_labelMacAdresse";
            this._labelMacAdresse.Size = new System.Drawing.Size(87, 15);
            this._labelMacAdresse.TabIndex = 1;
            this._labelMacAdresse.Text = "MAC Address:";
            // 
            // _labelMacAddressContent
            // 
            this._labelMacAddressContent.AutoSize = true;
            this._labelMacAddressContent.Location = new System.Drawing.Point(102, 303);
            this._labelMacAddressContent.Name = "_labelMacAddressContent";
            this._labelMacAddressContent.Size = new System.Drawing.Size(0, 13);
            this._labelMacAddressContent.TabIndex = 3;
            // 
            // _tabPageNetworkSettings
            // 
            this._tabPageNetworkSettings.BackColor = System.Drawing.SystemColors.Control;
            this._tabPageNetworkSettings.Controls.Add(this._buttonCancelNetworkSettings);
            this._tabPageNetworkSettings.Controls.Add(this._buttonSaveSettings);
            this._tabPageNetworkSettings.Controls.Add(this._radioButtonDHCP);
            this._tabPageNetworkSettings.Controls.Add(this._radioButtonManual);
            this._tabPageNetworkSettings.Controls.Add(this._groupBoxNetworkSettings);
            this._tabPageNetworkSettings.Font = new System.Drawing.Font("Arial", 8.25F);
            this._tabPageNetworkSettings.Location = new System.Drawing.Point(4, 22);
            this._tabPageNetworkSettings.Name = "_tabPageNetworkSettings";
            this._tabPageNetworkSettings.Padding = new System.Windows.Forms.Padding(3);
            this._tabPageNetworkSettings.Size = new System.Drawing.Size(420, 324);
            this._tabPageNetworkSettings.TabIndex = 0;
            this._tabPageNetworkSettings.Text = "NetworkSettings";
            // 
            // _buttonCancelNetworkSettings
            // 
            this._buttonCancelNetworkSettings.Location = new System.Drawing.Point(240, 167);
            this._buttonCancelNetworkSettings.Name = "_buttonCancelNetworkSettings";
            this._buttonCancelNetworkSettings.Size = new System.Drawing.Size(70, 23);
            this._buttonCancelNetworkSettings.TabIndex = 4;
            this._buttonCancelNetworkSettings.Text = "Cancel";
            this._buttonCancelNetworkSettings.UseVisualStyleBackColor = true;
            this._buttonCancelNetworkSettings.Click += new System.EventHandler(this._buttonCancelNetworkSettings_Click);
            // 
            // _buttonSaveSettings
            // 
            this._buttonSaveSettings.ImageList = this.imageList1;
            this._buttonSaveSettings.Location = new System.Drawing.Point(160, 167);
            this._buttonSaveSettings.Name = "_buttonSaveSettings";
            this._buttonSaveSettings.Size = new System.Drawing.Size(70, 23);
            this._buttonSaveSettings.TabIndex = 3;
            this._buttonSaveSettings.Text = "Save";
            this._buttonSaveSettings.UseVisualStyleBackColor = true;
            this._buttonSaveSettings.Click += new System.EventHandler(this.buttonSaveSettings_Click);
            // 
            // imageList1
            // 
            this.imageList1.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
            this.imageList1.ImageSize = new System.Drawing.Size(16, 16);
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // _radioButtonDHCP
            // 
            this._radioButtonDHCP.AutoSize = true;
            this._radioButtonDHCP.Font = new System.Drawing.Font("Arial", 9F);
            this._radioButtonDHCP.Location = new System.Drawing.Point(26, 12);
            this._radioButtonDHCP.Name = "_radioButtonDHCP";
            this._radioButtonDHCP.Size = new System.Drawing.Size(229, 19);
            this._radioButtonDHCP.TabIndex = 5;
            this._radioButtonDHCP.TabStop = true;
            this._radioButtonDHCP.Text = "Obtain network settings automatically";
            this._radioButtonDHCP.UseVisualStyleBackColor = true;
            this._radioButtonDHCP.CheckedChanged += new System.EventHandler(this._radioButtonDHCP_CheckedChanged);
            // 
            // _radioButtonManual
            // 
            this._radioButtonManual.AutoSize = true;
            this._radioButtonManual.Font = new System.Drawing.Font("Arial", 9F);
            this._radioButtonManual.Location = new System.Drawing.Point(26, 37);
            this._radioButtonManual.Name = "_radioButtonManual";
            this._radioButtonManual.Size = new System.Drawing.Size(220, 19);
            this._radioButtonManual.TabIndex = 6;
            this._radioButtonManual.TabStop = true;
            this._radioButtonManual.Text = "Manually configure network settings";
            this._radioButtonManual.UseVisualStyleBackColor = true;
            this._radioButtonManual.CheckedChanged += new System.EventHandler(this._radioButtonManual_CheckedChanged);
            // 
            // _groupBoxNetworkSettings
            // 
            this._groupBoxNetworkSettings.Controls.Add(this._labelDefaultGateway);
            this._groupBoxNetworkSettings.Controls.Add(this._labelSubnetMask);
            this._groupBoxNetworkSettings.Controls.Add(this._labelIpAddress);
            this._groupBoxNetworkSettings.Font = new System.Drawing.Font("Arial", 9F);
            this._groupBoxNetworkSettings.Location = new System.Drawing.Point(13, 40);
            this._groupBoxNetworkSettings.Name = "_groupBoxNetworkSettings";
            this._groupBoxNetworkSettings.Size = new System.Drawing.Size(322, 121);
            this._groupBoxNetworkSettings.TabIndex = 2;
            this._groupBoxNetworkSettings.TabStop = false;
            this._groupBoxNetworkSettings.Text = "                                                                            ";
            // 
            // _labelDefaultGateway
            // 
            this._labelDefaultGateway.AutoSize = true;
            this._labelDefaultGateway.Location = new System.Drawing.Point(11, 90);
            this._labelDefaultGateway.Name = "_labelDefaultGateway";
            this._labelDefaultGateway.Size = new System.Drawing.Size(99, 15);
            this._labelDefaultGateway.TabIndex = 2;
            this._labelDefaultGateway.Text = "Default Gateway:";
            // 
            // _labelSubnetMask
            // 
            this._labelSubnetMask.AutoSize = true;
            this._labelSubnetMask.Location = new System.Drawing.Point(11, 60);
            this._labelSubnetMask.Name = "_labelSubnetMask";
            this._labelSubnetMask.Size = new System.Drawing.Size(81, 15);
            this._labelSubnetMask.TabIndex = 1;
            this._labelSubnetMask.Text = "Subnet Mask:";
            // 
            // _labelIpAddress
            // 
            this._labelIpAddress.AutoSize = true;
            this._labelIpAddress.Font = new System.Drawing.Font("Arial", 9F);
            this._labelIpAddress.Location = new System.Drawing.Point(11, 30);
            this._labelIpAddress.Name = "_labelIpAddress";
            this._labelIpAddress.Size = new System.Drawing.Size(69, 15);
            this._labelIpAddress.TabIndex = 0;
            this._labelIpAddress.Text = "IP Address:";
            // 
            // _tabPageVirtualSerialPort
            // 
            this._tabPageVirtualSerialPort.AutoScroll = true;
            this._tabPageVirtualSerialPort.BackColor = System.Drawing.SystemColors.Control;
            this._tabPageVirtualSerialPort.Controls.Add(this._dataGridViewMappedDevices);
            this._tabPageVirtualSerialPort.Controls.Add(this._buttonDisconnectComPort);
            this._tabPageVirtualSerialPort.Controls.Add(this._buttonReconnect);
            this._tabPageVirtualSerialPort.Controls.Add(this._labelSeparator);
            this._tabPageVirtualSerialPort.Controls.Add(this._labelSelectedDevice);
            this._tabPageVirtualSerialPort.Controls.Add(this._buttonMapPort);
            this._tabPageVirtualSerialPort.Controls.Add(this._MapDevicesLabel);
            this._tabPageVirtualSerialPort.Controls.Add(this._labelMappedDevices);
            this._tabPageVirtualSerialPort.Controls.Add(this._comboBoxVirtualSerialPort);
            this._tabPageVirtualSerialPort.Location = new System.Drawing.Point(4, 22);
            this._tabPageVirtualSerialPort.Name = "_tabPageVirtualSerialPort";
            this._tabPageVirtualSerialPort.Padding = new System.Windows.Forms.Padding(3);
            this._tabPageVirtualSerialPort.Size = new System.Drawing.Size(420, 324);
            this._tabPageVirtualSerialPort.TabIndex = 1;
            this._tabPageVirtualSerialPort.Text = "Virtual Serial Port";
            // 
            // _dataGridViewMappedDevices
            // 
            this._dataGridViewMappedDevices.AllowUserToAddRows = false;
            this._dataGridViewMappedDevices.AllowUserToDeleteRows = false;
            this._dataGridViewMappedDevices.AllowUserToResizeColumns = false;
            this._dataGridViewMappedDevices.AllowUserToResizeRows = false;
            this._dataGridViewMappedDevices.BackgroundColor = System.Drawing.SystemColors.Control;
            this._dataGridViewMappedDevices.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this._dataGridViewMappedDevices.CellBorderStyle = System.Windows.Forms.DataGridViewCellBorderStyle.None;
            this._dataGridViewMappedDevices.ColumnHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.None;
            this._dataGridViewMappedDevices.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this._dataGridViewMappedDevices.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.ColDevice,
            this.ColPort});
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this._dataGridViewMappedDevices.DefaultCellStyle = dataGridViewCellStyle1;
            this._dataGridViewMappedDevices.EditMode = System.Windows.Forms.DataGridViewEditMode.EditProgrammatically;
            this._dataGridViewMappedDevices.Location = new System.Drawing.Point(10, 149);
            this._dataGridViewMappedDevices.MultiSelect = false;
            this._dataGridViewMappedDevices.Name = "_dataGridViewMappedDevices";
            this._dataGridViewMappedDevices.ReadOnly = true;
            this._dataGridViewMappedDevices.RowHeadersVisible = false;
            this._dataGridViewMappedDevices.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            this._dataGridViewMappedDevices.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this._dataGridViewMappedDevices.Size = new System.Drawing.Size(330, 120);
            this._dataGridViewMappedDevices.TabIndex = 15;
            this._dataGridViewMappedDevices.SelectionChanged += new System.EventHandler(this._dataGridViewMappedDevices_SelectionChanged);
            // 
            // ColDevice
            // 
            dataGridViewCellStyle2.BackColor = System.Drawing.SystemColors.Control;
            this.ColDevice.DefaultCellStyle = dataGridViewCellStyle2;
            this.ColDevice.HeaderText = "Device";
            this.ColDevice.Name = "ColDevice";
            this.ColDevice.ReadOnly = true;
            this.ColDevice.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.ColDevice.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.ColDevice.Width = 250;
            // 
            // ColPort
            // 
            dataGridViewCellStyle3.BackColor = System.Drawing.SystemColors.Control;
            this.ColPort.DefaultCellStyle = dataGridViewCellStyle3;
            this.ColPort.HeaderText = "Port";
            this.ColPort.Name = "ColPort";
            this.ColPort.ReadOnly = true;
            this.ColPort.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.ColPort.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // _buttonDisconnectComPort
            // 
            this._buttonDisconnectComPort.Font = new System.Drawing.Font("Arial", 8.25F);
            this._buttonDisconnectComPort.Location = new System.Drawing.Point(253, 70);
            this._buttonDisconnectComPort.Name = "_buttonDisconnectComPort";
            this._buttonDisconnectComPort.Size = new System.Drawing.Size(85, 23);
            this._buttonDisconnectComPort.TabIndex = 11;
            this._buttonDisconnectComPort.Text = "Disconnect";
            this._buttonDisconnectComPort.UseVisualStyleBackColor = true;
            this._buttonDisconnectComPort.Click += new System.EventHandler(this._buttonDisconnectComPort_Click);
            // 
            // _buttonReconnect
            // 
            this._buttonReconnect.Font = new System.Drawing.Font("Arial", 8.25F);
            this._buttonReconnect.Location = new System.Drawing.Point(162, 70);
            this._buttonReconnect.Name = "_buttonReconnect";
            this._buttonReconnect.Size = new System.Drawing.Size(85, 23);
            this._buttonReconnect.TabIndex = 12;
            this._buttonReconnect.Text = "Reconnect";
            this._buttonReconnect.UseVisualStyleBackColor = true;
            this._buttonReconnect.Click += new System.EventHandler(this._buttonReconnect_Click);
            // 
            // _labelSeparator
            // 
            this._labelSeparator.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this._labelSeparator.Location = new System.Drawing.Point(10, 110);
            this._labelSeparator.Name = "_labelSeparator";
            this._labelSeparator.Size = new System.Drawing.Size(330, 2);
            this._labelSeparator.TabIndex = 10;
            // 
            // _labelSelectedDevice
            // 
            this._labelSelectedDevice.AutoSize = true;
            this._labelSelectedDevice.Location = new System.Drawing.Point(10, 42);
            this._labelSelectedDevice.Name = "_labelSelectedDevice";
            this._labelSelectedDevice.Size = new System.Drawing.Size(86, 13);
            this._labelSelectedDevice.TabIndex = 9;
            this._labelSelectedDevice.Text = "Selected Device";
            // 
            // _buttonMapPort
            // 
            this._buttonMapPort.Font = new System.Drawing.Font("Arial", 8.25F);
            this._buttonMapPort.Location = new System.Drawing.Point(10, 70);
            this._buttonMapPort.Name = "_buttonMapPort";
            this._buttonMapPort.Size = new System.Drawing.Size(69, 23);
            this._buttonMapPort.TabIndex = 5;
            this._buttonMapPort.Text = "Connect";
            this._buttonMapPort.UseVisualStyleBackColor = true;
            this._buttonMapPort.Click += new System.EventHandler(this._buttonMapPort_Click);
            // 
            // _MapDevicesLabel
            // 
            this._MapDevicesLabel.AutoSize = true;
            this._MapDevicesLabel.Font = new System.Drawing.Font("Arial", 10F, System.Drawing.FontStyle.Bold);
            this._MapDevicesLabel.Location = new System.Drawing.Point(10, 10);
            this._MapDevicesLabel.Name = "_MapDevicesLabel";
            this._MapDevicesLabel.Size = new System.Drawing.Size(180, 16);
            this._MapDevicesLabel.TabIndex = 8;
            this._MapDevicesLabel.Text = "Map Device to COM Port";
            // 
            // _labelMappedDevices
            // 
            this._labelMappedDevices.AutoSize = true;
            this._labelMappedDevices.Font = new System.Drawing.Font("Arial", 10F, System.Drawing.FontStyle.Bold);
            this._labelMappedDevices.Location = new System.Drawing.Point(10, 120);
            this._labelMappedDevices.Name = "_labelMappedDevices";
            this._labelMappedDevices.Size = new System.Drawing.Size(126, 16);
            this._labelMappedDevices.TabIndex = 7;
            this._labelMappedDevices.Text = "Mapped Devices";
            // 
            // _comboBoxVirtualSerialPort
            // 
            this._comboBoxVirtualSerialPort.FormattingEnabled = true;
            this._comboBoxVirtualSerialPort.Location = new System.Drawing.Point(226, 39);
            this._comboBoxVirtualSerialPort.Name = "_comboBoxVirtualSerialPort";
            this._comboBoxVirtualSerialPort.Size = new System.Drawing.Size(112, 21);
            this._comboBoxVirtualSerialPort.TabIndex = 2;
            this._comboBoxVirtualSerialPort.SelectedIndexChanged += new System.EventHandler(this._comboBoxVirtualSerialPort_SelectedIndexChanged);
            // 
            // _statusStripEthernetConfiguration
            // 
            this._statusStripEthernetConfiguration.Font = new System.Drawing.Font("Arial", 9F);
            this._statusStripEthernetConfiguration.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this._toolStripStatusLabel});
            this._statusStripEthernetConfiguration.Location = new System.Drawing.Point(0, 510);
            this._statusStripEthernetConfiguration.Name = "_statusStripEthernetConfiguration";
            this._statusStripEthernetConfiguration.Size = new System.Drawing.Size(449, 22);
            this._statusStripEthernetConfiguration.TabIndex = 5;
            this._statusStripEthernetConfiguration.Text = "statusStrip1";
            // 
            // _toolStripStatusLabel
            // 
            this._toolStripStatusLabel.Name = "_toolStripStatusLabel";
            this._toolStripStatusLabel.Size = new System.Drawing.Size(0, 17);
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new System.Drawing.Size(61, 4);
            // 
            // EthernetConfigurationToolForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.ClientSize = new System.Drawing.Size(449, 532);
            this.Controls.Add(this._statusStripEthernetConfiguration);
            this.Controls.Add(this._tabControl);
            this.Controls.Add(this.panel1);
            this.Name = "EthernetConfigurationToolForm";
            this.Text = "Ethernet Configuration Tool (V 1.06)";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.EthernetConfigurationToolForm_FormClosed);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this._tabControl.ResumeLayout(false);
            this._tabPageDeviceInfo.ResumeLayout(false);
            this._tabPageDeviceInfo.PerformLayout();
            this._tabPageNetworkSettings.ResumeLayout(false);
            this._tabPageNetworkSettings.PerformLayout();
            this._groupBoxNetworkSettings.ResumeLayout(false);
            this._groupBoxNetworkSettings.PerformLayout();
            this._tabPageVirtualSerialPort.ResumeLayout(false);
            this._tabPageVirtualSerialPort.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this._dataGridViewMappedDevices)).EndInit();
            this._statusStripEthernetConfiguration.ResumeLayout(false);
            this._statusStripEthernetConfiguration.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }   
}
