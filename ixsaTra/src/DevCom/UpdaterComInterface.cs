using System.Collections.Concurrent;
using System.Threading;
using awNodeMsg;
using ComDriver;
using drameNia.Time;
using ixsaTra.Global;

namespace ixsaTra.DevCom
{
    /// <summary>
    /// The updater's link to the device: Intel HEX records (binary form), framed as node messages
    /// to MsgDest, over a UniversalPort. Records that come back are queued for ReceiveHexCmd.
    /// </summary>
    class UpdaterComInterface
    {
        /// <summary>
        /// Longest wait in Open for a port still connecting, in ms.
        /// </summary>
        private const int OPEN_TIMEOUT = 2000;

        private UniversalPort fPort;
        private awNodeMsgInterface fNodeMsg;
        private BlockingCollection<awIntelHexMsg> fReceiveQueue;
        private int fMsgDest;

        public IUniversalPortSettings Settings
        {
            get { return fPort.Settings; }
            set { fPort.Settings = value; }
        }
        public int MsgDest
        {
            get { return fMsgDest; }
        }
        public int MyNodeAddr
        {
            get { return fNodeMsg.MyNodeAddr; }
            set { fNodeMsg.MyNodeAddr = value; }
        }
        public int NbMsgAck
        {
            get { return fNodeMsg.NbMsgAck; }
            set { fNodeMsg.NbMsgAck = value; }
        }
        public int MsgTimeout
        {
            get { return fNodeMsg.MsgTimeout; }
            set { fNodeMsg.MsgTimeout = value; }
        }
        public int NbRetry
        {
            get { return fNodeMsg.NbRetry; }
            set { fNodeMsg.NbRetry = value; }
        }
        public int ThreadWaitTimeout
        {
            get { return fNodeMsg.ThreadWaitTimeout; }
            set { fNodeMsg.ThreadWaitTimeout = value; }
        }

        public UpdaterComInterface()
        {
            fReceiveQueue = new BlockingCollection<awIntelHexMsg>();
            fMsgDest = awNodeLayer.BROADCAST_ADDRESS;
            fPort = new UniversalPort();
            fNodeMsg = new awNodeMsgInterface();
            fPort.OnReceive += (data, dataSize, args) => fNodeMsg.DataReceiveDevice(data, dataSize);
            fNodeMsg.SendDataToComHandler += (data, dataSize) => fPort.Send(data, dataSize, null);
            fNodeMsg.OnReceiveMsg += MessageReceived;
        }

        /// <summary>
        /// Opens the port with Settings and waits while it is still connecting.
        /// </summary>
        public void Open()
        {
            UniversalTimer timer = new UniversalTimer();
            fPort.Open();
            while (fPort.Status.State == PortState.InTransition && timer.Milliseconds < OPEN_TIMEOUT)
            {
                Thread.Sleep(ThreadWaitTimeout);
            }
            fNodeMsg.StartProcess();
        }

        public void Close()
        {
            fNodeMsg.StopProcess();
            fPort.Close();
        }

        public void SendHexCmd(awIntelHexCmd cmd)
        {
            byte[] bytes = new byte[0];
            int count = 0;
            awIntelHex.IntelHexCmdEncode(cmd, ref bytes, ref count);
            fNodeMsg.SendMessage(fMsgDest, bytes, count);
        }

        /// <summary>
        /// Takes a received record, waiting at most ThreadWaitTimeout ms for one.
        /// </summary>
        public bool ReceiveHexCmd(ref awIntelHexMsg msg)
        {
            return fReceiveQueue.TryTake(out msg, ThreadWaitTimeout);
        }

        public bool ReceiveHexCmdNoWait(ref awIntelHexMsg msg)
        {
            return fReceiveQueue.TryTake(out msg);
        }

        public void SelectMsgDestBroadcast()
        {
            fMsgDest = awNodeLayer.BROADCAST_ADDRESS;
        }

        /// <summary>
        /// nbDevice nodes are addressed; the replies they owe are counted by the caller.
        /// </summary>
        public void SelectMsgDestBroadcast(int nbDevice)
        {
            SelectMsgDestBroadcast();
        }

        public void SelectMsgDestMulticast(int nbDevice)
        {
            fMsgDest = awNodeLayer.MULTICAST_ADDRESS;
        }

        public void SelectMsgDestUnicast(int addr)
        {
            fMsgDest = addr;
        }

        /// <summary>
        /// A payload that is no valid record is dropped.
        /// </summary>
        private void MessageReceived(int srcNode, byte[] msgData, int msgDataCount)
        {
            awIntelHexCmd cmd = new awIntelHexCmd();
            if (awIntelHex.IntelHexCmdDecode(msgData, msgDataCount, ref cmd))
            {
                fReceiveQueue.Add(new awIntelHexMsg(srcNode, MyNodeAddr, cmd));
            }
        }
    }
}
