/*
 * Holds the remote address and port a TCP client connects to. The address starts as
 * IPAddress.None, and assigning null also gives None, so RemoteIPStr can call ToString without a
 * null check.
 */
using System;
using System.Net;
using ComDriver.Lib.Utils;

namespace ComDriver
{
  public class LanPortTcpClientSettings : ILanPortTcpClientSettings
  {
    IPAddress fRemoteIP = IPAddress.None;
    UInt16 fRemotePort;

    public string RemoteIPStr
    {
      get { return fRemoteIP.ToString(); }
      // Text that does not parse gives IPAddress.None, as for a null address.
      set { if (!IPAddress.TryParse(value, out fRemoteIP)) fRemoteIP = IPAddress.None; }
    }

    public IPAddress RemoteIP
    {
      get { return fRemoteIP; }
      set { fRemoteIP = value == null ? IPAddress.None : value; }
    }

    public UInt16 RemotePort
    {
      get { return fRemotePort; }
      set { fRemotePort = value; }
    }

    /// <summary>
    /// Builds a new instance and passes this one and the copy to ObjectCopier.CopyProperties.
    /// </summary>
    public object Clone()
    {
      var copy = new LanPortTcpClientSettings();
      ObjectCopier.CopyProperties(this, copy, true);
      return copy;
    }
  }
}
