/*
 * Holds the settings for every port kind in one serializable object: serial line settings, TCP
 * local and remote endpoints with a client limit, and USB identifiers with USB line settings. The
 * private fields carry the defaults and are marked XmlIgnore, while each public property is
 * written as an XML attribute. IP addresses are stored as IPAddress and reach XML through string
 * properties that parse on set, so a null or unreadable address becomes IPAddress.None. Clone
 * builds a new instance and fills it with ObjectCopier.CopyProperties.
 */
using System;
using System.IO.Ports;
using System.Net;
using System.Xml.Serialization;

using ComDriver.Lib.Utils;
using Handshake = System.IO.Ports.Handshake;

namespace ComDriver
{
    // Universal port settings.
    [Serializable]
    public class UniversalPortSettings : IUniversalPortSettings
    {
        #region VARIABLES

        // Port protocol.
        [XmlIgnore] private UniversalPortProtocol fProtocol;

        // Serial settings.
        [XmlIgnore] private string fPortName = "COM1";
        /// <summary>
        /// The defaults are COM1 at 9600 baud, 8 data bits and one stop bit. Handshake and parity
        /// keep their enum default, which is None for both.
        /// </summary>
        [XmlIgnore] private int fBaudRate = 9600;
        [XmlIgnore] private Handshake fHandshake;
        [XmlIgnore] private Parity fParity;
        [XmlIgnore] private int fDataBits = 8;
        [XmlIgnore] private StopBits fStopBits = StopBits.One;

        // LAN TCP settings.
        [XmlIgnore] private IPAddress fLocalInterface = IPAddress.None;
        /// <summary>
        /// Both ports start at 0. Both addresses start as IPAddress.None, and no setter stores
        /// null, so the string getters always have an address to format.
        /// </summary>
        [XmlIgnore] private ushort fLocalPort;
        [XmlIgnore] private IPAddress fRemoteIP = IPAddress.None;
        [XmlIgnore] private ushort fRemotePort;
        /// <summary>
        /// The default allows one client. LanPortTcpServer rejects every client when this is 0.
        /// </summary>
        [XmlIgnore] private byte fMaxClientsCount = 1;

        // USB as COM settings.
        [XmlIgnore] private int fVendorId;
        [XmlIgnore] private int fProductId;
        [XmlIgnore] private byte fConfigNb;
        /// <summary>
        /// USB line settings are separate from the serial ones. The USB baud rate defaults to
        /// 115200, and parity, stop bits and data bits start at their zero value.
        /// </summary>
        [XmlIgnore] private int fUsbBaudRate = 115200;
        [XmlIgnore] private T_USB_CDC_PARITY fUsbParity;
        [XmlIgnore] private T_USB_CDC_STOP_BIT fUsbStopBits;
        [XmlIgnore] private byte fUsbDataBits;

        #endregion

        #region PROPERTIES

        [XmlAttribute("Protocol")]
        public UniversalPortProtocol Protocol
        {
            get { return fProtocol; }
            set { fProtocol = value; }
        }

        [XmlAttribute("PortName")]
        public string PortName
        {
            get { return fPortName; }
            // A null name is stored as an empty string, so PortName never returns null.
            set { fPortName = value == null ? string.Empty : value; }
        }

        [XmlAttribute("BaudRate")]
        public int BaudRate
        {
            get { return fBaudRate; }
            // There is no range check here. A value SerialPort refuses makes ComPort.Open throw
            // inside its try block and report Closed.
            set { fBaudRate = value; }
        }

        [XmlAttribute("Handshake")]
        public Handshake Handshake
        {
            get { return fHandshake; }
            set { fHandshake = value; }
        }

        [XmlAttribute("Parity")]
        public Parity Parity
        {
            get { return fParity; }
            set { fParity = value; }
        }

        [XmlAttribute("DataBits")]
        public int DataBits
        {
            get { return fDataBits; }
            set { fDataBits = value; }
        }

        [XmlAttribute("StopBits")]
        public StopBits StopBits
        {
            get { return fStopBits; }
            set { fStopBits = value; }
        }

        [XmlAttribute("LocalInterface")]
        public string LocalInterfaceStr
        {
            // The field is never null, so the getter always yields text. IPAddress.None is written
            // as 255.255.255.255.
            get { return fLocalInterface.ToString(); }
            // Text that does not parse gives IPAddress.None, as for a null address.
            set { if (!IPAddress.TryParse(value, out fLocalInterface)) fLocalInterface = IPAddress.None; }
        }

        /// <summary>
        /// This property is hidden from XML because LocalInterfaceStr carries the address.
        /// LanPortTcpServer binds its listener to it.
        /// </summary>
        [XmlIgnore]
        public IPAddress LocalInterface
        {
            get { return fLocalInterface; }
            set { fLocalInterface = value == null ? IPAddress.None : value; }
        }

        [XmlAttribute("LocalPort")]
        public ushort LocalPort
        {
            get { return fLocalPort; }
            set { fLocalPort = value; }
        }

        [XmlAttribute("RemoteIP")]
        public string RemoteIPStr
        {
            get { return fRemoteIP.ToString(); }
            // Parsing works as for LocalInterfaceStr: text that parses sets that address, while
            // "abc" or null sets IPAddress.None.
            set { if (!IPAddress.TryParse(value, out fRemoteIP)) fRemoteIP = IPAddress.None; }
        }

        [XmlIgnore]
        public IPAddress RemoteIP
        {
            get { return fRemoteIP; }
            set { fRemoteIP = value == null ? IPAddress.None : value; }
        }

        [XmlAttribute("RemotePort")]
        public ushort RemotePort
        {
            get { return fRemotePort; }
            set { fRemotePort = value; }
        }

        /// <summary>
        /// The XML attribute is named MaxClientsCount, unlike the property, and saved files use the
        /// attribute name.
        /// </summary>
        [XmlAttribute("MaxClientsCount")]
        public byte ClientsMaxCount
        {
            get { return fMaxClientsCount; }
            set { fMaxClientsCount = value; }
        }

        [XmlAttribute("VendorId")]
        public int VendorID
        {
            get { return fVendorId; }
            set { fVendorId = value; }
        }

        [XmlAttribute("ProductId")]
        public int ProductID
        {
            get { return fProductId; }
            set { fProductId = value; }
        }

        [XmlAttribute("ConfigNb")]
        public byte ConfigNb
        {
            get { return fConfigNb; }
            set { fConfigNb = value; }
        }

        [XmlAttribute("UsbBaudRate")]
        public int UsbBaudrate
        {
            get { return fUsbBaudRate; }
            set { fUsbBaudRate = value; }
        }

        [XmlAttribute("UsbParity")]
        public T_USB_CDC_PARITY UsbParity
        {
            get { return fUsbParity; }
            set { fUsbParity = value; }
        }

        [XmlAttribute("UsbStopBits")]
        public T_USB_CDC_STOP_BIT UsbStopBits
        {
            get { return fUsbStopBits; }
            set { fUsbStopBits = value; }
        }

        [XmlAttribute("UsbDataBits")]
        public byte UsbDataBits
        {
            get { return fUsbDataBits; }
            set { fUsbDataBits = value; }
        }

        #endregion

        #region METHODS

        /// <summary>
        /// ComPort.Open and LanPortTcpServer.Open call Clone and work from the result rather than
        /// the object they were given.
        /// </summary>
        public object Clone()
        {
            // The new instance starts with the field defaults, which the copied properties then
            // replace.
            UniversalPortSettings settings = new UniversalPortSettings();
            ObjectCopier.CopyProperties(this, settings, true);
            return settings;
        }

        #endregion
    }
}
