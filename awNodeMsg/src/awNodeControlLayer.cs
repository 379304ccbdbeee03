using System.Collections.Generic;
using System.Threading;
using drameNia.Time;

namespace awNodeMsg
{
    /// <summary>
    /// Acknowledgement and retry between the node framing layer and the interface. An ack is a
    /// frame whose payload is the single byte ACK_CHAR. A data frame addressed to this node is
    /// acked back to its sender before it is raised; broadcast and multicast frames are raised but
    /// not acked, and frames for other nodes or with no payload (a failed CRC) are dropped.
    /// </summary>
    public class awNodeControlLayer
    {
        public const byte ACK_CHAR = 0x06;
        /// <summary>
        /// Pause in ms between passes of the process thread, so acks and timeouts are noticed at
        /// best this often.
        /// </summary>
        private const int DEFAULT_THREAD_WAIT_TIMEOUT = 10;

        public delegate void NodeSendBufDelegate(int dstNode, byte[] msgData, int msgDataCount);
        public delegate void NodeMsgControlReceiveHandler(int srcNode, byte[] msgData, int msgDataCount);
        /// <summary>
        /// Outcome of a send that waited for acks: msgId is the value SendMessage returned.
        /// </summary>
        public delegate void NodeMsgControlSendStatusHandler(int msgId, bool success);

        public event NodeSendBufDelegate NodeSendBuf;
        public event NodeMsgControlReceiveHandler OnReceive;

        private int fMyNodeAddr;
        private int fThreadWaitTimeout;
        /// <summary>
        /// Ids come from Interlocked.Increment, so concurrent sends get distinct ids; the first one
        /// is 1.
        /// </summary>
        private int fLastMsgId;
        private List<PendingMsg> fPendingList;
        private Thread fProcessThread;
        private volatile bool fProcessRunning;

        public int MyNodeAddr
        {
            get { return fMyNodeAddr; }
            set { fMyNodeAddr = value; }
        }
        public int ThreadWaitTimeout
        {
            get { return fThreadWaitTimeout; }
            set { fThreadWaitTimeout = value; }
        }

        public awNodeControlLayer()
        {
            fMyNodeAddr = 0;
            fThreadWaitTimeout = DEFAULT_THREAD_WAIT_TIMEOUT;
            fLastMsgId = 0;
            fPendingList = new List<PendingMsg>();
        }

        #region interface
        /// <summary>
        /// Sends once; with nbAck above 0 (and a single destination), the message is resent every
        /// timeout ms, at most nbRetry times, until nbAck acks came back from the destination, and
        /// statusHandler tells the outcome. Returns the message id.
        /// </summary>
        public int SendMessage(int dstNode, byte[] msgData, int msgDataCount, int nbAck, int timeout, int nbRetry, NodeMsgControlSendStatusHandler statusHandler)
        {
            PendingMsg msg = new PendingMsg(Interlocked.Increment(ref fLastMsgId), dstNode, msgData, msgDataCount, nbAck, timeout, nbRetry, statusHandler);

            // Broadcast and multicast sends are never tracked, since NodeReceive does not ack
            // those.
            if (nbAck > 0 && dstNode != awNodeLayer.BROADCAST_ADDRESS && dstNode != awNodeLayer.MULTICAST_ADDRESS)
            {
                lock (fPendingList)
                {
                    fPendingList.Add(msg);
                    // The timer restarts under the lock and before the first send, so the timeout
                    // is measured from here.
                    msg.Timer.ResetTime();
                }
            }
            else if (statusHandler != null)
            {
                // Reports success before the data is even sent, because no ack is awaited.
                statusHandler(msg.Id, true);
            }
            // Sent outside the lock; an ack arriving before this returns is still counted, because
            // the message is already listed.
            SendBuf(dstNode, msg.Data, msg.DataCount);
            return msg.Id;
        }

        public void NodeReceive(int srcNode, int dstNode, byte[] msgData, int msgDataCount)
        {
            if (msgDataCount <= 0)
            {
                return;
            }
            if (dstNode == fMyNodeAddr)
            {
                // Checked before acking, so an ack is never itself acked.
                if (msgDataCount == 1 && msgData[0] == ACK_CHAR)
                {
                    AckReceived(srcNode);
                    return;
                }
                // Acked even with no OnReceive handler attached; a resent message is acked and
                // raised again each time it arrives.
                SendBuf(srcNode, new byte[] { ACK_CHAR }, 1);
            }
            else if (dstNode != awNodeLayer.BROADCAST_ADDRESS && dstNode != awNodeLayer.MULTICAST_ADDRESS)
            {
                return;
            }
            if (OnReceive != null)
            {
                OnReceive(srcNode, msgData, msgDataCount);
            }
        }

        public void StartProcess()
        {
            // A second call while a thread exists starts nothing.
            if (fProcessThread == null)
            {
                fProcessRunning = true;
                fProcessThread = new Thread(ProcessThread);
                fProcessThread.IsBackground = true;
                fProcessThread.Start();
            }
        }

        public void StopProcess()
        {
            if (fProcessThread != null)
            {
                fProcessRunning = false;
                // Join waits for the running pass to finish, including its sleep and any status
                // callbacks.
                fProcessThread.Join();
                fProcessThread = null;
            }
        }
        #endregion

        private void SendBuf(int dstNode, byte[] data, int count)
        {
            if (NodeSendBuf != null)
            {
                NodeSendBuf(dstNode, data, count);
            }
        }

        /// <summary>
        /// An ack counts for the oldest message still waiting on that node.
        /// </summary>
        private void AckReceived(int srcNode)
        {
            lock (fPendingList)
            {
                // Find returns the first match in list order, which is send order.
                PendingMsg msg = fPendingList.Find(m => m.DstNode == srcNode && m.AckCount < m.NbAck);
                if (msg != null)
                {
                    msg.AckCount++;
                }
            }
        }

        private void ProcessThread()
        {
            while (fProcessRunning)
            {
                List<PendingMsg> ended = new List<PendingMsg>();
                List<PendingMsg> resend = new List<PendingMsg>();
                lock (fPendingList)
                {
                    foreach (PendingMsg msg in fPendingList)
                    {
                        // Acks are checked before the timeout, so a message acked late in its last
                        // window still succeeds.
                        if (msg.AckCount >= msg.NbAck)
                        {
                            msg.Success = true;
                            ended.Add(msg);
                        }
                        else if (msg.Timer.Milliseconds >= msg.Timeout)
                        {
                            if (msg.RetryCount < msg.NbRetry)
                            {
                                msg.RetryCount++;
                                msg.Timer.ResetTime();
                                resend.Add(msg);
                            }
                            else
                            {
                                // Success stays false here. With timeout 100 and NbRetry 2, sends
                                // go out near 0, 100 and 200 ms and failure is reported near 300
                                // ms.
                                ended.Add(msg);
                            }
                        }
                    }
                    // Resends and status callbacks run after the lock is released, so a handler
                    // can call SendMessage without the list changing mid-iteration.
                    fPendingList.RemoveAll(ended.Contains);
                }
                foreach (PendingMsg msg in resend)
                {
                    SendBuf(msg.DstNode, msg.Data, msg.DataCount);
                }
                foreach (PendingMsg msg in ended)
                {
                    if (msg.StatusHandler != null)
                    {
                        msg.StatusHandler(msg.Id, msg.Success);
                    }
                }
                Thread.Sleep(fThreadWaitTimeout);
            }
        }

        #region private class
        private class PendingMsg
        {
            public int Id;
            public int DstNode;
            public byte[] Data;
            public int DataCount;
            public int NbAck;
            public int Timeout;
            public int NbRetry;
            public NodeMsgControlSendStatusHandler StatusHandler;
            public int AckCount;
            public int RetryCount;
            public bool Success;
            public UniversalTimer Timer = new UniversalTimer();

            public PendingMsg(int id, int dstNode, byte[] data, int dataCount, int nbAck, int timeout, int nbRetry, NodeMsgControlSendStatusHandler statusHandler)
            {
                Id = id;
                DstNode = dstNode;
                Data = new byte[dataCount];
                // The payload is copied, so the caller may reuse its buffer as soon as SendMessage
                // returns.
                System.Buffer.BlockCopy(data, 0, Data, 0, dataCount);
                DataCount = dataCount;
                NbAck = nbAck;
                Timeout = timeout;
                NbRetry = nbRetry;
                StatusHandler = statusHandler;
            }
        }
        #endregion
    }
}
