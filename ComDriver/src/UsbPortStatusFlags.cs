namespace ComDriver
{
	/// <summary>
	/// This enum describes USB COM port status flags that can be set at port status object.
	/// </summary>
    public enum UsbPortStatusFlags
    {
        /// <summary>
        /// Zero, which matches the initial status of USBComPort.
        /// </summary>
        PortClosed                              = 0x00,          
        /// <summary>
        /// The port is logically open but the adapter is absent. USBComPort returns here after
        /// removal, errors or not-found.
        /// </summary>
        PortOpenAndWaiting                      = 0x01,
        DeviceError                             = 0x02,
        ControlMessageSendFailed                = 0x03,
        ControlMessageReceiveFailed             = 0x04,
        UsbMessageSendFailed                    = 0x05,
        UsbMessageReceiveFailed                 = 0x06,
        DeviceConnected                         = 0x07
    }
}
