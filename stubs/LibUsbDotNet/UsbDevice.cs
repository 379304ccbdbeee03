// Stand-in for the LibUsbDotNet library (not served by the package registries here): only the
// members ComDriver's USBPortGeneric calls. No USB device is attached to these machines, so behind
// it stands one plain loopback device with the project's default IDs (VendorID 0xC251, ProductID
// 0xA000): it accepts every control transfer and gives back on its bulk IN endpoint what was
// written to its bulk OUT endpoint. Other IDs find no device.
using System;
using System.Collections.Generic;
using System.Threading;
using LibUsbDotNet.Main;

namespace LibUsbDotNet
{
    public interface IUsbDevice
    {
        bool SetConfiguration(byte config);
        bool ClaimInterface(int interfaceID);
        bool ReleaseInterface(int interfaceID);
    }

    public class UsbDevice : IUsbDevice
    {
        public const int LOOPBACK_VENDOR_ID = 0xC251;
        public const int LOOPBACK_PRODUCT_ID = 0xA000;

        private readonly Queue<byte> fLoopback = new Queue<byte>();

        public bool IsOpen { get; private set; }
        public UsbRegistry UsbRegistryInfo { get; private set; }

        private UsbDevice()
        {
            IsOpen = true;
            UsbRegistryInfo = new UsbRegistry();
        }

        /// <summary>
        /// The loopback device when the finder names its IDs, else null.
        /// </summary>
        public static UsbDevice OpenUsbDevice(UsbDeviceFinder finder)
        {
            if (finder.Vid == LOOPBACK_VENDOR_ID && finder.Pid == LOOPBACK_PRODUCT_ID)
            {
                return new UsbDevice();
            }
            return null;
        }

        public static void Exit() { }

        public bool SetConfiguration(byte config) { return IsOpen; }
        public bool ClaimInterface(int interfaceID) { return IsOpen; }
        public bool ReleaseInterface(int interfaceID) { return IsOpen; }

        public bool ControlTransfer(ref UsbSetupPacket setupPacket, object buffer, int bufferLength, out int lengthTransferred)
        {
            lengthTransferred = IsOpen ? bufferLength : 0;
            return IsOpen;
        }

        public UsbEndpointReader OpenEndpointReader(ReadEndpointID endpointID, int readBufferSize)
        {
            return OpenEndpointReader(endpointID, readBufferSize, EndpointType.Bulk);
        }

        public UsbEndpointReader OpenEndpointReader(ReadEndpointID endpointID, int readBufferSize, EndpointType endpointType)
        {
            // Only the bulk IN endpoint carries the loopback data; the interrupt endpoint stays silent.
            return new UsbEndpointReader(endpointType == EndpointType.Bulk ? fLoopback : new Queue<byte>());
        }

        public UsbEndpointWriter OpenEndpointWriter(WriteEndpointID endpointID)
        {
            return new UsbEndpointWriter(fLoopback);
        }

        public bool Close()
        {
            IsOpen = false;
            lock (fLoopback)
            {
                Monitor.PulseAll(fLoopback);
            }
            return true;
        }
    }

    public class UsbEndpointReader : IDisposable
    {
        private readonly Queue<byte> fData;
        private bool fDisposed;

        public bool DataReceivedEnabled { get; set; }

        internal UsbEndpointReader(Queue<byte> data)
        {
            fData = data;
        }

        public bool Reset() { return true; }

        /// <summary>
        /// Waits for data (timeout -1: without end), then takes up to count bytes.
        /// </summary>
        public ErrorCode Read(byte[] buffer, int offset, int count, int timeout, out int transferLength)
        {
            transferLength = 0;
            lock (fData)
            {
                while (fData.Count == 0)
                {
                    if (fDisposed) return ErrorCode.IoCancelled;
                    if (!Monitor.Wait(fData, timeout)) return ErrorCode.IoTimedOut;
                }
                while (fData.Count > 0 && transferLength < count)
                {
                    buffer[offset + transferLength++] = fData.Dequeue();
                }
            }
            return ErrorCode.None;
        }

        public bool ReadFlush() { return true; }

        public void Dispose()
        {
            lock (fData)
            {
                fDisposed = true;
                Monitor.PulseAll(fData);
            }
        }
    }

    public class UsbEndpointWriter
    {
        private readonly Queue<byte> fData;

        internal UsbEndpointWriter(Queue<byte> data)
        {
            fData = data;
        }

        public ErrorCode Write(byte[] buffer, int timeout, out int transferLength)
        {
            lock (fData)
            {
                foreach (byte b in buffer) fData.Enqueue(b);
                Monitor.PulseAll(fData);
            }
            transferLength = buffer.Length;
            return ErrorCode.None;
        }
    }
}
