using System;
using System.Threading;

namespace ComDriver
{
	/// <summary>
	/// Keeps the user's open or closed choice in fDeviceOpen on top of USBPortGeneric. While it is
	/// set, device arrival, removal and error events reopen or close the underlying device without
	/// another Open call.
	/// </summary>
	public class USBComPort : USBPortGeneric, IUSBComPort
    {
        #region CONSTANT

        /// <summary>
        /// Milliseconds to wait after a device error before reopening.
        /// </summary>
        const int CONNECT_RETRY_INTERVAL = 1000;

        #endregion

		#region VARIABLES

        // Flag indicating connection state.
        bool fDeviceOpen = false;

        // Lock device access.
        object fDeviceLock = new object();

        // Current adapter status.
		UsbComPortStatus fStatus = new UsbComPortStatus(UsbPortStatusFlags.PortClosed);

        // Last status change event status flag tracker.
        UsbPortStatusFlags fLastStatusFlag = UsbPortStatusFlags.PortClosed;

		#endregion
		
		#region CONSTRUCTOR OVERLOADS

		public USBComPort()
		{
			// Subscribe to internal events.
			DeviceFoundEvent += new DeviceStateEvent(OnDeviceFound);
			DeviceNotFoundEvent += new DeviceStateEvent(OnDeviceNotFound);
			DeviceArrivalEvent += new DeviceStateEvent(OnDeviceArrival);
			DeviceRemovalEvent += new DeviceStateEvent(OnDeviceRemoval);
			DeviceErrorEvent += new DeviceStateEvent(OnDeviceError);
		}

		public USBComPort(IUsbComPortSettings settings) : this()
		{
			Settings = settings;
		}

		#endregion
		
		#region EVENTS

        // User can subscribe to adapter status change events.
        public event PortStatusChangeHandler OnStatusChange;
		public IPortStatus Status { get { return fStatus; } }

        // User can subscribe to port close events.
        public event PortStateEvent OnClose;

        #endregion
		
		#region PRIVATE METHODS

		// Open method.
		public override void Open()
		{
			lock (fDeviceLock)
			{
				// Calling Open again while open does nothing.
				if(fDeviceOpen) return;
					
                // Set before base.Open so the arrival and error handlers already treat the port as
                // wanted open.
                fDeviceOpen = true;
				NotifyStatusChange(UsbPortStatusFlags.PortOpenAndWaiting);
				EnableDeviceNotifier(true);

				base.Open();
			}
		}

		// Close method.
		public override void Close()
		{
			lock(fDeviceLock)
			{
				// Cleared first so the arrival, removal and error handlers stop reopening the
				// device once Close begins.
				fDeviceOpen = false;
				EnableDeviceNotifier(false);

				base.Close();
				NotifyStatusChange(UsbPortStatusFlags.PortClosed);

                // Notify user of close event.
                OnCloseEvent();
			}
		}

		// When USB COM adapter is found and there is an active connection.
		private void OnDeviceFound()
		{
			NotifyStatusChange(UsbPortStatusFlags.DeviceConnected);
		}

		// When USB COM adapter is not found but port is open.
		private void OnDeviceNotFound()
		{
			// The port stays logically open and waits for the next arrival event.
			base.Close();
			NotifyStatusChange(UsbPortStatusFlags.PortOpenAndWaiting);
		}

		// USB arrival event.
		private void OnDeviceArrival()
		{
			lock(fDeviceLock)
			{
				if(fDeviceOpen) 
					base.Open();
			}
		}

		// USB removal event.
		private void OnDeviceRemoval()
		{
			lock(fDeviceLock)
			{
				if(fDeviceOpen)
				{
					base.Close();
					NotifyStatusChange(UsbPortStatusFlags.PortOpenAndWaiting);
				}
			}
		}

		// USB error event, can be caused by USB adapter being unplugged.
		private void OnDeviceError()
		{
			lock(fDeviceLock)
			{
			    if (fDeviceOpen)
			    {
			        base.Close();
			        NotifyStatusChange(UsbPortStatusFlags.PortOpenAndWaiting);

					// This sleep runs while fDeviceLock is held, so Open, Close and the other
					// device handlers wait out the full interval.
					Thread.Sleep(CONNECT_RETRY_INTERVAL);
					// The reopen runs as an asynchronous delegate, so this handler returns without
					// waiting for base.Open. It takes the lock and reopens only while the port is
					// still wanted open, so a Close in the meantime stands.
					new Action(() => 
					{
						lock (fDeviceLock)
						{
							if (fDeviceOpen)
								base.Open();
						}
					}).BeginInvoke(null, null);
			    }
			}
		}

        // On close event function to notify user of port being closed.
        private void OnCloseEvent()
        {
            if (OnClose != null)
            {
                OnClose();
            }
        }

		// Status change event wrapper function is needed to prevent duplicates.
		private void NotifyStatusChange(UsbPortStatusFlags statusFlag)
		{
			// A repeated flag raises nothing. For example, a removal followed by an error both
			// report PortOpenAndWaiting, and only one event fires.
			if(fLastStatusFlag == statusFlag) return;

			fLastStatusFlag = statusFlag;
			fStatus = new UsbComPortStatus(statusFlag);
			if(OnStatusChange != null) 
				OnStatusChange(fStatus);
		}

		#endregion
	}
}
