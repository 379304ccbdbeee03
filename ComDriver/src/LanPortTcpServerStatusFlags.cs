/*
 * Lists TCP server states. LanPortTcpServer raises Listening, Closed, ClientConnected and
 * ClientDisconnected.
 */
using System.Net.Sockets;

namespace ComDriver
{
	/// <summary>
	/// Describes port state.
	/// </summary>
	public enum LanPortTcpServerStatusFlags
	{
		/// <summary>
		/// Numbering starts at 1 here, while the serial and USB closed states are 0.
		/// </summary>
		Closed                              = 0x01,			
		Error                               = 0x02,				
		Listening                           = 0x03,
		NoMoreClientCanConnect              = 0x04,
		ClientDisconnected                  = 0x05,
		ClientConnected                     = 0x06,
	}
}
