/*
 * Holds one player's damage and healing totals and routes each combat log entry into them by entry
 * type. Healing entries add to the total and to the shield or hull bucket; damage entries add to
 * the total, to either the pet bucket or the shield or hull bucket, and may raise the peak.
 * Entries of any other type change nothing.
 */
using StoCombatLogHUD.Parsing;
using StoCombatLogHUD.Statistics.StatisticsEntries;

namespace StoCombatLogHUD.Statistics
{
    public class PlayerStatistics
    {
        public AutoCalculatedStatisticsEntry TotalDamage { get; private set; }

        public StaticStatisticsEntry PeakDamage { get; private set; }

        public AutoCalculatedStatisticsEntry DamageToHull { get; private set; }

        public AutoCalculatedStatisticsEntry DamageToShields { get; private set; }

        public AutoCalculatedStatisticsEntry PetDamage { get; private set; }

        public AutoCalculatedStatisticsEntry TotalHealing { get; private set; }

        public AutoCalculatedStatisticsEntry HullHealing { get; private set; }

        public AutoCalculatedStatisticsEntry ShieldHealing { get; private set; }

        /// <summary>
        /// Every bucket starts empty so UpdateFromCombatLogEntry can add to any of them without
        /// null checks; peak damage starts at zero.
        /// </summary>
        public PlayerStatistics()
        {
            TotalDamage = new AutoCalculatedStatisticsEntry();
            DamageToHull = new AutoCalculatedStatisticsEntry();
            DamageToShields = new AutoCalculatedStatisticsEntry();
            PetDamage = new AutoCalculatedStatisticsEntry();
            TotalHealing = new AutoCalculatedStatisticsEntry();
            HullHealing = new AutoCalculatedStatisticsEntry();
            ShieldHealing = new AutoCalculatedStatisticsEntry();

            PeakDamage = new StaticStatisticsEntry();
        }
    }

    public static class PlayerStatisticsExtensions
    {
        public static void UpdateFromCombatLogEntry(this PlayerStatistics playerStatistics, CombatLogEntry combatLogEntry)
        {
            switch (combatLogEntry.GetCombatLogEntryType())
            {
                case CombatLogEntryExtensions.CombatLogEntryType.ShieldHealing:
                    playerStatistics.TotalHealing.AddCombatLogEntry(combatLogEntry);
                    playerStatistics.ShieldHealing.AddCombatLogEntry(combatLogEntry);
                    break;
                case CombatLogEntryExtensions.CombatLogEntryType.HullHealing:
                    playerStatistics.TotalHealing.AddCombatLogEntry(combatLogEntry);
                    playerStatistics.HullHealing.AddCombatLogEntry(combatLogEntry);
                    break;
                case CombatLogEntryExtensions.CombatLogEntryType.ShieldDamage:
                    // TotalDamage counts pet hits too: a 500-point pet hit on shields adds 500 to
                    // TotalDamage and PetDamage and leaves DamageToShields unchanged.
                    playerStatistics.TotalDamage.AddCombatLogEntry(combatLogEntry);

                    if (combatLogEntry.IsPetEntry())
                    {
                        playerStatistics.PetDamage.AddCombatLogEntry(combatLogEntry);
                    }
                    else
                    {
                        playerStatistics.DamageToShields.AddCombatLogEntry(combatLogEntry);
                    }

                    // Called for pet and non-pet hits alike, so the peak can come from a pet.
                    playerStatistics.ConditionallyUpdatePeakDamageStatistics(combatLogEntry);
                    break;

                case CombatLogEntryExtensions.CombatLogEntryType.HullDamage:
                    // Same split as shield damage, with non-pet hits going to DamageToHull.
                    playerStatistics.TotalDamage.AddCombatLogEntry(combatLogEntry);

                    if (combatLogEntry.IsPetEntry())
                    {
                        playerStatistics.PetDamage.AddCombatLogEntry(combatLogEntry);
                    }
                    else
                    {
                        playerStatistics.DamageToHull.AddCombatLogEntry(combatLogEntry);
                    }

                    playerStatistics.ConditionallyUpdatePeakDamageStatistics(combatLogEntry);
                    break;
            }
        }

        /// <summary>
        /// Keeps the largest single effective damage value seen: from zero, hits of 300, 800 and
        /// 200 leave the peak at 800, and values of zero or below never raise it.
        /// </summary>
        private static void ConditionallyUpdatePeakDamageStatistics(this PlayerStatistics playerStatistics, CombatLogEntry combatLogEntry)
        {
            var effectiveValue = combatLogEntry.GetEffectiveValue();

            if (effectiveValue > playerStatistics.PeakDamage.TotalValue)
            {
                playerStatistics.PeakDamage.TotalValue = effectiveValue;
            }
        }
    }
}
