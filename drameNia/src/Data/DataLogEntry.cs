using System.Xml.Serialization;

namespace drameNia.Data
{
    /// <summary>
    /// One logged exchange: milliseconds since the log started, and the sent or received data (the
    /// other slot is null).
    /// </summary>
    public class DataLogEntry
    {
        [XmlAttribute("time")]
        public int Time;
        [XmlElement("sent")]
        public string Sent;
        [XmlElement("received")]
        public string Received;

        public DataLogEntry() { }

        public DataLogEntry(int time, string sent, string received)
        {
            Time = time;
            Sent = sent;
            Received = received;
        }

        /// <summary>
        /// "[time] TX: data" or "[time] RX: data", ended by CRLF.
        /// </summary>
        public string ToText()
        {
            return "[" + Time + "] " + (Sent != null ? "TX: " + Sent : "RX: " + Received) + "\r\n";
        }

        /// <summary>
        /// One CSV row: time, sent and received, each in double quotes (a quote inside is doubled),
        /// ended by CRLF.
        /// </summary>
        public string ToCsvLine()
        {
            return "\"" + Time + "\",\"" + ("" + Sent).Replace("\"", "\"\"") + "\",\"" + ("" + Received).Replace("\"", "\"\"") + "\"\r\n";
        }
    }

    public delegate void LogEntryReceiveHandler(DataLogEntry logEntry);

    /// <summary>
    /// TX marks sent data, RX received data.
    /// </summary>
    public enum LOG_ENTRY_TYPE { TX, RX }
}
