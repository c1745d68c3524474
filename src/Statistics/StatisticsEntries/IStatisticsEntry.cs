using StoCombatLogHUD.Parsing;

namespace StoCombatLogHUD.Statistics.StatisticsEntries
{
    /// <summary>
    /// Entry containing combat statistics.
    /// </summary>
    public interface IStatisticsEntry
    {
        /// <summary>
        /// Gets the combat statistics for a given set of combat <paramref name="flags"/>.
        /// </summary>
        /// <param name="flags">The combat flags to display statistics for.</param>
        /// <returns>The combat statistics.</returns>
        StatisticValue this[CombatLogEntry.CombatFlags flags] { get; }

        /// <summary>
        /// Gets the total number of combat events matching a combat <paramref name="flags"/>.
        /// </summary>
        /// <param name="flags">The combat flags to display statistics for.</param>
        /// <returns>The number of events matching the flags</returns>
        int Count(CombatLogEntry.CombatFlags flags);
    }
}
