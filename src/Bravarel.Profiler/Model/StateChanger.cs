/*
 * Checks profiler state changes and adds up the time spent in some states. The state lives
 * elsewhere and is read and written through the GetState and SetState delegates. Each accepted
 * change adds the time since the previous accepted change to the state being left, when Times
 * tracks that state, then restarts the clock and sets the new state.
 */
using Microsoft.Extensions.Logging;

namespace Bravarel.Profiler.Model
{
    /// <summary>
    /// StateChanger
    /// </summary>
    public class StateChanger
    {
        public Func<ProfilerState> GetState { get; }
        public Action<ProfilerState> SetState { get; }

        /// <summary>
        /// Guards the read-modify-write of Times inside ChangeState.
        /// </summary>
        private object _profilerLock = new object();
        /// <summary>
        /// Only these three states gather time; leaving any other state adds nothing.
        /// </summary>
        public Dictionary<ProfilerState, TimeSpan> Times = new Dictionary<ProfilerState, TimeSpan>()
        {
            {ProfilerState.Collecting, default},
            {ProfilerState.Writing, default},
            {ProfilerState.Checking, default},
        };

        private readonly ILogger<StateChanger> _logger = null!;
        /// <summary>
        /// Null until the first accepted change, so that change adds no time; after it, each
        /// accepted change resets the value.
        /// </summary>
        private DateTime? _changeStart;
        public StateChanger(ILogger<StateChanger> logger, ProfilerState startingState, Func<ProfilerState> getState, Action<ProfilerState> setState)
        {
            _logger = logger;
            GetState = getState;
            SetState = setState;
        }
        /// <summary>
        /// Valid transitions: Started and Stopped can be entered from any state; Checking from Waiting, Started
        /// or Collecting; Collecting only from Checking; Writing only from Collecting; and Waiting
        /// from Checking, Collecting or Writing. A rejected change is logged and returns false
        /// without changing the state.
        /// </summary>
        public bool ChangeState(ProfilerState state)
        {
            var result = false;

            // Read once, so the transition check and the time entry both use this same value.
            var currentState = GetState.Invoke();
            // Any target without a case here leaves result false and is rejected.
            switch (state)
            {
                case ProfilerState.Checking:
                    result = currentState == ProfilerState.Waiting
                            || currentState == ProfilerState.Started
                            || currentState == ProfilerState.Collecting;
                    break;
                case ProfilerState.Collecting:
                    result = currentState == ProfilerState.Checking;
                    break;
                case ProfilerState.Writing:
                    result = currentState == ProfilerState.Collecting;
                    break;
                case ProfilerState.Waiting:
                    result = currentState == ProfilerState.Checking
                            || currentState == ProfilerState.Collecting
                            || currentState == ProfilerState.Writing;
                    break;
                case ProfilerState.Started:
                case ProfilerState.Stopped:
                    result = true;
                    break;
            }

            if (result)
            {
                if (_changeStart != null)
                {
                    // This is the time since the last accepted change: if Checking was entered and
                    // Collecting is requested 2.5 seconds later, 2.5 seconds are added to
                    // Times[Checking].
                    var change = DateTime.UtcNow.Subtract(_changeStart.Value);

                    lock (_profilerLock)
                    {
                        if (Times.TryGetValue(currentState, out TimeSpan time))
                        {
                            var timeValue = time.Add(change);
                            Times[currentState] = timeValue;
                            _logger.LogDebug($"Adding {change.ToString()} to profiler state time {Enum.GetName(typeof(ProfilerState), currentState)}. Now {timeValue}.");
                        }
                    }

                    // The clock restarts at the change, so the new state's time is counted from
                    // here.
                    _changeStart = DateTime.UtcNow;
                }
                else
                {
                    _changeStart = DateTime.UtcNow;
                }

                _logger.LogDebug("State changing from " + Enum.GetName(typeof(ProfilerState), currentState) + " to " + Enum.GetName(typeof(ProfilerState), state));
                // The new state is set only after the time of the old one has been added.
                SetState(state);
            }
            else
            {
                // A rejected change touches neither the state nor the clock.
                _logger.LogError("Invalid state change attemped from " + Enum.GetName(typeof(ProfilerState), currentState) + " to " + Enum.GetName(typeof(ProfilerState), state));
            }

            return result;
        }
    }
}
