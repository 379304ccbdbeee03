using System;

namespace ComDriver {
  /// <summary>
  /// Settings for the USB virtual serial port. Clone copies only public properties that have both a
  /// getter and a setter, so a new setting needs such a property or the copy will keep its default.
  /// </summary>
  public class UsbComPortSettings : IUsbComPortSettings, ICloneable {
    private int _VendorID;
    private int _ProductID;
    private byte _ConfigNb;
    private int _Baudrate;
    private T_USB_CDC_PARITY _Parity;
    private T_USB_CDC_STOP_BIT _StopBits;
    /// <summary>
    /// This initializer is overwritten by both constructors, so the constructors decide the
    /// starting value.
    /// </summary>
    private byte _DataBits = 8;

    /// <summary>
    /// Default class constructor.
    /// </summary>
    public UsbComPortSettings() {
      // Default vendor, product and line settings. Clone starts from these values before
      // overwriting every read/write property.
      _VendorID = 0xC251;
      _ProductID = 0xA000;
      _ConfigNb = 1;
      _Baudrate = 115200;
      _Parity = T_USB_CDC_PARITY.USB_CDC_PARITY_NONE;
      _StopBits = T_USB_CDC_STOP_BIT.USB_CDC_1_STOP_BIT;
      _DataBits = 8;
    }

    /// <summary>
    /// This constructor will initialize object properties with passed parameters.
    /// </summary>
    /// <param name="InitVendorID">Driver vendor ID reference value to set.</param>
    /// <param name="InitProductID">Driver product ID reference value to set.</param>
    /// <param name="ConfigNb">USB configuration number.</param>
    /// <param name="Baudrate">Target port baudrate for communication.</param>
    /// <param name="Parity">T_USB_CDC_PARITY type parity.</param>
    /// <param name="StopBits">T_USB_CDC_STOP_BIT stop bits.</param>
    /// <param name="DataBits">8 data bits encoded over 8bits data type.</param>
    public UsbComPortSettings(int InitVendorID, int InitProductID, byte ConfigNb, int Baudrate, T_USB_CDC_PARITY Parity, T_USB_CDC_STOP_BIT StopBits, byte DataBits) {
      _VendorID = InitVendorID;
      _ProductID = InitProductID;
      _ConfigNb = ConfigNb;
      _Baudrate = Baudrate;
      _Parity = Parity;
      _StopBits = StopBits;
      _DataBits = DataBits;
    }

    /// <summary>
    /// Driver vendor ID reference value.
    /// </summary>
    public int VendorID {
      get { return _VendorID; }
      set { _VendorID = value; }
    }

    /// <summary>
    /// Driver product ID reference value.
    /// </summary>
    public int ProductID {
      get { return _ProductID; }
      set { _ProductID = value; }
    }

    /// <summary>
    /// USB configuration number
    /// </summary>
    public byte ConfigNb {
      get { return _ConfigNb; }
      set { _ConfigNb = value; }
    }

    /// <summary>
    /// Target port baudrate for communication.
    /// </summary>
    public int UsbBaudrate {
      get { return _Baudrate; }
      set { _Baudrate = value; }
    }

    /// <summary>
    /// T_USB_CDC_PARITY type parity.
    /// </summary>
    public T_USB_CDC_PARITY UsbParity {
      get { return _Parity; }
      set { _Parity = value; }
    }

    /// <summary>
    /// T_USB_CDC_STOP_BIT stop bits.
    /// </summary>
    public T_USB_CDC_STOP_BIT UsbStopBits {
      get { return _StopBits; }
      set { _StopBits = value; }
    }

    /// <summary>
    /// Target port data bits for communication.
    /// </summary>
    public byte UsbDataBits {
      get { return _DataBits; }
      set { _DataBits = value; }
    }

    /// <summary>
    /// Method performing deep copy of the object.
    /// </summary>
    /// <returns>Copy of the settings object.</returns>
    public object Clone() {
      // Start from a default object, then copy each read/write property onto it. All values are
      // ints, bytes or enums, so the copy shares no state with the original.
      UsbComPortSettings settings = new UsbComPortSettings();
      Lib.Utils.ObjectCopier.CopyProperties(this, settings, true);
      return settings;
    }
  }
}
