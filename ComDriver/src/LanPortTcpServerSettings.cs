using System.Net;

namespace ComDriver {
  public class LanPortTcpServerSettings : ILanPortTcpServerSettings {
    /// <summary>
    /// IPAddress.None replaces a null or unparsable interface, so LocalInterface is never null.
    /// </summary>
    private IPAddress fLocalInterface = IPAddress.None;
    private ushort fLocalPort = 0;
    private byte fMaxClientsCount = 1;
    /// <summary>
    /// Local end point string representation property.
    /// </summary>
    public string LocalInterfaceStr {
      get { return fLocalInterface.ToString(); }
      set {
        IPAddress parsed;
        // Null or invalid text falls back to None instead of throwing.
        fLocalInterface = IPAddress.TryParse(value, out parsed) ? parsed : IPAddress.None;
      }
    }
    /// <summary>
    /// Local end point IPAddress representation property.
    /// </summary>
    public IPAddress LocalInterface {
      get { return fLocalInterface; }
      set { fLocalInterface = value == null ? IPAddress.None : value; }
    }
    /// <summary>
    /// Local port.
    /// </summary>
    public ushort LocalPort {
      get { return fLocalPort; }
      set { fLocalPort = value; }
    }
    /// <summary>
    /// Maximum count of clients which will be allowed to maintain simultaneously.
    /// </summary>
    public byte ClientsMaxCount {
      get { return fMaxClientsCount; }
      set { fMaxClientsCount = value; }
    }

    public object Clone() {
      LanPortTcpServerSettings settings = new LanPortTcpServerSettings();
      // Both LocalInterfaceStr and LocalInterface are read/write, so both are copied and end up
      // with the same address. IPAddress is not ICloneable, so the instance is shared with the
      // copy.
      Lib.Utils.ObjectCopier.CopyProperties(this, settings, true);
      return settings;
    }
  }
}
