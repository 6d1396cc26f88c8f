using System.Diagnostics;
using System.Net;
using System.Net.Sockets;

namespace Bravarel.Profiler.Dns
{
    /// <summary>
    /// Provides lookup helper methods for the Domain Name Service (<see cref="System.Net.Dns"/>).
    /// </summary>
    public static class DnsHelper
    {
        /// <summary>
        /// This stores each failed address. It grows without bound for the process lifetime, and
        /// every use holds its lock, since lookups run on several threads.
        /// </summary>
        private static readonly HashSet<IPAddress> FailedLookups = new HashSet<IPAddress>();

        /// <summary>
        /// Attempts to retrieve a host entry, caching when a failure occurs.
        /// </summary>
        /// <param name="hostNameOrAddress">The hostname or address.</param>
        /// <param name="hostEntry">The returned host entry <see cref="IPHostEntry"/>.</param>
        /// <returns><c>true</c> if the host entry is available. Else, <c>false</c>.</returns>
        public static bool TryGetHostEntry(IPAddress hostNameOrAddress, out IPHostEntry? hostEntry)
        {
            // Bail out, we know it's not in the cache.
            lock (FailedLookups)
            {
                if (FailedLookups.Contains(hostNameOrAddress))
                {
                    // A cached failure skips the network lookup entirely; an address that failed once
                    // is never retried.
                    hostEntry = null;
                    return false;
                }
            }

            Stopwatch sw = new Stopwatch();
            sw.Start();

            try
            {
                // This is a blocking call and may take long for unresolvable addresses. The
                // stopwatch is stopped on every path, but its value is never read.
                hostEntry = System.Net.Dns.GetHostEntry(hostNameOrAddress);
                sw.Stop();
                return true;
            }
            catch (SocketException)
            {
                sw.Stop();
                // Only SocketException and ArgumentException are cached as failures; other
                // exceptions propagate to the caller.
                lock (FailedLookups) FailedLookups.Add(hostNameOrAddress);
                hostEntry = null;
                return false;
            }
            catch (ArgumentException)
            {
                sw.Stop();
                lock (FailedLookups) FailedLookups.Add(hostNameOrAddress);
                hostEntry = null;
                return false;
            }
        }
    }
}
