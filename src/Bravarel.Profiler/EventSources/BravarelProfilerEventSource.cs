/*
 * Publishes the profiler's own metrics as .NET event counters under one event source, reached
 * through the static Log instance. Nothing is measured here: when a listener sends Enable,
 * OnEventCommand creates eleven counters whose callbacks read the static Profiler.Counters, so
 * those values must be kept current elsewhere. Time and size values are reported as they stand at
 * each poll, while the four count values are reported as the change since the previous poll. Other
 * commands, such as Disable, are ignored here, so the counters stay registered once created.
 */
using System.Diagnostics.Tracing;

namespace Bravarel.Profiler.EventSources
{
    /// <summary>
    /// Provides Bravarel Performance Profiler-specific event source.
    /// </summary>
    [EventSource(Name = EventSourceName, Guid = "D19DE1BA-C5D7-4B83-B899-F42C1D2A9216")]
    public class BravarelProfilerEventSource : EventSource
    {
        /// <summary>
        /// Provides the log.
        /// </summary>
        public static readonly BravarelProfilerEventSource Log = new BravarelProfilerEventSource();
        /// <summary>
        /// Listeners select this source by this name, so renaming it breaks existing counter
        /// subscriptions.
        /// </summary>
        public const string EventSourceName = "Bravarel.Profiler";
        /// <summary>
        /// Each counter field stays null until the first Enable command and is set only in
        /// OnEventCommand; seven are PollingCounter and four are IncrementingPollingCounter.
        /// </summary>
        private PollingCounter? _profilerCollectionTimeCounter;
        private IncrementingPollingCounter? _profilerCollectionCounter;
        private IncrementingPollingCounter? _profilerErrorCounter;
        private PollingCounter? _profilerTraceTimeCounter;
        private PollingCounter? _profilerDumpTimeCounter;
        private IncrementingPollingCounter? _profilerTraceCounter;
        private IncrementingPollingCounter? _profilerDumpCounter;
        private PollingCounter? _profilerTraceSizeCounter;
        private PollingCounter? _profilerDumpSizeCounter;
        private PollingCounter? _profilerTraceWriteTimeCounter;
        private PollingCounter? _profilerDumpWriteTimeCounter;

        /// <summary>
        /// Occurs when a command comes from an event listener.
        /// </summary>
        /// <param name="command">A <see cref="EventCommandEventArgs"/>.</param>
        protected override void OnEventCommand(EventCommandEventArgs command)
        {
            // Counters are created on the first Enable only; the null checks mean a repeated
            // Enable command reuses the existing counters instead of registering duplicates.
            if (command.Command == EventCommand.Enable)
            {
                // this is a good place to create lazy-initialized EventCounter instances
                if (_profilerCollectionTimeCounter == null)
                {
                    // Polling counters read the callback when the listener's interval fires; each
                    // value comes from the static Profiler.Counters at that moment.
                    this._profilerCollectionTimeCounter = new(
                        "collection-time",
                        this,
                        () => Profiler.Counters.CollectionTime)
                    { DisplayName = "Collection Time", DisplayUnits = "ms" };
                }

                // The first argument is the counter name a listener sees and filters on, so
                // renaming one breaks existing subscriptions to that counter.
                if (_profilerCollectionCounter == null)
                {
                    // Incrementing counters report the change since the previous poll, scaled to a
                    // per-second rate by DisplayRateTimeScale.
                    this._profilerCollectionCounter = new(
                        "collection-count",
                        this,
                        () => Profiler.Counters.CollectionCount)
                    { DisplayName = "Collection Count", DisplayRateTimeScale = new TimeSpan(0, 0, 1) };
                }

                // If ErrorCount goes from 5 to 8 between two one-second polls, the listener sees
                // 3; a total that stops rising shows as 0, not as its current value.
                if (_profilerErrorCounter == null)
                {
                    this._profilerErrorCounter = new(
                        "error-count",
                        this,
                        () => Profiler.Counters.ErrorCount)
                    { DisplayName = "Error Count", DisplayRateTimeScale = new TimeSpan(0, 0, 1) };
                }

                // Trace and dump times are plain polling counters, so each poll reports the
                // millisecond value Profiler.Counters holds at that moment, not a sum over the
                // interval.
                if (_profilerTraceTimeCounter == null)
                {
                    this._profilerTraceTimeCounter = new(
                        "trace-time",
                        this,
                        () => Profiler.Counters.TraceCollectionTimeMs)
                    { DisplayName = "Trace Time", DisplayUnits = "ms" };
                }

                if (_profilerDumpTimeCounter == null)
                {
                    this._profilerDumpTimeCounter = new(
                        "dump-time",
                        this,
                        () => Profiler.Counters.DumpCollectionTimeMs)
                    { DisplayName = "Dump Time", DisplayUnits = "ms" };
                }

                // Trace and dump counts use the same per-second change reporting as
                // collection-count, so a listener sees how many were collected in each interval.
                if (_profilerTraceCounter == null)
                {
                    this._profilerTraceCounter = new(
                        "trace-count",
                        this,
                        () => Profiler.Counters.TraceCollectionCount)
                    { DisplayName = "Trace Count", DisplayRateTimeScale = new TimeSpan(0, 0, 1) };
                }

                if (_profilerDumpCounter == null)
                {
                    this._profilerDumpCounter = new(
                        "dump-count",
                        this,
                        () => Profiler.Counters.DumpCollectionCount)
                    { DisplayName = "Dump Count", DisplayRateTimeScale = new TimeSpan(0, 0, 1) };
                }

                // DisplayUnits only labels the value; the callback must already return megabytes,
                // since no conversion happens here.
                if (_profilerTraceSizeCounter == null)
                {
                    this._profilerTraceSizeCounter = new(
                        "trace-size",
                        this,
                        () => Profiler.Counters.TraceSize)
                    { DisplayName = "Trace Size", DisplayUnits = "MB" };
                }

                if (_profilerDumpSizeCounter == null)
                {
                    this._profilerDumpSizeCounter = new(
                        "dump-size",
                        this,
                        () => Profiler.Counters.DumpSize)
                    { DisplayName = "Dump Size", DisplayUnits = "MB" };
                }

                // Write times are kept apart from the trace and dump collection times above, each
                // read from its own Profiler.Counters property.
                if (_profilerTraceWriteTimeCounter == null)
                {
                    this._profilerTraceWriteTimeCounter = new(
                        "trace-write-time",
                        this,
                        () => Profiler.Counters.TraceWriteTimeMs)
                    { DisplayName = "Trace Write Time", DisplayUnits = "ms" };
                }

                if (_profilerDumpWriteTimeCounter == null)
                {
                    this._profilerDumpWriteTimeCounter = new(
                        "dump-write-time",
                        this,
                        () => Profiler.Counters.DumpWriteTimeMs)
                    { DisplayName = "Dump Write Time", DisplayUnits = "ms" };
                }
            }
        }
    }
}
