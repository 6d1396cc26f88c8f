using Bravarel.Data.Trace;

namespace Bravarel.Data.Configuration
{
    /// <summary>
    /// How a collection was asked for: the kind of file to produce and the trigger that fired, with
    /// the averaged counter value that crossed its threshold. Both trigger fields are null for a
    /// collection no trigger started.
    /// </summary>
    public interface ITraceRequestConfiguration
    {
        TraceFileType TraceFileType { get; set; }

        TraceTriggerType? TriggerType { get; set; }

        decimal? TriggerAverageValue { get; set; }
    }
}
