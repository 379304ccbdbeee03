using System.IO.Ports;

namespace ComDriver
{
	/// <summary>
	/// Communication class for com ports.
	/// </summary>
	public interface IComPort : IPortControl
    {
        /// <summary>
        /// ComPort settings object.
        /// </summary>
        IComPortSettings Settings { get; set; }
    }
}
