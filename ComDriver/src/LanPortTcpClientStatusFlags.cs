/*
 * Lists the states a TCP client connection moves through, with timeout as a state of its own.
 */
using System.Net.Sockets;

namespace ComDriver
{
    public enum LanPortTcpClientStatusFlags
    {
        Closed,
        Connecting,
        ConnectionTimeout,
        Connected
    }
}
