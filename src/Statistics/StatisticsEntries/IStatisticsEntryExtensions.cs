/*
 * Gives matching entries as a percentage of those counted under Any; when both counts are zero,
 * the double division yields NaN.
 */
using StoCombatLogHUD.Parsing;

namespace StoCombatLogHUD.Statistics.StatisticsEntries
{
    public static class IStatisticsEntryExtensions
    {
        public static double Percentage(this IStatisticsEntry statisticsEntry, CombatLogEntry.CombatFlags flags)
        {
            return 100d * statisticsEntry.Count(flags) / statisticsEntry.Count(CombatLogEntry.CombatFlags.Any);
        }
    }
}
