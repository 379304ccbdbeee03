/*
 * Defines the closed and open states that ComPort reports, and a port status interface exposing
 * that state.
 */
namespace ComDriver
{
	/// <summary>
	/// Describes port status.
	/// </summary>
    public enum ComPortStatusFlags
    {
        Closed                              = 0x00,          
        Open                                = 0x01,
    }

    public interface IComPortStatus : IPortStatus
    {
        ComPortStatusFlags StatusFlag { get; }
    }
}
