/*
 * Adds a call to apply the line settings, plus events for device arrival, device removal, and a
 * device being found or not found.
 */
namespace ComDriver
{
    public interface IUSBPortGeneric
    {
        void ApplyLineConfig();
        event DeviceStateEvent DeviceArrivalEvent;
        event DeviceStateEvent DeviceRemovalEvent;
        event DeviceStateEvent DeviceFoundEvent;
        event DeviceStateEvent DeviceNotFoundEvent;
    }
}
