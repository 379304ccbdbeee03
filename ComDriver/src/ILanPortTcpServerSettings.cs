using System;

namespace ComDriver
{
	public interface ILanPortTcpServerSettings : ILocalEndPoint, ICloneable
	{
        /// <summary>
        /// Zero makes LanPortTcpServer reject every client.
        /// </summary>
        byte ClientsMaxCount { get; set; }        // Hardware limit for client count as identified in hardware config.
    }
}
