using Bravarel.Data.Trace;

namespace Bravarel.Profiler.Model.Configuration
{
    /// <summary>
    /// Represents an event action.
    /// </summary>
    public class EventAction
    {
        /// <summary>
        /// Gets the event key.
        /// </summary>
        public string Key => $"{this.EventSource}:{this.DisplayName}";

        /// <summary>
        /// Gets or sets the event source.
        /// </summary>
        public string EventSource { get; set; }

        /// <summary>
        /// Gets or sets the display name.
        /// </summary>
        public string DisplayName { get; set; }

        /// <summary>
        /// Gets or sets the queue depth.
        /// </summary>
        public int? QueueDepth { get; set; } = PerformanceCounterEvaluator.DefaultQueueDepth;

        /// <summary>
        /// Gets or sets the operator. Used for comparison against value.
        /// </summary>
        public string Operator { get; set; }

        /// <summary>
        /// Gets the comparison operator.
        /// </summary>
        public int? ComparisonOperator => this.Operator switch
        {
            ">" => 1,
            "<" => -1,
            "=" => 0,
            _ => throw new InvalidDataException($"Operator '{this.Operator}' unrecognized.")
        };

        /// <summary>
        /// Gets or sets the collection interval.
        /// </summary>
        public int CollectionInterval { get; set; }

        /// <summary>
        /// Gets or sets the threshold value override. If available, this value will be used instead of <see cref="Threshold"/>.
        /// </summary>
        public string ThresholdValueOverride { get; set; }

        /// <summary>
        /// Gets or sets the threshold value.
        /// </summary>
        public float? Threshold { get; set; }

        /// <summary>
        /// Gets or sets the trace flag.
        /// </summary>
        public bool Trace { get; set; }

        /// <summary>
        /// Gets or sets the dump flag.
        /// </summary>
        public bool Dump { get; set; }

        /// <summary>
        /// Gets or sets the <see cref="TraceFileType"/>.
        /// </summary>
        public TraceFileType? TraceFileType { get; set; }

        /// <summary>
        /// Gets or sets the <see cref="TraceTriggerType"/>.
        /// </summary>
        public TraceTriggerType? TraceTriggerType { get; set; }

        /// <summary>
        /// Gets or sets the trace providers.
        /// </summary>
        public string[] TraceProviders { get; set; }

        /// <summary>
        /// Gets or sets the CLR events.
        /// </summary>
        public string[] ClrEvents { get; set; }

        /// <inheritdoc/>
        public override bool Equals(object obj)
        {
            // Two actions are equal when EventSource and DisplayName match, the same pair that
            // forms Key; queue depth, operator and threshold are ignored, so two rules for one
            // counter collapse into one in a set or dictionary.
            if (obj is EventAction action)
            {
                return this.EventSource == action.EventSource
                    && this.DisplayName == action.DisplayName;
            }
            else
            {
                // Null and non-EventAction arguments both end here.
                return false;
            }
        }

        /// <inheritdoc/>
        public override int GetHashCode()
        {
            // The hash uses only the two fields Equals compares, so equal actions always hash
            // alike.
            int hash = 17;
            // The factor is (23 + hash), not the usual hash * 23 + field. With EventSource null
            // this gives 17 * 23 = 391, and the multiplication may wrap around silently, which is
            // harmless for a hash.
            hash *= 23 + (this.EventSource?.GetHashCode() ?? 0);
            // Because each field is multiplied in, swapping EventSource and DisplayName yields the
            // same hash; Equals still tells such pairs apart.
            hash *= 23 + (this.DisplayName?.GetHashCode() ?? 0);

            return hash;
        }
    }
}
