/*
 * Turns the timing headers of an API response into a Statistics value, filling each figure only
 * when its header can be parsed.
 */
using System.Globalization;
using Bravarel.Client.Model;

namespace Bravarel.Client.Extensions
{
    public static class HttpResponseMessageExtensions
    {
        /// <summary>
        /// Reads the statistics headers of a response; a header that is missing or unreadable
        /// leaves its figure null.
        /// </summary>
        public static Statistics GetStatistics(this HttpResponseMessage response)
        {
            var statistics = new Statistics();
            // A null response gives an empty Statistics instead of throwing.
            if (response == null)
            {
                return statistics;
            }

            // Only the first header value counts; invariant culture and the Float style read
            // "12.5" and "1.2e3" the same on every machine.
            if (response.Headers.TryGetValues(Statistics.DurationHeader, out var durations)
                && double.TryParse(durations.FirstOrDefault(), NumberStyles.Float, CultureInfo.InvariantCulture, out var durationMs))
            {
                statistics.DurationMs = durationMs;
            }

            // RoundtripKind keeps a trailing Z as a UTC time rather than converting it to local
            // time.
            if (response.Headers.TryGetValues(Statistics.ServerTimeHeader, out var times)
                && DateTime.TryParse(times.FirstOrDefault(), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out var serverTime))
            {
                statistics.ServerTime = serverTime;
            }

            return statistics;
        }
    }
}
