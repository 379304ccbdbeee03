/*
 * Holds a UDP port's local interface and port and its remote address and port. Both addresses
 * start as IPAddress.None, and null or unparsable text assigned to them is turned back into None,
 * so the string getters never meet a null address.
 */
using System.Net;
using ComDriver.Lib.Utils;

namespace ComDriver
{
  /// <summary>
  /// LAN Port UDP settings
  /// </summary>
	public class LanPortUdpSettings : ILanPortUdpSettings
  {
    IPAddress fLocalInterface = IPAddress.None;
    ushort fLocalPort;

    IPAddress fRemoteIP = IPAddress.None;
    ushort fRemotePort;

    public string LocalInterfaceStr
    {
      get { return fLocalInterface.ToString(); }
      // Text that does not parse gives IPAddress.None, as for a null address.
      set { if (!IPAddress.TryParse(value, out fLocalInterface)) fLocalInterface = IPAddress.None; }
    }

    public IPAddress LocalInterface
    {
      get { return fLocalInterface; }
      set { fLocalInterface = value == null ? IPAddress.None : value; }
    }

    public ushort LocalPort
    {
      get { return fLocalPort; }
      set { fLocalPort = value; }
    }


    public string RemoteIPStr
    {
      get { return fRemoteIP.ToString(); }
      // Uses the same fallback as LocalInterfaceStr: text that does not parse leaves
      // IPAddress.None.
      set { if (!IPAddress.TryParse(value, out fRemoteIP)) fRemoteIP = IPAddress.None; }
    }

    public IPAddress RemoteIP
    {
      get { return fRemoteIP; }
      set { fRemoteIP = value == null ? IPAddress.None : value; }
    }

    public ushort RemotePort
    {
      get { return fRemotePort; }
      set { fRemotePort = value; }
    }

    /// <summary>
    /// Returns a new instance filled by ObjectCopier.CopyProperties from this one.
    /// </summary>
    public object Clone()
    {
      var copy = new LanPortUdpSettings();
      ObjectCopier.CopyProperties(this, copy, true);
      return copy;
    }
  }
}
