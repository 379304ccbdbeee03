/*
 * Records sent and received strings as timestamped entries in a public list, putting the data in
 * the sent or the received slot according to the entry type.
 */
using System.Collections.Generic;
using drameNia.Time;

namespace drameNia.Data
{
    public class DataLog
    {
        public List<DataLogEntry> Content = new List<DataLogEntry>();
        private UniversalTimer fInternalTimer = new UniversalTimer();


        public DataLog() { }


        public void AddContent(string data, LOG_ENTRY_TYPE entryType)
        {
            // The timer restarts only while the list is empty, so times count from the first
            // entry. After ClearContent, the next added entry is again at time zero.
            if (Content.Count == 0) fInternalTimer.ResetTime();

            int time = fInternalTimer.Milliseconds;
            switch (entryType)
            {
                case LOG_ENTRY_TYPE.TX:
                    Content.Add(new DataLogEntry(time, data, null));
                    break;
                case LOG_ENTRY_TYPE.RX:
                    Content.Add(new DataLogEntry(time, null, data));
                    break;
            }
        }


        public void ClearContent()
        {
            Content.Clear();
        }
    }
}
