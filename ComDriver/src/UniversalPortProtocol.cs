using System.ComponentModel;

namespace ComDriver
{
    /// <summary>
    /// Enumeration of presented local interfaces
    /// </summary>
    public enum UniversalPortProtocol
    {
        [System.ComponentModel.Description("None")]
        None = 0,

        [System.ComponentModel.Description("RS-232")]
        RS232 = 1,

        [System.ComponentModel.Description("UDP")]
        Udp = 2,

        [System.ComponentModel.Description("TCP Client")]
        TcpClient = 3,

        [System.ComponentModel.Description("TCP Server")]
        TcpServer = 4,

        [System.ComponentModel.Description("USB")]
        Usb = 5,

        [System.ComponentModel.Description("Auto detect")]
        AutoDetect = 6
    }

    /// <summary>
    /// Universal Port protocol list item. Describes protocols in a .NET enum friendly way.
    /// </summary>
    public class UniversalPortProtocolListItem
    {
        public readonly UniversalPortProtocol Protocol;

        #region OVERRIDES

        public override string ToString()
        {
            // Protocol must be a named member, or GetField returns null. A member's Description is
            // shown, or its name when it has none.
            DescriptionAttribute[] attributes = (DescriptionAttribute[])typeof(UniversalPortProtocol).GetField(Protocol.ToString()).GetCustomAttributes(typeof(DescriptionAttribute), false);
            return attributes.Length > 0 ? attributes[0].Description : Protocol.ToString();
        }

        #endregion

        #region CONSTRUCTORS

        public UniversalPortProtocolListItem(UniversalPortProtocol protocol)
        {
            Protocol = protocol;
        }

        #endregion
    }
}
