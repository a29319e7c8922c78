using System;

namespace NetbankSorter
{
    class Util
    {
        //UNIX Time Stamp用
        private static DateTime UNIX_EPOCH = new DateTime(1970, 1, 1, 0, 0, 0, 0);

        public static long GetUnixTimeNow()
        {
            return GetUnixTime(DateTime.Now);
        }

        public static long GetUnixTime(DateTime targetTime)
        {
            //タイムゾーンを除去
            targetTime = targetTime.ToUniversalTime();
            // Whole seconds since 1970-01-01 UTC. The fraction is truncated.
            return (long)(targetTime - UNIX_EPOCH).TotalSeconds;
        }

        public static DateTime GetDateTimeFromUnixTime(long unixtime)
        {
            // Going from local time to Unix time and back gives the same time, minus any fraction
            // of a second.
            TimeSpan timespan = new TimeSpan(unixtime * TimeSpan.TicksPerSecond);
            return (UNIX_EPOCH + timespan).ToLocalTime();
        }
    }
}
