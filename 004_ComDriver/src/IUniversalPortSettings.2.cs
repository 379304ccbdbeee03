using System;

namespace ComDriver
{
    // universal port settings
    // combines all interface settings
    public interface IUniversalPortSettings:
        IComPortSettings, ILanPortTcpClientSettings, ILanPortTcpServerSettings, ILanPortUdpSettings, ILocalEndPoint, IRemoteEndPoint, IUsbComPortSettings, ICloneable
    {       
        UniversalPortProtocol Protocol
        {
            get;
            set;
        }
        /// <summary>
        /// String forms of the address properties, convenient for text entry and storage.
        /// </summary>
        string LocalInterfaceStr
        {
            get;
            set;
        }
        string RemoteIPStr
        {
            get;
            set;
        }
    }
}
