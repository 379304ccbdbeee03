using System;

namespace ComDriver
{
    /// <summary>
    /// The remote endpoint a TCP client connects to; ICloneable lets Open take a copy.
    /// </summary>
    public interface ILanPortTcpClientSettings : IRemoteEndPoint, ICloneable
    {
    }
}
