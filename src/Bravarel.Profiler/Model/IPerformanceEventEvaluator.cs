namespace Bravarel.Profiler.Model
{
    /// <summary>
    /// Provides a method for evaluating performance (and raising events if necessary
    /// as a result).
    /// </summary>
    public interface IPerformanceEventEvaluator
    {
        /// <summary>
        /// Occurs when a threshold is met.
        /// </summary>
        event EventHandler<PerformanceCounterEvaluator>? ThresholdExceeded;
    }
}
