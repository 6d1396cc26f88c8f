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
        /// <param name="address">The hostname or address.</param>
        /// <param name="hostEntry">The returned host entry <see cref="IPHostEntry"/>.</param>
        /// <returns><c>true</c> if the host entry is available. Else, <c>false</c>.</returns>
        public static bool TryGetHostEntry(IPAddress address, out IPHostEntry? hostEntry)
        {
            // Bail out, we know it's not in the cache.
            lock (FailedLookups)
            {
                if (FailedLookups.Contains(address))
                {
                    // A cached failure skips the network lookup entirely; an address that failed once
                    // is never retried.
                    hostEntry = null;
                    return false;
                }
            }

            try
            {
                // This is a blocking call and may take long for unresolvable addresses.
                hostEntry = System.Net.Dns.GetHostEntry(address);
                return true;
            }
            catch (SocketException)
            {
                // Only SocketException and ArgumentException are cached as failures; other
                // exceptions propagate to the caller.
                lock (FailedLookups) FailedLookups.Add(address);
                hostEntry = null;
                return false;
            }
            catch (ArgumentException)
            {
                lock (FailedLookups) FailedLookups.Add(address);
                hostEntry = null;
                return false;
            }
        }
    }
}
