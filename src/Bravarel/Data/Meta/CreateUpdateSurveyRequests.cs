/*
 * Survey timing enums numbered as powers of two: Frequency runs from 1 to 8 and Periodicity from 1
 * to 64.
 */
namespace Bravarel.Data.Meta
{
    public enum Frequency
    {
        MultipleTimesPerDay = 1,
        SameTimeEveryDay = 2,
        Sporadically = 4,
        NotSure = 8
    }

    public enum Periodicity
    {
        HighLoadTimes = 1,
        SpecificTimesOfTheMonth = 2,
        SpecificDaysOfTheWeek = 4,
        Daily = 8,
        Weekl = 16,
        Sporadically = 32,
        NotSure = 64
    }
}
