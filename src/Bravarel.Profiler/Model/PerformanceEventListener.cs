/*
 * Listens to runtime event sources and turns their counter events into threshold checks. Each
 * newly reported source is recorded and restarts a one-shot timer. Once no new source has appeared
 * for 2 seconds, initialization enables only the sources the rules name, with a counter interval,
 * and disables the rest. After that, each EventCounters payload's Mean or Increment goes to the
 * matching evaluator, and ThresholdExceeded is raised whenever that rule is met; pause and resume
 * stop and restart this handling.
 */
using Microsoft.Extensions.Logging;
using Bravarel.Profiler.Model.Configuration;
using System.Collections.Concurrent;
using System.Diagnostics.Tracing;
using System.Timers;

namespace Bravarel.Profiler.Model
{
    /// <summary>
    /// PerformanceEventListener
    /// </summary>
    public class PerformanceEventListener : EventListener, IPerformanceEventEvaluator
    {
        /// <summary>
        /// Each listener has its own timer, so it initializes only its own sources. Because
        /// AutoReset is false it fires once, 2 seconds after the last restart.
        /// </summary>
        readonly System.Timers.Timer _initializerTimer = new System.Timers.Timer(2000) { AutoReset = false };

        /// <summary>
        /// This is assigned in the constructor body, so it is null in any callback that runs before
        /// that.
        /// </summary>
        public readonly PerformanceCounterEvaluatorList CounterEvaluators;
        private readonly ILogger<PerformanceEventListener> _logger = null!;

        public event EventHandler<PerformanceCounterEvaluator> ThresholdExceeded = null!;

        /// <summary>
        /// Set only after a run of initialization finishes without throwing.
        /// </summary>
        public bool IsInitialized { get; private set; } = false;

        /// <summary>
        /// Keyed by source name, and TryAdd keeps the first source seen for each name. The field
        /// initializer creates it, so it already exists when the base constructor reports existing
        /// sources.
        /// </summary>
        private ConcurrentDictionary<string, EventSource>? _sources = new ConcurrentDictionary<string, EventSource>();
        /// <summary>
        /// Each rule's position in the mapping becomes its Order, and ToDictionary throws if two
        /// rules have the same Key. Starting the timer here makes initialization run even if no
        /// source is created after construction.
        /// </summary>
        public PerformanceEventListener(ILogger<PerformanceEventListener> logger, EventActionMapping eventActionMappings)
        {
            _logger = logger;

            var settingsLookup = eventActionMappings!
                .Select((counter, index) => new PerformanceCounterEvaluator(counter, index))
                .ToDictionary(performanceCounterEvaluator => performanceCounterEvaluator.Action.Key, performanceCounterEvaluator => performanceCounterEvaluator);

            CounterEvaluators = new PerformanceCounterEvaluatorList(settingsLookup);

            _initializerTimer.Elapsed += InitializerTimer_Elapsed;
            _initializerTimer.Start();
        }

  

        private void InitializerTimer_Elapsed(object? sender, ElapsedEventArgs e)
        {
            initializeEvents();
        }

        private void initializeEvents()
        {
            _logger!.LogInformation("PerformanceEventListener initialization starting.");

            // Enabled means recorded sources that some rule names. Missing means rule sources that
            // were never recorded, and these are only logged. Disabled means recorded sources that
            // no rule names.
            var enabledSources = _sources!.Where(kvs => CounterEvaluators!._performanceCounterLookups.Values!.Any(ce => ce.Action.EventSource == kvs.Key!)).ToList();
            var configSources = CounterEvaluators!._performanceCounterLookups.Values!.Select(ce => ce.Action.EventSource!).Distinct();
            var missingSources = configSources!.Where(source => !_sources!.Any(eventSource => eventSource.Key == source)).ToList();
            var disabledSources = _sources!.Where(s => !CounterEvaluators!._performanceCounterLookups.Values!.Any(ce => ce.Action.EventSource == s.Key!)).ToList();

            foreach (var missing in missingSources!)
            {
                _logger.LogWarning($"Source {missing} is missing from the list of available sources.");
            }

            // With no enabled source this throws before anything is enabled, leaving IsInitialized
            // as it was.
            if (enabledSources!.Count == 0)
            {
                throw new InvalidOperationException("No enabled sources found.");
            }

            foreach (var kvp in enabledSources)
            {
                var source = kvp.Value!;

                // A source named by several rules uses the largest CollectionInterval among them;
                // intervals of 1 and 5 give 5.
                var interval = CounterEvaluators!._performanceCounterLookups.Values!
                    .Where(counter => counter.Action.EventSource == source.Name)
                    .Max(c => c.Action.CollectionInterval);

                // Zero is raised to 1 second before being passed on as the counter interval.
                if (interval == 0)
                {
                    _logger.LogInformation($"Source {source.Name} has CollectionInterval set to 0. Resetting to 1.");
                    interval = 1;
                }

                // EventCounterIntervalSec makes the source publish its counters every interval
                // seconds as EventCounters events.
                EnableEvents(source, EventLevel.Verbose, EventKeywords.All, new Dictionary<string, string?>()
                {
                    ["EventCounterIntervalSec"] = interval.ToString(),
                });
            }

            // Recorded sources that no rule uses are switched off on each run.
            foreach (var kvp in disabledSources!)
            {
                _logger.LogDebug("Disabling EventSource " + kvp.Value.Name + ".");
                DisableEvents(kvp.Value);
            }

            _logger.LogInformation("PerformanceEventListener initialization complete.");
            IsInitialized = true;
        }


        protected override void OnEventSourceCreated(EventSource source)
        {
            // The base EventListener constructor reports existing sources before this
            // constructor's body assigns _logger, so those sources are only recorded here.
            // _sources and the timer come from field initializers and already exist at that point.
            if (_logger == null || _sources == null || _initializerTimer == null)
            {
                _sources!.TryAdd(source.Name, source);
                return;
            }

            _logger.LogDebug("Event source created " + source.Name);
            _sources.TryAdd(source.Name, source);

            // Stop then Start restarts the 2-second countdown, so sources created at 0, 1 and 1.5
            // seconds lead to a single initialization at 3.5 seconds. A source created after
            // initialization restarts the timer too, so initialization runs again.
            _initializerTimer.Stop();
            _initializerTimer.Start();
            _logger.LogDebug("Restarting initializer timer.");
        }

        /// <summary>
        /// OnEventWritten checks this first; while it is set, counter values are dropped rather
        /// than queued.
        /// </summary>
        private bool _paused = false;
        internal void pause()
        {
            _paused = true;
        }

        internal void resume()
        {
            _paused = false;
        }

        protected override void OnEventWritten(EventWrittenEventArgs eventData)
        {
            // Only counter payloads are handled; every other event from an enabled source returns
            // here.
            if (_paused || CounterEvaluators == null || !eventData.EventName!.Equals("EventCounters")) { return; }

            // filter out event sources that are not registered in our settings so they don't try to get evaluated
            if (!CounterEvaluators._performanceCounterLookups.Values.Any(ce => ce.Action.EventSource == eventData.EventSource.Name))
            {
                _logger.LogTrace("Event Source " + eventData.EventSource.Name + " should not be collecting.");
                return;
            }

            // With no handler attached, values are not queued either, so the evaluators' windows
            // stay empty.
            if (ThresholdExceeded != null)
            {
                for (int i = 0; i < eventData.Payload!.Count; i++)
                {
                    if (eventData.Payload[i] is IDictionary<string, object?> eventPayload)
                    {
                        // Mean is read first and Increment is the fallback, so a payload that
                        // carries both uses Mean.
                        if (eventPayload.TryGetValue("Mean", out object? meanValue))
                        {
                            PerformanceCounterEvaluator? performanceCounterEvaluator = null;
                            if (CounterEvaluators!.TryGetValue(eventData, eventPayload, out string? counterKey, ref performanceCounterEvaluator))
                            {
                                if (performanceCounterEvaluator != null)
                                {
                                    // The boxed value is unboxed as double before it is narrowed,
                                    // so it must be a boxed double exactly.
                                    performanceCounterEvaluator.SetCurrentValue((float)(double)meanValue!);
                                    // This makes the same choice as ThresholdValue and is computed
                                    // here only for the trace log.
                                    var checkValue = performanceCounterEvaluator.Action.ThresholdValueOverride == "Total" ? performanceCounterEvaluator.Total : performanceCounterEvaluator.Average;

                                    _logger.LogTrace($"Counter {performanceCounterEvaluator.Action.DisplayName} Mean: {meanValue} Value {checkValue}");
                                    if (performanceCounterEvaluator.ShouldCollect)
                                    {
                                        // The event is raised on every sample that meets the rule,
                                        // not only when the value first crosses it.
                                        ThresholdExceeded?.Invoke(this, performanceCounterEvaluator);
                                    }
                                    else
                                    {
                                        _logger.LogTrace($"Threshold {checkValue} does not pass check {performanceCounterEvaluator.Action.Threshold}");
                                    }
                                }
                            }
                        }
                        else if (eventPayload.TryGetValue("Increment", out object? incrementValue))
                        {
                            PerformanceCounterEvaluator? performanceCounterEvaluator = null;
                            if (CounterEvaluators!.TryGetValue(eventData, eventPayload, out string? counterKey, ref performanceCounterEvaluator))
                            {
                                if (performanceCounterEvaluator != null)
                                {
                                    // Follows the same path as the Mean branch, fed with the
                                    // Increment value.
                                    performanceCounterEvaluator.SetCurrentValue((float)(double)incrementValue!);
                                    var checkValue = performanceCounterEvaluator.Action.ThresholdValueOverride == "Total" ? performanceCounterEvaluator.Total : performanceCounterEvaluator.Average;

                                    _logger.LogTrace($"Counter {performanceCounterEvaluator.Action.DisplayName} Increment: {incrementValue} Value {checkValue}");
                                    if (performanceCounterEvaluator.ShouldCollect)
                                    {
                                        ThresholdExceeded?.Invoke(this, performanceCounterEvaluator);
                                    }
                                    else
                                    {
                                        _logger.LogTrace($"Threshold {checkValue} does not pass check {performanceCounterEvaluator.Action.Threshold}");
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
