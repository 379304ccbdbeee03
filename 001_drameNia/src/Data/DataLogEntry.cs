namespace drameNia.Data
{
    public delegate void LogEntryReceiveHandler(DataLogEntry logEntry);

    /// <summary>
    /// TX marks sent data, RX received data.
    /// </summary>
    public enum LOG_ENTRY_TYPE { TX, RX }
}
