namespace ComDriver
{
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
