/*
 * Joins every port settings interface into one object. It adds the chosen protocol and text forms
 * of the local and remote addresses for serialization.
 */
using System;

namespace ComDriver
{
    public interface IUniversalPortSettings:
        IComPortSettings, ILanPortTcpClientSettings, ILanPortTcpServerSettings, ILanPortUdpSettings, ILocalEndPoint, IRemoteEndPoint, IUsbComPortSettings, ICloneable
    {       
        UniversalPortProtocol Protocol
        {
            get;
            set;
        }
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
