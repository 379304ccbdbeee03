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
}
