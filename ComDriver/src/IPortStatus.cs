/*
 * Every port status exposes a text message and a PortState.
 */
namespace ComDriver
{
    public interface IPortStatus
    {
        string StatusMessage { get; }
        PortState State { get; }
    }
}
