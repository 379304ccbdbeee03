using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using ComDriver.Lib;
using LibUsbDotNet;
using LibUsbDotNet.Main;
using LibUsbDotNet.DeviceNotify;
using System.Runtime.InteropServices;

namespace ComDriver 
{
    /// <summary>
    /// Port Generic class for communicate with USB Virtual COM Port Device.
    /// </summary>
/// <remarks>
    /// This class has all functions to comunicate with USB Host 
    /// and manage the software FIFO, software threads for datas receive and send management.
/// </remarks>
    public class USBPortGeneric : IUSBPortGeneric
    {
        /// <summary>
        /// Bitmask for Request To Send Control Line.
        /// </summary>
        private const int CTRL_LINE_RTS_BIT = 0x0002;   
        /// <summary>
        /// Bitmask for Data Termincal Ready Control Line.
        /// </summary>
        private const int CTRL_LINE_DTR_BIT = 0x0001;   
        /// <summary>
        /// Request For Class Specific Communication Device : Send Data
        /// </summary>
        private const Byte CDC_REQUEST_SEND_ENCAPSULATED_CMD = 0x00;
        /// <summary>
        /// Request For Class Specific Communication Device : Request Data
        /// </summary>
        private const Byte CDC_REQUEST_GET_ENCAPSULATED_CMD = 0x01;
        /// <summary>
        /// Request For Class Specific Communication Device :
        /// </summary>
        private const Byte CDC_REQUEST_SET_COMM_FEATURE = 0x02;
        /// <summary>
        /// Request For Class Specific Communication Device :
        /// </summary>
        private const Byte CDC_REQUEST_GET_COMM_FEATURE = 0x03;
        /// <summary>
        /// Request For Class Specific Communication Device :
        /// </summary>
        private const Byte CDC_REQUEST_CLEAR_COMM_FEATURE = 0x04;
        /// <summary>
        /// Request For Class Specific Communication Device :
        /// </summary>
        private const Byte CDC_REQUEST_SET_AUX_LINE_STATE = 0x10;
        /// <summary>
        /// Request For Class Specific Communication Device :
        /// </summary>
        private const Byte CDC_REQUEST_SET_HOOK_STATE = 0x11;
        /// <summary>
        /// Request For Class Specific Communication Device :
        /// </summary>
        private const Byte CDC_REQUEST_PULSE_SETUP = 0x12;
        /// <summary>
        /// Request For Class Specific Communication Device :
        /// </summary>
        private const Byte CDC_REQUEST_SEND_PULSE = 0x13;
        /// <summary>
        /// Request For Class Specific Communication Device :
        /// </summary>
        private const Byte CDC_REQUEST_SET_PULSE_TIME = 0x14;
        /// <summary>
        /// Request For Class Specific Communication Device :
        /// </summary>
        private const Byte CDC_REQUEST_RING_AUX_JACK = 0x15;
        /// <summary>
        /// Request For Class Specific Communication Device :
        /// </summary>
        private const Byte CDC_REQUEST_SET_LINE_CODING = 0x20;
        /// <summary>
        /// Request For Class Specific Communication Device :
        /// </summary>
        private const Byte CDC_REQUEST_GET_LINE_CODING = 0x21;
        /// <summary>
        /// Request For Class Specific Communication Device :
        /// </summary>
        private const Byte CDC_REQUEST_SET_CONTROL_LINE_STATE = 0x22;
        /// <summary>
        /// Request For Class Specific Communication Device :
        /// </summary>
        private const Byte CDC_REQUEST_SEND_BREAK = 0x23;
        /// <summary>
        /// User specific request.
        /// </summary>
        private const Byte CDC_REQUEST_USER_SPECIFIC = 0xFF;


        /// <summary>
        /// Interface Id for managing request.
        /// </summary>
        private const Byte ReqInterfaceNb = 0;
        /// <summary>
        /// Interface Id for managing datas.
        /// </summary>
        private const Byte DataInterfaceNb = 1;
    


        #region FIFO MANAGEMENT
        /// <summary>
        /// Maximum of bytes to read per thread loop.
        /// </summary>
        private const int MaxBytesToReceivePerThreadLoop = 4096;	
        /// <summary>
        /// Maximum time allow in receive thread to wait the first Bulk Packet.
        /// </summary>
        private const int MaxTimeAllowForThreadToReceive = -1;	
        /// <summary>
        /// Maximum of bytes to write per thread loop.
        /// </summary>
        private const int MaxBytesToSendPerThreadLoop = 512;		
        /// <summary>
        /// Maximum time allow in send thread to send Bulk Packet.
        /// </summary>
        private const int MaxTimeAllowForThreadToSend = 1000;		
        private const int DefaultRequestFIFOSize = 4096;
        private const int DefaultReceiveFIFOSize = 4096;
        private const int DefaultSendFIFOSize = 16384;

        #endregion
        #region PRIVATE VARIABLE
        /// <summary>
        /// lock for request access management.
        /// </summary>
        private object RequestLock;
        /// <summary>
        /// lock for receive access management.
        /// </summary>
        private object ReceiveLock;
        /// <summary>
        /// lock for send access management.
        /// </summary>
        private object SendLock;
        /// <summary>
        /// lock for Error access management.
        /// </summary>
        private object ErrorLock;     
        /// <summary>
        /// delegate for event : call when data arrives.
        /// </summary>
        PortReceiveHandler OnReceiveEventHandler;        
        /// <summary>
        /// delegate for event : call when a device is plug in.
        /// </summary>
        private DeviceStateEvent OnDeviceArrivalEventHandler;
        /// <summary>
        /// delegate for event : call when a device is removed.
        /// </summary>
        private DeviceStateEvent OnDeviceRemovalEventHandler;
        /// <summary>
        /// delegate for event : call when a device is founded at port opening.
        /// </summary>
        private DeviceStateEvent OnDeviceFoundEventHandler;
        /// <summary>
        /// delegate for event : call when a device is not founded at port opening.
        /// </summary>
        private DeviceStateEvent OnDeviceNotFoundEventHandler;      
        /// <summary>
        /// delegate for event : call when Error came.
        /// </summary>
        private DeviceStateEvent OnDeviceErrorEventHandler;       
        private IUsbComPortSettings CurrentSettings;

        private short ControlLineState;
        private UsbSetupPacket ControlSetupPacket;
        #endregion
        /// <summary>
        /// object for Device Notify.
        /// </summary>
        protected static IDeviceNotifier DeviceStateNotifier;
        /// <summary>
        /// Instance for a USB VCP port.
        /// </summary>      
        private UsbDevice USB_VCP_Device;
        /// <summary>
        /// Description of a USB Device.
        /// </summary>      
        private UsbDeviceFinder USB_DeviceFinder;


        /// <summary>
        /// Configuration Instance for reading request endpoint.
        /// </summary>
        private UsbEndpointReader ReadRequestEP;
        /// <summary>
        /// Configuration Instance for reading datas endpoint.
        /// </summary>
        private UsbEndpointReader ReadDataEP;
        /// <summary>
        /// Configuration Instance for writing datas endpoint.
        /// </summary>
        private UsbEndpointWriter WriteDataEP;

        /// <summary>
        /// Background thread for receive datas (to simulate events)
        /// </summary>
        private Thread ReceiveDataThread;
        /// <summary>
        /// boolean to stop the receive datas background thread
        /// </summary>       
        private bool StopReceiveDataThread;


        /// <summary>
        /// background thread for receive request (to simulate events)
        /// </summary>
        private Thread ReceiveRequestThread;
        /// <summary>
        /// boolean to stop the receive request background thread
        /// </summary>    
        private bool StopReceiveRequestThread;
        

        /// <summary>
        /// Background thread for send datas
        /// </summary>
        private Thread SendThread;
        /// <summary>
        /// Semaphore Event for wake up background thread
        /// </summary>
        private AutoResetEvent SendSemaphore;
        /// <summary>
        /// boolean to stop the send background thread
        /// </summary>
        private bool StopSendThread;
        /// <summary>
        /// boolean for abord Open/Close Procedure...
        /// </summary>
        private bool OpenAlreadyDone;
 
        /// <summary>
        /// Byte FIFO Instance for request
        /// </summary>
        private cFIFO_BYTE RequestFIFO;
        /// <summary>
        /// Byte FIFO Instance for received
        /// </summary>
        private cFIFO_BYTE ReceiveFIFO;
        /// <summary>
        /// Byte FIFO Instance for sending
        /// </summary>
        private cFIFO_BYTE SendFIFO;
      
        /// <summary>
        /// Error status flag
        /// </summary>
        private bool fErrorFlag;

        /// <summary>
        /// Ports alive in this process; the library is shut down when the last one is finalized.
        /// </summary>
        private static int fInstanceCount;


        /// <summary>
        /// Event for handle commands
        /// </summary>       
        public event PortReceiveHandler OnReceive
        {
            add
            {
                PortReceiveHandler OnReceiveEventHandler_old, OnReceiveEventHandler_tmp;
                OnReceiveEventHandler_old = this.OnReceiveEventHandler;
                do
                {
                    OnReceiveEventHandler_tmp = OnReceiveEventHandler_old;
                    PortReceiveHandler OnReceiveEventHandler_new = (PortReceiveHandler)Delegate.Combine(OnReceiveEventHandler_tmp, value);
                    // Lock-free add. The new chain is published only if the field still holds the
                    // snapshot taken before Delegate.Combine. If another thread changed it in the
                    // meantime, the loop retries with that newer value, so no concurrent
                    // subscription is lost. The other event accessors below follow the same
                    // pattern.
                    OnReceiveEventHandler_old = System.Threading.Interlocked.CompareExchange<PortReceiveHandler>(ref this.OnReceiveEventHandler, OnReceiveEventHandler_new, OnReceiveEventHandler_tmp);
                }
                while (OnReceiveEventHandler_old != OnReceiveEventHandler_tmp);
            }
            remove
            {
                PortReceiveHandler OnReceiveEventHandler_old, OnReceiveEventHandler_tmp;
                OnReceiveEventHandler_old = this.OnReceiveEventHandler;
                do
                {
                    OnReceiveEventHandler_tmp = OnReceiveEventHandler_old;
                    PortReceiveHandler OnReceiveEventHandler_new = (PortReceiveHandler)Delegate.Remove(OnReceiveEventHandler_tmp, value);
                    // This matches the add accessor: the removal is retried until no other thread
                    // has replaced the chain between the snapshot and the swap.
                    OnReceiveEventHandler_old = System.Threading.Interlocked.CompareExchange<PortReceiveHandler>(ref this.OnReceiveEventHandler, OnReceiveEventHandler_new, OnReceiveEventHandler_tmp);
                }
                while (OnReceiveEventHandler_old != OnReceiveEventHandler_tmp);
            }
        }




        /// <summary>
        /// Event for Device State notification : Device Arrival
        /// </summary>
        public event DeviceStateEvent DeviceArrivalEvent
        {
            add
            {
                DeviceStateEvent StateEventHandler_old, StateEventHandler_tmp;
                StateEventHandler_old = this.OnDeviceArrivalEventHandler;
                do
                {
                    StateEventHandler_tmp = StateEventHandler_old;
                    DeviceStateEvent StateEvent_new = (DeviceStateEvent)Delegate.Combine(StateEventHandler_tmp, value);
                    StateEventHandler_old = System.Threading.Interlocked.CompareExchange<DeviceStateEvent>(ref this.OnDeviceArrivalEventHandler, StateEvent_new, StateEventHandler_tmp);
                }
                while (StateEventHandler_old != StateEventHandler_tmp);
            }
            remove
            {
                DeviceStateEvent StateEventHandler_old, StateEventHandler_tmp;
                StateEventHandler_old = this.OnDeviceArrivalEventHandler;
                do
                {
                    StateEventHandler_tmp = StateEventHandler_old;
                    DeviceStateEvent StateEvent_new = (DeviceStateEvent)Delegate.Remove(StateEventHandler_tmp, value);
                    StateEventHandler_old = System.Threading.Interlocked.CompareExchange<DeviceStateEvent>(ref this.OnDeviceArrivalEventHandler, StateEvent_new, StateEventHandler_tmp);
                }
                while (StateEventHandler_old != StateEventHandler_tmp);
            }
        }

        /// <summary>
        /// Event for Device State notification : Device Removal
        /// </summary>
        public event DeviceStateEvent DeviceRemovalEvent
        {
            add
            {
                DeviceStateEvent StateEventHandler_old, StateEventHandler_tmp;
                StateEventHandler_old = this.OnDeviceRemovalEventHandler;
                do
                {
                    StateEventHandler_tmp = StateEventHandler_old;
                    DeviceStateEvent StateEvent_new = (DeviceStateEvent)Delegate.Combine(StateEventHandler_tmp, value);
                    StateEventHandler_old = System.Threading.Interlocked.CompareExchange<DeviceStateEvent>(ref this.OnDeviceRemovalEventHandler, StateEvent_new, StateEventHandler_tmp);
                }
                while (StateEventHandler_old != StateEventHandler_tmp);
            }
            remove
            {
                DeviceStateEvent StateEventHandler_old, StateEventHandler_tmp;
                StateEventHandler_old = this.OnDeviceRemovalEventHandler;
                do
                {
                    StateEventHandler_tmp = StateEventHandler_old;
                    DeviceStateEvent StateEvent_new = (DeviceStateEvent)Delegate.Remove(StateEventHandler_tmp, value);
                    StateEventHandler_old = System.Threading.Interlocked.CompareExchange<DeviceStateEvent>(ref this.OnDeviceRemovalEventHandler, StateEvent_new, StateEventHandler_tmp);
                }
                while (StateEventHandler_old != StateEventHandler_tmp);
            }
        }

        /// <summary>
        /// Event for Device State notification : Device Found
        /// </summary>
        public event DeviceStateEvent DeviceFoundEvent
        {
            add
            {
                DeviceStateEvent StateEventHandler_old, StateEventHandler_tmp;
                StateEventHandler_old = this.OnDeviceFoundEventHandler;
                do
                {
                    StateEventHandler_tmp = StateEventHandler_old;
                    DeviceStateEvent StateEvent_new = (DeviceStateEvent)Delegate.Combine(StateEventHandler_tmp, value);
                    StateEventHandler_old = System.Threading.Interlocked.CompareExchange<DeviceStateEvent>(ref this.OnDeviceFoundEventHandler, StateEvent_new, StateEventHandler_tmp);
                }
                while (StateEventHandler_old != StateEventHandler_tmp);
            }
            remove
            {

                DeviceStateEvent StateEventHandler_old, StateEventHandler_tmp;
                StateEventHandler_old = this.OnDeviceFoundEventHandler;
                do
                {
                    StateEventHandler_tmp = StateEventHandler_old;
                    DeviceStateEvent StateEvent_new = (DeviceStateEvent)Delegate.Remove(StateEventHandler_tmp, value);
                    StateEventHandler_old = System.Threading.Interlocked.CompareExchange<DeviceStateEvent>(ref this.OnDeviceFoundEventHandler, StateEvent_new, StateEventHandler_tmp);
                }
                while (StateEventHandler_old != StateEventHandler_tmp);

            }
        }


        /// <summary>
        /// Event for Device State notification : Device Not Found
        /// </summary>
        public event DeviceStateEvent DeviceNotFoundEvent
        {
            add
            {

                DeviceStateEvent StateEventHandler_old, StateEventHandler_tmp;
                StateEventHandler_old = this.OnDeviceNotFoundEventHandler;
                do
                {
                    StateEventHandler_tmp = StateEventHandler_old;
                    DeviceStateEvent StateEvent_new = (DeviceStateEvent)Delegate.Combine(StateEventHandler_tmp, value);
                    StateEventHandler_old = System.Threading.Interlocked.CompareExchange<DeviceStateEvent>(ref this.OnDeviceNotFoundEventHandler, StateEvent_new, StateEventHandler_tmp);
                }
                while (StateEventHandler_old != StateEventHandler_tmp);

            }
            remove
            {
                DeviceStateEvent StateEventHandler_old, StateEventHandler_tmp;
                StateEventHandler_old = this.OnDeviceNotFoundEventHandler;
                do
                {
                    StateEventHandler_tmp = StateEventHandler_old;
                    DeviceStateEvent StateEvent_new = (DeviceStateEvent)Delegate.Remove(StateEventHandler_tmp, value);
                    StateEventHandler_old = System.Threading.Interlocked.CompareExchange<DeviceStateEvent>(ref this.OnDeviceNotFoundEventHandler, StateEvent_new, StateEventHandler_tmp);
                }
                while (StateEventHandler_old != StateEventHandler_tmp);

            }
        }

        /// <summary>
        /// Event for Device State notification : Device Error
        /// </summary>
        public event DeviceStateEvent DeviceErrorEvent
        {
            add
            {

                DeviceStateEvent StateEventHandler_old, StateEventHandler_tmp;
                StateEventHandler_old = this.OnDeviceErrorEventHandler;
                do
                {
                    StateEventHandler_tmp = StateEventHandler_old;
                    DeviceStateEvent StateEvent_new = (DeviceStateEvent)Delegate.Combine(StateEventHandler_tmp, value);
                    StateEventHandler_old = System.Threading.Interlocked.CompareExchange<DeviceStateEvent>(ref this.OnDeviceErrorEventHandler, StateEvent_new, StateEventHandler_tmp);
                }
                while (StateEventHandler_old != StateEventHandler_tmp);

            }
            remove
            {
                DeviceStateEvent StateEventHandler_old, StateEventHandler_tmp;
                StateEventHandler_old = this.OnDeviceErrorEventHandler;
                do
                {
                    StateEventHandler_tmp = StateEventHandler_old;
                    DeviceStateEvent StateEvent_new = (DeviceStateEvent)Delegate.Remove(StateEventHandler_tmp, value);
                    StateEventHandler_old = System.Threading.Interlocked.CompareExchange<DeviceStateEvent>(ref this.OnDeviceErrorEventHandler, StateEvent_new, StateEventHandler_tmp);
                }
                while (StateEventHandler_old != StateEventHandler_tmp);


            }
        }

        public static void Initialize()
        {
            DeviceStateNotifier = DeviceNotifier.OpenDeviceNotifier();
        }       
        
        /// <summary>
        /// Public constructor.
        /// </summary>
        public USBPortGeneric(int ReceiveBufferSize, int SendBufferSize, int RequestBufferSize)
        {
            // Counted first, since the finalizer also runs when the check below throws.
            Interlocked.Increment(ref fInstanceCount);
            if (DeviceStateNotifier == null)
            {
                // The notifier is static and shared by every port, so Initialize must run once
                // before any instance is built. Without it, EnableDeviceNotifier would dereference
                // null.
                throw new Exception(string.Format("{0} has not been properly initialized. Call {0}.Initialize() in the context of the thread that manages Windows messages.", GetType().FullName));
            }

            OpenAlreadyDone = false;
            USB_VCP_Device = null;

            SendLock = new object();
            ReceiveLock = new object();
            RequestLock = new object();
            ErrorLock = new object();

            RequestFIFO = new cFIFO_BYTE(RequestBufferSize);
            ReceiveFIFO = new cFIFO_BYTE(ReceiveBufferSize);
            SendFIFO = new cFIFO_BYTE(SendBufferSize);

            SendSemaphore = new AutoResetEvent(false);

            CurrentSettings = new UsbComPortSettings();
            ControlLineState = 0;
            OnReceiveEventHandler = null;
            OnDeviceArrivalEventHandler = null;
            OnDeviceRemovalEventHandler = null;
        }

        public USBPortGeneric() : this(DefaultReceiveFIFOSize, DefaultSendFIFOSize, DefaultRequestFIFOSize) { }

        /// <summary>
        /// Destructor.
        /// </summary>
        ~USBPortGeneric()
        {
            if (OpenAlreadyDone)
            {
                Close();
            }

            // The library is shut down for all ports, so only when the last one goes.
            if (Interlocked.Decrement(ref fInstanceCount) == 0)
                UsbDevice.Exit();
        }

        public void EnableDeviceNotifier(bool enable)
        {
            if (enable)
            {
                // The handler is detached before it is attached, so calling this with true several
                // times still leaves exactly one subscription and fires each notification once.
                DeviceStateNotifier.OnDeviceNotify -= new EventHandler<DeviceNotifyEventArgs>(OnDeviceNotifyEvent);
                DeviceStateNotifier.OnDeviceNotify += new EventHandler<DeviceNotifyEventArgs>(OnDeviceNotifyEvent);           
            }
            else
            {
                DeviceStateNotifier.OnDeviceNotify -= new EventHandler<DeviceNotifyEventArgs>(OnDeviceNotifyEvent);           
            }
        }
      

        protected void OnDeviceNotifyEvent(object sender, DeviceNotifyEventArgs e)
        {
            switch (e.EventType)
            {
//ARRIVAL EVENT
                case EventType.DeviceArrival:                    
                    NotifyDeviceArrival();                    
                break;

//REMOVAL EVENT
                case EventType.DeviceRemoveComplete:                   
                    // Removal is reported only when the removed device's symbolic name is part of
                    // this port's own device. Arrival, by contrast, is reported for any device,
                    // because no device may be open yet to compare against.
                    if ((USB_VCP_Device != null) && (e.Device != null) && (USB_VCP_Device.UsbRegistryInfo.SymbolicName.Contains(e.Device.SymbolicName.FullName)))
                    {
                        NotifyDeviceRemoval();
                    }
                break;
            }
        }

        /// <summary>
        /// private function for managing event OnReceive.
        /// </summary>
        private bool OnReceiveEvent(byte[] data, int NbOfData)
        {
            // One read of the field, so a handler removed meanwhile is not invoked as null.
            PortReceiveHandler handler = OnReceiveEventHandler;
            if(handler == null)	return false;
            // When a handler is attached, received bytes go only to it and never enter
            // ReceiveFIFO. GetData and GetString then return nothing.
            handler(data, NbOfData, null);
            return true;
        }

        /// <summary>
        /// private function for managing event OnDeviceArrival.
        /// </summary>
        private void NotifyDeviceArrival()
        {
            DeviceStateEvent handler = OnDeviceArrivalEventHandler;
            if (handler != null)
            {
                handler();
            }
        }

        /// <summary>
        /// private function for managing event OnDeviceRemoval.
        /// </summary>
        private void NotifyDeviceRemoval()
        {
            DeviceStateEvent handler = OnDeviceRemovalEventHandler;
            if (handler != null)
            {
                handler();
            }
        }

        /// <summary>
        /// private function for managing event OnDeviceFound.
        /// </summary>
        private void NotifyDeviceFound()
        {
            DeviceStateEvent handler = OnDeviceFoundEventHandler;
            if (handler != null)
            {
                handler();
            }
        }

        /// <summary>
        /// private function for managing event OnDeviceNotFound.
        /// </summary>
        private void NotifyDeviceNotFound()
        {
            DeviceStateEvent handler = OnDeviceNotFoundEventHandler;
            if (handler != null)
            {
                handler();
            }
        }

        /// <summary>
        /// private function for managing event OnError.
        /// </summary>
        private void NotifyDeviceError()
        {
            lock (ErrorLock)
            {
                // The flag lets only the first failing thread report. Both receive threads and the
                // send thread can fail on the same unplug, yet the handler fires once per open.
                // Close clears the flag.
                if (fErrorFlag == true)  return;
                
                fErrorFlag = true;

                DeviceStateEvent errorHandlers = OnDeviceErrorEventHandler;
                if (errorHandlers != null)
                {
                  // Each handler is invoked asynchronously, one BeginInvoke each since it takes a
                  // single target. The calling background thread holds its own lock here and must
                  // return to set its stop flag rather than wait on user code. The handlers are
                  // started from a pool thread, since a handler that closes the port aborts the
                  // calling thread before it could start the next one.
                  ThreadPool.QueueUserWorkItem(state =>
                  {
                    foreach (DeviceStateEvent handler in errorHandlers.GetInvocationList())
                    {
                      handler.BeginInvoke(null, null);
                    }
                  });
                }
            }
        }

        /// <summary>
        /// Open the port.
        /// </summary>
        public virtual void Open()
        {
            try
            {
                // A second Open while already open does nothing. OpenAlreadyDone is set at the end,
                // or by the catch below when a failure leaves the device open.
                if (OpenAlreadyDone == false)
                {
                    USB_DeviceFinder = new UsbDeviceFinder(CurrentSettings.VendorID, CurrentSettings.ProductID);                   

                    USB_VCP_Device = UsbDevice.OpenUsbDevice(USB_DeviceFinder);

                    if (USB_VCP_Device == null)
                    {
                        // A missing device is reported by event, not by exception, and the port
                        // stays closed.
                        NotifyDeviceNotFound();
                        return;
                    }
    

                    // If this is a "whole" usb device (libusb-win32, linux libusb)
                    // it will have an IUsbDevice interface. If not (WinUSB) the 
                    // variable will be null indicating this is an interface of a 
                    // device.

                    IUsbDevice wholeUsbDevice = USB_VCP_Device as IUsbDevice;
                    // Under WinUSB the cast gives null: configuration and interface claiming are
                    // then skipped and left to the driver.
                    if (!ReferenceEquals(wholeUsbDevice, null))
                    {
                        wholeUsbDevice.SetConfiguration(CurrentSettings.ConfigNb);
                        wholeUsbDevice.ClaimInterface(DataInterfaceNb);
                    }

					/* Open Endpoint For Request Apcket Reception : Endpoint 0x81 in Interrupt Mode.
					 * Request Buffer Size : RequestBufferSize Bytes (4096 Bytes by default).
					 */
					ReadRequestEP = USB_VCP_Device.OpenEndpointReader(ReadEndpointID.Ep01, RequestFIFO.TotalSize() ,EndpointType.Interrupt);
					
					// Disable NotifyReady to work in Polling Mode without events.
					ReadRequestEP.DataReceivedEnabled = false;
					// Reset clears any stale state on the endpoint before the polling thread
					// starts reading.
					ReadRequestEP.Reset();

                    // Open Endpoint For Data Reception : Endpoint 0x82 in Bulk Mode.
                    // Receive Buffer Size : ReceiveBufferSize Bytes (4096 Bytes by default).
                    ReadDataEP = USB_VCP_Device.OpenEndpointReader(ReadEndpointID.Ep02, ReceiveFIFO.TotalSize());
                    // Disable NotifyReady to work in Polling Mode without events.
                    ReadDataEP.DataReceivedEnabled = false;
                    ReadDataEP.Reset();
                         
                    // Open Endpoint For Data Emission : Endpoint 0x02 in Bulk Mode.
                    WriteDataEP = USB_VCP_Device.OpenEndpointWriter(WriteEndpointID.Ep02);
                    
                    // Instantiate thread to simulate send event (for Sending event simulation)
                    SendThread = new Thread(new ThreadStart(BackgroundSendThread));
                    // The threads are background threads, so an open port does not keep the
                    // process alive at exit.
                    SendThread.IsBackground = true;
                    SendThread.Name = "ThreadUsbSend";
                    SendThread.Priority = ThreadPriority.Normal;
                    // Instantiate thread to simulate Receive event (for Receiving event simulation)
                    ReceiveDataThread = new Thread(new ThreadStart(BackgroundReceiveDataThread));
                    ReceiveDataThread.IsBackground = true;
                    ReceiveDataThread.Name = "ThreadUsbDataReceive";
                    ReceiveDataThread.Priority = ThreadPriority.Highest;
                    
                    // Instantiate thread to simulate Receive event (for Receiving event simulation)
                    ReceiveRequestThread = new Thread(new ThreadStart(BackgroundReceiveRequestThread));
                    ReceiveRequestThread.IsBackground = true;
                    ReceiveRequestThread.Name = "ThreadUsbRequestReceive";
                    ReceiveRequestThread.Priority = ThreadPriority.Highest;
                       
                    // Clear All FIFO
                    ReceiveFIFO.Clear();
                    // Bytes left from a previous session are dropped, so the new session starts
                    // empty.
                    RequestFIFO.Clear();
                    SendFIFO.Clear();

                    // Init Stop Threads Flag
                    StopReceiveDataThread = false;
                    // The stop flags must be cleared before Start. A flag still true from Close
                    // would make each loop exit at once.
                    StopReceiveRequestThread = false;
                    StopSendThread = false;

                    ReceiveDataThread.Start();
                    ReceiveRequestThread.Start();
                    SendThread.Start();
					

                    // The line coding is sent after the threads start, using the settings current
                    // at open time. Changing Settings later has no effect until ApplyLineConfig or
                    // the next Open.
                    ConfigureLine(CurrentSettings.UsbBaudrate, CurrentSettings.UsbDataBits, CurrentSettings.UsbStopBits, CurrentSettings.UsbParity);
                    
                    // DTR is raised on open and cleared on close. RTS is never set here, so its
                    // bit stays as it was.
                    ControlLineState |= CTRL_LINE_DTR_BIT;

                    // ControlLineState travels as wValue with no data stage: DTR alone gives
                    // 0x0001, DTR with RTS gives 0x0003.
                    ControlSetupPacket = new UsbSetupPacket((byte)(UsbCtrlFlags.RequestType_Class | UsbCtrlFlags.Recipient_Interface | UsbCtrlFlags.Direction_Out)
                                                                , CDC_REQUEST_SET_CONTROL_LINE_STATE, ControlLineState, ReqInterfaceNb, 0);

                    int iTransmitted;

                    USB_VCP_Device.ControlTransfer(ref ControlSetupPacket, null, 0, out iTransmitted); 
                  
 
                    OpenAlreadyDone = true;

                    NotifyDeviceFound();           
                }
            }
            catch (Exception e)
            {
                // Exceptions are written to the console. A failure once the device is open marks
                // the port open, so that Close releases the device and any threads already
                // started, and is reported as a device error.
                Console.WriteLine(e.ToString());
                if (USB_VCP_Device != null)
                {
                    OpenAlreadyDone = true;
                    NotifyDeviceError();
                }
            }
        }

        /// <summary>
        /// Close the port.
        /// </summary>
        public virtual void Close()
        {
            int iTransmitted;

            try
            {
                if (OpenAlreadyDone)
                {
                    // The receive threads hold their lock while blocked in Read with an infinite
                    // timeout (-1). They are aborted first, because otherwise taking ReceiveLock
                    // and RequestLock below could wait forever.
                    // After a failed Open they may not exist yet, nor the endpoints below.
                    ReceiveDataThread?.Abort();
                    ReceiveRequestThread?.Abort();


                    // The three locks are always taken in the order receive, request, send. Any
                    // other code that nests them must keep this order.
                    lock (ReceiveLock) { lock (RequestLock) { lock (SendLock)
                    {
                        // reset SendFIFO
                        SendFIFO.Clear();                        

                        // Stop Threads
                        StopReceiveDataThread = true;
                        StopReceiveRequestThread = true;
                        StopSendThread = true;
                        // wake up send thread for waiting end.
                        SendSemaphore.Set();

                        if (USB_VCP_Device != null)
                        {
                            if (USB_VCP_Device.IsOpen == true)
                            {
                                // Release DTR Control Line
                                ControlLineState &= ~CTRL_LINE_DTR_BIT;

                                ControlSetupPacket = new UsbSetupPacket((byte)(UsbCtrlFlags.RequestType_Class | UsbCtrlFlags.Recipient_Interface | UsbCtrlFlags.Direction_Out)
                                , CDC_REQUEST_SET_CONTROL_LINE_STATE, ControlLineState, ReqInterfaceNb, 0);

                                USB_VCP_Device.ControlTransfer(ref ControlSetupPacket, null, 0, out iTransmitted); 

                                // flush transfert
                                ReadDataEP?.ReadFlush();
                                // Each endpoint is flushed before it is disposed and set to null.
                                // The receive loops check for null, so a thread that survives does
                                // not read a disposed reader.
                                ReadDataEP?.Dispose();
                                ReadDataEP = null;


								ReadRequestEP?.ReadFlush();
                                ReadRequestEP?.Dispose();
                                ReadRequestEP = null;

                                IUsbDevice wholeUsbDevice = USB_VCP_Device as IUsbDevice;
                                if (!ReferenceEquals(wholeUsbDevice, null))
                                {
                                    wholeUsbDevice.ReleaseInterface(DataInterfaceNb);
                                }                                                             
                                USB_VCP_Device.Close();
                            }

                            // The device reference is dropped even when it was no longer open. A
                            // later Open then searches for the device again from scratch.
                            USB_VCP_Device = null;
                        }
                        // close already done...
                        OpenAlreadyDone = false;


                        lock (ErrorLock)
                        {
                            // Clearing the flag lets the next session report its own first error.
                            fErrorFlag = false;
                        }
                    }}}
                }        
            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
            }
        }
        /// <summary>
        /// Get/Set all line settings.
        /// </summary>
        public IUsbComPortSettings Settings
        {
            get
            {
                return CurrentSettings;
            }
            set
            {
                CurrentSettings = value;
            }
        }

        /// <summary>
        /// Take in charge new line setting..
        /// </summary>
        public void ApplyLineConfig()
        {
            ConfigureLine(Settings.UsbBaudrate, Settings.UsbDataBits, Settings.UsbStopBits, Settings.UsbParity);
        }

        /// <summary>
        /// Set new configuration. Line should be close when modifications are done.
        /// </summary>
        private void ConfigureLine(int baudrate, byte dataBits, T_USB_CDC_STOP_BIT stopBits, T_USB_CDC_PARITY parity)
        {
            // This does nothing while the port is closed. The settings are instead applied by the
            // next Open.
            if ((USB_VCP_Device != null) && (USB_VCP_Device.IsOpen == true))
            {
                T_USB_CDC_LINE_CODING control;
                // Build Control Structure for class-specific request.
                control.Rate = (UInt32)baudrate;
                control.DataBits = dataBits;
                control.CharFormat = (byte)stopBits;
                control.ParityType = (byte)parity;

                // wLength 7 matches the explicit layout of the line coding: 4 bytes Rate plus 1
                // byte each for CharFormat, ParityType and DataBits.
                ControlSetupPacket = new UsbSetupPacket((byte)(UsbCtrlFlags.RequestType_Class | UsbCtrlFlags.Recipient_Interface | UsbCtrlFlags.Direction_Out)
                                        , CDC_REQUEST_SET_LINE_CODING, 0, ReqInterfaceNb, 7);

                int iTransmitted;

                // For 115200 bps, 8 data bits, the packet is Rate=0x0001C200, then the stop-bit
                // byte, the parity byte, and 8.
                USB_VCP_Device.ControlTransfer(ref ControlSetupPacket, control, 7, out iTransmitted);
            }
        }

        /// <summary>
        /// read one byte from receive buffer.
        /// </summary>
        /// <param name="data">data read</param>
        /// <returns><c>true</c> at OK</returns>
        public bool GetByte(ref byte data)
        {
            byte[] localData = new byte[1];

            // When the read fails, localData still holds 0, so data becomes 0. Check the returned
            // flag, not the byte.
            bool stat = ReceiveFIFO.Read(ref localData, 1, true);

            data = localData[0];

            return stat;
        }

        /// <summary>
        /// read N bytes from receive buffer.
        /// </summary>
        /// <param name="Data">data read</param>
        /// <param name="NbOfData">number of bytes</param>
        /// <returns>number of bytes</returns>
        public int GetData(ref byte[] Data, int NbOfData)
        {
            int len = ReceiveFIFO.Count();
            if (len == 0)
            {
                return 0;
            }

            // The length is clamped to what is buffered and to what was asked: with 10 bytes
            // buffered and NbOfData 4, 4 bytes are read. The caller's array must hold at least
            // NbOfData.
            if (NbOfData < len)
            {
                len = NbOfData;
            }

            if (!ReceiveFIFO.Read(ref Data, len, true))
            {
                return 0;
            }
            return len;
        }

        /// <summary>
        /// Read all bytes from receive buffer.
        /// </summary>
        /// <param name="DataString">string read</param>
        /// <returns>number of bytes</returns>
        public int GetString(ref string DataString)
        {
            int len = ReceiveFIFO.Count();
            if (len == 0)
            {
                return 0;
            }

            // All buffered bytes are taken at once.
            byte[] localData = new byte[len];

            if (ReceiveFIFO.Read(ref localData, len, true))
			{
                // A multi-byte UTF-8 character split across two reads decodes as replacement
                // characters at the cut.
                DataString = Encoding.UTF8.GetString(localData);
			}
			else
			{
				len = 0;
			}

            return len;
        }

        /// <summary>
        /// to send data in asynchrone mode
        /// </summary>
        public void Send(byte[] data, int dataSize, object args)
        {
            // Send throws when the FIFO cannot take all the data, whereas SendByte, SendData and
            // SendString report the same condition by returning false.
            if (SendFIFO.Write(data, dataSize))
            {               
                // Setting the event wakes the send thread. Several Sets before it runs collapse
                // into one wake, which is enough because it drains by count.
                SendSemaphore.Set();
            }
            else
            {
                throw new System.Exception("USBComPort : Send Buffer is Full");
            }
        }

        /// <summary>
        /// to send one byte
        /// </summary>
        /// <param name="Data">data to send</param>
        public bool SendByte(byte Data)
        {
            byte[] localData = { Data };

            bool ret = SendFIFO.Write(localData, 1);
            if (ret)
            {
                SendSemaphore.Set();
            }

            return ret;
        }

        /// <summary>
        /// to send N bytes
        /// </summary>
        /// <param name="Data">array of data to send</param>
        /// <param name="NbOfData">length of array</param>
        public bool SendData(byte[] Data, int NbOfData)
        {
            var stat = SendFIFO.Write(Data, NbOfData);
            if (stat)
            {
                SendSemaphore.Set();
            }

            return stat;
        }

        /// <summary>
        /// to send a string
        /// </summary>
        /// <param name="StringToSend"></param>
        public bool SendString(string StringToSend)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(StringToSend);
            var stat = SendFIFO.Write(bytes, bytes.Length);
            if (stat)
            {
                SendSemaphore.Set();
            }
            return stat;
        }

        public bool TxIsIdle()
        {
            var stat = false;
            lock (SendLock)
            {
                // Idle means only that the FIFO is empty. A block already read for the current
                // write is consumed only after the write returns.
                stat = (SendFIFO.Count() == 0) ? true : false;
            }
            return stat;
        }

        /// <summary>
        /// Send Request.
        /// A request is a control transfert.
        /// </summary>
        /// <param name="request">request</param>
        public void SendRequest(ushort request)
        {
            if ((USB_VCP_Device != null) && (USB_VCP_Device.IsOpen == true))
            {
                // The 16-bit request travels as wValue. The cast to short keeps the bit pattern,
                // so 0x8000 becomes -32768 but the same bits go on the wire.
                ControlSetupPacket = new UsbSetupPacket((byte)(UsbCtrlFlags.RequestType_Class | UsbCtrlFlags.Recipient_Interface | UsbCtrlFlags.Direction_Out)
                                        , CDC_REQUEST_USER_SPECIFIC, (short)request, ReqInterfaceNb, 0);

                int iTransmitted;

                USB_VCP_Device.ControlTransfer(ref ControlSetupPacket, null, 0, out iTransmitted);
            }
        }

		/// <summary>
        /// read one byte request from request buffer.
        /// </summary>
        /// <param name="data">data read</param>
        /// <returns><c>true</c> at OK</returns>
        public bool GetByteRequest(ref byte data)
        {
            byte[] localData = new byte[1];

            // This follows GetByte: on failure data is set to 0 and only the return value tells
            // the difference.
            bool stat = RequestFIFO.Read(ref localData, 1, true);

            data = localData[0];

            return stat;
        }
		
        /// <summary>
        /// read request from Receive Request buffer.
        /// </summary>
        /// <param name="Data">data read</param>
        /// <param name="NbOfData">number of bytes</param>
        /// <returns>number of bytes</returns>
        public int GetDataRequest(ref byte[] Data, int NbOfData)
        {
            int len = RequestFIFO.Count();
            if (len == 0)
            {
                return 0;
            }

            // The same clamp as GetData applies, so Data must hold at least NbOfData bytes.
            if (NbOfData < len)
            {
                len = NbOfData;
            }

            if (!RequestFIFO.Read(ref Data, len, true))
            {
                return 0;
            }
            return len;
        }
		    

        #region ForConnectClicK
        /// <summary>
        /// The explicit offsets fix the 7-byte wire layout that ConfigureLine sends. Reordering or
        /// resizing fields changes the request payload.
        /// </summary>
        [StructLayout(LayoutKind.Explicit)]
        private struct T_USB_CDC_LINE_CODING
        {
            [FieldOffset(0)]
            public UInt32 Rate;	            //Rate in bps
            [FieldOffset(4)]
            public Byte CharFormat;        // enum T_USB_CDC_STOP_BIT Stop bit type 
            [FieldOffset(5)]
            public Byte ParityType;        // enum T_USB_CDC_PARITY Parity type 
            [FieldOffset(6)]        
            public Byte DataBits;
        }

        #endregion

		#region BACKGROUND THREAD RECEIVE
        /// <summary>
        /// Background thread for receive datas.
        /// </summary>
        private void BackgroundReceiveDataThread()
        {
            // Each read fills at most the whole buffer.
            byte[] localBuffer = new byte[MaxBytesToReceivePerThreadLoop];

            try
            {
                while (StopReceiveDataThread == false)
                {
                    int iLen;

 					// take lock only for receive management
 					lock (ReceiveLock)
					{
							                   
						// wait datas...
						if (ReadDataEP != null)
						{					
							// With timeout -1 the Read blocks until data arrives or fails. Close
							// relies on Abort to end this thread rather than on the stop flag.
							ErrorCode ec = ReadDataEP.Read(localBuffer, 0, MaxBytesToReceivePerThreadLoop, MaxTimeAllowForThreadToReceive, out iLen);

							switch (ec)
							{
								// Success
								case ErrorCode.None:      
									// event on receive ?                     
									if (!OnReceiveEvent(localBuffer, iLen))
									{
										// buffer is big enought ?
										if (!ReceiveFIFO.Write(localBuffer, iLen))
										 {
											// not enough place
											Console.WriteLine("Receive FIFO Full : Receive Data Lost");
										 }                                
									}
									break;
								//Error Disconnected !                                                     
								case ErrorCode.IoCancelled:
								// Cancellation and Win32 errors are treated as loss of the device:
								// they are reported and this thread stops. Other codes stop the
								// thread silently apart from the console line.
								case ErrorCode.Win32Error:                               
									NotifyDeviceError();
									StopReceiveDataThread = true;
									break;
								default:                                
									Console.WriteLine("Receive FIFO Error : Receive Data Stopped");
									StopReceiveDataThread = true;
									break;                            
							}
						}
					} // end of Lock

                    // The lock is released before yielding, so other code can take ReceiveLock
                    // between reads.
                    Thread.Yield();
                }


            }
            catch (ThreadAbortException)
            {

            }
            catch (System.Exception e)
            {
                Console.WriteLine(e.ToString());
                
            }
        }

        /// <summary>
        /// Background thread for receive request.
        /// </summary>
        private void BackgroundReceiveRequestThread()
        {
            byte[] localBuffer = new byte[MaxBytesToReceivePerThreadLoop];

            try
            {
                while (StopReceiveRequestThread == false)
                {
                    int iLen;

 					// take lock only for receive management
 					lock (RequestLock)
					{
							                   
						// wait datas...
						if (ReadRequestEP != null)
						{					
							// The request thread blocks the same way as the data thread and ends
							// only by abort or an error code.
							ErrorCode ec = ReadRequestEP.Read(localBuffer, 0, MaxBytesToReceivePerThreadLoop, MaxTimeAllowForThreadToReceive, out iLen);

							switch (ec)
							{
								// Success
								case ErrorCode.None:                             
									{
										// buffer is big enought ?
										if (!RequestFIFO.Write(localBuffer, iLen))
										{
											// not enough place
											Console.WriteLine("Request FIFO Full : Receive Request Lost");
										 }                                
									}
									break;
								//Error Disconnected !                                                     
								case ErrorCode.IoCancelled:
								case ErrorCode.Win32Error:                               
									NotifyDeviceError();
									StopReceiveRequestThread = true;
									break;
								default:                                
									Console.WriteLine("Request FIFO Error : Receive Request Stopped");
									StopReceiveRequestThread = true;
									break;                            
							}
						}
					} // end of Lock

                    Thread.Yield();
                }


            }
            catch (ThreadAbortException)
            {

            }
            catch (System.Exception e)
            {
                Console.WriteLine(e.ToString());
                
            }
        }

        #endregion

        #region BACKGROUND THREAD SEND
        /// <summary>
        /// Background thread for send datas.
        /// </summary>
        private void BackgroundSendThread()
        {
            try
            {
                while (this.StopSendThread == false)
                {
                    // take lock
                    lock (SendLock)
                    {
                        int iLen;

                        int NbOfData = SendFIFO.Count();
                        if (NbOfData > 0)
                        {
                            // At most 512 bytes go per write. For example, 1300 queued bytes leave
                            // as 512, 512 and 276 over three passes.
                            if (NbOfData > MaxBytesToSendPerThreadLoop)
                            {
                                NbOfData = MaxBytesToSendPerThreadLoop;
                            }

                            byte[] localData = new byte[NbOfData];

                            // Read with false peeks without removing bytes. They are consumed only
                            // after the write succeeds, so a failed write leaves them queued.
                            SendFIFO.Read(ref localData, NbOfData, false);

                            ErrorCode ec = WriteDataEP.Write(localData, MaxTimeAllowForThreadToSend, out iLen);

                            switch (ec)
                            {
                                // Success
                                case ErrorCode.None:
                                    // consume data now they have been send
                                    SendFIFO.Consume(iLen);
                                    break;
                                // A write the device did not take in time stays queued and is
                                // tried again on the next pass.
                                case ErrorCode.IoTimedOut:
                                    break;
                                //Error Disconnected !                                                     
                                case ErrorCode.IoCancelled:
                                case ErrorCode.Win32Error:
                                    NotifyDeviceError();
                                    // Once stopped on error, nothing more is sent until Close and
                                    // a new Open.
                                    StopSendThread = true;
                                    break;
                                default:
                                    Console.WriteLine("Send Thread Error : Send Data Stopped");
                                    StopSendThread = true;
                                    break;
                            }
                        }
                    }
                    // The wait happens outside SendLock, so writers, TxIsIdle and Close can take
                    // the lock while this thread sleeps.
                    if (SendFIFO.Count() == 0)
                    {
                        SendSemaphore.WaitOne();                       
                    }
                }
            }
            catch (System.Exception e)
            {
                Console.WriteLine(e.ToString());
            }
        }
        #endregion
    }
}
