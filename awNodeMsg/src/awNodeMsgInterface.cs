/*
 * Public entry point that chains an awNodeLayer and an awNodeControlLayer and links them to the
 * caller's device I/O. Outgoing, SendMessage goes through the control layer to the node layer's
 * SendMessage, and the encoded bytes leave through SendDataToComHandler. Incoming, bytes fed to
 * DataReceiveDevice are decoded by the node layer, passed to the control layer's NodeReceive and
 * delivered to MessageReceived. That method either raises OnReceiveMsg or queues the message for
 * GetMessage; the queue is shared between the two and locked on each access in those methods.
 */
using System;
using System.Collections.Generic;

namespace awNodeMsg
{
    public class awNodeMsgInterface
    {
        private const int DEFAULT_TIMEOUT_SEND = 200;
        private const int DEFAULT_RETRY_SEND = 10;

        /// <summary>
        /// The ack count, timeout and retry count are passed unchanged to each control-layer send,
        /// so a change applies only to later sends.
        /// </summary>
        private int fNbMsgAck;
        private int fMsgTimeout;
        private int fNbRetry;
        private Queue<InterfaceMsg> fInterfaceMsgReceiveQueue;

        private awNodeLayer fNodeLayer;
        private awNodeControlLayer fNodeControlLayer;

        public delegate void SendDataToComDelegate(byte[] data, int dataSize);
        public delegate void NodeInterfaceRcvEventHandler();
        public delegate void NodeInterfaceRcvMessageHandler(int srcNode, byte[] msgData, int msgDataCount);

        public event NodeInterfaceRcvEventHandler OnReceiveEvent;
        public event NodeInterfaceRcvMessageHandler OnReceiveMsg;
        public event SendDataToComDelegate SendDataToComHandler;

        public int NbMsgAck
        {
            get
            {
                return fNbMsgAck;
            }
            set
            {
                fNbMsgAck = value;
            }
        }
        public int MsgTimeout
        {
            get
            {
                return fMsgTimeout;
            }
            set
            {
                fMsgTimeout = value;
            }
        }
        public int NbRetry
        {
            get
            {
                return fNbRetry;
            }
            set
            {
                fNbRetry = value;
            }
        }
        public int MyNodeAddr
        {
            get
            {
                return fNodeLayer.MyNodeAddr;
            }
            // Both layers keep their own address, and this setter keeps them equal. The
            // constructor starts the node layer at 0 and does not set the control layer's address.
            set
            {
                fNodeLayer.MyNodeAddr = value;
                fNodeControlLayer.MyNodeAddr = value;
            }
        }
        public int ThreadWaitTimeout
        {
            get
            {
                return fNodeControlLayer.ThreadWaitTimeout;
            }
            set
            {
                fNodeControlLayer.ThreadWaitTimeout = value;
            }
        }
        /// <summary>
        /// The order matters: each handler is attached only after the layer it points at exists.
        /// </summary>
        public awNodeMsgInterface()
        {
            fNbMsgAck = 0;
            fMsgTimeout = DEFAULT_TIMEOUT_SEND;
            fNbRetry = DEFAULT_RETRY_SEND;
            fInterfaceMsgReceiveQueue = new Queue<InterfaceMsg>();
            fNodeLayer = new awNodeLayer(0);
            fNodeLayer.ComSendBuf += new awNodeLayer.ComSendBufDelegate(SendDataDevice);
            fNodeControlLayer = new awNodeControlLayer();
            fNodeLayer.OnReceive += new awNodeLayer.NodeMessageReceiveHandler(fNodeControlLayer.NodeReceive);
            fNodeControlLayer.NodeSendBuf += new awNodeControlLayer.NodeSendBufDelegate(fNodeLayer.SendMessage);
            fNodeControlLayer.OnReceive += new awNodeControlLayer.NodeMsgControlReceiveHandler(MessageReceived);

        }

#region interface
        public int SendMessage(int dstNode, byte[] msgData, int msgDataCount, awNodeControlLayer.NodeMsgControlSendStatusHandler statusHandler)
        {
            return fNodeControlLayer.SendMessage(dstNode, msgData, msgDataCount, fNbMsgAck, fMsgTimeout, fNbRetry, statusHandler);
        }

        public int SendMessage(int dstNode, byte[] msgData, int msgDataCount)
        {
            return fNodeControlLayer.SendMessage(dstNode, msgData, msgDataCount, fNbMsgAck, fMsgTimeout, fNbRetry, null);
        }

        /// <summary>
        /// Returns false with source 0, count 0 and an empty array when the queue is empty. The
        /// lock is held only for the dequeue, and the caller gets a new array that it owns.
        /// </summary>
        public bool GetMessage(out int srcNode, out byte[] msgData, out int msgDataCount)
        {
            InterfaceMsg msg = null;

            srcNode = 0;
            msgDataCount = 0;
            msgData = new byte[0];
            lock (fInterfaceMsgReceiveQueue)
            {
                if (fInterfaceMsgReceiveQueue.Count > 0)
                {
                    msg = fInterfaceMsgReceiveQueue.Dequeue();
                }
            }
            if (msg != null)
            {
                srcNode = msg.SrcNode;
                msgDataCount = msg.MsgDataCount;
                if (msgData.Length < msgDataCount)
                {
                    Array.Resize(ref msgData, msgDataCount);
                }
                Buffer.BlockCopy(msg.MsgData, 0, msgData, 0, msgDataCount);
                return true;
            }
            return false;
        }

        public int NbMessageReceived()
        {
            return fInterfaceMsgReceiveQueue.Count;
        }

        public void StopProcess()
        {
            fNodeControlLayer.StopProcess();
        }

        public void StartProcess()
        {
            fNodeControlLayer.StartProcess();
        }

#endregion

        private void SendDataDevice(byte[] data , int count)
        {
            if (SendDataToComHandler != null)
            {
                SendDataToComHandler(data, count);
            }
        }

        public void DataReceiveDevice(byte[] data, int count)
        {
            fNodeLayer.DataReceive(data, count);
        }

        /// <summary>
        /// Queues the message only when no OnReceiveMsg handler is attached, so with a handler
        /// attached GetMessage never returns anything. OnReceiveEvent is raised in both cases,
        /// after the message has been delivered or queued.
        /// </summary>
        protected virtual void MessageReceived(int srcNode, byte[] msgData, int msgDataCount)
        {
            InterfaceMsg msg;

            if (OnReceiveMsg != null)
            {
                OnReceiveMsg(srcNode, msgData, msgDataCount);
            }
            else
            {
                // InterfaceMsg copies the data, so the queued message does not depend on the
                // buffer passed in by the control layer.
                msg = new InterfaceMsg(srcNode, msgData, msgDataCount);
                lock (fInterfaceMsgReceiveQueue)
                {
                    fInterfaceMsgReceiveQueue.Enqueue(msg);
                }
            }
            if (OnReceiveEvent != null)
            {
                OnReceiveEvent();
            }
        }

        #region private class
        /// <summary>
        /// Holds a received message in the queue until GetMessage reads it: the source node and a
        /// private copy of its data.
        /// </summary>
        internal class InterfaceMsg
        {
            private int fSrcNode;
            private int fMsgDataCount;
            private byte[] fMsgData;

            public int SrcNode
            {
                get
                {
                    return fSrcNode;
                }
                set
                {
                    fSrcNode = value;
                }
            }
            public byte[] MsgData
            {
                get
                {
                    return fMsgData;
                }
                set
                {
                    fMsgData = value;
                }
            }
            public int MsgDataCount
            {
                get
                {
                    return fMsgDataCount;
                }
                set
                {
                    // Only grows the array; when the count is lowered, bytes past it are ignored.
                    if (value > fMsgData.Length)
                    {
                        Array.Resize(ref fMsgData, value);
                    }
                    fMsgDataCount = value;
                }
            }


            public InterfaceMsg()
            {
                fSrcNode = 0;
                fMsgDataCount = 0;
                fMsgData = new byte[0];
            }

            public InterfaceMsg(int srcAddr, byte[] data, int dataCount) : this()
            {
                fSrcNode = srcAddr;
                fMsgDataCount = dataCount;
                Array.Resize(ref fMsgData, dataCount);
                Buffer.BlockCopy(data, 0, fMsgData, 0, dataCount);
            }

            public InterfaceMsg Clone()
            {
                InterfaceMsg msg;

                msg = new InterfaceMsg();
                msg.fSrcNode = fSrcNode;
                msg.fMsgDataCount = fMsgDataCount;
                msg.fMsgData = (byte[])fMsgData.Clone();
                return msg;
            }
        }
#endregion
    }
}
