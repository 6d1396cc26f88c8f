/*
 * Checks the profiler's state transition rules by driving a StateChanger through a table of
 * from/to pairs. Each case builds a changer whose current state lives in a local variable and
 * asserts both the returned flag and the resulting state.
 */
using Bravarel.Profiler;
using Bravarel.Profiler.Model;
using Microsoft.Extensions.Logging.Abstractions;

namespace Bravarel.Tests.Profiler;

/// <summary>
/// The profiler's state machine: which moves StateChanger accepts, and that a refused move
/// leaves the state unchanged.
/// </summary>
public class StateChangerTests
{
    /// <summary>
    /// Rows marked true are accepted moves and false rows are refused. For example, Waiting reaches
    /// Collecting only through Checking, so the direct move is refused.
    /// </summary>
    [Theory]
    [InlineData(ProfilerState.Waiting, ProfilerState.Checking, true)]
    [InlineData(ProfilerState.Started, ProfilerState.Checking, true)]
    [InlineData(ProfilerState.Collecting, ProfilerState.Checking, true)]
    [InlineData(ProfilerState.Checking, ProfilerState.Collecting, true)]
    [InlineData(ProfilerState.Collecting, ProfilerState.Writing, true)]
    [InlineData(ProfilerState.Checking, ProfilerState.Waiting, true)]
    [InlineData(ProfilerState.Collecting, ProfilerState.Waiting, true)]
    [InlineData(ProfilerState.Writing, ProfilerState.Waiting, true)]
    [InlineData(ProfilerState.Writing, ProfilerState.Started, true)]
    [InlineData(ProfilerState.Waiting, ProfilerState.Stopped, true)]
    [InlineData(ProfilerState.Collecting, ProfilerState.Stopped, true)]
    [InlineData(ProfilerState.Stopped, ProfilerState.Checking, false)]
    [InlineData(ProfilerState.Waiting, ProfilerState.Collecting, false)]
    [InlineData(ProfilerState.Collecting, ProfilerState.Collecting, false)]
    [InlineData(ProfilerState.Waiting, ProfilerState.Writing, false)]
    [InlineData(ProfilerState.Checking, ProfilerState.Writing, false)]
    [InlineData(ProfilerState.Writing, ProfilerState.Checking, false)]
    [InlineData(ProfilerState.Started, ProfilerState.Waiting, false)]
    public void ChangeState_accepts_only_the_allowed_moves(ProfilerState from, ProfilerState to, bool allowed)
    {
        var state = from;
        // The getter and setter lambdas close over the local, so the final assertion sees whatever
        // the changer writes.
        var changer = new StateChanger(NullLogger<StateChanger>.Instance, from, () => state, s => state = s);

        Assert.Equal(allowed, changer.ChangeState(to));
        // A refused move must leave the state at its start value. For example, Waiting to Writing
        // returns false and the state stays Waiting.
        Assert.Equal(allowed ? to : from, state);
    }
}
