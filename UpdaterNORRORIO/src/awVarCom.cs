/*
 * Asks a device over a port to reboot into its updater and waits for the device to answer.
 * UpdateReboot opens the port, sends a request line, then waits on a ManualResetEvent, and repeats
 * this until the reply arrives or the retries run out. Meanwhile the port's OnReceive handler
 * appends incoming bytes to a shared buffer, cuts it into newline-terminated lines with
 * ExtractAWCmd, and sets the event when a line equals the expected reply. UpdateReboot resets the
 * buffer count, the expected reply and the event before it opens the port.
 */
using ComDriver;
using System;
using System.Text;
using System.Threading;

namespace UpdaterNORRORIO
{
    class awVarCom
    {
        public delegate void ProgressHandler(object sender, int progress);

        private const String UPDATER_CMD = "CTupd";
        private const String UPDATER_CMD_ARG = "4275830784";
        private const int BUFFER_INPUT_SIZE = 4096;
        private UniversalPort fDeviceCom;
        /// <summary>
        /// Holds received bytes that do not yet form a complete line; fBufferCount is the number of
        /// valid bytes at its start.
        /// </summary>
        private byte[] fBufferInput;
        private int fBufferCount;
        private String fCmdToFind;
        /// <summary>
        /// Set by the receive handler and waited on by UpdateReboot.
        /// </summary>
        private ManualResetEvent fCmdFound;

        public event ProgressHandler OnProgressEvent;

        public UniversalPortSettings DeviceComSettings
        {
            get
            {
                return (UniversalPortSettings)fDeviceCom.Settings;
            }

            set
            {
                fDeviceCom.Settings = (IUniversalPortSettings)value.Clone();
            }
        }

        public awVarCom()
        {
            fBufferInput = new byte[BUFFER_INPUT_SIZE];
            fBufferCount = 0;
            fCmdFound = new ManualResetEvent(false);

            fDeviceCom = new UniversalPort();
            fDeviceCom.OnReceive += DeviceComOnReceiveHandler;     
        }


        public awVarCom(UniversalPortSettings deviceComSettings) : this ()
        {
            fDeviceCom.Settings = deviceComSettings;
        }

        public void UpdateReboot(int timeout, int nbRetry)
        {
            int _retries = 0;
            fBufferCount = 0;
            // The expected reply is the command followed by the argument, the reverse of the order
            // sent below.
            fCmdToFind = String.Format("{0}{1}", UPDATER_CMD, UPDATER_CMD_ARG);
            fCmdFound.Reset();

            fDeviceCom.Open();
            // The port is closed whatever happens while it is open.
            try
            {
                do
                {
                    if (OnProgressEvent != null)
                    {
                        // With nbRetry 4, this reports 0, 25, 50 and 75 before each send, and then
                        // 100 after the loop.
                        OnProgressEvent(this, 100 * _retries / nbRetry);
                    }

                    DeviceComSend(String.Format("{0}{1}", UPDATER_CMD_ARG, UPDATER_CMD));

                    ++_retries;
                } while (!fCmdFound.WaitOne(timeout) && _retries < nbRetry);

                if (OnProgressEvent != null)
                {
                    OnProgressEvent(this, 100);
                }
                Thread.Sleep(100);
            }
            finally
            {
                fDeviceCom.Close();
            }
        }

        private void DeviceComSend(String cmd)
        {
           byte[] data;
           UTF8Encoding encoding = new UTF8Encoding();

           // Encode cmd in UTF8 with \n
           data = encoding.GetBytes(cmd);
           // For these ASCII commands the UTF-8 byte count equals cmd.Length, so the array grows
           // by exactly one byte, which holds the newline.
           Array.Resize(ref data, (cmd.Length + 1));
           data[cmd.Length] = 0x0a;

           fDeviceCom.Send(data, data.Length, null);
        }

        private void DeviceComOnReceiveHandler(byte[] data, int dataSize, object args)
        {
            int dataExtracted;
            
            //Resize Buffer input if too small
            if ((dataSize + fBufferCount) > fBufferInput.Length)
            {
                // The buffer grows to the exact size needed and is never shrunk.
                Array.Resize(ref fBufferInput, dataSize + fBufferCount);
            }

            //Concat new data to buffer
            Buffer.BlockCopy(data, 0, fBufferInput, fBufferCount, dataSize);
            fBufferCount += dataSize;

            if (fBufferCount > 0)
            {
                // Consumes every complete line; a trailing partial line stays at the buffer start
                // and waits for the next receive.
                do 
                {
                    String awCmd = String.Empty;

                    //Extract aw cmd
                    dataExtracted = ExtractAWCmd(fBufferInput, fBufferCount, ref awCmd);

                    if (dataExtracted > 0)
                    {
                        //Remove dataExtracted from buffer
                        Buffer.BlockCopy(fBufferInput, dataExtracted, fBufferInput, 0, fBufferCount - dataExtracted);
                        fBufferCount -= dataExtracted;

                        //Check cmd
                        if (String.Compare(awCmd, fCmdToFind) == 0)
                        {
                            fCmdFound.Set();
                        }
                    }
                }
                while(dataExtracted > 0);
            }
        }

        /// <summary>
        /// Scans up to the first LF and drops CR bytes. It returns the bytes consumed, LF included,
        /// or 0 when no LF is present, leaving awCmd unchanged; for example "ab\r\ncd" gives "ab"
        /// and returns 4.
        /// </summary>
        private int ExtractAWCmd(byte[] data, int count, ref String awCmd)
        {
            int i = 0;
            int inc = 0;
            bool isFound = false;
            byte[] cmdByte = new byte[count];

            for (; i < count && !isFound; ++i)
            {
                if (data[i] == 0x0A)
                {
                    isFound = true;
                }
                else if (data[i] != 0x0D)
                {
                    cmdByte[inc++] = data[i];
                }               
            }
            count = i;

            if (isFound)
            {
                awCmd = Encoding.UTF8.GetString(cmdByte, 0, inc);
                return count;
            }

            return 0;
        }
    }
}
