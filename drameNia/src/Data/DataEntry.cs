/*
 * Stamps each data string with the current milliseconds of one timer shared by all entries. The
 * first constructor call creates that timer if none was set, and SetTimer has no effect once a
 * timer exists.
 */
using drameNia.Time;

namespace drameNia.Data
{
    public class DataEntry
    {
        public long Time { get; set; }
        public string Data { get; set; }
        static UniversalTimer fTimer;

        public DataEntry(string data)
        {
            if (fTimer == null)
            {
                fTimer = new UniversalTimer();
            }
            Time = fTimer.Milliseconds;
            Data = data;
        }

        public static void SetTimer(UniversalTimer timer)
        {
            if (fTimer == null)
            {
                fTimer = timer;
            }
        }
    }
}
