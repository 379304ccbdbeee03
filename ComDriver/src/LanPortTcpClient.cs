using System;
using System.Net;
using System.Net.Sockets;
using ComDriver.Lib;

namespace ComDriver
{
  /// <summary>
  /// TCP client port. Open connects asynchronously using a clone of Settings. Status changes,
  /// received data and close notifications are raised from socket callbacks, so handlers may run on
  /// a thread other than the caller's.
  /// </summary>
  public class LanPortTcpClient : ILanPortTcpClient
  {
    #region fields
    Socket fDeviceSocket;

    ILanPortTcpClientSettings fCurrentSettings = new LanPortTcpClientSettings();
    IPEndPoint fRemoteEndPoint;

    ILanPortTcpClientSettings fRequestedSettings;
    IPortStatus fStatus = new LanPortTcpClientStatus(LanPortTcpClientStatusFlags.Closed);


    PortReceiveHandler fOnReceive;
    PortStatusChangeHandler fOnStatusChange;
    PortStateEvent fOnClose;

    private object fLockIndicator = new object();

    #endregion

    #region IPortControl members
    public event PortReceiveHandler OnReceive
    {
      add { fOnReceive += value; }
      remove { fOnReceive -= value; }
    }

    public event PortStatusChangeHandler OnStatusChange
    {
      add { fOnStatusChange += value; }
      remove { fOnStatusChange -= value; }
    }

    public event PortStateEvent OnClose
    {
      add { fOnClose += value; }
      remove { fOnClose -= value; }
    }

    #endregion

    #region IPort members
    /// <summary>
    /// Changing Settings does not touch an open connection, because Open copies them at the moment
    /// it runs.
    /// </summary>
    public ILanPortTcpClientSettings Settings
    {
      get
      {
        return fRequestedSettings;
      }
      set
      {
        fRequestedSettings = value;
      }
    }

    public IPortStatus Status
    {
      get { return fStatus; }
    }

    #endregion

    #region constructors

    public LanPortTcpClient()
    {

    }

    public LanPortTcpClient(ILanPortTcpClientSettings settings)
    {
      Settings = settings;
    }

    #endregion

    #region IPortControl members

    public void Open()
    {
      // With no settings, Open does nothing and raises no status change.
      if (fRequestedSettings == null)
        return;

      //copy settings passed by client
      fCurrentSettings = (ILanPortTcpClientSettings)fRequestedSettings.Clone();


      try
      {
        fRemoteEndPoint = new IPEndPoint(fCurrentSettings.RemoteIP, fCurrentSettings.RemotePort);

        // Connecting is reported before the socket is created. If creation or BeginConnect throws,
        // handlers then see Closed.
        NotifyStatusChange(LanPortTcpClientStatusFlags.Connecting, fCurrentSettings.RemoteIP, fCurrentSettings.RemotePort);
        // AddressFamily.InterNetwork limits the connection to IPv4 addresses.
        fDeviceSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);

        // The socket itself is the async state, so the callback finishes the connect on the socket
        // that started it.
        fDeviceSocket.BeginConnect(fRemoteEndPoint, ConnectCallback, fDeviceSocket);
      }
      catch
      {
        // A socket that failed to start connecting is released.
        if (fDeviceSocket != null) fDeviceSocket.Close();
        NotifyStatusChange(LanPortTcpClientStatusFlags.Closed);
      }
    }

    private void ConnectCallback(IAsyncResult ar)
    {
      try
      {
        Socket socket = (Socket)ar.AsyncState;

        // A socket that is not connected is reported as ConnectionTimeout, which maps to
        // "Connection refused or timed out".
        if (socket.Connected == true)
        {
          // Complete the connection.
          socket.EndConnect(ar);

          NotifyStatusChange(LanPortTcpClientStatusFlags.Connected, ((IPEndPoint)(socket.RemoteEndPoint)).Address, (ushort)(((IPEndPoint)(socket.RemoteEndPoint)).Port));

          // Create the state object.
          StateObject state = new StateObject();
          // The receive loop starts only after Connected has been reported.
          socket.BeginReceive(state.buffer, 0, StateObject.BufferSize, 0, ReadCallback, state);
        }
        else
        {
          // The socket that failed to connect is released.
          socket.Close();
          NotifyStatusChange(LanPortTcpClientStatusFlags.ConnectionTimeout);
        }
      }
      catch
      {
        // Any exception here ends in Closed followed by OnClose.
        NotifyStatusChange(LanPortTcpClientStatusFlags.Closed);
        OnCloseEvent();
      }
    }

    public void Close()
    {
      // For a connected socket, Closed and OnClose are raised later by CallbackClose. Otherwise
      // the socket, if Open made one, is released and they are raised at once.
      if (fDeviceSocket != null && fDeviceSocket.Connected == true)
        fDeviceSocket.BeginDisconnect(false, CallbackClose, fDeviceSocket);
      else
      {
        if (fDeviceSocket != null) fDeviceSocket.Close();
        NotifyStatusChange(LanPortTcpClientStatusFlags.Closed);
        OnCloseEvent();
      }

    }

    private void CallbackClose(IAsyncResult ar)
    {
      Socket socket = (Socket)ar.AsyncState;
      try
      {
        socket.EndDisconnect(ar);
      }
      catch
      {
        // The connection was reset or the socket closed while disconnecting.
      }
      // The disconnected socket is released.
      socket.Close();

      // A disconnect that completes for a socket other than fDeviceSocket raises nothing.
      if (socket.Equals(fDeviceSocket))
      {
        NotifyStatusChange(LanPortTcpClientStatusFlags.Closed);
        OnCloseEvent();
      }
    }

    public void Send(byte[] data, int dataSize, object args)
    {
      // Sends are dropped silently while the socket is not connected, or before Open made one.
      if (fDeviceSocket == null || fDeviceSocket.Connected == false)
        return;

      lock (fLockIndicator) //this avoids corruption for simultaneus calls to send, whithin the same thread or different
      {
        try
        {
          // Only the first dataSize bytes of data, starting at index 0, are queued.
          fDeviceSocket.BeginSend(data, 0, dataSize, 0, SendCallback, fDeviceSocket);
        }
        catch
        {
          // Close raises OnClose.
          Close();
        }
      }
    }


    private void SendCallback(IAsyncResult ar)
    {
      try
      {
        // Retrieve the socket from the state object.
        Socket client = (Socket)ar.AsyncState;
        // Failures while completing a send are swallowed and cause no status change.
        client.EndSend(ar);
      }
      catch
      {
      }
    }

    private void ReadCallback(IAsyncResult ar)
    {

      // A false return (zero bytes, or EndReceive failed) closes the port.
      if (ar.AsyncState != null)
        if (AsyncReceive(ref fDeviceSocket, ref ar) == false)
          try
          {
            Close();
          }
          catch { }
    }
    #endregion

    #region private methods

    private bool AsyncReceive(ref Socket socket, ref IAsyncResult ar)
    {
      // Retrieve the state object and the client socket 
      // from the asynchronous state object.

      int bytesRead = 0;
      bool retVal = false;

      StateObject state = (StateObject)ar.AsyncState;

      // If EndReceive throws, bytesRead stays 0 and is handled like a zero-byte read.
      try
      {
        // Read data from the client socket. 
        bytesRead = socket.EndReceive(ar);
      }
      catch (Exception) { }

      if (bytesRead > 0)
      {
        // Handlers get the shared receive buffer. They must copy what they need before returning,
        // because the next receive reuses it.
        OnReceiveEvent(state.buffer, bytesRead, null);
        // Get the rest of the data.
        socket.BeginReceive(state.buffer, 0, StateObject.BufferSize, 0, ReadCallback, state);
        retVal = true;

      }

      return retVal;

    }

    private void OnCloseEvent()
    {
      if (fOnClose != null)
        fOnClose();
    }

    private void OnReceiveEvent(byte[] data, int dataSize, object args)
    {
      if (fOnReceive != null)
        fOnReceive(data, dataSize, args);
    }

    private void NotifyStatusChange(LanPortTcpClientStatusFlags flag)
    {
      // Each change replaces fStatus with a new object, so Status values read earlier keep their
      // old contents.
      fStatus = new LanPortTcpClientStatus(flag);
      if (fOnStatusChange != null)
        fOnStatusChange(fStatus);
    }

    private void NotifyStatusChange(LanPortTcpClientStatusFlags flag, IPAddress ip, ushort port)
    {
      fStatus = new LanPortTcpClientStatus(flag, ip, port);
      if (fOnStatusChange != null)
        fOnStatusChange(fStatus);
    }

    #endregion
  }
}
