/*
 * Defines the exceptions used by the programming process and an abstract base class for that
 * process. The base class sends commands and collects node replies through an UpdaterComInterface.
 * A subclass implements Process and reports through OnMessage and OnProgress, while this base
 * holds the current Instruction, the busy and success flags, and the replies gathered so far. To
 * wait for answers, a subclass calls InitReceiveCmd to set how many replies it expects, clear the
 * list and restart the timer. It then polls ReceiveCmd or ReceiveCmdNoWait until either returns
 * true, and reads the results with CountCmdType or GetCmdType. The Select methods choose how the
 * next commands are addressed.
 */
using System;
using System.Collections.Generic;

using ixsaTra.DevCom;
using ixsaTra.Global;
using drameNia.Time;


namespace ixsaTra.Process
{
    /// <summary>
    /// Most exceptions here carry no message; this one keeps the instruction text it could not
    /// handle in InstructionStr instead.
    /// </summary>
    class GestProgInvalidInstructionErrorException : Exception
    {
        public string InstructionStr;
        public GestProgInvalidInstructionErrorException(string instruction)
        {
            InstructionStr = instruction;
        }
    }
    class GestProgNoNodeErrorException : Exception
    {
        public GestProgNoNodeErrorException()
        {

        }
    }
    class GestProgNodeErrorException : Exception
    {
        public string NodeID;
        public GestProgNodeErrorException(string nodeId)
        {
            NodeID = nodeId;
        }
    }
    class GestProgNotSupportedDeviceException : Exception
    {
        public GestProgNotSupportedDeviceException()
        {
        }
    }
    class GestProgSetDeviceNotAllowedException : Exception
    {
        public GestProgSetDeviceNotAllowedException()
        {
        }
    }
    class GestProgInvalidIDException : Exception
    {
        public GestProgInvalidIDException()
        {
        }
    }
    class GestProgBlackListedIDException : Exception
    {
        public GestProgBlackListedIDException()
        {
        }
    }
    class GestProgInvalidBootMiniCRCException : Exception
    {
        public GestProgInvalidBootMiniCRCException()
        {
        }
    }
    class GestProgInvalidComInterfaceException : Exception
    {
        public GestProgInvalidComInterfaceException()
        {
        }
    }
    class GestProgBootLoaderFlashWriteErrorException : Exception
    {
        public GestProgBootLoaderFlashWriteErrorException()
        {
        }
    }
    class GestProgBootLoaderGoException : Exception
    {
        public int Address;
        public GestProgBootLoaderGoException(int address)
        {
            Address = address;
        }
    }
    class GestProgBootLoaderTimeoutException : Exception
    {
        public GestProgBootLoaderTimeoutException()
        {
        }
    }
    class GestProgBootCmdTimeoutException : Exception
    {
        public GestProgBootCmdTimeoutException()
        {
        }
    }
    class GestProgNoDevCallBackException : Exception
    {
        public GestProgNoDevCallBackException()
        {
        }
    }
    /// <summary>
    /// A fault in a firmware file, with its name.
    /// </summary>
    abstract class GestProgFileException : Exception
    {
        public string Filename;
        protected GestProgFileException(string filename)
        {
            Filename = filename;
        }
    }
    class GestProgFileLoadException : GestProgFileException
    {
        public GestProgFileLoadException(string filename) : base(filename)
        {
        }
    }
    class GestProgMappingException : GestProgFileException
    {
        public GestProgMappingException(string filename) : base(filename)
        {
        }
    }
    class GestProgFileEmptyException : GestProgFileException
    {
        public GestProgFileEmptyException(string filename) : base(filename)
        {
        }
    }
    class GestProgChecksumErrorException : GestProgFileException
    {
        public GestProgChecksumErrorException(string filename) : base(filename)
        {
        }
    }
    class GestProgTransmitionException : Exception
    {
        public GestProgTransmitionException()
        {
        }
    }
    class GestProgErasingException : Exception
    {
        public GestProgErasingException()
        {
        }
    }
    class GestProgInvalidResponseException : Exception
    {
        public GestProgInvalidResponseException()
        {
        }
    }
    class GestProgProgramException : Exception
    {
        public GestProgProgramException()
        {
        }
    }
    class GestProgUnknownResponseException : Exception
    {
        public GestProgUnknownResponseException()
        {
        }
    }
    class GestProgRevisionErrorException : Exception
    {
        public GestProgRevisionErrorException()
        {
        }
    }
    class GestProgUpdateFailureErrorException : Exception
    {
        public GestProgUpdateFailureErrorException()
        {
        }
    }
    /// <summary>
    /// Shared state and receive helpers for every concrete process; subclasses supply Process and
    /// the two events.
    /// </summary>
    abstract class GestProg
    {
        public delegate void MessageEvent(GestProgInfoMessage msgInfo);
        public abstract event MessageEvent OnMessage;

        public delegate void ProgressEvent(GestProgInfoProgress progressInfo);
        public abstract event ProgressEvent OnProgress;

        public abstract void Process();


        private bool fBusy;
        private bool fSuccess;
        private Instruction fInstruction;
        /// <summary>
        /// Replies gathered since the last InitReceiveCmd or Reset; both receive methods append to
        /// it, and CountCmdType and GetCmdType only read it.
        /// </summary>
        private List<awIntelHexMsg> fRcvCommandList;
        private string fCurrentPath;

        /// <summary>
        /// Reply count at which the receive methods report completion; Reset sets it to zero, so a
        /// receive loop started without InitReceiveCmd ends on its first call.
        /// </summary>
        private int fCmdNbNode;
        /// <summary>
        /// Measures time since the last stored reply or since InitReceiveCmd; ReceiveCmd compares
        /// it with fParameters.BootCmdTimeout.
        /// </summary>
        private UniversalTimer fCmdTimer;

        protected UpdaterComInterface fComBuffer;
        protected Device fDevice;
        protected GestProgParameters fParameters;

        public string CurrentPath
        {
            get { return fCurrentPath; }
            set { fCurrentPath = value; }
        }
        protected List<awIntelHexMsg> RcvCommandList
        {
            get { return fRcvCommandList; }
        }
        public Instruction Instruction
        {
            get { return fInstruction; }
            // Reset runs first, so setting an instruction also clears the flags, the reply list
            // and the expected count; in the other order Reset would replace the new instruction
            // with an empty one.
            set { Reset(); fInstruction = value; }
        }
        public bool Busy{
            get { return fBusy; }
            protected set { fBusy = value; }
        }
        public bool Success
        {
            get { return fSuccess; }
            protected set { fSuccess = value; }
        }


		public GestProg(UpdaterComInterface comBuffer, Device device, GestProgParameters parameters)
        {
            fComBuffer = comBuffer;

            fDevice = device;
            
            fParameters = parameters;
            
            fRcvCommandList = new List<awIntelHexMsg>();

            fCmdTimer = new UniversalTimer();

            // Reset must follow creation of the reply list because it clears it; being virtual, an
            // override runs here before a subclass constructor body, so it cannot rely on fields
            // that body sets.
            Reset();
        }

        public virtual void Reset()
        {
            fSuccess = false;
            fBusy = false;
            // After Reset the instruction is an INST_EMPTY one rather than null.
            fInstruction = new Instruction();

            fCmdNbNode = 0;
            fRcvCommandList.Clear();
        }

        protected void SendCommand(awIntelHexCmd cmd)
        {
            fComBuffer.SendHexCmd(cmd);
        }

        protected void InitReceiveCmd()
        {
            // Expects one reply per node currently selected on the device.
            fCmdNbNode = fDevice.Nodes.GetNbSelectedNode();
            fRcvCommandList.Clear();
            fCmdTimer.ResetTime();
        }
        /// <summary>
        /// For callers that know the expected reply count without the node selection.
        /// </summary>
        protected void InitReceiveCmd(int nbNode)
        {
            fCmdNbNode = nbNode;
            fRcvCommandList.Clear();
            fCmdTimer.ResetTime();
        }

        protected bool ReceiveCmd()
        {
            awIntelHexMsg msg = new awIntelHexMsg();
            // Each stored reply restarts the timer, so the timeout measures silence since the last
            // reply, not the whole wait: with a limit of 5000 and three nodes answering 2000 ms
            // apart, no timeout occurs.
            if (fComBuffer.ReceiveHexCmd(ref msg))
            {
                fRcvCommandList.Add(msg);
                fCmdTimer.ResetTime();
            }
            // Checked before the count, so a call past the limit throws even when the list is
            // already full; ping instructions never throw here and keep returning false until
            // enough replies arrive.
            if ((fCmdTimer.Milliseconds > fParameters.BootCmdTimeout) && (fInstruction.InstCode != tInstruction.INST_PING_BOARD))
            {
                throw new GestProgBootCmdTimeoutException();
            }
            // With fCmdNbNode at 3, the call that stores the third reply returns true; later
            // replies are still stored and the result stays true.
            if (fRcvCommandList.Count >= fCmdNbNode)
            {
                return true;
            }
            return false;
        }
        protected bool ReceiveCmdNoWait()
        {
            awIntelHexMsg msg = new awIntelHexMsg();
            if (fComBuffer.ReceiveHexCmdNoWait(ref msg))
            {
                fRcvCommandList.Add(msg);
            }
            // The timer restarts on every call, received or not, so a following ReceiveCmd
            // measures its timeout from this point.
            fCmdTimer.ResetTime();
            if (fRcvCommandList.Count >= fCmdNbNode)
            {
                return true;
            }
            return false;
        }

        protected int CountCmdType(byte cmdType)
        {
            int count = 0;
            foreach (awIntelHexMsg msg in fRcvCommandList)
            {
                if (msg.IntelHexCmd.CmdType == cmdType)
                {
                    count+=1;
                }
            }
            return count;
        }

        /// <summary>
        /// Returns the earliest stored reply of that type, or null when none matches.
        /// </summary>
        protected awIntelHexMsg GetCmdType(byte cmdType)
        {
            foreach (awIntelHexMsg msg in fRcvCommandList)
            {
                if (msg.IntelHexCmd.CmdType == cmdType)
                {
                    return msg;
                }
            }
            return null;
        }

        protected void SelectMsgDestBroadcast()
        {
            fComBuffer.SelectMsgDestBroadcast();
        }
        protected void SelectMsgDestBroadcast(int nbDevice)
        {
            fComBuffer.SelectMsgDestBroadcast(nbDevice);
        }
        /// <summary>
        /// Public, unlike the other addressing helpers, so code outside subclasses can switch to
        /// multicast.
        /// </summary>
        public void SelectMsgDestMulticast(int nbDevice)
        {
            fComBuffer.SelectMsgDestMulticast(nbDevice);
        }
        protected void SelectMsgDestAddr(int addr)
        {
            fComBuffer.SelectMsgDestUnicast(addr);
        }

        protected int GetMsgDestAddr()
        {
            return fComBuffer.MsgDest;
        }
    }

}
