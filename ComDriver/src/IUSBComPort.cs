/*
 * Specializes the port contract for USB CDC serial devices. Its settings pick a device by vendor
 * ID, product ID and configuration number, hold the line coding values, and can be cloned.
 */
using System;

namespace ComDriver
{
    // interface for the status flags
    public interface IUsbComPortStatus: IPortStatus
    {
        UsbPortStatusFlags StatusFlag { get; }
    }

    public interface IUSBComPort : IPortControl
    {
        IUsbComPortSettings Settings { get; set; }
    }

    public interface IUsbComPortSettings : ICloneable
    {
        int VendorID { get; set; }
        int ProductID { get; set; }
        byte ConfigNb { get; set; }
        int UsbBaudrate { get; set; }
        T_USB_CDC_PARITY UsbParity { get; set; }
        T_USB_CDC_STOP_BIT UsbStopBits { get; set; }
        byte UsbDataBits { get; set; }
    }
}
