/*
 * Describes a TCP client port's status: its state flag plus the remote address and port.
 */
using System.Net;

namespace ComDriver
{
	/// <summary>
	/// Client status object.
	/// </summary>
	public interface ILanPortTcpClientStatus : IPortStatus
    {
        LanPortTcpClientStatusFlags StatusFlag { get; }
        
        IPAddress RemoteIP { get; }
        ushort RemotePort { get; }
    }
}
