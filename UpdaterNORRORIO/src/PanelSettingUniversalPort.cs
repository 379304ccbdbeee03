/*
 * A WinForms user control edits one connection-settings object for a serial, TCP client, TCP
 * server or UDP link. Callers fill the connection-type list with AddToProtocolsList and assign
 * Settings. DisplayPortSettings pushes the stored values into the combo boxes and text boxes, and
 * picking a connection type shows the matching panel and records the protocol in the settings.
 * GetPortSettingsFromUserControls reads every panel back into the same internal object. Serial
 * port names can be rescanned on a background worker whose result is applied on the UI thread,
 * while one network-interface list from ConfigUtils feeds both the TCP server and UDP combo boxes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Net;
using System.Windows.Forms;

using ComDriver.Lib.Utils;
using UpdaterNORRORIO.Properties;

namespace UpdaterNORRORIO
{
	public class PanelSettingUniversalPort : UserControl
	{
		/// <summary>
		/// Static, so COM port scans started from every instance of this panel run one at a time.
		/// </summary>
		private static object fComPortScanLock = new object();
		/// <summary>
		/// Starts as a fresh settings object, so DisplayPortSettings can run during construction
		/// before any caller assigns Settings.
		/// </summary>
		private ComDriver.IUniversalPortSettings fCurSettings = new ComDriver.UniversalPortSettings();
		/// <summary>
		/// Source for the connection-type combo box; DisplayPortSettings rebuilds that combo from
		/// this list on every call.
		/// </summary>
		private List<ComDriver.UniversalPortProtocolListItem> fProtocolsList = new List<ComDriver.UniversalPortProtocolListItem>();
		private System.ComponentModel.BackgroundWorker BackgroundSerialPortScanner = new System.ComponentModel.BackgroundWorker();
		/// <summary>
		/// When true, DisplayPortSettings hides the speed combo box and its label; a speed is still
		/// selected and read back.
		/// </summary>
		private bool fBaudRateMasked;

		public ComDriver.IUniversalPortSettings Settings
		{
			get
			{
				return fCurSettings;
			}
			set
			{
				// The panel keeps its own clone, so later edits never touch the caller's object.
				// The getter hands out that internal instance, which
				// GetPortSettingsFromUserControls then updates.
				fCurSettings = (ComDriver.IUniversalPortSettings)value.Clone();
				DisplayPortSettings();
			}
		}

		/// <summary>
		/// The setter does not redraw; the new value only shows at the next DisplayPortSettings
		/// call (Settings setter, ClearProtocolsList or AddToProtocolsList).
		/// </summary>
		public bool BaudRateMasked
		{
			get { return fBaudRateMasked; }
			set { fBaudRateMasked = value; }
		}

		/// <summary>
		/// InitializeComponent must run first because every later step touches its controls. The
		/// COM list is filled synchronously so that the DisplayPortSettings call made by
		/// ClearProtocolsList can already select the stored port name. That call also replaces the
		/// designer's placeholder connection-type strings with the empty protocol list.
		/// </summary>
		public PanelSettingUniversalPort()
		{
			InitializeComponent();
			InitializeComPortScanner();
			RefreshNetworkInterfacesList();
			SyncRefreshComPortsList();
			ClearProtocolsList();
		}

		/// <summary>
		/// With the list empty, the connection-type combo has no selection, so
		/// SettingsTypeUpdateVisibility hides all four settings panels.
		/// </summary>
		public void ClearProtocolsList()
		{
			this.fProtocolsList.Clear();
			DisplayPortSettings();
		}

		/// <summary>
		/// Duplicates are not checked; adding the same protocol twice gives two combo entries, and
		/// the selection loop in DisplayPortSettings picks the last of them.
		/// </summary>
		public void AddToProtocolsList(ComDriver.UniversalPortProtocol protocol)
		{
			this.fProtocolsList.Add(new ComDriver.UniversalPortProtocolListItem(protocol));
			DisplayPortSettings();
		}

		/// <summary>
		/// Wires the worker once; AsyncRefreshComPortsList is the only place that starts it.
		/// </summary>
		private void InitializeComPortScanner()
		{
			BackgroundSerialPortScanner.WorkerSupportsCancellation = false;
			BackgroundSerialPortScanner.WorkerReportsProgress = false;

			BackgroundSerialPortScanner.DoWork += new System.ComponentModel.DoWorkEventHandler(delegate(object sender, DoWorkEventArgs e)
			{
				// The lock is held across the Invoke below, which waits for the UI thread to apply
				// the result, so a second scan cannot start its enumeration until the first result
				// is displayed.
				lock (fComPortScanLock)
				{
					// The enumeration runs on the worker thread, keeping the UI responsive while
					// ports are probed.
					List<string> availablePortsList = ConfigUtils.GetAvailableComPorts();

					// the processing block needs to be moved out of background thread, to run in GUI thread
					Action ProcessSerialScanResult = delegate()
					{
						// The previous selection is read on the UI thread when the result is
						// applied, not when the scan started.
						String LastSelectedItemName = comboBox_SettingsRS232Port.SelectedItem as string;

						// Fill the combobox and select previously selected item
						comboBox_SettingsRS232Port.Items.Clear();
						comboBox_SettingsRS232Port.Items.AddRange(availablePortsList.ToArray());
						// With no ports found the combo stays empty, with no selection and no
						// drop-down.
						if (comboBox_SettingsRS232Port.Items.Count > 0)
						{
							if ((LastSelectedItemName != null) && (comboBox_SettingsRS232Port.Items.Contains(LastSelectedItemName)))
							{
								// select previously selected item
								comboBox_SettingsRS232Port.SelectedItem = LastSelectedItemName;
							}
							else
							{
								// if this is a control window at present, the pop-up list opens. For the other cases, it is intentional behaviour that the pop-up list does not open.
								comboBox_SettingsRS232Port.DroppedDown = comboBox_SettingsRS232Port.Visible;
							}
						}
					};

					// Fill list of available com port names
					this.Invoke(ProcessSerialScanResult);
				}
			});

			// Re-enables the button and combo box that AsyncRefreshComPortsList disabled, so
			// another scan can be requested.
			BackgroundSerialPortScanner.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(delegate(object sender, RunWorkerCompletedEventArgs e)
			{
				// Unlock GUI for scanning
				button_RS232RefreshInterfaceList.Enabled = true;
				comboBox_SettingsRS232Port.Enabled = true;
			});
		}

		/// <summary>
		/// A click while a scan is running is ignored rather than queued; disabling the button also
		/// blocks further clicks until RunWorkerCompleted.
		/// </summary>
		private void AsyncRefreshComPortsList()
		{
			if (!BackgroundSerialPortScanner.IsBusy)
			{
				// prohibit simultaneous COM port scanning
				button_RS232RefreshInterfaceList.Enabled = false;
				comboBox_SettingsRS232Port.Enabled = false;

				// work in background thread
				BackgroundSerialPortScanner.RunWorkerAsync(comboBox_SettingsRS232Port.SelectedItem);
			}
		}

		/// <summary>
		/// Blocks the calling thread during the scan and does not restore any previous selection;
		/// DisplayPortSettings selects the stored port afterwards.
		/// </summary>
		private void SyncRefreshComPortsList()
		{
			// Fill list of available com port names
			comboBox_SettingsRS232Port.Items.Clear();
			comboBox_SettingsRS232Port.Items.AddRange(ConfigUtils.GetAvailableComPorts().ToArray());
		}

		private void BtnRefreshComPortList(object sender, System.EventArgs e)
		{
			AsyncRefreshComPortsList();
		}

		/// <summary>
		/// One list object is bound as DataSource to both the TCP server and UDP combo boxes, so
		/// both always offer the same interfaces.
		/// </summary>
		private void RefreshNetworkInterfacesList()
		{
			// Only the TCP server selection is remembered, and it is restored into both combo
			// boxes.
			object prevSelectedItem = comboBox_SettingsTCPServerNetworkInterface.SelectedItem;

			// Fill list of compatible network interfaces
			var items = ConfigUtils.GetCompatibleNetworkInterfaces();
			comboBox_SettingsTCPServerNetworkInterface.DataSource = items;
			comboBox_SettingsUDPNetworkInterface.DataSource = items;

			// A combo with zero or one entry is disabled, since there is nothing to choose.
			comboBox_SettingsTCPServerNetworkInterface.Enabled = (comboBox_SettingsTCPServerNetworkInterface.Items.Count > 1);
			comboBox_SettingsUDPNetworkInterface.Enabled = (comboBox_SettingsUDPNetworkInterface.Items.Count > 1);

			// Restore selected item
			if ((prevSelectedItem != null) && (((IEnumerable<object>)items).Contains(prevSelectedItem)))
			{
				comboBox_SettingsTCPServerNetworkInterface.SelectedItem = prevSelectedItem;
				comboBox_SettingsUDPNetworkInterface.SelectedItem = prevSelectedItem;
			}
		}

		private void BtnRefreshNetworkInterfaceList(object sender, System.EventArgs e)
		{
			RefreshNetworkInterfacesList();
		}

		/// <summary>
		/// Enables or disables the whole control, including the connection-type combo.
		/// </summary>
		private void AllowInterfaceAccess(bool allow)
		{
			this.Enabled = allow;
		}

		/// <summary>
		/// Affects only the settings group box, which holds every setting control on this panel.
		/// </summary>
		private void LockInterface(bool lockInterface)
		{
			if (lockInterface)
				groupBox_Settings.Enabled = false;
			else
				groupBox_Settings.Enabled = true;
		}

		/// <summary>
		/// Copies fCurSettings into the controls. Fields that are null or 0 in the settings leave
		/// the matching text boxes with whatever text they already had.
		/// </summary>
		private void DisplayPortSettings()
		{
			// fill connection type
			comboBox_SettingsConnectionType.SelectedIndex = -1;
			comboBox_SettingsConnectionType.Items.Clear();
			foreach (ComDriver.UniversalPortProtocolListItem protocolItem in fProtocolsList)
			{
				comboBox_SettingsConnectionType.Items.Add(protocolItem);
			}

			// find selected item
			foreach (var item in comboBox_SettingsConnectionType.Items)
			{
				// Exact type match, and the loop keeps assigning, so the last item with the
				// current protocol becomes selected. Selecting it raises SelectedIndexChanged,
				// which writes the same protocol back.
				if ((item.GetType() == typeof(ComDriver.UniversalPortProtocolListItem)) && (((ComDriver.UniversalPortProtocolListItem)item).Protocol == this.fCurSettings.Protocol))
					this.comboBox_SettingsConnectionType.SelectedItem = item;
			}

			// display settings panel of selected item
			SettingsTypeUpdateVisibility();

			// fill rs232 tab
			if (this.fCurSettings.PortName != null)
			{
				// A stored port name that the last scan did not find clears the selection; a null
				// PortName leaves the current selection untouched.
				int itemIndex = this.comboBox_SettingsRS232Port.Items.IndexOf(this.fCurSettings.PortName);
				if (itemIndex != -1)
					this.comboBox_SettingsRS232Port.SelectedIndex = itemIndex;
				else
					this.comboBox_SettingsRS232Port.SelectedIndex = -1;
			}

            // masking of baudrate
            comboBox_SettingsRS232BaudRate.Visible = !fBaudRateMasked;
            label_SettingsRS232BaudRate.Visible = !fBaudRateMasked;

			// The baud rate is matched as text against the designer's fixed list. For example,
			// 115200 finds "115200" at index 6, while 14400 is missing and falls back to index 0,
			// which is "2400".
			string baudrate = this.fCurSettings.BaudRate.ToString();
			int baudrateInd = this.comboBox_SettingsRS232BaudRate.Items.IndexOf(baudrate);
			if (baudrateInd != -1)
				this.comboBox_SettingsRS232BaudRate.SelectedIndex = baudrateInd;
			else
				this.comboBox_SettingsRS232BaudRate.SelectedIndex = 0;

			// fill tcp client tab
			if (this.fCurSettings.RemoteIP != null)
				this.textBox_SettingsTCPClientIP.Text = this.fCurSettings.RemoteIP.ToString();

			// Port 0 counts as unset, so the text box keeps its previous text.
			if (this.fCurSettings.RemotePort != 0)
				this.textBox_SettingsTCPClientPort.Text = this.fCurSettings.RemotePort.ToString();

			// fill tcp server tab
			if (this.fCurSettings.LocalInterface != null)
			{
				// TCP server and UDP share LocalInterface. An interface no longer present falls
				// back to the first entry, or to none while the list is empty.
				int tcpServerNetworkInterfaceInd = this.comboBox_SettingsTCPServerNetworkInterface.Items.IndexOf(this.fCurSettings.LocalInterface);
				if (tcpServerNetworkInterfaceInd != -1)
					this.comboBox_SettingsTCPServerNetworkInterface.SelectedIndex = tcpServerNetworkInterfaceInd;
				else
					this.comboBox_SettingsTCPServerNetworkInterface.SelectedIndex = this.comboBox_SettingsTCPServerNetworkInterface.Items.Count > 0 ? 0 : -1;
			}

			// TCP server and UDP share LocalPort, so the same value lands in both local port
			// boxes.
			if (this.fCurSettings.LocalPort != 0)
				this.textBox_SettingsTCPServerPort.Text = this.fCurSettings.LocalPort.ToString();

			// fill udp tab
			if (this.fCurSettings.LocalInterface != null)
			{
				int udpNetworkInterfaceInd = this.comboBox_SettingsUDPNetworkInterface.Items.IndexOf(this.fCurSettings.LocalInterface);
				if (udpNetworkInterfaceInd != -1)
					this.comboBox_SettingsUDPNetworkInterface.SelectedIndex = udpNetworkInterfaceInd;
				else
					this.comboBox_SettingsUDPNetworkInterface.SelectedIndex = this.comboBox_SettingsUDPNetworkInterface.Items.Count > 0 ? 0 : -1;
			}

			// TCP client and UDP share RemoteIP and RemotePort, so the UDP boxes repeat the values
			// written to the TCP client boxes above.
			if (this.fCurSettings.RemoteIP != null)
				this.textBox_SettingsUDPIP.Text = this.fCurSettings.RemoteIP.ToString();

			if (this.fCurSettings.LocalPort != 0)
				this.textBox_SettingsUDPPortLocal.Text = this.fCurSettings.LocalPort.ToString();

			if (this.fCurSettings.RemotePort != 0)
				this.textBox_SettingsUDPPortRemote.Text = this.fCurSettings.RemotePort.ToString();
		}

		/// <summary>
		/// Passes false, so no message boxes appear and a field that does not parse keeps its
		/// previous value. Because UDP is read last, its interface, local port, remote IP and
		/// remote port overwrite what the TCP readers stored.
		/// </summary>
		public void GetPortSettingsFromUserControls()
		{
			GetRS232Settings(false);
			GetTcpClientSettings(false);
			GetTcpServerSettings(false);
			GetUdpSettings(false);
		}

		/// <summary>
		/// Returns false only when userRequested is true and no port is selected, before the baud
		/// rate is read. Int32.Parse needs a selected speed; DisplayPortSettings selects one on
		/// every call, falling back to index 0.
		/// </summary>
		private bool GetRS232Settings(bool userRequested)
		{
			if (comboBox_SettingsRS232Port.SelectedIndex != -1)
				this.fCurSettings.PortName = comboBox_SettingsRS232Port.SelectedItem.ToString();
			else if (userRequested)
			{
				MessageBox.Show("Serial port not selected.");
				return false;
			}

			this.fCurSettings.BaudRate = Int32.Parse(comboBox_SettingsRS232BaudRate.SelectedItem.ToString());
			return true;
		}

		/// <summary>
		/// IPAddress.TryParse also accepts shortened forms, so "10.1" is stored as 10.0.0.1. When
		/// userRequested is true, the first bad field shows a message and returns false; otherwise
		/// the bad field is skipped and reading continues.
		/// </summary>
		private bool GetTcpClientSettings(bool userRequested)
		{
			IPAddress ipAddress;
			if (IPAddress.TryParse(textBox_SettingsTCPClientIP.Text, out ipAddress))
				this.fCurSettings.RemoteIP = ipAddress;
			else if (userRequested)
			{
				MessageBox.Show("\"" + textBox_SettingsTCPClientIP.Text + "\" is not a correct IP address.");
				return false;
			}

			// UInt16 limits ports to 0–65535, so "70000" fails. "0" parses and is stored, but
			// DisplayPortSettings then treats 0 as unset.
			ushort portNumber;
			if (UInt16.TryParse(textBox_SettingsTCPClientPort.Text, out portNumber))
				this.fCurSettings.RemotePort = portNumber;
			else if (userRequested)
			{
				MessageBox.Show("\"" + textBox_SettingsTCPClientPort.Text + "\" is not a correct port number.");
				return false;
			}

			return true;
		}

		private bool GetTcpServerSettings(bool userRequested)
		{
			// An empty combo selection stores null as LocalInterface.
			this.fCurSettings.LocalInterface = (IPAddress)comboBox_SettingsTCPServerNetworkInterface.SelectedItem;

			ushort portNumber;
			if (UInt16.TryParse(textBox_SettingsTCPServerPort.Text, out portNumber))
				this.fCurSettings.LocalPort = portNumber;
			else if (userRequested)
			{
				MessageBox.Show("\"" + textBox_SettingsTCPServerPort.Text + "\" is not a correct port number.");
				return false;
			}

			return true;
		}

		private bool GetUdpSettings(bool userRequested)
		{
			// Runs after GetTcpServerSettings in GetPortSettingsFromUserControls, so this combo's
			// choice decides LocalInterface.
			this.fCurSettings.LocalInterface = (IPAddress)comboBox_SettingsUDPNetworkInterface.SelectedItem;

			IPAddress ipAddress;
			if (IPAddress.TryParse(textBox_SettingsUDPIP.Text, out ipAddress))
				this.fCurSettings.RemoteIP = ipAddress;
			else if (userRequested)
			{
				MessageBox.Show("\"" + textBox_SettingsUDPIP.Text + "\" is not a correct IP address.");
				return false;
			}

			ushort portNumber;
			if (UInt16.TryParse(textBox_SettingsUDPPortLocal.Text, out portNumber))
				this.fCurSettings.LocalPort = portNumber;
			else if (userRequested)
			{
				MessageBox.Show("\"" + textBox_SettingsUDPPortLocal.Text + "\" is not a correct port number.");
				return false;
			}

			if (UInt16.TryParse(textBox_SettingsUDPPortRemote.Text, out portNumber))
				this.fCurSettings.RemotePort = portNumber;
			else if (userRequested)
			{
				MessageBox.Show("\"" + textBox_SettingsUDPPortRemote.Text + "\" is not a correct port number.");
				return false;
			}

			return true;
		}

		private void comboBox_SettingsConnectionType_SelectedIndexChanged(object sender, EventArgs e)
		{
			SettingsTypeUpdateVisibility();
		}

		/// <summary>
		/// All four panels are hidden first and then at most one is shown. As a side effect the
		/// chosen protocol is written into fCurSettings.
		/// </summary>
		private void SettingsTypeUpdateVisibility()
		{
			panel_SettingsRS232.Visible = false;
			panel_SettingsTCPClient.Visible = false;
			panel_SettingsTCPServer.Visible = false;
			panel_SettingsUDP.Visible = false;

			if ((this.comboBox_SettingsConnectionType.SelectedItem != null) && (this.comboBox_SettingsConnectionType.SelectedItem.GetType() == typeof(ComDriver.UniversalPortProtocolListItem)))
			{
				switch (((ComDriver.UniversalPortProtocolListItem)this.comboBox_SettingsConnectionType.SelectedItem).Protocol)
				{
					// None leaves fCurSettings.Protocol at its previous value and shows no panel.
					case ComDriver.UniversalPortProtocol.None:
						break;
					case ComDriver.UniversalPortProtocol.RS232:
						this.fCurSettings.Protocol = ComDriver.UniversalPortProtocol.RS232;
						panel_SettingsRS232.Visible = true;
						// All four panels share the same location and size in the designer, so
						// BringToFront puts the visible one on top.
						panel_SettingsRS232.BringToFront();
						break;
					case ComDriver.UniversalPortProtocol.Udp:
						panel_SettingsUDP.Visible = true;
						panel_SettingsUDP.BringToFront();
						this.fCurSettings.Protocol = ComDriver.UniversalPortProtocol.Udp;
						break;
					case ComDriver.UniversalPortProtocol.TcpClient:
						panel_SettingsTCPClient.Visible = true;
						panel_SettingsTCPClient.BringToFront();
						this.fCurSettings.Protocol = ComDriver.UniversalPortProtocol.TcpClient;
						break;
					case ComDriver.UniversalPortProtocol.TcpServer:
						panel_SettingsTCPServer.Visible = true;
						panel_SettingsTCPServer.BringToFront();
						this.fCurSettings.Protocol = ComDriver.UniversalPortProtocol.TcpServer;
						break;
					// AutoDetect records the protocol but has no settings panel to show.
					case ComDriver.UniversalPortProtocol.AutoDetect:
						this.fCurSettings.Protocol = ComDriver.UniversalPortProtocol.AutoDetect;
						break;
				}
			}
		}

		/// <summary>
		/// These KeyUp handlers mirror three field pairs: TCP server port with UDP local port, TCP
		/// client IP with UDP remote IP, and TCP client port with UDP remote port. Only typing
		/// raises KeyUp, so text set from code is not mirrored by them.
		/// </summary>
		private void textBox_SettingsTCPServerPort_KeyUp(object sender, KeyEventArgs e)
		{
			if (textBox_SettingsUDPPortLocal.Text != textBox_SettingsTCPServerPort.Text)
				textBox_SettingsUDPPortLocal.Text = textBox_SettingsTCPServerPort.Text;
		}

		private void textBox_SettingsUDPPortLocal_KeyUp(object sender, KeyEventArgs e)
		{
			if (textBox_SettingsTCPServerPort.Text != textBox_SettingsUDPPortLocal.Text)
				textBox_SettingsTCPServerPort.Text = textBox_SettingsUDPPortLocal.Text;
		}

		private void textBox_SettingsUDPIP_KeyUp(object sender, KeyEventArgs e)
		{
			if (textBox_SettingsTCPClientIP.Text != textBox_SettingsUDPIP.Text)
				textBox_SettingsTCPClientIP.Text = textBox_SettingsUDPIP.Text;
		}

		private void textBox_SettingsTCPClientIP_KeyUp(object sender, KeyEventArgs e)
		{
			if (textBox_SettingsUDPIP.Text != textBox_SettingsTCPClientIP.Text)
				textBox_SettingsUDPIP.Text = textBox_SettingsTCPClientIP.Text;
		}

		private void textBox_SettingsUDPPortRemote_KeyUp(object sender, KeyEventArgs e)
		{
			if (textBox_SettingsTCPClientPort.Text != textBox_SettingsUDPPortRemote.Text)
				textBox_SettingsTCPClientPort.Text = textBox_SettingsUDPPortRemote.Text;
		}

		private void textBox_SettingsTCPClientPort_KeyUp(object sender, KeyEventArgs e)
		{
			if (textBox_SettingsUDPPortRemote.Text != textBox_SettingsTCPClientPort.Text)
				textBox_SettingsUDPPortRemote.Text = textBox_SettingsTCPClientPort.Text;
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.label_SettingsConnectionType = new System.Windows.Forms.Label();
			this.panel_SettingsRS232 = new System.Windows.Forms.Panel();
            this.button_RS232RefreshInterfaceList = new System.Windows.Forms.Button();
			this.comboBox_SettingsRS232BaudRate = new System.Windows.Forms.ComboBox();
			this.label_SettingsRS232BaudRate = new System.Windows.Forms.Label();
			this.comboBox_SettingsRS232Port = new System.Windows.Forms.ComboBox();
			this.label_SettingsRS232Port = new System.Windows.Forms.Label();
			this.panel_SettingsTCPClient = new System.Windows.Forms.Panel();
			this.textBox_SettingsTCPClientPort = new System.Windows.Forms.TextBox();
			this.textBox_SettingsTCPClientIP = new System.Windows.Forms.TextBox();
			this.label_SettingsTCPClientPort = new System.Windows.Forms.Label();
			this.label_SettingsTCPClientIP = new System.Windows.Forms.Label();
			this.panel_SettingsTCPServer = new System.Windows.Forms.Panel();
            this.button_TcpServerRefreshInterfaceList = new System.Windows.Forms.Button();
			this.label_SettingsTCPServerNetworkInterface = new System.Windows.Forms.Label();
			this.comboBox_SettingsTCPServerNetworkInterface = new System.Windows.Forms.ComboBox();
			this.textBox_SettingsTCPServerPort = new System.Windows.Forms.TextBox();
			this.label_SettingsTCPServerPort = new System.Windows.Forms.Label();
			this.groupBox_Settings = new System.Windows.Forms.GroupBox();
			this.comboBox_SettingsConnectionType = new System.Windows.Forms.ComboBox();
			this.panel_SettingsUDP = new System.Windows.Forms.Panel();
            this.button_UdpUpdateInterfaceList = new System.Windows.Forms.Button();
			this.label_SettingsUDPNetworkInterface = new System.Windows.Forms.Label();
			this.comboBox_SettingsUDPNetworkInterface = new System.Windows.Forms.ComboBox();
			this.textBox_SettingsUDPPortLocal = new System.Windows.Forms.TextBox();
			this.label_SettingsUDPPortLocal = new System.Windows.Forms.Label();
			this.label_SettingsUDPIP = new System.Windows.Forms.Label();
			this.textBox_SettingsUDPIP = new System.Windows.Forms.TextBox();
			this.textBox_SettingsUDPPortRemote = new System.Windows.Forms.TextBox();
			this.label_SettingsUDPPortRemote = new System.Windows.Forms.Label();
			this.panel_SettingsRS232.SuspendLayout();
			this.panel_SettingsTCPClient.SuspendLayout();
			this.panel_SettingsTCPServer.SuspendLayout();
			this.groupBox_Settings.SuspendLayout();
			this.panel_SettingsUDP.SuspendLayout();
			this.SuspendLayout();
			// 
			// label_SettingsConnectionType
			// 
			this.label_SettingsConnectionType.AutoSize = true;
			this.label_SettingsConnectionType.Location = new System.Drawing.Point(3, 22);
			this.label_SettingsConnectionType.Name = "label_SettingsConnectionType";
			this.label_SettingsConnectionType.Size = new System.Drawing.Size(90, 13);
			this.label_SettingsConnectionType.TabIndex = 12;
			this.label_SettingsConnectionType.Text = "Connection type :";
			// 
			// panel_SettingsRS232
			// 
			this.panel_SettingsRS232.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.panel_SettingsRS232.BackColor = System.Drawing.Color.Transparent;
			this.panel_SettingsRS232.Controls.Add(this.button_RS232RefreshInterfaceList);
			this.panel_SettingsRS232.Controls.Add(this.comboBox_SettingsRS232BaudRate);
			this.panel_SettingsRS232.Controls.Add(this.label_SettingsRS232BaudRate);
			this.panel_SettingsRS232.Controls.Add(this.comboBox_SettingsRS232Port);
			this.panel_SettingsRS232.Controls.Add(this.label_SettingsRS232Port);
			this.panel_SettingsRS232.Location = new System.Drawing.Point(6, 46);
			this.panel_SettingsRS232.Name = "panel_SettingsRS232";
			this.panel_SettingsRS232.Size = new System.Drawing.Size(281, 145);
			this.panel_SettingsRS232.TabIndex = 13;
			// 
			// button_RS232RefreshInterfaceList
			// 
			this.button_RS232RefreshInterfaceList.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top));
			this.button_RS232RefreshInterfaceList.BackgroundImage = global::UpdaterNORRORIO.Properties.Resources.btn_refresh_green_16_16;
			this.button_RS232RefreshInterfaceList.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            this.button_RS232RefreshInterfaceList.Location = new System.Drawing.Point(193, 27);
            this.button_RS232RefreshInterfaceList.Margin = new System.Windows.Forms.Padding(0);
			this.button_RS232RefreshInterfaceList.Name = "button_RS232RefreshInterfaceList";
			this.button_RS232RefreshInterfaceList.Size = new System.Drawing.Size(21, 21);
			this.button_RS232RefreshInterfaceList.TabIndex = 13;
			this.button_RS232RefreshInterfaceList.UseVisualStyleBackColor = true;
            this.button_RS232RefreshInterfaceList.Click += new System.EventHandler(this.BtnRefreshComPortList);
			// 
			// comboBox_SettingsRS232BaudRate
			// 
			this.comboBox_SettingsRS232BaudRate.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom));
			this.comboBox_SettingsRS232BaudRate.CausesValidation = false;
			this.comboBox_SettingsRS232BaudRate.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBox_SettingsRS232BaudRate.Items.AddRange(new object[] {
            "2400",
            "4800",
            "9600",
            "19200",
            "38400",
            "57600",
            "115200"});
			this.comboBox_SettingsRS232BaudRate.Location = new System.Drawing.Point(107, 54);
			this.comboBox_SettingsRS232BaudRate.Name = "comboBox_SettingsRS232BaudRate";
			this.comboBox_SettingsRS232BaudRate.Size = new System.Drawing.Size(83, 21);
			this.comboBox_SettingsRS232BaudRate.TabIndex = 4;
			// 
			// label_SettingsRS232BaudRate
			// 
			this.label_SettingsRS232BaudRate.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)));
			this.label_SettingsRS232BaudRate.AutoSize = true;
			this.label_SettingsRS232BaudRate.Location = new System.Drawing.Point(57, 57);
			this.label_SettingsRS232BaudRate.Name = "label_SettingsRS232BaudRate";
			this.label_SettingsRS232BaudRate.Size = new System.Drawing.Size(44, 13);
			this.label_SettingsRS232BaudRate.TabIndex = 2;
			this.label_SettingsRS232BaudRate.Text = "Speed :";
			// 
			// comboBox_SettingsRS232Port
			// 
			this.comboBox_SettingsRS232Port.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom));
			this.comboBox_SettingsRS232Port.CausesValidation = false;
			this.comboBox_SettingsRS232Port.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBox_SettingsRS232Port.Location = new System.Drawing.Point(107, 27);
			this.comboBox_SettingsRS232Port.Name = "comboBox_SettingsRS232Port";
			this.comboBox_SettingsRS232Port.Size = new System.Drawing.Size(83, 21);
			this.comboBox_SettingsRS232Port.TabIndex = 3;
			// 
			// label_SettingsRS232Port
			// 
			this.label_SettingsRS232Port.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)));
			this.label_SettingsRS232Port.AutoSize = true;
			this.label_SettingsRS232Port.Location = new System.Drawing.Point(69, 30);
			this.label_SettingsRS232Port.Name = "label_SettingsRS232Port";
			this.label_SettingsRS232Port.Size = new System.Drawing.Size(32, 13);
			this.label_SettingsRS232Port.TabIndex = 0;
			this.label_SettingsRS232Port.Text = "Port :";
			// 
			// panel_SettingsTCPClient
			// 
			this.panel_SettingsTCPClient.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.panel_SettingsTCPClient.BackColor = System.Drawing.Color.Transparent;
			this.panel_SettingsTCPClient.Controls.Add(this.textBox_SettingsTCPClientPort);
			this.panel_SettingsTCPClient.Controls.Add(this.textBox_SettingsTCPClientIP);
			this.panel_SettingsTCPClient.Controls.Add(this.label_SettingsTCPClientPort);
			this.panel_SettingsTCPClient.Controls.Add(this.label_SettingsTCPClientIP);
			this.panel_SettingsTCPClient.Location = new System.Drawing.Point(6, 46);
			this.panel_SettingsTCPClient.Name = "panel_SettingsTCPClient";
			this.panel_SettingsTCPClient.Size = new System.Drawing.Size(281, 145);
			this.panel_SettingsTCPClient.TabIndex = 14;
			// 
			// textBox_SettingsTCPClientPort
			// 
			this.textBox_SettingsTCPClientPort.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom));
			this.textBox_SettingsTCPClientPort.CausesValidation = false;
			this.textBox_SettingsTCPClientPort.Location = new System.Drawing.Point(144, 54);
			this.textBox_SettingsTCPClientPort.Name = "textBox_SettingsTCPClientPort";
			this.textBox_SettingsTCPClientPort.Size = new System.Drawing.Size(120, 20);
			this.textBox_SettingsTCPClientPort.TabIndex = 6;
			this.textBox_SettingsTCPClientPort.KeyUp += new System.Windows.Forms.KeyEventHandler(this.textBox_SettingsTCPClientPort_KeyUp);
			// 
			// textBox_SettingsTCPClientIP
			// 
			this.textBox_SettingsTCPClientIP.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom));
			this.textBox_SettingsTCPClientIP.CausesValidation = false;
			this.textBox_SettingsTCPClientIP.Location = new System.Drawing.Point(144, 27);
			this.textBox_SettingsTCPClientIP.Name = "textBox_SettingsTCPClientIP";
			this.textBox_SettingsTCPClientIP.Size = new System.Drawing.Size(120, 20);
			this.textBox_SettingsTCPClientIP.TabIndex = 5;
			this.textBox_SettingsTCPClientIP.KeyUp += new System.Windows.Forms.KeyEventHandler(this.textBox_SettingsTCPClientIP_KeyUp);
			// 
			// label_SettingsTCPClientPort
			// 
			this.label_SettingsTCPClientPort.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)));
			this.label_SettingsTCPClientPort.AutoSize = true;
			this.label_SettingsTCPClientPort.Location = new System.Drawing.Point(30, 57);
			this.label_SettingsTCPClientPort.Name = "label_SettingsTCPClientPort";
			this.label_SettingsTCPClientPort.Size = new System.Drawing.Size(108, 13);
			this.label_SettingsTCPClientPort.TabIndex = 2;
			this.label_SettingsTCPClientPort.Text = "Device Remote port :";
			// 
			// label_SettingsTCPClientIP
			// 
			this.label_SettingsTCPClientIP.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)));
			this.label_SettingsTCPClientIP.AutoSize = true;
			this.label_SettingsTCPClientIP.Location = new System.Drawing.Point(38, 30);
			this.label_SettingsTCPClientIP.Name = "label_SettingsTCPClientIP";
			this.label_SettingsTCPClientIP.Size = new System.Drawing.Size(100, 13);
			this.label_SettingsTCPClientIP.TabIndex = 0;
			this.label_SettingsTCPClientIP.Text = "Device IP address :";
			// 
			// panel_SettingsTCPServer
			// 
			this.panel_SettingsTCPServer.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.panel_SettingsTCPServer.BackColor = System.Drawing.Color.Transparent;
			this.panel_SettingsTCPServer.Controls.Add(this.button_TcpServerRefreshInterfaceList);
			this.panel_SettingsTCPServer.Controls.Add(this.label_SettingsTCPServerNetworkInterface);
			this.panel_SettingsTCPServer.Controls.Add(this.comboBox_SettingsTCPServerNetworkInterface);
			this.panel_SettingsTCPServer.Controls.Add(this.textBox_SettingsTCPServerPort);
			this.panel_SettingsTCPServer.Controls.Add(this.label_SettingsTCPServerPort);
			this.panel_SettingsTCPServer.Location = new System.Drawing.Point(6, 46);
			this.panel_SettingsTCPServer.Name = "panel_SettingsTCPServer";
			this.panel_SettingsTCPServer.Size = new System.Drawing.Size(281, 145);
			this.panel_SettingsTCPServer.TabIndex = 15;
			// 
			// button_TcpServerRefreshInterfaceList
			// 
			this.button_TcpServerRefreshInterfaceList.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top));
			this.button_TcpServerRefreshInterfaceList.BackgroundImage = global::UpdaterNORRORIO.Properties.Resources.btn_refresh_green_16_16;
			this.button_TcpServerRefreshInterfaceList.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            this.button_TcpServerRefreshInterfaceList.Location = new System.Drawing.Point(230, 27);
            this.button_TcpServerRefreshInterfaceList.Margin = new System.Windows.Forms.Padding(0);
			this.button_TcpServerRefreshInterfaceList.Name = "button_TcpServerRefreshInterfaceList";
			this.button_TcpServerRefreshInterfaceList.Size = new System.Drawing.Size(21, 21);
			this.button_TcpServerRefreshInterfaceList.TabIndex = 13;
			this.button_TcpServerRefreshInterfaceList.UseVisualStyleBackColor = true;
			this.button_TcpServerRefreshInterfaceList.Click += new System.EventHandler(this.BtnRefreshNetworkInterfaceList);
			// 
			// label_SettingsTCPServerNetworkInterface
			// 
			this.label_SettingsTCPServerNetworkInterface.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)));
			this.label_SettingsTCPServerNetworkInterface.AutoSize = true;
			this.label_SettingsTCPServerNetworkInterface.Location = new System.Drawing.Point(49, 30);
			this.label_SettingsTCPServerNetworkInterface.Name = "label_SettingsTCPServerNetworkInterface";
			this.label_SettingsTCPServerNetworkInterface.Size = new System.Drawing.Size(52, 13);
			this.label_SettingsTCPServerNetworkInterface.TabIndex = 7;
			this.label_SettingsTCPServerNetworkInterface.Text = "Local IP :";
			// 
			// comboBox_SettingsTCPServerNetworkInterface
			// 
			this.comboBox_SettingsTCPServerNetworkInterface.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)));
			this.comboBox_SettingsTCPServerNetworkInterface.CausesValidation = false;
			this.comboBox_SettingsTCPServerNetworkInterface.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBox_SettingsTCPServerNetworkInterface.FormattingEnabled = true;
			this.comboBox_SettingsTCPServerNetworkInterface.Location = new System.Drawing.Point(107, 27);
			this.comboBox_SettingsTCPServerNetworkInterface.Name = "comboBox_SettingsTCPServerNetworkInterface";
			this.comboBox_SettingsTCPServerNetworkInterface.Size = new System.Drawing.Size(120, 21);
			this.comboBox_SettingsTCPServerNetworkInterface.TabIndex = 5;
			// 
			// textBox_SettingsTCPServerPort
			// 
			this.textBox_SettingsTCPServerPort.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom));
			this.textBox_SettingsTCPServerPort.CausesValidation = false;
			this.textBox_SettingsTCPServerPort.Location = new System.Drawing.Point(107, 54);
			this.textBox_SettingsTCPServerPort.Name = "textBox_SettingsTCPServerPort";
			this.textBox_SettingsTCPServerPort.Size = new System.Drawing.Size(120, 20);
			this.textBox_SettingsTCPServerPort.TabIndex = 6;
			this.textBox_SettingsTCPServerPort.KeyUp += new System.Windows.Forms.KeyEventHandler(this.textBox_SettingsTCPServerPort_KeyUp);
			// 
			// label_SettingsTCPServerPort
			// 
			this.label_SettingsTCPServerPort.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)));
			this.label_SettingsTCPServerPort.AutoSize = true;
			this.label_SettingsTCPServerPort.Location = new System.Drawing.Point(41, 57);
			this.label_SettingsTCPServerPort.Name = "label_SettingsTCPServerPort";
			this.label_SettingsTCPServerPort.Size = new System.Drawing.Size(60, 13);
			this.label_SettingsTCPServerPort.TabIndex = 0;
			this.label_SettingsTCPServerPort.Text = "Local port :";
			// 
			// groupBox_Settings
			// 
			this.groupBox_Settings.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.groupBox_Settings.BackColor = System.Drawing.Color.Transparent;
			this.groupBox_Settings.Controls.Add(this.label_SettingsConnectionType);
			this.groupBox_Settings.Controls.Add(this.comboBox_SettingsConnectionType);
			this.groupBox_Settings.Controls.Add(this.panel_SettingsRS232);
			this.groupBox_Settings.Controls.Add(this.panel_SettingsTCPClient);
			this.groupBox_Settings.Controls.Add(this.panel_SettingsTCPServer);
			this.groupBox_Settings.Controls.Add(this.panel_SettingsUDP);
			this.groupBox_Settings.Location = new System.Drawing.Point(3, 3);
			this.groupBox_Settings.Name = "groupBox_Settings";
			this.groupBox_Settings.Size = new System.Drawing.Size(293, 197);
			this.groupBox_Settings.TabIndex = 2;
			this.groupBox_Settings.TabStop = false;
			this.groupBox_Settings.Text = "Settings";
			// 
			// comboBox_SettingsConnectionType
			// 
			this.comboBox_SettingsConnectionType.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.comboBox_SettingsConnectionType.CausesValidation = false;
			this.comboBox_SettingsConnectionType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBox_SettingsConnectionType.Items.AddRange(new object[] {
            "None",
            "RS-232",
            "TCP Client",
            "TCP Server",
            "UDP"});
			this.comboBox_SettingsConnectionType.Location = new System.Drawing.Point(96, 19);
			this.comboBox_SettingsConnectionType.Name = "comboBox_SettingsConnectionType";
			this.comboBox_SettingsConnectionType.Size = new System.Drawing.Size(191, 21);
			this.comboBox_SettingsConnectionType.TabIndex = 2;
			this.comboBox_SettingsConnectionType.SelectedIndexChanged += new System.EventHandler(this.comboBox_SettingsConnectionType_SelectedIndexChanged);
			// 
			// panel_SettingsUDP
			// 
			this.panel_SettingsUDP.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.panel_SettingsUDP.BackColor = System.Drawing.Color.Transparent;
			this.panel_SettingsUDP.Controls.Add(this.button_UdpUpdateInterfaceList);
			this.panel_SettingsUDP.Controls.Add(this.label_SettingsUDPNetworkInterface);
			this.panel_SettingsUDP.Controls.Add(this.comboBox_SettingsUDPNetworkInterface);
			this.panel_SettingsUDP.Controls.Add(this.textBox_SettingsUDPPortLocal);
			this.panel_SettingsUDP.Controls.Add(this.label_SettingsUDPPortLocal);
			this.panel_SettingsUDP.Controls.Add(this.label_SettingsUDPIP);
			this.panel_SettingsUDP.Controls.Add(this.textBox_SettingsUDPIP);
			this.panel_SettingsUDP.Controls.Add(this.textBox_SettingsUDPPortRemote);
			this.panel_SettingsUDP.Controls.Add(this.label_SettingsUDPPortRemote);
			this.panel_SettingsUDP.Location = new System.Drawing.Point(6, 46);
			this.panel_SettingsUDP.Name = "panel_SettingsUDP";
			this.panel_SettingsUDP.Size = new System.Drawing.Size(281, 145);
			this.panel_SettingsUDP.TabIndex = 16;
			// 
			// button_UdpUpdateInterfaceList
			// 
			this.button_UdpUpdateInterfaceList.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top));
			this.button_UdpUpdateInterfaceList.BackgroundImage = global::UpdaterNORRORIO.Properties.Resources.btn_refresh_green_16_16;
			this.button_UdpUpdateInterfaceList.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            this.button_UdpUpdateInterfaceList.Location = new System.Drawing.Point(230, 3);
            this.button_UdpUpdateInterfaceList.Margin = new System.Windows.Forms.Padding(0);
			this.button_UdpUpdateInterfaceList.Name = "button_UdpUpdateInterfaceList";
			this.button_UdpUpdateInterfaceList.Size = new System.Drawing.Size(21, 21);
			this.button_UdpUpdateInterfaceList.TabIndex = 12;
			this.button_UdpUpdateInterfaceList.UseVisualStyleBackColor = true;
			this.button_UdpUpdateInterfaceList.Click += new System.EventHandler(this.BtnRefreshNetworkInterfaceList);
			// 
			// label_SettingsUDPNetworkInterface
			// 
			this.label_SettingsUDPNetworkInterface.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)));
			this.label_SettingsUDPNetworkInterface.AutoSize = true;
			this.label_SettingsUDPNetworkInterface.Location = new System.Drawing.Point(49, 6);
			this.label_SettingsUDPNetworkInterface.Name = "label_SettingsUDPNetworkInterface";
			this.label_SettingsUDPNetworkInterface.Size = new System.Drawing.Size(52, 13);
			this.label_SettingsUDPNetworkInterface.TabIndex = 11;
			this.label_SettingsUDPNetworkInterface.Text = "Local IP :";
			// 
			// comboBox_SettingsUDPNetworkInterface
			// 
			this.comboBox_SettingsUDPNetworkInterface.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)));
			this.comboBox_SettingsUDPNetworkInterface.CausesValidation = false;
			this.comboBox_SettingsUDPNetworkInterface.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBox_SettingsUDPNetworkInterface.FormattingEnabled = true;
			this.comboBox_SettingsUDPNetworkInterface.Location = new System.Drawing.Point(107, 3);
			this.comboBox_SettingsUDPNetworkInterface.Name = "comboBox_SettingsUDPNetworkInterface";
			this.comboBox_SettingsUDPNetworkInterface.Size = new System.Drawing.Size(120, 21);
			this.comboBox_SettingsUDPNetworkInterface.TabIndex = 5;
			// 
			// textBox_SettingsUDPPortLocal
			// 
			this.textBox_SettingsUDPPortLocal.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom));
			this.textBox_SettingsUDPPortLocal.CausesValidation = false;
			this.textBox_SettingsUDPPortLocal.Location = new System.Drawing.Point(107, 30);
			this.textBox_SettingsUDPPortLocal.Name = "textBox_SettingsUDPPortLocal";
			this.textBox_SettingsUDPPortLocal.Size = new System.Drawing.Size(120, 20);
			this.textBox_SettingsUDPPortLocal.TabIndex = 6;
			this.textBox_SettingsUDPPortLocal.KeyUp += new System.Windows.Forms.KeyEventHandler(this.textBox_SettingsUDPPortLocal_KeyUp);
			// 
			// label_SettingsUDPPortLocal
			// 
			this.label_SettingsUDPPortLocal.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)));
			this.label_SettingsUDPPortLocal.AutoSize = true;
			this.label_SettingsUDPPortLocal.Location = new System.Drawing.Point(41, 33);
			this.label_SettingsUDPPortLocal.Name = "label_SettingsUDPPortLocal";
			this.label_SettingsUDPPortLocal.Size = new System.Drawing.Size(60, 13);
			this.label_SettingsUDPPortLocal.TabIndex = 8;
			this.label_SettingsUDPPortLocal.Text = "Local port :";
			// 
			// label_SettingsUDPIP
			// 
			this.label_SettingsUDPIP.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)));
			this.label_SettingsUDPIP.AutoSize = true;
			this.label_SettingsUDPIP.Location = new System.Drawing.Point(38, 58);
			this.label_SettingsUDPIP.Name = "label_SettingsUDPIP";
			this.label_SettingsUDPIP.Size = new System.Drawing.Size(63, 13);
			this.label_SettingsUDPIP.TabIndex = 7;
			this.label_SettingsUDPIP.Text = "Remote IP :";
			// 
			// textBox_SettingsUDPIP
			// 
			this.textBox_SettingsUDPIP.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom));
			this.textBox_SettingsUDPIP.CausesValidation = false;
			this.textBox_SettingsUDPIP.Location = new System.Drawing.Point(107, 55);
			this.textBox_SettingsUDPIP.Name = "textBox_SettingsUDPIP";
			this.textBox_SettingsUDPIP.Size = new System.Drawing.Size(120, 20);
			this.textBox_SettingsUDPIP.TabIndex = 7;
			this.textBox_SettingsUDPIP.KeyUp += new System.Windows.Forms.KeyEventHandler(this.textBox_SettingsUDPIP_KeyUp);
			// 
			// textBox_SettingsUDPPortRemote
			// 
			this.textBox_SettingsUDPPortRemote.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom));
			this.textBox_SettingsUDPPortRemote.CausesValidation = false;
			this.textBox_SettingsUDPPortRemote.Location = new System.Drawing.Point(107, 80);
			this.textBox_SettingsUDPPortRemote.Name = "textBox_SettingsUDPPortRemote";
			this.textBox_SettingsUDPPortRemote.Size = new System.Drawing.Size(120, 20);
			this.textBox_SettingsUDPPortRemote.TabIndex = 8;
			this.textBox_SettingsUDPPortRemote.KeyUp += new System.Windows.Forms.KeyEventHandler(this.textBox_SettingsUDPPortRemote_KeyUp);
			// 
			// label_SettingsUDPPortRemote
			// 
			this.label_SettingsUDPPortRemote.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)));
			this.label_SettingsUDPPortRemote.AutoSize = true;
			this.label_SettingsUDPPortRemote.Location = new System.Drawing.Point(30, 83);
			this.label_SettingsUDPPortRemote.Name = "label_SettingsUDPPortRemote";
			this.label_SettingsUDPPortRemote.Size = new System.Drawing.Size(71, 13);
			this.label_SettingsUDPPortRemote.TabIndex = 0;
			this.label_SettingsUDPPortRemote.Text = "Remote port :";
			// 
			// PanelSettingUniversalPort
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.groupBox_Settings);
			this.MinimumSize = new System.Drawing.Size(250, 200);
			this.Name = "PanelSettingUniversalPort";
			this.Size = new System.Drawing.Size(300, 200);
			this.panel_SettingsRS232.ResumeLayout(false);
			this.panel_SettingsRS232.PerformLayout();
			this.panel_SettingsTCPClient.ResumeLayout(false);
			this.panel_SettingsTCPClient.PerformLayout();
			this.panel_SettingsTCPServer.ResumeLayout(false);
			this.panel_SettingsTCPServer.PerformLayout();
			this.groupBox_Settings.ResumeLayout(false);
			this.groupBox_Settings.PerformLayout();
			this.panel_SettingsUDP.ResumeLayout(false);
			this.panel_SettingsUDP.PerformLayout();
			this.ResumeLayout(false);

		}

		#endregion

		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.Label label_SettingsConnectionType;
		private System.Windows.Forms.Panel panel_SettingsRS232;
		/// <summary>
		/// Holds the designer's fixed speed strings that DisplayPortSettings matches and
		/// GetRS232Settings parses.
		/// </summary>
		private System.Windows.Forms.ComboBox comboBox_SettingsRS232BaudRate;
		private System.Windows.Forms.Label label_SettingsRS232BaudRate;
		/// <summary>
		/// Filled only by the synchronous and background COM port scans.
		/// </summary>
		private System.Windows.Forms.ComboBox comboBox_SettingsRS232Port;
		private System.Windows.Forms.Label label_SettingsRS232Port;
		private System.Windows.Forms.GroupBox groupBox_Settings;
		private System.Windows.Forms.Panel panel_SettingsTCPClient;
		private System.Windows.Forms.Panel panel_SettingsTCPServer;
		private System.Windows.Forms.TextBox textBox_SettingsTCPServerPort;
		private System.Windows.Forms.Label label_SettingsTCPServerPort;
		private System.Windows.Forms.TextBox textBox_SettingsTCPClientPort;
		private System.Windows.Forms.TextBox textBox_SettingsTCPClientIP;
		private System.Windows.Forms.Label label_SettingsTCPClientPort;
		private System.Windows.Forms.Label label_SettingsTCPClientIP;
		private System.Windows.Forms.Panel panel_SettingsUDP;
		private System.Windows.Forms.TextBox textBox_SettingsUDPPortLocal;
		private System.Windows.Forms.Label label_SettingsUDPPortLocal;
		private System.Windows.Forms.Label label_SettingsUDPIP;
		private System.Windows.Forms.TextBox textBox_SettingsUDPIP;
		private System.Windows.Forms.TextBox textBox_SettingsUDPPortRemote;
		private System.Windows.Forms.Label label_SettingsUDPPortRemote;
		/// <summary>
		/// The designer's placeholder strings are replaced by protocol list items at the first
		/// DisplayPortSettings call.
		/// </summary>
		private System.Windows.Forms.ComboBox comboBox_SettingsConnectionType;
		private System.Windows.Forms.Label label_SettingsTCPServerNetworkInterface;
		/// <summary>
		/// Shares its DataSource with the UDP interface combo box.
		/// </summary>
		private System.Windows.Forms.ComboBox comboBox_SettingsTCPServerNetworkInterface;
		private System.Windows.Forms.Label label_SettingsUDPNetworkInterface;
		private System.Windows.Forms.ComboBox comboBox_SettingsUDPNetworkInterface;
		/// <summary>
		/// This button and the TCP server refresh button both call RefreshNetworkInterfacesList,
		/// which refreshes both interface combo boxes.
		/// </summary>
		private System.Windows.Forms.Button button_UdpUpdateInterfaceList;
		private System.Windows.Forms.Button button_RS232RefreshInterfaceList;
		private System.Windows.Forms.Button button_TcpServerRefreshInterfaceList;
	}
}
