/*
 * Checks counter rules in isolation. The Evaluator helper builds a PerformanceCounterEvaluator
 * from an EventAction and an order, then feeds it values through SetCurrentValue, so the rule
 * keeps the last QueueDepth values. The first tests read ShouldCollect and LastValue from single
 * rules. The last two build a PerformanceCounterEvaluatorList keyed by each action's Key and check
 * that Aggregate merges only the rules whose ShouldCollect holds. The idle rule in each set never
 * holds, because its value 50 does not exceed 100.
 */
using Bravarel.Data.Trace;
using Bravarel.Profiler.Model;
using Bravarel.Profiler.Model.Configuration;

namespace Bravarel.Tests.Profiler;

/// <summary>
/// The counter rules: PerformanceCounterEvaluator's threshold value and operators, and
/// PerformanceCounterEvaluatorList.Aggregate folding the rules that hold.
/// </summary>
public class EvaluatorTests
{
    private static PerformanceCounterEvaluator Evaluator(string name, string op, float threshold, int order = 0,
        int depth = 10, string? thresholdOverride = null, params float[] values)
    {
        // The null-forgiving operator on ThresholdValueOverride only silences nullable warnings: a
        // null override is passed through, and with it the rule compares the average.
        var evaluator = new PerformanceCounterEvaluator(new EventAction
        {
            EventSource = "Test",
            DisplayName = name,
            Operator = op,
            Threshold = threshold,
            QueueDepth = depth,
            ThresholdValueOverride = thresholdOverride!,
        }, order);
        foreach (var value in values)
        {
            evaluator.SetCurrentValue(value);
        }
        return evaluator;
    }

    // Values 3, 6, 9: Average = 18 / 3 values = 6, Total = 18; with depth 2 only 6 and 9 stay.
    [Theory]
    [InlineData(10, null, ">", 5.9f, true)]
    [InlineData(10, null, ">", 6f, false)]
    [InlineData(10, null, "<", 6.1f, true)]
    [InlineData(10, null, "<", 6f, false)]
    [InlineData(10, null, "=", 6f, true)]
    [InlineData(10, null, "=", 18f, false)]
    [InlineData(10, "Total", "=", 18f, true)]
    [InlineData(2, "Total", "=", 15f, true)]
    [InlineData(2, null, "=", 7.5f, true)]
    public void ShouldCollect_compares_average_over_depth_or_total(int depth, string? thresholdOverride, string op, float threshold, bool expected)
    {
        // Row by row, 6 > 5.9 holds but 6 > 6 doesn't, and 6 < 6.1 holds. = matches the average 6
        // and not the total 18 unless the override is Total. With depth 2 the total is 15 and the
        // average is 7.5.
        var evaluator = Evaluator("c", op, threshold, depth: depth, thresholdOverride: thresholdOverride, values: [3, 6, 9]);

        Assert.Equal(expected, evaluator.ShouldCollect);
    }

    [Fact]
    public void LastValue_is_the_newest_and_hashes_hold_as_values_arrive()
    {
        var evaluator = Evaluator("c", ">", 1);
        // The evaluator is added to the set before its values change, so finding it afterwards
        // shows its hash doesn't depend on the values it holds.
        var set = new HashSet<PerformanceCounterEvaluator> { evaluator };
        foreach (var value in new float[] { 3, 6, 9 })
        {
            evaluator.SetCurrentValue(value);
        }

        Assert.Equal(9f, evaluator.LastValue);
        Assert.Contains(evaluator, set);
        // Two default CollectionAggregate values hash alike, so an aggregate with no fields set
        // gives a repeatable hash.
        Assert.Equal(default(CollectionAggregate).GetHashCode(), default(CollectionAggregate).GetHashCode());
    }

    [Fact]
    public void ShouldCollect_throws_on_an_unknown_operator()
    {
        var evaluator = Evaluator("c", ">=", 1, values: [5]);

        // Building the rule and feeding it 5 don't throw, so the unknown operator is only rejected
        // when ShouldCollect is read.
        Assert.Throws<InvalidDataException>(() => evaluator.ShouldCollect);
    }

    [Fact]
    public void Aggregate_ors_dump_trace_trigger_flags_providers_and_clr_events_of_the_rules_that_hold()
    {
        var traceRule = Evaluator("trace", ">", 1, values: [50]);
        traceRule.Action.Trace = true;
        traceRule.Action.TraceTriggerType = (TraceTriggerType)2;
        traceRule.Action.TraceProviders = ["Microsoft-Windows-DotNETRuntime", "System.Net.Http"];
        traceRule.Action.ClrEvents = ["gc"];
        var triggerRule = Evaluator("trigger", ">", 1, values: [50]);
        triggerRule.Action.TraceTriggerType = (TraceTriggerType)4;
        triggerRule.Action.TraceProviders = ["System.Net.Http", "System.Net.Sockets"];
        triggerRule.Action.ClrEvents = ["gc", "exception"];
        var idleRule = Evaluator("idle", ">", 100, values: [50]);
        idleRule.Action.Dump = true;
        idleRule.Action.TraceTriggerType = (TraceTriggerType)8;
        idleRule.Action.TraceProviders = ["Idle"];
        // ToDictionary throws on a duplicate key, so each rule here needs a distinct Action.Key.
        var list = new PerformanceCounterEvaluatorList(new[] { traceRule, triggerRule, idleRule }.ToDictionary(e => e.Action.Key));

        // The trace and trigger rules hold (50 > 1) and idle does not (50 > 100 fails). So
        // CollectDump stays false despite idle's Dump flag, and the trigger types give 2 OR 4 = 6
        // without idle's 8. The providers and CLR events are the de-duplicated union of the two
        // holding rules.
        var aggregate = list.Aggregate();

        Assert.False(aggregate.CollectDump);
        Assert.True(aggregate.CollectTrace);
        Assert.Equal((TraceTriggerType)6, aggregate.TriggerType);
        // Both sides are compared after sorting, so only membership is checked, not order.
        Assert.Equal(new[] { "Microsoft-Windows-DotNETRuntime", "System.Net.Http", "System.Net.Sockets" }, aggregate.Providers.Order());
        Assert.Equal(new[] { "exception", "gc" }, aggregate.ClrEvents.Order());
    }

    [Fact]
    public void Aggregate_takes_the_trace_file_type_and_value_of_the_lowest_order_that_holds()
    {
        var rules = new[]
        {
            Evaluator("a", ">", 1, order: 2, values: [50]),
            Evaluator("b", ">", 1, order: 0, depth: 1, values: [70]),
            Evaluator("c", ">", 1, order: 1, values: [50]),
            Evaluator("idle", ">", 100, order: -1, values: [50]),
        };
        rules[0].Action.TraceFileType = TraceFileType.Chromium;
        rules[1].Action.TraceFileType = TraceFileType.netperf;
        rules[2].Action.TraceFileType = TraceFileType.Chromium;
        rules[3].Action.TraceFileType = TraceFileType.Dump;

        // Of the holding rules, b has the lowest order, 0, and its depth of 1 keeps only 70, so
        // its netperf type and value 70 win. Idle's order of -1 is lower, but the rule doesn't
        // hold, so it is skipped.
        var aggregate = new PerformanceCounterEvaluatorList(rules.ToDictionary(e => e.Action.Key)).Aggregate();

        Assert.Equal(0, aggregate.TriggerOrder);
        Assert.Equal(TraceFileType.netperf, aggregate.TraceFileType);
        Assert.Equal(70m, aggregate.LastTriggerValue);
    }
}
