/*
 * Declares the delegate types and interfaces the data layer shares: plain string exchange through
 * IDataCom, variable set and query exchange through IVarsCom, and an event log holding
 * EventLogEntry items.
 */
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Forms;

namespace drameNia.Data
{
    public delegate void DataSendRoutine(string data);
    public delegate void DataReceiveHandler(string data);
    /// <summary>
    /// Sending accepts any IVarsEntry implementation, while received variables arrive as the
    /// concrete VarsEntry type.
    /// </summary>
    public delegate void VarsSendRoutine(IVarsEntry var);
    public delegate void VarsReceiveHandler(VarsEntry var);
    public delegate void ValueRequestHandler();
    public delegate void StateChangeHandler(bool state);
    public delegate void ValueChangeHandler(object newValue);
    /// <summary>
    /// A typed overload beside the object-based ValueChangeHandler, so subscribers can receive the
    /// new value without casting.
    /// </summary>
    public delegate void ValueChangeHandler<T>(T newValue);
    public delegate void PacketTransferHandler<T>(T packet);
    public delegate void DataReadyFlag();

    /// <summary>
    /// Reusable void callbacks taking one, two or three typed parameters.
    /// </summary>
    public delegate void GenericHandler<T>(T param);
    public delegate void GenericHandler<T1, T2>(T1 param1, T2 param2);
    public delegate void GenericHandler<T1, T2, T3>(T1 param1, T2 param2, T3 param3);


    /// <summary>
    /// General interface to an object that provide data communication in a string format.
    /// </summary>
    public interface IDataCom
    {
        void DataSend(string data);
        event DataReceiveHandler OnDataReceive;
    }


    public interface IVarsCom
    {
        void VarsSend(IVarsEntry var);
        void VarsQuery(IVarsEntry var);
        event VarsReceiveHandler OnVarReceive;
    }


    public interface IVarsEntry
    {
        /// <summary>
        /// Each entry renders itself in three textual forms: a set command, a query, and a
        /// response.
        /// </summary>
        string ToSetString();
        string ToQueryString();
        string ToResponseString();
    }


    public interface IEventLog
    {
        /// <summary>
        /// Read-only enumeration, so callers change the log through AddEntry and Clear.
        /// </summary>
        IEnumerable<EventLogEntry> EventsList { get; }
        void AddEntry(EventLogEntry entry);
        void Clear();
    }
}
