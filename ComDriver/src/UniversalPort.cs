using System;
using System.Collections.Generic;
using System.Linq;

namespace ComDriver {
  /// <summary>
  /// Holds at most one concrete port at a time, chosen by Settings.Protocol, and forwards its
  /// events. The settings object must implement the interface for the selected protocol, or the
  /// cast in CreatePortInstance throws.
  /// </summary>
  public class UniversalPort : IUniversalPort {
    /// <summary>
    /// Callers edit the requested settings. The open port uses a clone, so edits take effect only
    /// on the next Open.
    /// </summary>
    private IUniversalPortSettings fRequestedSettings = new UniversalPortSettings();
    private IUniversalPortSettings fCurrentSettings = new UniversalPortSettings();
    private IPortControl fUPort = null;
    private UniversalPortAvailableProtocols fAvailableProtocols = UniversalPortAvailableProtocols.All;

    public event PortReceiveHandler OnReceive;
    public event PortStatusChangeHandler OnStatusChange;
    public event PortStateEvent OnClose;

    /// <summary>
    /// IUniversalPortSettings settings for configuring port which will be created.
    /// </summary>
    public IUniversalPortSettings Settings {
      get { return fRequestedSettings; }
      set { fRequestedSettings = value; }
    }

    /// <summary>
    /// Port status.
    /// </summary>
    public IPortStatus Status {
      get {
        // With no port attached, a new closed status is returned instead of null.
        return fUPort == null ? new PortStatus("Closed", PortState.Disabled) : fUPort.Status;
      }
    }

    /// <summary>
    /// Available protocols list.
    /// </summary>
    public UniversalPortAvailableProtocols AvailableProtocols {
      get {
        return fAvailableProtocols;
      }
    }

    /// <summary>
    /// List of available protocols for the universal port.
    /// Note: Port None will be inserted only if there is more than one port available.
    /// </summary>
    public List<UniversalPortProtocolListItem> ProtocolsList {
      get { return GetAvailableProtocolsList(); }
    }

    public UniversalPort() { }

    public UniversalPort(UniversalPortAvailableProtocols availableProtocols) {
      fAvailableProtocols = availableProtocols;
    }

    /// <summary>
    /// Method for opening port.
    /// If there is already attached port, it is closed first before new one is opened.
    /// </summary>
    public void Open() {
      // Errors from closing the previous port are swallowed, so they cannot stop the new port from
      // opening.
      if (fUPort != null) {
        try {
          Close();
        } catch { }
      }
      // With null settings, nothing is opened and no status is reported.
      if (fRequestedSettings == null) return;
      // Clone the settings so later changes to Settings do not reach the port being opened.
      fCurrentSettings = (IUniversalPortSettings)fRequestedSettings.Clone();

      AttachPort(CreatePortInstance(fCurrentSettings.Protocol));

      // No port is created for None or for a protocol excluded by AvailableProtocols. Listeners
      // receive a Disabled status instead.
      if (fUPort != null) { fUPort.Open(); } else NotifyStatusChange(new PortStatus("No protocol selected", PortState.Disabled));
    }

    /// <summary>
    /// Method for closing of the port.
    /// If there is attached port, it is closed.
    /// </summary>
    public void Close() {
      // Nothing is detached here. Detaching happens in OnCloseEvent when the port raises OnClose.
      if (fUPort != null) {
        fUPort.Close();
      }
    }

    /// <summary>
    /// The port is detached before OnClose fires, so listeners already see Status as closed.
    /// </summary>
    private void OnCloseEvent() {
      DetachPort();
      if (OnClose != null) {
        OnClose();
      }
    }
    /// <summary>
    /// Method for sending data.
    /// If there is attached port, attempt to send data is performed.
    /// </summary>
    /// <param name="data">Payload of data to send.</param>
    /// <param name="dataSize">Size of payload of data to send.</param>
    /// <param name="args">Desired arguments.</param>
    public void Send(byte[] data, int dataSize, object args) {
      if (fUPort != null) {
        try {
          fUPort.Send(data, dataSize, args);
        } catch {
          // A send failure closes the port and runs the close handling here. No exception escapes
          // Send, and DetachPort tolerates a port that is already detached.
          Close();
          OnCloseEvent();
        }
      }
    }
    /// <summary>
    /// Event is invoked when data is received.
    /// </summary>
    /// <param name="data">Payload of received data.</param>
    /// <param name="dataSize">Size of payload of received data.</param>
    /// <param name="args">Desired arguments.</param>
    private void OnReceiveEvent(byte[] data, int dataSize, object args) {
      if (OnReceive != null) OnReceive(data, dataSize, args);
    }
    /// <summary>
    /// Method for notifying ports listeners about port status change.
    /// </summary>
    /// <param name="status">Port status.</param>
    private void NotifyStatusChange(IPortStatus status) {
      if (OnStatusChange != null) OnStatusChange(status);
    }
    /// <summary>
    /// Internal method for attaching port to the UniversalPort.
    /// </summary>
    /// <param name="port">Port to be attached.</param>
    private void AttachPort(IPortControl port) {
      // Detach first so the previous port's events stop reaching this object.
      if (fUPort != null) DetachPort();
      fUPort = port;
      // A null port, for None or a disallowed protocol, leaves nothing attached.
      if (fUPort == null) return;
      fUPort.OnReceive += OnReceiveEvent;
      fUPort.OnStatusChange += NotifyStatusChange;
      fUPort.OnClose += OnCloseEvent;
    }

    /// <summary>
    /// Internal method for detaching port from the UniversalPort.
    /// </summary>
    private void DetachPort() {
      if (fUPort == null) return;
      // Unsubscribe with the same method groups that were subscribed. Equal delegates are removed.
      fUPort.OnReceive -= OnReceiveEvent;
      fUPort.OnStatusChange -= NotifyStatusChange;
      fUPort.OnClose -= OnCloseEvent;
      fUPort = null;
    }

    /// <summary>
    /// Method acquiring list of available protocols for universal port object.
    /// Note: Port None will be inserted only if there is more than one port available.
    /// </summary>
    /// <returns>List of available protocols for the universal port repressented by UniversalPortProtocolListItem.</returns>
    private List<UniversalPortProtocolListItem> GetAvailableProtocolsList() {
      var available_ports = new List<UniversalPortProtocolListItem>();
      // Protocols are listed in the enum's declaration order.
      foreach (UniversalPortProtocol protocol in Enum.GetValues(typeof(UniversalPortProtocol))) {
        if (ProtocolIsAvailable(protocol)) {
          UniversalPortProtocolListItem item = new UniversalPortProtocolListItem(protocol);
          available_ports.Add(item);
        }
      }
      // None is prepended only when there is a choice to make. A single protocol yields a one-item
      // list, and no allowed protocol yields an empty list.
      if (available_ports.Count > 1) available_ports.Insert(0, new UniversalPortProtocolListItem(UniversalPortProtocol.None));

      return available_ports;
    }
    /// <summary>
    /// Method to check if desired protocol is among protocols which are available for object.
    /// </summary>
    /// <param name="protocol">Protocol to check.</param>
    /// <returns>True if protocol is available.</returns>
    private bool ProtocolIsAvailable(UniversalPortProtocol protocol) {
      // Each protocol is allowed when its bit is set in fAvailableProtocols. None is never
      // reported as available.
      switch (protocol) {
        case UniversalPortProtocol.None:
          return false;
        case UniversalPortProtocol.RS232:
          return (fAvailableProtocols & UniversalPortAvailableProtocols.RS232) == 0 ? false : true;
        case UniversalPortProtocol.Udp:
          return (fAvailableProtocols & UniversalPortAvailableProtocols.Udp) == 0 ? false : true;
        case UniversalPortProtocol.TcpClient:
          return (fAvailableProtocols & UniversalPortAvailableProtocols.TcpClient) == 0 ? false : true;
        case UniversalPortProtocol.TcpServer:
          return (fAvailableProtocols & UniversalPortAvailableProtocols.TcpServer) == 0 ? false : true;
        case UniversalPortProtocol.Usb:
          return (fAvailableProtocols & UniversalPortAvailableProtocols.Usb) == 0 ? false : true;
      }
      return false;
    }
    /// <summary>
    /// Internal method to create port object of desired protocol.
    /// </summary>
    /// <param name="protocol">Protocol to create port for.</param>
    /// <returns>IPortControl object of desired protocol.</returns>
    private IPortControl CreatePortInstance(UniversalPortProtocol protocol) {
      // Each branch checks availability again, so Open cannot build a port for a protocol excluded
      // at construction.
      switch (protocol) {
        case UniversalPortProtocol.None:
          return null;

        case UniversalPortProtocol.RS232:
          if (!ProtocolIsAvailable(protocol)) return null;
          return new ComPort((IComPortSettings)fCurrentSettings);

        case UniversalPortProtocol.Udp:
          if (!ProtocolIsAvailable(protocol)) return null;
          return new LanPortUdp((ILanPortUdpSettings)fCurrentSettings);

        case UniversalPortProtocol.TcpClient:
          if (!ProtocolIsAvailable(protocol)) return null;
          return new LanPortTcpClient((ILanPortTcpClientSettings)fCurrentSettings);

        case UniversalPortProtocol.TcpServer:
          if (!ProtocolIsAvailable(protocol)) return null;
          return new LanPortTcpServer((ILanPortTcpServerSettings)fCurrentSettings);
        case UniversalPortProtocol.Usb:
          if (!ProtocolIsAvailable(protocol)) return null;
          return new USBComPort((IUsbComPortSettings)fCurrentSettings);
      }
      return null;
    }
  }
}
