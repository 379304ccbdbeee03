using System.Diagnostics;

namespace drameNia.Time
{
    /// <summary>
    /// Elapsed time in milliseconds since creation or since the last ResetTime.
    /// </summary>
    public class UniversalTimer
    {
        private Stopwatch fStopwatch = Stopwatch.StartNew();

        public int Milliseconds
        {
            get { return (int)fStopwatch.ElapsedMilliseconds; }
        }

        public void ResetTime()
        {
            fStopwatch.Restart();
        }
    }
}
