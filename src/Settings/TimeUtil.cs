using System;
using System.Linq;

namespace odct.Settings
{
    public class TimeUtil
    {
        /// <summary>
        /// Kind Utc matters: subtracting it from DateTime.UtcNow gives true Unix seconds.
        /// </summary>
        static DateTime dateUnixOrigin = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// Uses local DateTime.Now, so dateStart must be local time too; floors to whole seconds,
        /// e.g. 2.9 s gives 2.
        /// </summary>
        public static Double GetElapsedSeconds(DateTime dateStart)
        {
            var tsElapsed = DateTime.Now - dateStart;
            var elapsedSeconds = Math.Floor(tsElapsed.TotalSeconds);

            return elapsedSeconds;
        }

        /// <summary>
        /// Number of milliseconds since the data collection process began.
        /// </summary>
        /// <param name="dateStart">Starting time for the data collection.</param>
        /// <returns>Number of milliseconds since data collection process began.</returns>
        public static Double GetElapsedMilliseconds(DateTime dateStart)
        {
            var tsElapsed = DateTime.Now - dateStart;
            var elapsedMilliseconds = Math.Floor(tsElapsed.TotalMilliseconds);

            return elapsedMilliseconds;
        }

        /// <summary>
        /// Whole seconds since 1970-01-01 UTC, floored, as a double.
        /// </summary>
        public static double GetUnixTime()
        {
            var tsElapsed = DateTime.UtcNow - dateUnixOrigin;
            var elapsedSeconds = tsElapsed.TotalSeconds;

            return Math.Floor(elapsedSeconds);
        }

        /// <summary>
        /// Converts the supplied DateTime into a simple number from the UNIX time epoch.
        /// </summary>
        /// <param name="theDate">DateTime to be converted.</param>
        /// <returns>UNIX time epoch (ie, an integer)</returns>
        public static double ConvertToUnixTime(DateTime theDate)
        {
            // ToUniversalTime treats an Unspecified kind as local, so a UTC value must carry Kind
            // Utc to avoid a shift.
            var tsDelta = theDate.ToUniversalTime() - dateUnixOrigin;
            var elapsedSeconds = tsDelta.TotalSeconds;

            return Math.Floor(elapsedSeconds);
        }

        /// <summary>
        /// Inverse of ConvertToUnixTime but returns local time; an int limits the range to about
        /// year 2038.
        /// </summary>
        public static DateTime ConvertFromUnixTime(int unixTime)
        {
            return dateUnixOrigin.AddSeconds(unixTime).ToLocalTime();
        }

        /// <summary>
        /// Absolute difference, so argument order does not matter; 1 tick is 100 ns.
        /// </summary>
        public static long GetTimeSlewTicks(DateTime a, DateTime b)
        {
            long ticksSlewPositive = Math.Abs(a.Ticks - b.Ticks);
            return ticksSlewPositive;
        }

        /// <summary>
        /// Strict comparison: a slew equal to d counts as out of range.
        /// </summary>
        public static bool TimeSlewWithinRange(DateTime a, DateTime b, TimeSpan d)
        {
            return GetTimeSlewTicks(a, b) < d.Ticks;
        }
    }
}
