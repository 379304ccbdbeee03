// Stand-in for the LibUsbDotNet library (see UsbDevice.cs): the plain types USBPortGeneric names.
using System;

namespace LibUsbDotNet.Main
{
    public enum ErrorCode { None = 0, IoTimedOut = -2, IoCancelled = -3, Win32Error = -4 }
    public enum EndpointType : byte { Control, Isochronous, Bulk, Interrupt }
    public enum ReadEndpointID : byte { Ep01 = 0x81, Ep02 = 0x82 }
    public enum WriteEndpointID : byte { Ep01 = 0x01, Ep02 = 0x02 }

    [Flags]
    public enum UsbCtrlFlags : byte
    {
        Direction_Out = 0x00,
        Recipient_Interface = 0x01,
        RequestType_Class = 0x20,
        Direction_In = 0x80
    }

    public struct UsbSetupPacket
    {
        public byte RequestType;
        public byte Request;
        public short Value;
        public short Index;
        public short Length;

        public UsbSetupPacket(byte requestType, byte request, short value, short index, short length)
        {
            RequestType = requestType;
            Request = request;
            Value = value;
            Index = index;
            Length = length;
        }
    }

    public class UsbDeviceFinder
    {
        public int Vid { get; private set; }
        public int Pid { get; private set; }

        public UsbDeviceFinder(int vid, int pid)
        {
            Vid = vid;
            Pid = pid;
        }
    }

    public class UsbRegistry
    {
        /// <summary>
        /// Gives a fixed name in this stub, where LibUsbDotNet gives the symbolic name the
        /// operating system reports for the device.
        /// </summary>
        public string SymbolicName { get { return "loopback"; } }
    }
}
