using System;
using System.Net;
using System.Net.Sockets;
using System.Collections.Generic;
using System.Linq;

namespace ComDriver {
  /// <summary>
  /// UDP port bound to one local endpoint. It sends to a fixed remote address and receives from any
  /// sender.
  /// </summary>
  public class LanPortUdp : ILanPortUdp {
    /// <summary>
    /// Object providing access to low level socket API allowing send and receive data.
    /// </summary>
    private Socket fDeviceSocket = null;
    /// <summary>
    /// Local end point information.
    /// </summary>
    private IPEndPoint fLocalEndPoint = null;
    /// <summary>
    /// Remote end point information for receive.
    /// </summary>
    private IPEndPoint fRemoteEndPointRx = null;
    /// <summary>
    /// Remote end point information for transmit.
    /// </summary>
    private IPEndPoint fRemoteEndPointTx = null;
    /// <summary>
    /// Settings for port.
    /// </summary>
    private ILanPortUdpSettings fRequestedSettings = null;
    /// <summary>
    /// Send holds this lock, so only one thread calls BeginSendTo at a time.
    /// </summary>
    private object fLockIndicator = new object();
    private List<Socket> fHandlersList = new List<Socket>();
    private ILanPortUdpSettings fCurrentSettings = new LanPortUdpSettings();
    private IPortStatus fStatus = new LanPortUdpStatus(LanPortUdpStatusFlags.Closed);

    public event PortReceiveHandler OnReceive;
    public event PortStatusChangeHandler OnStatusChange;
    public event PortStateEvent OnClose;

    /// <summary>
    /// Port settings object.
    /// </summary>
    public ILanPortUdpSettings Settings {
      get { return fRequestedSettings; }
      set { fRequestedSettings = value; }
    }


    /// <summary>
    /// Port status.
    /// </summary>
    public IPortStatus Status {
      get { return fStatus; }
    }

    public LanPortUdp() { }

    public LanPortUdp(ILanPortUdpSettings settings) {
      Settings = settings;
    }

    /// <summary>
    /// Method for opening port.
    /// Internally appropriate socket is created.
    /// </summary>
    public void Open() {
      if(fRequestedSettings == null) return;
      // Clone the settings so changes made after Open do not affect the open socket.
      fCurrentSettings = (ILanPortUdpSettings)fRequestedSettings.Clone();
      try {

        // The result is not used: a host name that does not resolve lands in the catch below.
        Dns.GetHostEntry(Dns.GetHostName());

        fLocalEndPoint = new IPEndPoint(fCurrentSettings.LocalInterface, fCurrentSettings.LocalPort);
        // The receive endpoint starts as Any with the remote port. EndReceiveFrom overwrites it
        // with the actual sender, so receiving is not limited to RemoteIP.
        fRemoteEndPointRx = new IPEndPoint(IPAddress.Any, fCurrentSettings.RemotePort);
        fRemoteEndPointTx = new IPEndPoint(fCurrentSettings.RemoteIP, fCurrentSettings.RemotePort);

        // A socket left by an earlier Open is released first.
        if (fDeviceSocket != null) fDeviceSocket.Close();
        // The socket is IPv4 only. A failure to bind to the local interface is caught below and
        // reported as Closed.
        fDeviceSocket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
        EndPoint tempEndPoint = fRemoteEndPointRx;

        fDeviceSocket.Bind(fLocalEndPoint);

        StateObject state = new StateObject();
        state.workSocket = fDeviceSocket;
        // Receives read up to StateObject.BufferSize bytes at offset 0, the whole of state.buffer.
        fDeviceSocket.BeginReceiveFrom(state.buffer, 0, StateObject.BufferSize, 0, ref tempEndPoint, new AsyncCallback(ReadCallback), state);

        NotifyStatusChange(LanPortUdpStatusFlags.Open);

      } catch {
        // Any setup failure, such as a bad interface or a local port already in use, is reported
        // only as a Closed status, and the socket is released.
        if (fDeviceSocket != null) fDeviceSocket.Close();
        NotifyStatusChange(LanPortUdpStatusFlags.Closed);
      }
    }
    /// <summary>
    /// Method for closing port.
    /// </summary>
    public void Close() {
      try {
        // Close always reports Closed and raises OnClose, even if the socket was never created and
        // closing it throws.
        fDeviceSocket.Close();
      } catch { } finally {
        NotifyStatusChange(LanPortUdpStatusFlags.Closed);
        OnCloseEvent();
      }
    }
    private void OnCloseEvent() {
      if (OnClose != null) {
        OnClose();
      }
    }
    /// <summary>
    /// Method for sending data.
    /// </summary>
    /// <param name="data">Payload of data to send.</param>
    /// <param name="dataSize">Size of payload of data to send.</param>
    /// <param name="args">Desired arguments.</param>
    public void Send(byte[] data, int dataSize, object args) {
      lock (fLockIndicator) {
        try {
          fDeviceSocket.BeginSendTo(data, 0, dataSize, 0, fRemoteEndPointTx, new AsyncCallback(SendCallback), fDeviceSocket);
        } catch {
          // Close raises OnClose.
          Close();
        }
      }

    }
    /// <summary>
    /// Method called when data was sent successfully.
    /// It is used for finilizing of sending.
    /// </summary>
    /// <param name="ar">Object with results of send method.</param>
    private void SendCallback(IAsyncResult ar) {
      // Send completion errors are swallowed, so a failed asynchronous send is not reported to the
      // caller.
      try {
        Socket socket = (Socket)ar.AsyncState;
        socket.EndSend(ar);
      } catch { }
    }

    /// <summary>
    /// Method called when data was received successfully.
    /// </summary>
    /// <param name="ar">Object with results of asynchronous operation.</param>
    private void ReadCallback(IAsyncResult ar) {
      // Without a state object there is no socket or buffer to continue receiving with.
      if (ar.AsyncState == null) return;
      AsyncReceive(ref ar);
    }
    /// <summary>
    /// Method performing asynchronous receive of data from target.
    /// On every received packet of data, OnReceiveEvent is fired.
    /// </summary>
    /// <param name="ar">Socket state object.</param>
    /// <returns>True if next asynchronous receive was requested.</returns>
    private bool AsyncReceive(ref IAsyncResult ar) {
      StateObject state = (StateObject)ar.AsyncState;
      Socket client = state.workSocket;
      int recvBytesNb = 0;

      if (client == null) return false;
      EndPoint RemoteClient = fRemoteEndPointRx;
      bool received = false;
      try {
        recvBytesNb = client.EndReceiveFrom(ar, ref RemoteClient);
        received = true;
      } catch (SocketException ex) {
        // A reset reported for an earlier send to a closed remote port does not end receiving.
        received = ex.SocketErrorCode == SocketError.ConnectionReset;
      } catch (Exception) {
      }
      // Any datagram, an empty one too, triggers the next receive. Another error, for example on
      // a closed socket, stops receiving until the port is opened again.
      if (received) {
        // Handlers get the shared buffer, and only its first recvBytesNb bytes are valid. The next
        // receive overwrites it after the handlers return, so copy the data if it must be kept.
        if (recvBytesNb > 0) OnReceiveEvent(state.buffer, recvBytesNb, null);
        // Prepare next request.
        client.BeginReceiveFrom(state.buffer, 0, StateObject.BufferSize, 0, ref RemoteClient, new AsyncCallback(ReadCallback), state);
        return true;
      }
      return false;
    }
    /// <summary>
    /// Method performing invocation of OnReceive listeners.
    /// </summary>
    /// <param name="data">Data payload.</param>
    /// <param name="dataSize">Data payload size.</param>
    private void OnReceiveEvent(byte[] data, int dataSize, object args) {
      if (OnReceive != null) OnReceive(data, dataSize, args);
    }

    private void NotifyStatusChange(LanPortUdpStatusFlags flag) {
      // Each change creates a new status object, so status objects already handed out keep their
      // flag.
      fStatus = new LanPortUdpStatus(flag);
      if (OnStatusChange != null) OnStatusChange(fStatus);
    }
  }
}
