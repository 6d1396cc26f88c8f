/*
 * Event data stamped with the UTC time it was created; MachineName is read from the environment on
 * each access.
 */
namespace Bravarel.Profiler.Model.EventArg
{
    /// <summary>
    /// TriggerEventArg
    /// </summary>
    public class TriggerEventArg : EventArgs
    {
        public static string MachineName => Environment.MachineName;
        public readonly DateTime EventTime = DateTime.UtcNow;

        public TriggerEventArg() { }
    }
}
