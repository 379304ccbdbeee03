using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading;
using ComDriver;
using ComDriver.Lib.Utils;
using UpdaterNORRORIO;
using Xunit;

public class ComDriverTests
{
    /// <summary>
    /// A UniversalPort that keeps what it receives and its last status.
    /// </summary>
    private class Port
    {
        public UniversalPort Universal = new UniversalPort();
        public StringBuilder Received = new StringBuilder();
        public IPortStatus LastStatus;
        public bool Closed;

        public Port(UniversalPortSettings settings)
        {
            Universal.Settings = settings;
            // The handler appends and Got reads the same builder, so both take its lock.
            Universal.OnReceive += (data, size, args) => { lock (Received) Received.Append(Encoding.ASCII.GetString(data, 0, size)); };
            // Only the latest status is kept; tests cast it to the status interface of the port's
            // protocol.
            Universal.OnStatusChange += status => LastStatus = status;
            Universal.OnClose += () => Closed = true;
        }

        public void Send(string text)
        {
            byte[] data = Encoding.ASCII.GetBytes(text);
            Universal.Send(data, data.Length, null);
        }

        public bool Got(string text)
        {
            // Compares all text received so far, not a suffix, so sending the same text twice on
            // one port would never match.
            return Helpers.WaitFor(() => { lock (Received) return Received.ToString() == text; });
        }
    }

    [Fact]
    public void TcpClientAndServerExchangeBytesAndClose()
    {
        int port = Helpers.FreePort();
        var server = new Port(new UniversalPortSettings { Protocol = UniversalPortProtocol.TcpServer, LocalInterface = IPAddress.Loopback, LocalPort = (ushort)port });
        var client = new Port(new UniversalPortSettings { Protocol = UniversalPortProtocol.TcpClient, RemoteIP = IPAddress.Loopback, RemotePort = (ushort)port });

        server.Universal.Open();
        client.Universal.Open();
        // Sending starts only after the client reports Enabled and the server reports a connected
        // client.
        Assert.True(Helpers.WaitFor(() => client.Universal.Status.State == PortState.Enabled));
        Assert.True(Helpers.WaitFor(() => ((ILanPortTcpServerStatus)server.LastStatus)?.StatusFlag == LanPortTcpServerStatusFlags.ClientConnected));

        client.Send("to server");
        Assert.True(server.Got("to server"));
        server.Send("to client");
        Assert.True(client.Got("to client"));

        client.Universal.Close();
        Assert.True(Helpers.WaitFor(() => client.Closed));
        server.Universal.Close();
    }

    [Fact]
    public void UdpPortsExchangeBytes()
    {
        int portA = Helpers.FreePort(), portB = Helpers.FreePort();
        // Each port sends to the other's local port; no connection is awaited before sending.
        var a = new Port(new UniversalPortSettings { Protocol = UniversalPortProtocol.Udp, LocalInterface = IPAddress.Loopback, LocalPort = (ushort)portA, RemoteIP = IPAddress.Loopback, RemotePort = (ushort)portB });
        var b = new Port(new UniversalPortSettings { Protocol = UniversalPortProtocol.Udp, LocalInterface = IPAddress.Loopback, LocalPort = (ushort)portB, RemoteIP = IPAddress.Loopback, RemotePort = (ushort)portA });
        a.Universal.Open();
        b.Universal.Open();

        a.Send("ping");
        Assert.True(b.Got("ping"));
        b.Send("pong");
        Assert.True(a.Got("pong"));

        a.Universal.Close();
        b.Universal.Close();
    }

    /// <summary>
    /// Mono's SerialPort cannot open a pseudo-terminal (it sets DTR by an ioctl a pty refuses), and
    /// no serial device is attached here: what can be checked is the report of a port that fails.
    /// </summary>
    [Fact]
    public void SerialPortThatCannotOpenReportsClosed()
    {
        // A path in the temporary folder that names no device, so opening must fail.
        var serial = new Port(new UniversalPortSettings { Protocol = UniversalPortProtocol.RS232, PortName = Path.Combine(Helpers.TempDir(), "ttyMissing") });

        serial.Universal.Open();

        // The failure shows in status only: Open is expected to return without an exception.
        Assert.Equal(ComPortStatusFlags.Closed, ((IComPortStatus)serial.LastStatus).StatusFlag);
        Assert.Equal(PortState.Disabled, serial.Universal.Status.State);
    }

    [Fact]
    public void UsbPortFindsTheLoopbackDeviceAndEchoes()
    {
        USBPortGeneric.Initialize();
        var usb = new Port(new UniversalPortSettings { Protocol = UniversalPortProtocol.Usb, VendorID = 0xC251, ProductID = 0xA000, UsbDataBits = 8 });
        var other = new Port(new UniversalPortSettings { Protocol = UniversalPortProtocol.Usb, VendorID = 0x1234, ProductID = 0x0001 });

        usb.Universal.Open();
        other.Universal.Open();
        Assert.True(Helpers.WaitFor(() => ((IUsbComPortStatus)usb.LastStatus)?.StatusFlag == UsbPortStatusFlags.DeviceConnected));
        Assert.Equal(UsbPortStatusFlags.PortOpenAndWaiting, ((IUsbComPortStatus)other.LastStatus).StatusFlag);

        usb.Send("usb");
        Assert.True(usb.Got("usb"));

        usb.Universal.Close();
        other.Universal.Close();
        // Checked without waiting: Close is expected to raise OnClose before it returns.
        Assert.True(usb.Closed);
    }

    [Fact]
    public void UsbDeviceErrorReachesEveryHandlerAndCloseStands()
    {
        USBPortGeneric.Initialize();
        var usb = new USBComPort(new UniversalPortSettings { VendorID = 0xC251, ProductID = 0xA000, UsbDataBits = 8 });
        int errors = 0;
        usb.DeviceErrorEvent += () => Interlocked.Increment(ref errors);
        // Read by reflection to see whether the port has reopened the device after Close.
        FieldInfo deviceOpen = typeof(USBPortGeneric).GetField("OpenAlreadyDone", BindingFlags.NonPublic | BindingFlags.Instance);
        usb.Open();
        Assert.Equal(UsbPortStatusFlags.DeviceConnected, ((IUsbComPortStatus)usb.Status).StatusFlag);

        // The device goes away: its data endpoint ends, as on an unplug.
        ((IDisposable)typeof(USBPortGeneric).GetField("ReadDataEP", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(usb)).Dispose();
        Assert.True(Helpers.WaitFor(() => errors == 1 && ((IUsbComPortStatus)usb.Status).StatusFlag == UsbPortStatusFlags.PortOpenAndWaiting));
        usb.Close();

        // The flag must stay false for 3000 ms, so no reopen attempt may follow Close.
        Assert.False(Helpers.WaitFor(() => (bool)deviceOpen.GetValue(usb), 3000), "reopened after Close");
        Assert.Equal(UsbPortStatusFlags.PortClosed, ((IUsbComPortStatus)usb.Status).StatusFlag);
        Assert.Equal("Device error", new UsbComPortStatus(UsbPortStatusFlags.DeviceError).StatusMessage);
        Assert.Equal("USB message send failed", new UsbComPortStatus(UsbPortStatusFlags.UsbMessageSendFailed).StatusMessage);
    }

    [Fact]
    public void PortSettingsSurviveTheUserFileAndClone()
    {
        string file = Path.Combine(Helpers.TempDir(), "UserConfig.xml");
        // The checked fields are set here and compared below, after a round trip through the XML
        // file and after Clone.
        var settings = new UniversalPortSettings { Protocol = UniversalPortProtocol.TcpClient, PortName = "/dev/ttyS1", BaudRate = 57600, RemoteIP = IPAddress.Parse("127.0.0.2"), RemotePort = 5100, LocalPort = 6000, VendorID = 0xC251, UsbParity = T_USB_CDC_PARITY.USB_CDC_PARITY_EVEN };
        new UserParams { DeviceComSettings = settings }.SaveToXml(file);

        var loaded = new UserParams();
        loaded.LoadFromXml(file);
        var clone = (UniversalPortSettings)loaded.DeviceComSettings.Clone();

        foreach (UniversalPortSettings copy in new[] { loaded.DeviceComSettings, clone })
        {
            Assert.Equal((settings.Protocol, settings.PortName, settings.BaudRate, settings.RemoteIPStr, settings.RemotePort, settings.LocalPort, settings.VendorID, settings.UsbParity),
                (copy.Protocol, copy.PortName, copy.BaudRate, copy.RemoteIPStr, copy.RemotePort, copy.LocalPort, copy.VendorID, copy.UsbParity));
        }
        // Clone must give a new object, not the loaded one.
        Assert.NotSame(loaded.DeviceComSettings, clone);

        File.WriteAllText(file, File.ReadAllText(file).Replace("RemoteIP=\"127.0.0.2\"", "RemoteIP=\"\"").Replace("LocalInterface=\"255.255.255.255\"", "LocalInterface=\"none\""));
        var unset = new UserParams();
        unset.LoadFromXml(file);
        var unsetClone = (UniversalPortSettings)unset.DeviceComSettings.Clone();
        var udp = (LanPortUdpSettings)new LanPortUdpSettings { LocalInterfaceStr = "", RemoteIPStr = "none" }.Clone();
        // An empty string and none are both expected to read as IPAddress.None, in the settings
        // loaded from the file and in LanPortUdpSettings set by string, after Clone.
        Assert.Equal(new[] { IPAddress.None, IPAddress.None, IPAddress.None, IPAddress.None }, new[] { unsetClone.LocalInterface, unsetClone.RemoteIP, udp.LocalInterface, udp.RemoteIP });
    }

    [Fact]
    public void NetworkInterfacesStartWithLoopbackAndAny()
    {
        List<IPAddress> interfaces = ConfigUtils.GetCompatibleNetworkInterfaces();

        // Only the first two entries are fixed: loopback, then IPAddress.Any.
        Assert.Equal(new[] { IPAddress.Loopback, IPAddress.Any }, interfaces.Take(2));
    }

    [Fact]
    public void PortErrorsAreReportedByStatus()
    {
        var none = new Port(new UniversalPortSettings { Protocol = UniversalPortProtocol.None });
        none.Universal.Open();
        Assert.Equal(PortState.Disabled, none.LastStatus.State);

        // Nothing in this test listens on that port, so the connection is expected to fail; either
        // a timeout or a close status is accepted.
        var refused = new Port(new UniversalPortSettings { Protocol = UniversalPortProtocol.TcpClient, RemoteIP = IPAddress.Loopback, RemotePort = (ushort)Helpers.FreePort() });
        refused.Universal.Open();
        Assert.True(Helpers.WaitFor(() => ((ILanPortTcpClientStatus)refused.LastStatus).StatusFlag == LanPortTcpClientStatusFlags.ConnectionTimeout
            || ((ILanPortTcpClientStatus)refused.LastStatus).StatusFlag == LanPortTcpClientStatusFlags.Closed));
        Assert.Equal(PortState.Disabled, refused.Universal.Status.State);

        // Sending on a failed port and on a None port must not throw, and nothing may come back.
        refused.Send("lost");
        none.Send("lost");
        Assert.Equal(string.Empty, refused.Received.ToString());

        var neverOpened = new LanPortTcpClient();
        // Closing a server never opened, and sending on and closing a client never opened, must
        // throw nothing.
        Assert.Null(Record.Exception(() => { new LanPortTcpServer().Close(); neverOpened.Send(new byte[1], 1, null); neverOpened.Close(); }));
    }
}
