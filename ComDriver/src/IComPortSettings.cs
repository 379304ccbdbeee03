using System;
using System.IO.Ports;

namespace ComDriver
{
    /// <summary>
    /// ComPort object settings.
    /// </summary>
    public interface IComPortSettings : ICloneable
    {
        /// <summary>
        /// ComPort copies these values to SerialPort at Open. Clone is required because Open works
        /// on a snapshot.
        /// </summary>
        string PortName { get; set; }                 // Port name property.
        int BaudRate { get; set; }                    // Baud rate property.
        Handshake Handshake { get; set; }             // Handshake type property.
        Parity Parity { get; set; }                   // Parity type property.
        int DataBits { get; set; }                    // Data bits(word length) property.
        StopBits StopBits { get; set; }               // Stop bits property.
    }
}
