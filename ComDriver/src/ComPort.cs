using System;
using System.IO.Ports;

namespace ComDriver
{
	/// <summary>
	/// Communication class for com ports.
	/// </summary>
	public class ComPort : IComPort
    {
		#region VARIABLES

        private SerialPort fSerialPort = new SerialPort();
		private object fLockIndicator = new object();

		// Port settings.
		private IComPortSettings fRequestedSettings;
		private IComPortSettings fCurrentSettings = new ComPortSettings();

        // Port status.
        private IPortStatus fStatus = new ComPortStatus(ComPortStatusFlags.Closed);
        #endregion

		#region CONSTRUCTOR OVERLOADS

        /// <summary>
        /// Use this constructor to define port settings later on.
        /// </summary>
        public ComPort()
        {
            // SerialPort raises DataReceived on a secondary thread, so OnReceive subscribers run
            // off the caller's thread.
            fSerialPort.DataReceived += OnReceiveEvent;
        }

        /// <summary>
        /// Use this constructor to define port with the initial settings.
        /// </summary>
		public ComPort(IComPortSettings settings)
		{
            Settings = settings;
            fSerialPort.DataReceived += OnReceiveEvent;
        }

		#endregion

        #region EVENTS

        public IComPortSettings Settings
		{
			get { return fRequestedSettings; }
			set { fRequestedSettings = value; }
		}


		public IPortStatus Status { get { return fStatus; } }

		public event PortReceiveHandler OnReceive;

		public event PortStatusChangeHandler OnStatusChange;
        public event PortStateEvent OnClose;

		#endregion
		
		#region METHODS

		/// <summary>
		/// Open port.
		/// </summary>
		public void Open()
		{
		    if(fRequestedSettings == null) return;
			// A snapshot, so later edits to Settings do not touch the open port.
			fCurrentSettings = (IComPortSettings) fRequestedSettings.Clone();

			try
			{
                // A bad setting or a missing port throws here and reports Closed. Unlike Close,
                // this path does not raise OnClose. A port already open is closed first, since
                // its settings cannot change while open.
                if (fSerialPort.IsOpen) fSerialPort.Close();
                LoadSettings();
				fSerialPort.Open();
				NotifyStatusChange(ComPortStatusFlags.Open);
			}
			catch
			{
				NotifyStatusChange(ComPortStatusFlags.Closed);
			}
		}

        private void LoadSettings()
        {
            fSerialPort.PortName = fCurrentSettings.PortName;
            fSerialPort.BaudRate = fCurrentSettings.BaudRate;
            fSerialPort.Parity = fCurrentSettings.Parity;
            fSerialPort.DataBits = fCurrentSettings.DataBits;
            fSerialPort.StopBits = fCurrentSettings.StopBits;
            fSerialPort.Handshake = fCurrentSettings.Handshake;

            // Send does not catch the TimeoutException a Write throws after 500 ms; it reaches the
            // caller.
            fSerialPort.ReadTimeout = 500;
            fSerialPort.WriteTimeout = 500;
        }
 
		/// <summary>
		/// Close port.
		/// </summary>
		public void Close()
        {
			try
			{
				fSerialPort.Close();
			}
				// If ComPort is opened this will prevent raising exceptions. Else there would have to be a check,
				// if port is open and this is ugly.
			catch
			{
			}
			finally
			{
				NotifyStatusChange(ComPortStatusFlags.Closed);

                // Notify user of being closed.
                OnCloseEvent();
			}
		}

        private void OnCloseEvent()
        {
            if (OnClose != null)
            {
                OnClose();
            }
        }
        
        /// <summary>
        /// Send data throu current port.
        /// </summary>
        /// <param name="data">Array of bytes that holds data to be sent.</param>
        /// <param name="dataSize">Size of data to be sent.</param>
        /// <param name="args">Argument object for ethernet oriented drivers to setup endpoint. ComPort does not require it.</param>
        public void Send(byte[] data, int dataSize, object args)
        {
            // Data is dropped without error when the port is not open.
            if (!fSerialPort.IsOpen) return;

            // Serializes writes from several threads so their bytes do not interleave.
            lock (fLockIndicator)
            {
                fSerialPort.Write(data, 0, dataSize);
            }
        }
		
		private void OnReceiveEvent(object sender, SerialDataReceivedEventArgs args)
		{
            // Only the bytes available at event time are read, so one message may arrive split
            // across several OnReceive calls.
            int dataSize = fSerialPort.BytesToRead;
			if(dataSize <= 0) return; // If connection is lost mono framework somehow fires empty receive event.

			byte[] buffer = new byte[dataSize];
		    // Only the bytes Read really gave are handed on.
		    dataSize = fSerialPort.Read(buffer, 0, dataSize);

			if(OnReceive != null)
			{
				OnReceive(buffer, dataSize, null);
			}
		}
		
		// Status change event wrapper function is needed to prevent duplicates.
		private void NotifyStatusChange(ComPortStatusFlags flag)
		{
			// Every call raises OnStatusChange, including a repeated Closed.
			fStatus = new ComPortStatus(flag);
			if(OnStatusChange != null) OnStatusChange(fStatus);
		}
		
		#endregion
	}
}
