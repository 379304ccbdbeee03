using System;

namespace ComDriver
{
    /// <summary>
    /// One settings object carries every protocol's settings, so a single XML element can store any
    /// port type.
    /// </summary>
    public interface IUniversalPortSettings : IComPortSettings, ILanPortTcpClientSettings, ILanPortTcpServerSettings, ILanPortUdpSettings, IUsbComPortSettings, ICloneable
    {
        UniversalPortProtocol Protocol { get; set; }
    }
}
