/*
 * Turns node messages into escaped, checksummed byte frames and back, so they can travel over a
 * plain byte stream. SendMessage wraps the caller's data in an awNodeMsg, encodes it and hands the
 * bytes to ComSendBuf. Incoming bytes are added to fBufferInput by DataReceive, which pulls out
 * every complete frame and raises OnReceive for each. A frame is ESC 0x02, then source byte,
 * destination byte, data and checksum with each ESC doubled, then ESC 0x03.
 */
using System;
using awNodeMsg.Private;

namespace awNodeMsg
{
    public class awNodeLayer
    {
        /// <summary>
        /// Both values fit in the single destination byte that NodeMsgEncode writes.
        /// </summary>
        public const int BROADCAST_ADDRESS = 0xFF;
        public const int MULTICAST_ADDRESS = 0xFE;

        public delegate void ComSendBufDelegate(byte[] msgData, int msgDataCount);
        public delegate void ComReceiveBufDelegate(out byte[] msgData , out int msgDataCount);

        private const int BufferInputSize = 4096;
        /// <summary>
        /// Holds received bytes that do not yet form a complete frame. It grows when needed and is
        /// never shrunk.
        /// </summary>
        private byte[] fBufferInput;
        /// <summary>
        /// Number of valid bytes at the start of fBufferInput.
        /// </summary>
        private int fBufferCount;

        public int MyNodeAddr
        {
            get
            {
                return fMyNodeAddr;
            }
            set
            {
                fMyNodeAddr = value;
            }
        }
        public ComSendBufDelegate ComSendBuf;
        public ComSendBufDelegate ComReceiveBuf;
        public delegate void NodeMessageReceiveHandler(int srcNode, int dstNode, byte[] msgData, int msgDataCount);
        public event NodeMessageReceiveHandler OnReceive;
        private int fMyNodeAddr;

        public awNodeLayer(int myAddr)
        {
            fMyNodeAddr = myAddr;
            fBufferInput = new byte[BufferInputSize];
            fBufferCount = 0;
        }

        /// <summary>
        /// Appends the new bytes to whatever was left over from earlier calls, so a frame may
        /// arrive split across several calls. Bytes after the last complete frame stay buffered
        /// until more data arrives.
        /// </summary>
        public void DataReceive(byte[] data , int count)
        {
            int offset;
            awNodeMsg msg;

            if (count + fBufferCount > fBufferInput.Length)
            {
                // Grows the buffer to exactly the size needed. For example, with 4000 bytes
                // buffered and 200 arriving, it grows to 4200.
                Array.Resize(ref fBufferInput, count + fBufferCount);
            }
            Buffer.BlockCopy(data, 0, fBufferInput, fBufferCount, count);
            fBufferCount += count;
            if (fBufferCount > 0)
            {
                do
                {
                    msg = new awNodeMsg();
                    // A return of 0 means no complete frame is in the buffer, which ends the loop.
                    // A positive value is the number of bytes up to and including the frame's
                    // tail.
                    offset = awComputeNodeMsg.NodeExtractMsg(fBufferInput, fBufferCount, ref msg);
                    if (offset > 0)
                    {
                        // Shifts the unread bytes to the front, so the next extraction starts at
                        // index 0.
                        Buffer.BlockCopy(fBufferInput, offset, fBufferInput, 0, fBufferCount - offset);
                        fBufferCount -= offset;
                        // A frame that failed the CRC or length check still consumes its bytes and
                        // is still delivered, with source and destination 0 and no data.
                        if (OnReceive != null)
                        {
                            OnReceive(msg.SrcAddr, msg.DstAddr, msg.MsgData, msg.MsgDataCount);
                        }
                    }
                }
                while (offset > 0);
            }
        }

        /// <summary>
        /// Source and destination are cast to a byte when encoded, so addresses above 255 wrap.
        /// With no ComSendBuf attached, the encoded frame is dropped.
        /// </summary>
        public void SendMessage(int dstNode, byte[] msgData, int msgDataCount)
        {
            // Starts empty; NodeMsgEncode resizes it to the worst-case frame size.
            byte[] buf = new byte[0];
            int bufCount = 0;
            awNodeMsg msg = new awNodeMsg(fMyNodeAddr, dstNode, msgData, msgDataCount);
            awComputeNodeMsg.NodeMsgEncode(msg, ref buf, ref bufCount);
            if (ComSendBuf != null)
            {
                ComSendBuf(buf, bufCount);
            }
        }


        /// <summary>
        /// A message as seen by the node layer: source, destination and a data array whose first
        /// MsgDataCount bytes are valid.
        /// </summary>
        internal class awNodeMsg
        {
            private int fSrcAddr;
            private int fDstAddr;
            private int fMsgDataCount;
            private byte[] fMsgData;

            public int SrcAddr
            {
                get
                {
                    return fSrcAddr;
                }
                set
                {
                    fSrcAddr = value;
                }
            }
            public int DstAddr
            {
                get
                {
                    return fDstAddr;
                }
                set
                {
                    fDstAddr = value;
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
                    // Only grows the array, so after a smaller count is set, bytes past the count
                    // are stale and ignored.
                    if (value > fMsgData.Length)
                    {
                        Array.Resize(ref fMsgData, value);
                    }
                    fMsgDataCount = value;
                }
            }

            public awNodeMsg()
            {
                fSrcAddr = 0;
                fDstAddr = 0;
                fMsgDataCount = 0;
                fMsgData = new byte[0];
            }

            /// <summary>
            /// Copies the first dataCount bytes, so later changes to the caller's array do not
            /// reach the message. BlockCopy throws if data is shorter than dataCount.
            /// </summary>
            public awNodeMsg(int srcAddr, int dstAddr, byte[] data, int dataCount) :this()
            {
                fSrcAddr = srcAddr;
                fDstAddr = dstAddr;
                fMsgDataCount = dataCount;
                Array.Resize(ref fMsgData,dataCount);
                Buffer.BlockCopy(data, 0, fMsgData, 0, dataCount);
            }

            public awNodeMsg Clone()
            {
                awNodeMsg msg;

                msg = new awNodeMsg();
                msg.fSrcAddr = fSrcAddr;
                msg.fDstAddr = fDstAddr;
                msg.fMsgDataCount = fMsgDataCount;
                // Copies the data array, so the clone and the original do not share bytes.
                msg.fMsgData = (byte[])fMsgData.Clone();
                return msg;
            }
        }

        internal static class awComputeNodeMsg
        {
            private const byte esc_car = 0x1B;
            private const byte header_car = 0x02;
            private const byte tailler_car = 0x03;
            private const int SIZE_HEADER_LINK_LAYER = 4;   // 2 * ESC + header + tailer
            private const int SIZE_CRC_LINK_LAYER = 1;      // 1 byte crc
            private const int SIZE_HEADER_NET_LAYER = 2;    // src + dst

            public static void NodeMsgEncode(awNodeMsg awMsg, ref byte[] msgBuf, ref int msgCount)
            {
                int i;
                int c = 0;
                // Holds the unescaped payload: source, destination, data and one checksum byte.
                byte[] tmp = new byte[awMsg.MsgDataCount + SIZE_HEADER_NET_LAYER + SIZE_CRC_LINK_LAYER];

                tmp[c++] = (byte)awMsg.SrcAddr;
                tmp[c++] = (byte)awMsg.DstAddr;
                for (i = 0; i < awMsg.MsgDataCount; i++)
                {
                    tmp[c++] = awMsg.MsgData[i];
                }
                // The checksum covers source, destination and data. It is written after them and
                // escaped like any other byte.
                tmp[c] = awCrc.CRC_8_Compute(tmp, (uint)c);
                c++;
                msgCount = 0;
                // Worst case, every payload byte is ESC and is doubled, plus 4 bytes for the two
                // start bytes and two end bytes. For example, 3 data bytes give c = 6 and room for
                // 16 bytes.
                if (msgBuf.Length < c * 2 + SIZE_HEADER_LINK_LAYER)
                {
                    Array.Resize(ref msgBuf, c * 2 + SIZE_HEADER_LINK_LAYER);
                }
                msgBuf[msgCount++] = esc_car;
                msgBuf[msgCount++] = header_car;
                for (i = 0; i < c; i++)
                {
                    // Doubling ESC lets the decoder tell a data byte from a start or end marker.
                    // For example, data byte 0x1B goes out as 0x1B 0x1B.
                    if (tmp[i] == esc_car)
                    {
                        msgBuf[msgCount++] = esc_car;
                    }
                    msgBuf[msgCount++] = tmp[i];
                }
                msgBuf[msgCount++] = esc_car;
                msgBuf[msgCount++] = tailler_car;
            }

            /// <summary>
            /// Scans from index 0 and unescapes bytes into buf. Bytes before an ESC 0x02 are
            /// skipped, as is an ESC followed by any byte other than 0x1B, 0x02 or 0x03. Decoding
            /// stops at the first ESC 0x03 seen after a start.
            /// </summary>
            public static int NodeExtractMsg(byte[] data, int count, ref awNodeMsg awMsg)
            {
                int i = 0;
                int msgi = 0;
                bool msgOK = false;
                bool msgDone = false;
                // Unescaping never makes the data longer, so this size always holds the decoded
                // bytes.
                byte[] buf = new byte[count * 2];

                // Cleared first, so a frame that fails the check leaves the addresses at 0.
                awMsg.SrcAddr = 0;
                awMsg.DstAddr = 0;

                while (i < count && !msgDone)
                {
                    if (data[i] == esc_car)
                    {
                        i++;
                        // A lone ESC as the last buffered byte is consumed here without effect; if
                        // no frame has ended, the whole scan returns 0, and the bytes are read
                        // again after more data arrives.
                        if (i < count)
                        {
                            switch (data[i])
                            {
                                case esc_car:
                                    if (msgOK)
                                    {
                                        buf[msgi++] = esc_car;
                                    }
                                    break;
                                case header_car:
                                    msgOK = true;
                                    break;
                                case tailler_car:
                                    if (msgOK)
                                    {
                                        msgDone = true;
                                    }
                                    break;
                            }
                            i++;
                        }
                    }
                    else
                    {
                        if (msgOK)
                        {
                            buf[msgi++] = data[i++];
                        }
                        else
                        {
                            i++;
                        }
                    }
                }
                // i now points just past the ESC 0x03, which is how many bytes the caller must
                // drop.
                count = i;
                if (msgDone)
                {
                    // A frame needs at least source, destination and checksum (3 bytes), and its
                    // last byte must equal the checksum of the bytes before it. For example, msgi
                    // = 5 gives 2 data bytes.
                    if (msgi >= (SIZE_HEADER_NET_LAYER + SIZE_CRC_LINK_LAYER) && awCrc.CRC_8_Compute(buf, (uint)(msgi - 1)) == buf[msgi - 1])
                    {
                        awMsg.SrcAddr = buf[0];
                        awMsg.DstAddr = buf[1];
                        awMsg.MsgDataCount = msgi - (SIZE_HEADER_NET_LAYER + SIZE_CRC_LINK_LAYER);
                        Buffer.BlockCopy(buf, SIZE_HEADER_NET_LAYER, awMsg.MsgData, 0, awMsg.MsgDataCount);
                    }
                    return count;
                }
                // With no finished frame, nothing is consumed, even if the bytes before any start
                // marker could be discarded.
                return 0;
            }
        }
    }
}
