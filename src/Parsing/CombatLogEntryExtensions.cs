/*
 * Classifies parsed entries for the statistics: healing or damage to shields or hull, pet sources,
 * absolute values and damage reduction.
 */
using System.Linq;

namespace StoCombatLogHUD.Parsing
{
    public static class CombatLogEntryExtensions
    {
        public enum CombatLogEntryType
        {
            ShieldHealing,
            HullHealing,
            ShieldDamage,
            HullDamage
        }

        /// <summary>
        /// A base magnitude that truncates to 0 marks healing, split by the type "Shield" or
        /// "HitPoints". Everything else counts as damage: shield damage for "Shield" and hull
        /// damage for any other type, including a zero-base entry of another type.
        /// </summary>
        public static CombatLogEntryType GetCombatLogEntryType(this CombatLogEntry combatLogEntry)
        {
            if ((int)combatLogEntry.BaseMagnitude == 0)
            {
                if (combatLogEntry.Type == "Shield")
                {
                    return CombatLogEntryType.ShieldHealing;
                }
                if (combatLogEntry.Type == "HitPoints")
                {
                    return CombatLogEntryType.HullHealing;
                }
            }

            if (combatLogEntry.Type == "Shield")
            {
                return CombatLogEntryType.ShieldDamage;
            }

            return CombatLogEntryType.HullDamage;
        }

        public static bool IsPetEntry(this CombatLogEntry combatLogEntry)
        {
            var petNameMarkers = new[] { "_Pet_", "_Pet]", "_Satellite_", "_Distress_Call_", "_Photonic_Fleet_" };
            return petNameMarkers.Any(petName => combatLogEntry.Source.InternalName.Contains(petName));
        }

        public static double GetEffectiveValue(this CombatLogEntry combatLogEntry)
        {
            return combatLogEntry.Magnitute < 0.0d ? -combatLogEntry.Magnitute : combatLogEntry.Magnitute;
        }

        public static double GetEffectiveDamageReduction(this CombatLogEntry combatLogEntry)
        {
            // Example: a magnitude of 200 and a base of 150 give 1 - 150/200 = 0.25. If either
            // value truncates to 0, as 0.6 does, the result is 0, which also avoids dividing by
            // zero.
            return (int)combatLogEntry.Magnitute != 0 && (int)combatLogEntry.BaseMagnitude != 0 ? 1.0d - (combatLogEntry.BaseMagnitude / combatLogEntry.Magnitute) : 0.0d;
        }
    }
}
