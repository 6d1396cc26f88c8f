/*
 * Holds the combined collection request that matched rules are folded into: dump and trace flags,
 * the trace file format, the providers and CLR events to enable, and the order, type and value of
 * the trigger. It is a mutable struct, so a copy gets its own flags but shares the same two list
 * objects.
 */
using Bravarel.Data.Trace;

namespace Bravarel.Profiler.Model
{
    /// <summary>
    /// CollectionAggregate
    /// </summary>
    public struct CollectionAggregate
    {
        /// <summary>
        /// This runs for new CollectionAggregate() only; a default value skips it, which leaves
        /// TraceFileType null and both lists null.
        /// </summary>
        public CollectionAggregate()
        {
            CollectDump = false;
            CollectTrace = false;
            TraceFileType = Bravarel.Data.Trace.TraceFileType.Chromium;
            Providers = new List<string>();
            ClrEvents = new List<string>();
            // Zero means no trigger type has been set yet, and Aggregate assigns the first one it
            // meets.
            TriggerType = 0;
            TriggerOrder = null;
            LastTriggerValue = 0m;
        }

        public bool CollectDump { get; set; }
        public bool CollectTrace { get; set; }
        public TraceFileType? TraceFileType { get; set; }
        public List<string> Providers { get; set; } = new List<string>();
        public List<string> ClrEvents { get; set; } = new List<string>();
        public TraceTriggerType TriggerType { get; set; }
        public int? TriggerOrder { get; set; }
        public decimal LastTriggerValue { get; set; }

        public override int GetHashCode()
        {
            var hash = 17;
            hash *= 23 + CollectDump.GetHashCode();
            hash *= 23 + CollectTrace.GetHashCode();
            hash *= 23 + TraceFileType.GetHashCode();
            // The lists hash by reference, so aggregates with equal contents in separate lists
            // hash differently; a default aggregate's null lists hash as 0.
            hash *= 23 + (Providers?.GetHashCode() ?? 0);
            hash *= 23 + (ClrEvents?.GetHashCode() ?? 0);
            hash *= 23 + TriggerType.GetHashCode();
            hash *= 23 + TriggerOrder.GetHashCode();
            hash *= 23 + LastTriggerValue.GetHashCode();
            return hash;
        }
    }
}
