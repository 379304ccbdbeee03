// Stand-in for the LibUsbDotNet library (see UsbDevice.cs): a device notifier that raises nothing,
// since no device comes or goes here.
using System;

namespace LibUsbDotNet.DeviceNotify
{
    public enum EventType { DeviceArrival, DeviceRemoveComplete }

    public class UsbSymbolicName
    {
        public string FullName { get; set; }
    }

    public class UsbDeviceNotifyInfo
    {
        public UsbSymbolicName SymbolicName { get; set; }
    }

    public class DeviceNotifyEventArgs : EventArgs
    {
        public EventType EventType { get; set; }
        public UsbDeviceNotifyInfo Device { get; set; }
    }

    public interface IDeviceNotifier
    {
        event EventHandler<DeviceNotifyEventArgs> OnDeviceNotify;
    }

    public static class DeviceNotifier
    {
        public static IDeviceNotifier OpenDeviceNotifier()
        {
            return new SilentDeviceNotifier();
        }

        private class SilentDeviceNotifier : IDeviceNotifier
        {
            public event EventHandler<DeviceNotifyEventArgs> OnDeviceNotify { add { } remove { } }
        }
    }
}
