namespace ComDriver
{
    /// <summary>
    /// Raised for device arrival, removal and search results without passing data.
    /// </summary>
    public delegate void DeviceStateEvent();

    public interface IUSBPortGeneric
    {
        void ApplyLineConfig();
        event DeviceStateEvent DeviceArrivalEvent;
        event DeviceStateEvent DeviceRemovalEvent;
        event DeviceStateEvent DeviceFoundEvent;
        event DeviceStateEvent DeviceNotFoundEvent;
    }
}
