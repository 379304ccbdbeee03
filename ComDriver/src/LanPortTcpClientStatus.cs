/*
 * Records one connection state of a TCP client: a flag and, optionally, the remote address and
 * port, all set only by the constructors. State and StatusMessage are worked out from the flag on
 * every read rather than stored.
 */
using System;
using System.Net;

namespace ComDriver
{
  public class LanPortTcpClientStatus : ILanPortTcpClientStatus
  {
    private LanPortTcpClientStatusFlags fStatusFlag;
    private IPAddress fRemoteIP = IPAddress.None;

    private ushort fRemotePort;

    public LanPortTcpClientStatusFlags StatusFlag
    {
      get { return fStatusFlag; }
    }

    public IPAddress RemoteIP
    {
      get { return fRemoteIP; }
    }

    public UInt16 RemotePort
    {
      get { return fRemotePort; }
    }

    public string StatusMessage
    {
      get { return GetStatusMessage(); }
    }

    public PortState State
    {
      get { return GetState(); }
    }


    /// <summary>
    /// Leaves the address as IPAddress.None and the port as 0. This suits Closed and
    /// ConnectionTimeout, whose messages show no endpoint.
    /// </summary>
    public LanPortTcpClientStatus(LanPortTcpClientStatusFlags flag)
    {
      fStatusFlag = flag;
    }

    public LanPortTcpClientStatus(LanPortTcpClientStatusFlags flag, IPAddress ip, ushort port)
    {
      fStatusFlag = flag;
      fRemoteIP = ip;
      fRemotePort = port;
    }

    /// <summary>
    /// Only Connected maps to Enabled and only Connecting to InTransition; Closed,
    /// ConnectionTimeout and any other flag value give Disabled.
    /// </summary>
    private PortState GetState()
    {
      switch (fStatusFlag)
      {
        case LanPortTcpClientStatusFlags.Closed:
          return PortState.Disabled;
        case LanPortTcpClientStatusFlags.Connected:
          return PortState.Enabled;
        case LanPortTcpClientStatusFlags.Connecting:
          return PortState.InTransition;
        case LanPortTcpClientStatusFlags.ConnectionTimeout:
          return PortState.Disabled;
        default:
          return PortState.Disabled;
      }
    }

    private string GetStatusMessage()
    {
      switch (fStatusFlag)
      {
        case LanPortTcpClientStatusFlags.Closed:
          return "Closed";
        case LanPortTcpClientStatusFlags.ConnectionTimeout:
          return "Connection refused or timed out";
        case LanPortTcpClientStatusFlags.Connected:
          return "Connected to " + fRemoteIP.ToString() + ":" + fRemotePort.ToString();
        case LanPortTcpClientStatusFlags.Connecting:
          return "Connecting to " + fRemoteIP.ToString() + ":" + fRemotePort.ToString() + "...";

        default:
          return "Closed";
      }
    }

  }
}
