using System;

namespace ComDriver
{
    /// <summary>
    /// Implementation of status type for the event message.
    /// Object contains message describing what determine port status.
    /// Receiver of the object (which is for example passed by the event message) could invoke method to obtain message describing status cause.
    /// </summary>
    public class UsbComPortStatus : IUsbComPortStatus
    {
        private UsbPortStatusFlags _PortStatusFlag;

        /// <summary>
        /// Constructor for the object.
        /// </summary>
        /// <param name="statusFlag">Initial object status flag.</param>
        public UsbComPortStatus(UsbPortStatusFlags statusFlag)
        {
            _PortStatusFlag = statusFlag;
        }
        /// <summary>
        /// Method for obtaining string describing the port state.
        /// </summary>
        public string StatusMessage
        {
            get { return GetStatusMessage(); }
        }

        /// <summary>
        /// State and StatusMessage are recomputed from the flag on each read, and the flag never
        /// changes after construction.
        /// </summary>
        public PortState State
        {
            get { return GetState(); }
        }

        /// <summary>
        /// Object status cause flag.
        /// </summary>
        public UsbPortStatusFlags StatusFlag
        {
            get { return _PortStatusFlag; }
        }

        /// <summary>
        /// PortOpenAndWaiting maps to InTransition because the port is open but no device is
        /// attached yet. Any flag not listed here falls back to Disabled.
        /// </summary>
        PortState GetState()
        {
            switch (_PortStatusFlag)
            {
                case UsbPortStatusFlags.PortClosed:
                    return PortState.Disabled;
                case UsbPortStatusFlags.PortOpenAndWaiting:
                    return PortState.InTransition;
                case UsbPortStatusFlags.DeviceConnected:
                    return PortState.Enabled;
            }
            return PortState.Disabled;
        }

        /// <summary>
        /// Each flag names its cause; an unknown flag reports "Closed", which matches the Disabled
        /// fallback in GetState.
        /// </summary>
        string GetStatusMessage()
        {
            switch (_PortStatusFlag)
            {
                case UsbPortStatusFlags.PortClosed:
                    return "Closed";
                case UsbPortStatusFlags.PortOpenAndWaiting:
                    return "Waiting device connection...";
                case UsbPortStatusFlags.DeviceConnected:
                    return "Device connected";
                case UsbPortStatusFlags.DeviceError:
                    return "Device error";
                case UsbPortStatusFlags.ControlMessageSendFailed:
                    return "Control message send failed";
                case UsbPortStatusFlags.ControlMessageReceiveFailed:
                    return "Control message receive failed";
                case UsbPortStatusFlags.UsbMessageSendFailed:
                    return "USB message send failed";
                case UsbPortStatusFlags.UsbMessageReceiveFailed:
                    return "USB message receive failed";
            }
            return "Closed";
        }
    }
}
