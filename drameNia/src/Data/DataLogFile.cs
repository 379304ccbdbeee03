/*
 * Holds a list of log entries, serialized to XML as repeated LogEntry elements, and builds text or
 * CSV output by joining each entry's own output in list order.
 */
using System.Collections.Generic;
using System.Text;
using System.Xml.Serialization;

namespace drameNia.Data
{
    public class DataLogFile
    {
        [XmlElement("LogEntry")]
        public List<DataLogEntry> EntryList = new List<DataLogEntry>();
        
        public DataLogFile() { }

        public string ToText()
        {
            var text = new StringBuilder();
            foreach (var entry in EntryList)
            {
                // Nothing is added between entries, so any line ending has to come from the
                // entry's own ToText or ToCsvLine.
                text.Append(entry.ToText());
            }
            return text.ToString();
        }

        public string ToCsv()
        {
            var text = new StringBuilder();
            foreach (var entry in EntryList)
            {
                text.Append(entry.ToCsvLine());
            }

            return text.ToString();
        }
    }
}
