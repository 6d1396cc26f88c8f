/*
 * Keeps a bounded window of the latest values of one configured counter rule and judges whether
 * its threshold is met. SetCurrentValue appends a value and drops the oldest once the window grows
 * past its depth, and Average, Total, Difference and LastValue read that window. ThresholdValue
 * picks Total or Average, and ShouldCollect compares it with the rule's Threshold. Equality and
 * hashing depend on Action alone.
 */
using Bravarel.Profiler.Model.Configuration;
using System.Collections.Concurrent;

namespace Bravarel.Profiler.Model
{
    public class PerformanceCounterEvaluator
    {
        public const int DefaultQueueDepth = 10;

        public EventAction Action { get; set; } = null!;

        internal ConcurrentQueue<float> _valueQueue = null!;
        /// <summary>
        /// The constructor takes this from the rule's QueueDepth, or uses 10 when that is null.
        /// </summary>
        private readonly int _queueDepth = DefaultQueueDepth;

        /// <summary>
        /// This divides by the number of queued values, at most the configured depth. With depth
        /// 10 and the three values 3, 6 and 9, Average is 18 / 3 = 6.
        /// </summary>
        public float Average => _valueQueue!.Count > 0 ? _valueQueue.Average() : 0;

        /// <summary>
        /// This is the sum of the window, or 0 when it is empty; with the values 3, 6 and 9 it is
        /// 18.
        /// </summary>
        public float Total => _valueQueue!.Count > 0 ? _valueQueue.Aggregate((sum, value) => value + sum) : 0f;

        public int Order { get; set; }

        public float? Difference
        {
            get
            {
                // Returns null until at least three values are queued.
                if (_valueQueue!.Count <= 2)
                {
                    return null;
                }

                // The newest value minus the one before it, from one snapshot of the queue.
                float[] values = _valueQueue.ToArray();
                return values[^1] - values[^2];
            }
        }

        public float? LastValue
        {
            get
            {
                // The tail of the queue is the value most recently set.
                if (_valueQueue.Count > 0)
                {
                    return _valueQueue.Last();
                }

                return null;
            }
        }


        /// <summary>
        /// Any override other than exactly "Total", including null, selects Average, so the result
        /// is never null.
        /// </summary>
        public float? ThresholdValue => Action.ThresholdValueOverride == "Total" ? Total : Average;


        public int? ExitCode { get; private set; }
        /// <summary>
        /// An exit code that has not been set counts as not errored, the same as 0.
        /// </summary>
        public bool HasErrored => (ExitCode ?? 0) != 0;


        public PerformanceCounterEvaluator(EventAction eventAction, int order)
        {
            Action = eventAction;
            _queueDepth = eventAction.QueueDepth ?? DefaultQueueDepth;
            _valueQueue = new ConcurrentQueue<float>();
            Order = order;
        }

        public override bool Equals(object? obj)
        {
            var other = obj as PerformanceCounterEvaluator;
            if (other != null)
            {
                return Action.Equals(other.Action);
            }
            return false;
        }

        public override int GetHashCode()
        {
            // Equals compares only Action, so the hash is Action's alone and stays the same as
            // values arrive.
            return Action.GetHashCode();
        }

        /// <summary>
        /// The exit code can be written only once; a second call throws, whatever the value.
        /// </summary>
        public void SetExitCode(int exitCode)
        {
            if (ExitCode != null)
            {
                throw new InvalidOperationException(nameof(PerformanceCounterEvaluator));
            }

            ExitCode = exitCode;
        }
        /// <summary>
        /// The value is enqueued first and the window trimmed after: with depth 10, the eleventh
        /// value pushes out the oldest, so Count settles at 10.
        /// </summary>
        public void SetCurrentValue(float currentValue)
        {
            _valueQueue.Enqueue(currentValue);
            if (_valueQueue.Count > _queueDepth)
            {
                _valueQueue.TryDequeue(out _);
            }
        }

        public bool ShouldCollect
        {
            get
            {
                // 1 means above, -1 means below and 0 means exactly equal. Any other operator
                // throws on every read, and that also makes Aggregate throw.
                switch (Action.ComparisonOperator)
                {
                    case 1: return ThresholdValue > Action.Threshold;
                    case -1: return ThresholdValue < Action.Threshold;
                    case 0: return ThresholdValue == Action.Threshold;
                    default: throw new InvalidOperationException("Invalid comparison operator.");
                }
            }
        }

        public override string ToString()
        {
            // This shows Action.Operator, which the check itself does not read; ShouldCollect uses
            // ComparisonOperator.
            return $"{Action.EventSource}:{Action.DisplayName} Value {ThresholdValue} {Action.Operator} {Action.Threshold}";
        }
    }
}
