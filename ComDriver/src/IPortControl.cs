/*
 * Defines the contract that each port kind implements: open, close and send. Received data, status
 * changes and closing are reported through events rather than return values. It also declares
 * local and remote endpoint shapes, each pairing an IP address with a 16-bit port number.
 */
using System;
using System.Net;
using System.Net.Sockets;

namespace ComDriver
{
    public enum PortState
    {
        Enabled, // =0 
        Disabled, // =1
        InTransition // =2
    }
    public delegate void PortReceiveHandler(byte[] data, int dataSize, Object args);
    public delegate void PortStatusChangeHandler(IPortStatus status);
    public delegate void PortSendRoutine(byte[] data, int dataSize, Object args);
    public delegate void PortStateEvent();

    public interface IPortControl
    {
        void Open();
        void Close();
        /// <summary>
        /// Takes the same data, size and argument triple as PortReceiveHandler and PortSendRoutine.
        /// </summary>
        void Send(byte[] data, int dataSize, Object args);
        event PortReceiveHandler OnReceive;
        event PortStatusChangeHandler OnStatusChange;
        event PortStateEvent OnClose;
        IPortStatus Status { get; }
    }

    public interface ILocalEndPoint
    {
        IPAddress LocalInterface { get; set; }
        ushort LocalPort { get; set; }
    }

    public interface IRemoteEndPoint
    {
        IPAddress RemoteIP { get; set; }
        ushort RemotePort { get; set; }
    }
}
