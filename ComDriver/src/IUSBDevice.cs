/*
 * Declares a USB device contract: vendor and product identification, start and stop, state events,
 * and control or endpoint transfers in both directions.
 */
namespace ComDriver
{
    /// <summary>
    /// Every device state event below uses this argument-free signature.
    /// </summary>
    public delegate void DeviceStateEvent();

	public interface IUSBDevice
    {
        int VendorId { get; }
        int ProductId { get; }
        byte Config { get; }

        void Start();
        void Stop();

        event DeviceStateEvent DeviceArrivalEvent, DeviceRemovalEvent, DeviceErrorEvent;
        event DeviceStateEvent DeviceFoundEvent, DeviceNotFoundEvent;

        /// <summary>
        /// The control message fields go with the payload.
        /// </summary>
        void SendControlMessage(ControlMessage message, byte[] bytesToSend);
        void SendUsbMessage(byte endpointId, byte[] bytesToSend);

        byte[] ReceiveControlMessage(ControlMessage message);
        byte[] ReceiveUsbMessage(byte endpointId);
    }
}
