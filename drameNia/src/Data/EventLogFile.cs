/*
 * Defines timestamped event messages with a level, plus a list of them that serializes to XML and
 * renders as plain text or quoted CSV. In XML the timestamp attribute holds only the long time
 * string. Reading it back through DateTime.TryParse therefore gives that time on the day of
 * parsing. A value that does not parse leaves the timestamp set at construction.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml.Serialization;

namespace drameNia.Data
{
	[Serializable]
	public class EventLogEntry
	{
        public enum EntryLevel
        {
            [XmlEnum("Information")]Information,
            [XmlEnum("Warning")]Warning,
            [XmlEnum("Error")]Error,
            [XmlEnum("Debug")]Debug
        };

        [XmlIgnore]
		public DateTime Timestamp = DateTime.Now;
        [XmlAttribute("timestamp")]
        public string Time
		{
			// Both the written string and the parse use the current culture's time format.
			get { return Timestamp.ToLongTimeString(); }
            set 
			{
				DateTime output;
				if(DateTime.TryParse(value, out output))
				{
					Timestamp = output;
				}
			}
		}
        [XmlAttribute("level")]
        public EntryLevel Level;
        [XmlElement("message")]
        public string Message { get; set; }
        
		public EventLogEntry() { }

		public EventLogEntry(string message) : this()
		{
			Timestamp = DateTime.Now;
			Message = message;
		}

        public EventLogEntry(string message, EntryLevel level) : this(message)
        {
            Level = level;
        }

		public override string ToString()
		{
			return "[" + Timestamp.ToLongTimeString() + "] " + Level.ToString() + ": " + Message;
		}
	}

    public class EventLogFile
    {
        [XmlElement("event")]
        public List<EventLogEntry> EntryList = new List<EventLogEntry>();

        public EventLogFile() { }

        /// <summary>
        /// One entry a line, each ended by CRLF like the CSV rows.
        /// </summary>
        public string ToText()
        {
            var text = new StringBuilder();
            foreach (EventLogEntry item in EntryList)
            {
                text.Append(item.ToString() + "\r\n");
            }

            return text.ToString();
        }

        public string ToCsv()
        {
            var text = new StringBuilder();
            foreach (EventLogEntry item in EntryList)
            {
                text.Append(EntryToCsvLine(item));
            }
            return text.ToString();
        }       

        /// <summary>
        /// One CSV row: time, level and message, each in double quotes (a quote inside is doubled),
        /// ended by CRLF.
        /// </summary>
        private string EntryToCsvLine(EventLogEntry entry)
        {
            // Prepending "" turns a null Message into an empty quoted field instead of failing on
            // Replace.
            return "\"" + entry.Time + "\",\"" + entry.Level.ToString() + "\",\"" + ("" + entry.Message).Replace("\"", "\"\"") + "\"\r\n";
        }
    }
}
