/*
 * Holds the evaluators keyed by rule key and answers lookups for incoming counter events. An event
 * lookup builds a key from the source name, a colon and the payload's Name, so it finds an
 * evaluator only where that evaluator's Action.Key is formed the same way. Aggregate combines
 * every evaluator whose rule is met into one CollectionAggregate.
 */
using Bravarel.Profiler.Model.Configuration;
using System.Diagnostics.Tracing;

namespace Bravarel.Profiler.Model
{
    /// <summary>
    /// PerformanceCounterEvaluatorList
    /// </summary>
    public class PerformanceCounterEvaluatorList
    {
        /// <summary>
        /// The caller's dictionary is stored, not copied, and the listener reads it directly
        /// through this field.
        /// </summary>
        internal readonly Dictionary<string, PerformanceCounterEvaluator> _performanceCounterLookups = null!;

        public PerformanceCounterEvaluatorList(Dictionary<string, PerformanceCounterEvaluator> performanceCounterLookups)
        {
            _performanceCounterLookups = performanceCounterLookups;
        }

        public bool ContainsEventSource(string sourceName)
        {
            // The colon keeps one source name from matching another that merely starts with it:
            // "Foo" gives "Foo:", which does not match "FooBar:cpu".
            var keyPrefix = sourceName + ":";
            return _performanceCounterLookups.Any(pce => pce.Key.StartsWith(keyPrefix));
        }

        /// <summary>
        /// The ref argument is passed on as out, so it is overwritten, and set to null when the key
        /// is absent.
        /// </summary>
        public bool TryGetValue(EventAction eventAction, ref PerformanceCounterEvaluator? performanceCounterEvaluator)
            => _performanceCounterLookups.TryGetValue(eventAction.Key, out performanceCounterEvaluator);

        /// <summary>
        /// Returns whether the payload has a Name, not whether an evaluator was found, so callers
        /// must still null-check the evaluator. A payload from source System.Runtime with Name
        /// cpu-usage gives the key System.Runtime:cpu-usage.
        /// </summary>
        public bool TryGetValue(EventWrittenEventArgs eventWrittenEventArgs, IDictionary<string, object?> eventPayload, out string? counterKey, ref PerformanceCounterEvaluator? performanceCounterEvaluator)
        {
            var counterNameFound = eventPayload.TryGetValue("Name", out object? counterNameValue);
            if (counterNameFound)
            {
                counterKey = $"{eventWrittenEventArgs.EventSource.Name}:{counterNameValue}";
                _performanceCounterLookups.TryGetValue(counterKey, out performanceCounterEvaluator);
            }
            else
            {
                counterKey = null;
                performanceCounterEvaluator = null;
            }

            return counterNameFound;
        }

        public CollectionAggregate Aggregate()
        {
            // Folds every evaluator whose threshold is currently met into one request. Dump and
            // Trace are ORed together, each rule adds the providers and CLR events not held yet,
            // and the lowest Order decides TraceFileType and LastTriggerValue.
            return _performanceCounterLookups.Values
                .Where(pce => pce.ShouldCollect)
                .Aggregate(new CollectionAggregate(), (result, pce) =>
                {
                    result.CollectDump = result.CollectDump || pce.Action.Dump;
                    result.CollectTrace = result.CollectTrace || pce.Action.Trace;

                    // Except also drops repeats inside the rule's own list, so each name is added
                    // only once.
                    var clrEvents = pce.Action.ClrEvents?.Except(result.ClrEvents).ToList();
                    var providers = pce.Action.TraceProviders?.Except(result.Providers).ToList();

                    if (clrEvents != null && clrEvents.Any())
                    {
                        result.ClrEvents.AddRange(clrEvents);
                    }

                    if (providers != null && providers.Any())
                    {
                        result.Providers.AddRange(providers);
                    }

                    // The comparison is strictly greater, so on an equal Order the earlier
                    // evaluator keeps the trigger. If rules with Order 2 and then Order 0 both
                    // match, Order 0 takes over and its ThresholdValue becomes LastTriggerValue.
                    if (!result.TriggerOrder.HasValue || (result.TriggerOrder.HasValue && result.TriggerOrder.Value > pce.Order))
                    {
                        result.TriggerOrder = pce.Order;
                        result.LastTriggerValue = (decimal)(pce.ThresholdValue ?? 0f);

                        // If the winning rule sets no file type, the value already held stays,
                        // starting from the Chromium default.
                        if (pce.Action.TraceFileType != null)
                        {
                            result.TraceFileType = pce.Action.TraceFileType.Value;
                        }
                    }

                    // The trigger types of all matched rules are combined with bitwise OR;
                    // assigning while the value is zero gives the same result as OR into zero.
                    if (pce.Action.TraceTriggerType.HasValue)
                    {
                        if (result.TriggerType == 0)
                        {
                            result.TriggerType = pce.Action.TraceTriggerType.Value;
                        }
                        else
                        {
                            result.TriggerType |= pce.Action.TraceTriggerType.Value;
                        }
                    }
                    return result;
                });
        }
    }
}
