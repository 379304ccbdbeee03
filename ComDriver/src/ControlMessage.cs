using System;

namespace ComDriver
{
    /// <summary>
    /// This structure defines ComDriver control message. Control message can be sent to the device via device
    /// control transfer.
    /// </summary>
    public struct ControlMessage
    {
        /// <summary>
        /// Fields follow the USB setup packet in order: bmRequestType, bRequest, wValue, wIndex,
        /// wLength. messageLength is the byte count of the data stage.
        /// </summary>
        public byte requestType;
        public byte request;
        public UInt16 value;
        public UInt16 index;
        public UInt16 messageLength;

        /// <summary>
        /// Default constructors setups control message bytes so its payload length is set to 0.
        /// </summary>
        public ControlMessage(bool test)
        {
            messageLength = 0;
            request = 0;
            requestType = 0;
            value = 0;
            index = 0;
        }

        /// <summary>
        /// Control message constructor. Supply message data that is required to be sent to device.
        /// </summary>
        public ControlMessage(byte RequestType, byte Request, UInt16 Value, UInt16 Index, UInt16 MessageLength)
        {
            requestType = RequestType;
            request = Request;
            value = Value;
            index = Index;
            messageLength = MessageLength;
        }
    }
}
