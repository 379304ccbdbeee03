/*
 * Snapshot of a TCP server port: a cause flag, the connected client sockets, the socket that
 * raised the event and the client limit. State and StatusMessage are derived from the flag
 * together with the current client count. With no client the server is reported as waiting rather
 * than enabled.
 */
using System;
using System.Net.Sockets;
using System.Collections.Generic;

namespace ComDriver {
  public class LanPortTcpServerStatus : ILanPortTcpServerStatus {
    private LanPortTcpServerStatusFlags fStatusFlag;
    /// <summary>
    /// The initializer is always replaced by the constructor, which never leaves this null.
    /// </summary>
    private List<Socket> fClientsList = new List<Socket>();
    /// <summary>
    /// May stay null when the event has no single socket behind it.
    /// </summary>
    private Socket fEventSender = null;
    /// <summary>
    /// Zero leaves the limit out of the status text.
    /// </summary>
    private byte fClientsMaxCount = 0;
    #region Constructors
    /// <summary>
    /// Constructor for the object.
    /// </summary>
    /// <param name="flag">Initial object status flag.</param>
    public LanPortTcpServerStatus(LanPortTcpServerStatusFlags flag, List<Socket> clients, Socket eventSender, byte clientsMaxCount) {
      fStatusFlag = flag;
      // A null list becomes an empty one, so the Count checks below never fail. A list that is
      // passed in is stored by reference, so changes the caller makes to it later show in State
      // and StatusMessage.
      fClientsList = clients != null ? clients : new List<Socket>();
      fEventSender = eventSender;
      fClientsMaxCount = clientsMaxCount;
    }
    #endregion

    /// <summary>
    /// Object status cause flag.
    /// </summary>
    public LanPortTcpServerStatusFlags StatusFlag {
      get { return fStatusFlag; }
    }
    /// <summary>
    /// List of currently connected clients.
    /// </summary>
    public List<Socket> ClientsList {
      get { return fClientsList; }
    }
    /// <summary>
    /// Socket which is cause of the event.
    /// </summary>
    public Socket EventSender {
      get { return fEventSender; }
    }
    /// <summary>
    /// Maximum count of clients which are allowed to connect simultaneously.
    /// </summary>
    public byte ClientsMaxCount {
      get { return fClientsMaxCount; }
    }

    /// <summary>
    /// Method for obtaining string describing the port state.
    /// </summary>
    public string StatusMessage {
      get { return GetStatusMessage(); }
    }

    public PortState State {
      get { return GetState(); }
    }

    PortState GetState() {
      // Closed and any unlisted flag give Disabled. Listening, ClientConnected and
      // ClientDisconnected share one rule: Enabled with at least one client, otherwise
      // InTransition.
      switch (fStatusFlag) {
        case LanPortTcpServerStatusFlags.Closed: {
            return PortState.Disabled;
          }
        case LanPortTcpServerStatusFlags.Listening: {
            return fClientsList.Count > 0 ? PortState.Enabled : PortState.InTransition;
          }
        case LanPortTcpServerStatusFlags.ClientConnected: {
            return fClientsList.Count > 0 ? PortState.Enabled : PortState.InTransition;
          }
        case LanPortTcpServerStatusFlags.ClientDisconnected: {
            return fClientsList.Count > 0 ? PortState.Enabled : PortState.InTransition;
          }
      }
      return PortState.Disabled;
    }

    string GetStatusMessage() {
      switch (fStatusFlag) {
        case LanPortTcpServerStatusFlags.Closed: {
            return "Closed";
          }
        case LanPortTcpServerStatusFlags.Listening: {
            // Example: 2 clients with a limit of 5 give "2/5 client(s) connected"; with a limit of
            // 0 the text is "2 client(s) connected"; with no clients it is "Listening...". The two
            // cases below produce the same text.
            return fClientsList.Count > 0 ? fClientsList.Count.ToString() + (fClientsMaxCount > 0 ? "/" + fClientsMaxCount.ToString() : "") + " client(s) connected" : "Listening...";
          }
        case LanPortTcpServerStatusFlags.ClientConnected: {
            return fClientsList.Count > 0 ? fClientsList.Count.ToString() + (fClientsMaxCount > 0 ? "/" + fClientsMaxCount.ToString() : "") + " client(s) connected" : "Listening...";
          }
        case LanPortTcpServerStatusFlags.ClientDisconnected: {
            return fClientsList.Count > 0 ? fClientsList.Count.ToString() + (fClientsMaxCount > 0 ? "/" + fClientsMaxCount.ToString() : "") + " client(s) connected" : "Listening...";
          }
      }
      // Unlisted flags read as "Closed", matching the Disabled fallback in GetState.
      return "Closed";
    }
  }
}
