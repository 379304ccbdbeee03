namespace ComDriver
{
	/// <summary>
	/// Adds TCP client connection settings to the common IPortControl members.
	/// </summary>
	public interface ILanPortTcpClient : IPortControl
	{
		/// <summary>
		/// Connect properties.
		/// </summary>
		ILanPortTcpClientSettings Settings { get; set; }
    }
}
