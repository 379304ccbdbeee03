/*
 * Declares the TCP server port contract (settings plus port control) and its status object, which
 * carries the client list, the client limit and the socket behind an event.
 */
using System.Collections.Generic;
using System.Net.Sockets;

namespace ComDriver
{
    public interface ILanPortTcpServerStatus : IPortStatus
    {
        LanPortTcpServerStatusFlags StatusFlag { get; }
        List<Socket> ClientsList { get; }
        byte ClientsMaxCount { get; }
        /// <summary>
        /// LanPortTcpServer sets this to the client socket for connect and disconnect events, and
        /// to null otherwise.
        /// </summary>
        Socket EventSender { get; }
    }

	/// <summary>
	/// LanPortTcp server.
	/// </summary>
	public interface ILanPortTcpServer : IPortControl
	{
        /// <summary>
        /// Properties of this server.
        /// </summary>
		ILanPortTcpServerSettings Settings { get; set; }
    }
}
