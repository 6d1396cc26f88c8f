using System;

namespace Bravarel.Data.Trace
{
    /// <summary>
    /// What caused a trace, as bit flags so that several rules firing together can be combined;
    /// the profiler keeps a separate wait per flag. Default stands for a trace with no specific
    /// trigger.
    /// </summary>
    [Flags]
    public enum TraceTriggerType
    {
        Default = 1
    }
}
