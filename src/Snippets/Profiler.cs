/*
 * Every method has an empty body; the getters return 0 and a zero TimeSpan, so callers cost
 * nothing and always read zero timings.
 */
using System;

namespace Snippets
{
    public static class Profiler
    {
        public static void startStopwatch(int id)
        {
        }

        public static void stopStopwatch(int id)
        {
        }

        public static void stopStopwatch(int id, bool optimize)
        {
        }

        public static void diagnostics(int dummyValue = 0)
        {
        }

        public static void diagnosticsPerStopwatch(int x = 256)
        {
        }

        public static int getStopwatchValue(int index)
        {
            return 0;
        }

        public static TimeSpan getGlobalStopwatchValue()
        {
            return new TimeSpan();
        }
    }
}
