/*
 * Plain settings holders bound from configuration, with every property nullable.
 * EventActionMapping is the list of rules that the listener turns into evaluators, one per entry.
 */
using System.ComponentModel.DataAnnotations;
using System.Security;

namespace Bravarel.Profiler.Model.Configuration
{
    /// <summary>
    /// EventActionMappingWrapper
    /// </summary>
    public class EventActionMappingWrapper
    {
        public EventActionMapping? EventSourceActions { get; set; }
    }

    /// <summary>
    /// EventActionMapping
    /// </summary>
    public class EventActionMapping : List<EventAction>
    {
        /// <summary>
        /// Entry position matters: the listener uses each entry's index as its evaluator's Order,
        /// and the lowest matched Order sets the trigger.
        /// </summary>
        public EventActionMapping() : base() { }
    }
    /// <summary>
    /// CommonTraceProviders
    /// </summary>
    public class CommonTraceProviders
    {
        public string[]? Providers { get; set; }
    }

    /// <summary>
    /// LogonSecretSetting
    /// </summary>
    public class LogonSecretSetting
    {
        public string? Domain { get; set; }
        public string? UserName { get; set; }
        public string? Password { get; set; }
    }
}
