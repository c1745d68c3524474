/*
 * Holds a total and rate that callers set directly; the indexer ignores its flags and Count always
 * returns one, so Percentage on it always gives 100.
 */
using StoCombatLogHUD.Parsing;

namespace StoCombatLogHUD.Statistics.StatisticsEntries
{
    public class StaticStatisticsEntry : IStatisticsEntry
    {
        public double TotalValue { get; set; }

        public double ValuePerSecond { get; set; }

        public StatisticValue this[CombatLogEntry.CombatFlags flags]
        {
            get
            {
                return new StatisticValue { TotalValue = this.TotalValue, ValuePerSecond = this.ValuePerSecond };
            }
        }

        public int Count(CombatLogEntry.CombatFlags flags)
        {
            return 1;
        }
    }
}
