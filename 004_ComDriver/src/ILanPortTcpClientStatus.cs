using System.Net;

namespace ComDriver
{
	/// <summary>
	/// Client status flags.
	/// </summary>
	public enum LanPortTcpClientStatusFlags
	{
		/// <summary>
		/// Values are not contiguous. Compare with named members, not by range or order.
		/// </summary>
		Error   = 0xFF,

		Closed  = 0x01,		                                    
		Opened  = 0x12,                                         
		Connected  = 0x22,
	}
	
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
