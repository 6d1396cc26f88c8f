using System.Diagnostics.Tracing;
using System.Net.NetworkInformation;
using System.Timers;
using Bravarel.Profiler.Dns;
using Timer = System.Timers.Timer;

namespace Bravarel.Profiler.EventSources
{
    /// <summary>
    /// Provides TCP-specific event source.
    /// </summary>
    [EventSource(Name = EventSourceName, Guid = "4ABDDCB1-419B-4BC6-BF0C-8FCE93374DA9")]
    public class BravarelTcpEventSource : EventSource
    {
        /// <summary>
        /// This field initializer runs the constructor, so the timer starts as soon as the class is
        /// first touched, even before any listener enables the source.
        /// </summary>
        public static readonly BravarelTcpEventSource Log = new BravarelTcpEventSource();
        public const string EventSourceName = "Bravarel.Tcp";
        /// <summary>
        /// Static timer and cache fields are shared by all instances; each constructor call
        /// replaces _timer.
        /// </summary>
        private static Timer? _timer;
        private static readonly ReaderWriterLockSlim _lock = new ReaderWriterLockSlim();
        /// <summary>
        /// Readers always go through _lock, because the timer callback replaces the whole
        /// dictionary reference instead of mutating it in place.
        /// </summary>
        private static Dictionary<TcpState, Dictionary<string, int>> _portUsage = new Dictionary<TcpState, Dictionary<string, int>>();

        /// <summary>
        /// Initializes a new instance of the <see cref="BravarelTcpEventSource"/> class.
        /// </summary>
        protected BravarelTcpEventSource()
        {
            // The 1000 ms interval means a full snapshot, including reverse DNS lookups, runs
            // every second while a listener is enabled.
            _timer = new Timer(1000);
            _timer.Elapsed += [NonEvent] (object? s, ElapsedEventArgs e) =>
            {
                try
                {
                    // Skipping the work while disabled keeps the timer cheap until a listener
                    // turns the source on.
                    if (IsEnabled())
                    {
                        // The snapshot is built outside the lock, so slow DNS lookups never block
                        // readers.
                        var staging = GetUpdatedPortUsage();

                        // Update the cache
                        _lock.EnterWriteLock();
                        _portUsage = staging;
                        _lock.ExitWriteLock();

                        // The write lock is released before the read lock is taken, so another
                        // tick may swap in a newer snapshot between them; the loop always reads
                        // whatever is current.
                        _lock.EnterReadLock();
                        try
                        {
                            foreach (TcpState state in _portUsage.Keys)
                            {
                                // For every key this TryGetValue succeeds, since the keys come
                                // from the same dictionary under the read lock.
                                if (_portUsage.TryGetValue(state, out var portUsage))
                                {
                                    foreach (string host in portUsage.Keys)
                                    {
                                        // Each TcpState maps to its own event id, 1 to 12. States
                                        // not listed, such as Unknown, emit no event.
                                        switch (state)
                                        {
                                            case TcpState.Closed:
                                                this.WriteTcpClosedEvent(host, portUsage[host]);
                                                break;
                                            case TcpState.Listen:
                                                this.WriteTcpListenEvent(host, portUsage[host]);
                                                break;
                                            case TcpState.SynSent:
                                                this.WriteTcpSynSentEvent(host, portUsage[host]);
                                                break;
                                            case TcpState.SynReceived:
                                                this.WriteTcpSynReceivedEvent(host, portUsage[host]);
                                                break;
                                            case TcpState.Established:
                                                this.WriteTcpEstablishedEvent(host, portUsage[host]);
                                                break;
                                            case TcpState.FinWait1:
                                                this.WriteTcpFinWait1Event(host, portUsage[host]);
                                                break;
                                            case TcpState.FinWait2:
                                                this.WriteTcpFinWait2Event(host, portUsage[host]);
                                                break;
                                            case TcpState.CloseWait:
                                                this.WriteTcpCloseWaitEvent(host, portUsage[host]);
                                                break;
                                            case TcpState.Closing:
                                                this.WriteTcpClosingEvent(host, portUsage[host]);
                                                break;
                                            case TcpState.LastAck:
                                                this.WriteTcpLastAckEvent(host, portUsage[host]);
                                                break;
                                            case TcpState.TimeWait:
                                                this.WriteTcpTimeWaitEvent(host, portUsage[host]);
                                                break;
                                            case TcpState.DeleteTcb:
                                                this.WriteTcpDeleteTcbEvent(host, portUsage[host]);
                                                break;
                                        }
                                    }
                                }
                            }
                        }
                        finally
                        {
                            _lock.ExitReadLock();
                        }
                    }
                }
                catch (Exception)
                {
                    // We don't really care if there's an exception.
                }
            };

            // Any exception inside a tick is swallowed, so one failed snapshot does not stop later
            // ticks.
            _timer.Start();
        }

        /// <summary>
        /// Collects the current snapshot of ports used and their state.
        /// </summary>
        /// <returns><see cref="Dictionary{TKey, TValue}"/>.</returns>
        public static Dictionary<TcpState, Dictionary<string, int>> GetUpdatedPortUsage()
        {
            // Snapshot for creating a staging dictionary.
            var snapshot = IPGlobalProperties.GetIPGlobalProperties().GetActiveTcpConnections();

            // Staging dictionary for building up the cache.
            Dictionary<TcpState, Dictionary<string, int>>? staging = new Dictionary<TcpState, Dictionary<string, int>>();

            foreach (var entry in snapshot)
            {
                string key;

                try
                {
                    // DnsHelper is called from the timer thread; it returns false quickly for
                    // addresses whose lookup failed before.
                    if (DnsHelper.TryGetHostEntry(entry.RemoteEndPoint.Address, out var destinationHost))
                    {
                        key = $"{destinationHost.HostName}:{entry.RemoteEndPoint.Port}";
                    }
                    else
                    {
                        key = $"{entry.RemoteEndPoint.Address}:{entry.RemoteEndPoint.Port}";
                    }
                }
                catch (Exception)
                {
                    // Any other lookup exception falls back to the address form of the key, so a
                    // connection is always counted.
                    key = $"{entry.RemoteEndPoint.Address}:{entry.RemoteEndPoint.Port}";
                }

                // The first connection in a state creates that state's inner dictionary with a
                // count of 1; later ones add to or create their own host key.
                if (!staging.ContainsKey(entry.State))
                {
                    staging[entry.State] = new Dictionary<string, int>()
                    {
                        { key, 1 },
                    };
                }
                else
                {
                    if (staging[entry.State].ContainsKey(key))
                    {
                        staging[entry.State][key]++;
                    }
                    else
                    {
                        staging[entry.State][key] = 1;
                    }
                }
            }

            // States with no connections are absent from the result, rather than present with an
            // empty map.
            return staging;
        }

        /// <summary>
        /// Occurs when a command comes from an event listener.
        /// </summary>
        /// <param name="command">A <see cref="EventCommandEventArgs"/>.</param>
        protected override void OnEventCommand(EventCommandEventArgs command)
        {
            // Enable restarts a stopped timer; any other command stops it once no listener has the
            // source enabled. A command that comes while the base constructor runs finds no timer
            // yet; the constructor starts it.
            if (command.Command == EventCommand.Enable)
            {
                if (_timer?.Enabled == false)
                {
                    _timer.Start();
                }
            }
            else if (!IsEnabled())
            {
                _timer?.Stop();
            }
        }

        /// <summary>
        /// Writes a TCP closed event.
        /// </summary>
        /// <param name="host">The hostname.</param>
        /// <param name="count">The count.</param>
        [Event(1, Message = "TCP Closed: Host: {0}, Count: {1}", Level = EventLevel.Informational)]
        public void WriteTcpClosedEvent(string host, int count)
            => WriteEvent(1, host, count);

        /// <summary>
        /// Write a TCP listen event.
        /// </summary>
        /// <param name="host">The hostname.</param>
        /// <param name="count">THe count.</param>
        [Event(2, Message = "TCP Listen: Host: {0}, Count: {1}", Level = EventLevel.Informational)]
        public void WriteTcpListenEvent(string host, int count)
            => WriteEvent(2, host, count);

        /// <summary>
        /// Writes a TCP syn sent event.
        /// </summary>
        /// <param name="host">The hostname.</param>
        /// <param name="count">The count.</param>
        [Event(3, Message = "TCP SynSent: Host: {0}, Count: {1}", Level = EventLevel.Informational)]
        public void WriteTcpSynSentEvent(string host, int count)
            => WriteEvent(3, host, count);

        /// <summary>
        /// Writes a TCP syn received event.
        /// </summary>
        /// <param name="host">The hostname.</param>
        /// <param name="count">THe count.</param>
        [Event(4, Message = "TCP SynReceived: Host: {0}, Count: {1}", Level = EventLevel.Informational)]
        public void WriteTcpSynReceivedEvent(string host, int count)
            => WriteEvent(4, host, count);

        /// <summary>
        /// Writes a TCP established event.
        /// </summary>
        /// <param name="host">The hostname.</param>
        /// <param name="count">The count.</param>
        [Event(5, Message = "TCP Established: Host: {0}, Count: {1}", Level = EventLevel.Informational)]
        public void WriteTcpEstablishedEvent(string host, int count)
            => WriteEvent(5, host, count);

        /// <summary>
        /// Writes a TCP fin wait one event.
        /// </summary>
        /// <param name="host">The hostname.</param>
        /// <param name="count">The count.</param>
        [Event(6, Message = "TCP FinWait1: Host: {0}, Count: {1}", Level = EventLevel.Informational)]
        public void WriteTcpFinWait1Event(string host, int count)
            => WriteEvent(6, host, count);

        /// <summary>
        /// Writes a TCP fin wait two event.
        /// </summary>
        /// <param name="host">The hostname.</param>
        /// <param name="count">The count.</param>
        [Event(7, Message = "TCP FinWait2: Host: {0}, Count: {1}", Level = EventLevel.Informational)]
        public void WriteTcpFinWait2Event(string host, int count)
            => WriteEvent(7, host, count);

        /// <summary>
        /// Writes a TCP Close wait event.
        /// </summary>
        /// <param name="host">The hostname.</param>
        /// <param name="count">The count.</param>
        [Event(8, Message = "TCP CloseWait: Host: {0}, Count: {1}", Level = EventLevel.Informational)]
        public void WriteTcpCloseWaitEvent(string host, int count)
            => WriteEvent(8, host, count);

        /// <summary>
        /// Writes a TCP Closing event.
        /// </summary>
        /// <param name="host">The hostname.</param>
        /// <param name="count">The count.</param>
        [Event(9, Message = "TCP Closing: Host: {0}, Count: {1}", Level = EventLevel.Informational)]
        public void WriteTcpClosingEvent(string host, int count)
            => WriteEvent(9, host, count);

        /// <summary>
        /// Writes a TCP last ack event.
        /// </summary>
        /// <param name="host">The hostname.</param>
        /// <param name="count">The count.</param>
        [Event(10, Message = "TCP LastAck: Host: {0}, Count: {1}", Level = EventLevel.Informational)]
        public void WriteTcpLastAckEvent(string host, int count)
            => WriteEvent(10, host, count);

        /// <summary>
        /// Writes a TCP time wait event.
        /// </summary>
        /// <param name="host">The hostname.</param>
        /// <param name="count">The count.</param>
        [Event(11, Message = "TCP TimeWait: Host: {0}, Count: {1}", Level = EventLevel.Informational)]
        public void WriteTcpTimeWaitEvent(string host, int count)
            => WriteEvent(11, host, count);

        /// <summary>
        /// Writes a TCP tcb deletion event.
        /// </summary>
        /// <param name="host">The hostname.</param>
        /// <param name="count">THe count.</param>
        [Event(12, Message = "TCP DeleteTcb: Host: {0}, Count: {1}", Level = EventLevel.Informational)]
        public void WriteTcpDeleteTcbEvent(string host, int count)
            => WriteEvent(12, host, count);
    }
}
