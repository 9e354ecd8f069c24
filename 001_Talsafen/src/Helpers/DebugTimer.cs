/*
 * Keeps one shared stopwatch for timing code: Start resets it, and each Time call returns the
 * milliseconds since the previous Time or Start call as text for the caller to log.
 */
using System.Diagnostics;

namespace Talsafen.Helpers
{
    static class DebugTimer
    {
        static Stopwatch sw;
        /// <summary>
        /// Reading taken at the last Time call, so each report shows only the latest step.
        /// </summary>
        static long prev_time = 0;

        public static string Start(string codeLocation)
        {
            prev_time = 0;
            sw = Stopwatch.StartNew();
            return "TIMER started in " + codeLocation;
        }

        public static string Time(string codeLocation)
        {
            // Calling Time before Start returns a message instead of throwing.
            if (sw == null)
                return "TIMER was not started before use in " + codeLocation;

            var now = sw.ElapsedMilliseconds;

            var rtnStr = $"TIMER +{now - prev_time} ms. in " + codeLocation;
            prev_time = now;
            return rtnStr;
        }
    }
}
