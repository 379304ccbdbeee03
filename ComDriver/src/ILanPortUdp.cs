/*
 * Declares the UDP port contract, which is the shared port controls plus replaceable settings, and
 * a status that carries an open or closed flag.
 */
using System.Net.Sockets;

namespace ComDriver
{
    public enum LanPortUdpStatusFlags
    {
        Closed,
        Open
    }

    public interface ILanPortUdp : IPortControl
    {
        ILanPortUdpSettings Settings { get; set; }
    }

    public interface ILanPortUdpStatus : IPortStatus
    {
        LanPortUdpStatusFlags StatusFlag { get; }
    }
}
