using System.Collections.Generic;
using System.Net.Sockets;

namespace ComDriver
{
    public enum LanPortTcpServerStatusFlags
    {
        Closed,
        Listening,
        ClientConnected,
        ClientDisconnected
    }

    /// <summary>
    /// Status raised by a TCP server port; EventSender identifies which client socket caused the
    /// change.
    /// </summary>
    public interface ILanPortTcpServerStatus : IPortStatus
    {
        LanPortTcpServerStatusFlags StatusFlag { get; }
        List<Socket> ClientsList { get; }
        byte ClientsMaxCount { get; }
        Socket EventSender { get; }
    }
}
