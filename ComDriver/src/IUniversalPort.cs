/*
 * Describes a port that can run over several transports and reports the protocols it offers both
 * as a bit mask and as a list of displayable items.
 */
using System;
using System.Collections.Generic;

namespace ComDriver
{
    /// <summary>
    /// Lists available protocols.
    /// </summary>
    [Flags]
    public enum UniversalPortAvailableProtocols
    {        
        RS232 = 1,
        Udp = 2,
        TcpClient = 4,
        TcpServer = 8,
        Usb = 16,
        /// <summary>
        /// The five protocols use bits 1 to 16, which sum to 31, so 255 also sets three higher bits
        /// that no protocol uses.
        /// </summary>
        All = 255
    }

    public interface IUniversalPort : IPortControl
    {
        IUniversalPortSettings Settings { get; set; }
        UniversalPortAvailableProtocols AvailableProtocols { get; }
        List<UniversalPortProtocolListItem> ProtocolsList { get; }
    }
}
