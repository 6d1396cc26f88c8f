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
        /// This stores only the hash code of each failed address, so two addresses with the same
        /// hash share an entry. It grows without bound for the process lifetime and is used without
        /// locking.
        /// </summary>
        private static readonly HashSet<int> FailedLookups = new HashSet<int>();

        /// <summary>
        /// Attempts to retrieve a host entry, caching when a failure occurs.
        /// </summary>
        /// <param name="hostNameOrAddress">The hostname or address.</param>
        /// <param name="hostEntry">The returned host entry <see cref="IPHostEntry"/>.</param>
        /// <returns><c>true</c> if the host entry is available. Else, <c>false</c>.</returns>
        public static bool TryGetHostEntry(IPAddress hostNameOrAddress, out IPHostEntry? hostEntry)
        {
            // Bail out, we know it's not in the cache.
            if (FailedLookups.Contains(hostNameOrAddress.GetHashCode()))
            {
                // A cached failure skips the network lookup entirely; an address that failed once
                // is never retried.
                hostEntry = null;
                return false;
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
                FailedLookups.Add(hostNameOrAddress.GetHashCode());
                hostEntry = null;
                return false;
            }
            catch (ArgumentException)
            {
                sw.Stop();
                FailedLookups.Add(hostNameOrAddress.GetHashCode());
                hostEntry = null;
                return false;
            }
        }
    }
}
