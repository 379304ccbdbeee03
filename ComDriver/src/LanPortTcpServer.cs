using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;

namespace ComDriver
{
    /// <summary>
    /// TCP listener that accepts up to ClientsMaxCount clients and receives from each one
    /// independently. Send can target all clients, one socket, or a list of sockets.
    /// </summary>
    public class LanPortTcpServer : ILanPortTcpServer
    {
		#region VARIABLES

        // Device socket.
        private Socket fDeviceSocket;
        private IPEndPoint fLocalEndPoint;

		// Port settings.
		private ILanPortTcpServerSettings fRequestedSettings;

        // Current port status.
        private IPortStatus fStatus;

		// Client's connected to server.
		private object fLockIndicator = new object();
		/// <summary>
		/// The same list instance is passed into every status object. Open clears it in place
		/// rather than replacing it.
		/// </summary>
		private List<Socket> fHandlersList = new List<Socket>();

        #endregion

		#region CONSTRUCTOR OVERLOADS

		public LanPortTcpServer()
		{
			fStatus = new LanPortTcpServerStatus(LanPortTcpServerStatusFlags.Closed, fHandlersList, null, 0);
		}

		public LanPortTcpServer(ILanPortTcpServerSettings settings)
		{
			fStatus = new LanPortTcpServerStatus(LanPortTcpServerStatusFlags.Closed, fHandlersList, null, 0);
			Settings = settings;
		}

		#endregion

		#region EVENTS

        public ILanPortTcpServerSettings Settings
		{
			get { return fRequestedSettings; }
			set { fRequestedSettings = value; }
		}

		public IPortStatus Status
        {
		  get { return fStatus; }
		}

		public event PortReceiveHandler OnReceive;
		/// <summary>
		/// Starts as default settings so NotifyStatusChange can read ClientsMaxCount before the
		/// first Open.
		/// </summary>
		private ILanPortTcpServerSettings fCurrentSettings = new LanPortTcpServerSettings();

		public event PortStatusChangeHandler OnStatusChange;
        public event PortStateEvent OnClose;

		#endregion
		
		#region METHODS

		/// <summary>
		/// Open port.
		/// </summary>
		public void Open()
		{
		    // Without settings, Open does nothing and raises no event.
		    if(fRequestedSettings == null) return;
			fCurrentSettings = (ILanPortTcpServerSettings) fRequestedSettings.Clone();
			
			try
			{
                // The result is discarded. A failure to resolve the local host name lands in the
                // catch below and reports Closed.
                Dns.GetHostEntry(Dns.GetHostName());
                fLocalEndPoint = new IPEndPoint(fCurrentSettings.LocalInterface, fCurrentSettings.LocalPort);
                // IPv4 only, so LocalInterface must hold an IPv4 address for Bind to succeed.
                fDeviceSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                fDeviceSocket.Bind(fLocalEndPoint);
                // A backlog of 10 pending connections, independent of ClientsMaxCount.
                fDeviceSocket.Listen(10);

				// Cleared before BeginAccept so no newly accepted client is wiped.
				fHandlersList.Clear();
                fDeviceSocket.BeginAccept(AcceptCallback, fDeviceSocket);

                NotifyStatusChange(LanPortTcpServerStatusFlags.Listening);
			}
			catch
			{
                // A socket that failed to bind or listen is released.
                if (fDeviceSocket != null) fDeviceSocket.Close();
                NotifyStatusChange(LanPortTcpServerStatusFlags.Closed);
                OnCloseEvent();
			}
		}
        private void AcceptCallback(IAsyncResult ar)
        {
            try
            {
                Socket listener = (Socket)ar.AsyncState;
                Socket handler = listener.EndAccept(ar);

                handler.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.KeepAlive, true);
                // A value of 0 rejects every client. With a limit of 2 and two clients connected,
                // a third is disconnected right after accept. The list is checked and changed
                // under the lock that Send and Close hold.
                bool accepted;
                lock (fLockIndicator)
                {
                    accepted = fCurrentSettings.ClientsMaxCount > 0 && fHandlersList.Count < fCurrentSettings.ClientsMaxCount;
                    if (accepted) fHandlersList.Add(handler);
                }
                if(accepted)
                {
                    NotifyStatusChange(LanPortTcpServerStatusFlags.ClientConnected, handler);

                    // Create the state object for the async receive.
                    StateObject state = new StateObject();
                    state.workSocket = handler;
                    handler.BeginReceive(state.buffer, 0, StateObject.BufferSize, SocketFlags.None, ReadCallback, state);
                }
                else
                {
                    // The rejected socket is not in fHandlersList, so CallbackClose raises no
                    // status change for it.
                    handler.BeginDisconnect(false, CallbackClose, handler);
                }
                // Accepting is re-armed once per client.
                listener.BeginAccept(AcceptCallback, listener);
            }
            catch
            {
                // A client that fails right after accept does not stop the server: accepting is
                // re-armed. On a closed listener BeginAccept throws again, which ends the loop.
                try
                {
                    ((Socket)ar.AsyncState).BeginAccept(AcceptCallback, ar.AsyncState);
                }
                catch
                {
                }
            }
        }

		/// <summary>
		/// Close port.
		/// </summary>
		public void Close()
        {
            // Closing the listener makes the pending accept callback fail, which ends the accept
            // loop. Before the first Open there is no listener.
            if (fDeviceSocket != null) fDeviceSocket.Close();
            NotifyStatusChange(LanPortTcpServerStatusFlags.Closed);
            OnCloseEvent();

            lock (fLockIndicator)
            {
                if(fHandlersList.Count > 0)
                {
                    foreach (Socket t in fHandlersList.ToArray())
                    {
                        DisconnectHandler(t);
                    }
                    // Cleared right after the BeginDisconnect calls, so CallbackClose no longer
                    // finds these sockets and raises no ClientDisconnected for them.
                    fHandlersList.Clear();
                }
            }
		}

		private void DisconnectHandler(Socket handler)
		{
			// Only sockets still registered with the server are disconnected.
			if(!fHandlersList.Contains(handler)) return;
			
			if(handler.Connected == true)
			{
				handler.BeginDisconnect(false, CallbackClose, handler);
			}
		}

		private void OnCloseEvent()
		{
            if (OnClose != null)
            {
                OnClose();
            }
		}

        private void CallbackClose(IAsyncResult ar)
        {
            Socket client = (Socket) ar.AsyncState;
            try
            {
                client.EndDisconnect(ar);
            }
            catch (ObjectDisposedException)
            {
                // The disconnect ended the pending receive, and ReadCallback closed the socket first.
            }
            catch (SocketException)
            {
                // The client had already reset the connection.
            }
            // The disconnected socket is released.
            client.Close();

            if (client.Equals(fDeviceSocket))
            {
                NotifyStatusChange(LanPortTcpServerStatusFlags.Closed);
                OnCloseEvent();
            }
            else if(RemoveHandler(client))
            {
                NotifyStatusChange(LanPortTcpServerStatusFlags.ClientDisconnected, client);
            }
        }

        /// <summary>
        /// Takes a client off the list under the lock that Send and Close hold; false when it was
        /// not there.
        /// </summary>
        private bool RemoveHandler(Socket handler)
        {
            lock (fLockIndicator)
            {
                return fHandlersList.Remove(handler);
            }
        }

		// Send data to device.
        public void Send(byte[] data, int dataSize, object args)
        {
            lock (fLockIndicator)
            {
                // Null sends to every client. A Socket sends to that client only if it is
                // registered. A List<Socket> sends to its registered members. The type must match
                // exactly; any other type throws.
                if (args == null) // Broadcast data.
                {
                    if (fHandlersList.Count > 0)
                    {
                        foreach (var connection in fHandlersList)
                        {
                            SendTo(connection, data, dataSize);
                        }
                    }
                }
                else if (args.GetType() == typeof(Socket)) // Send data to target only.
                {
                    Socket target = (Socket)args;
                    if (!fHandlersList.Contains(target)) return;

                    SendTo(target, data, dataSize);
                }
                else if (args.GetType() == typeof(List<Socket>)) // Send data to argument collection of handlers.
                {
                    List<Socket> target = (List<Socket>)args;
                    if (target.Count > 0)
                    {
                        foreach (var connection in target)
                        {
                            if (fHandlersList.Contains(connection)) SendTo(connection, data, dataSize);
                        }
                    }
                }
                else throw new Exception(ToString() + ".Send: Argument type is incorrect");
            }
        }

		private void SendTo(Socket handler, byte[] data, int dataSize)
		{
			try
			{
                // A failure to start the send disconnects that client. Errors at completion are
                // swallowed in SendCallback.
                handler.BeginSend(data, 0, dataSize, SocketFlags.None, SendCallback, handler);
			}
			catch
			{
				// Close connection if no data has been sent and device is still registered in port.
				DisconnectHandler(handler);
			}
		}

		private void SendCallback(IAsyncResult ar) 
		{
			try 
			{
                Socket handler = (Socket)ar.AsyncState;
                handler.EndSend(ar);
			}
			catch
			{
			}
		}

		private void ReadCallback(IAsyncResult ar)
		{
		    if(ar.AsyncState == null) return;

		    Socket handler;
		    StateObject state = (StateObject)ar.AsyncState;
		    handler = state.workSocket;
		    if(handler == null) return;
		        
			// False means zero bytes were read (the peer closed) or the receive failed.
			if(!AsyncReceive(ref handler, ref ar))
			{
				try
				{
                    try
                    {
                        handler.Close();
                    }
                    catch
                    {
                    }
				}
				finally
				{
					// Do not try to reconnect. If device is connected he should try to reconnect from time to time.
					RemoveHandler(handler);
					NotifyStatusChange(LanPortTcpServerStatusFlags.ClientDisconnected, handler);
				}
			}
		}

		private bool AsyncReceive(ref Socket socket, ref IAsyncResult ar)
		{
			// Stays 0 when EndReceive throws, so an error is handled like a closed connection.
			int bytes = 0;
			bool received = false;
		    StateObject recObj = (StateObject) ar.AsyncState;

			try
			{
                bytes = socket.EndReceive(ar);
			}
			catch
			{
			}
				
			if(bytes > 0)
			{
                // The handler runs before the next receive is posted, and the same buffer is
                // reused. Subscribers must copy the data before returning.
                OnReceiveEvent(recObj.buffer, bytes, socket);
                socket.BeginReceive(recObj.buffer, 0, StateObject.BufferSize, SocketFlags.None, ReadCallback, recObj);
                received = true;
			}
				
			return received;
		}

		private void OnReceiveEvent(byte[] data, int dataSize, object args)
		{
			if(OnReceive != null) 
			{
				OnReceive(data, dataSize, args);
			}
		}

		// Status change event wrapper function is needed to prevent duplicates.
		private void NotifyStatusChange(LanPortTcpServerStatusFlags flag)
		{
			// Every call raises OnStatusChange, even for a repeated flag. ClientsMaxCount comes
			// from the snapshot taken at the last Open.
			fStatus = new LanPortTcpServerStatus(flag, fHandlersList, null, fCurrentSettings.ClientsMaxCount);
			if(OnStatusChange != null) OnStatusChange(fStatus);
		}
		private void NotifyStatusChange(LanPortTcpServerStatusFlags flag, Socket eventSender)
		{
            fStatus = new LanPortTcpServerStatus(flag, fHandlersList, eventSender, fCurrentSettings.ClientsMaxCount);
			if(OnStatusChange != null) OnStatusChange(fStatus);
		}

		#endregion
	}
}
