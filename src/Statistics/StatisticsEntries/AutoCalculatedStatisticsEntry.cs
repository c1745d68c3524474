/*
 * Keeps every combat log entry added to a statistic and recomputes on demand: the indexer sums the
 * effective values of entries whose flags include all requested bits and divides by the seconds
 * between the earliest and latest of them. The list is locked on add and on each read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using StoCombatLogHUD.Parsing;

namespace StoCombatLogHUD.Statistics.StatisticsEntries
{
    public class StatisticValue
    {
        public double TotalValue { get; set; }

        public double ValuePerSecond { get; set; }
    }

    public class AutoCalculatedStatisticsEntry : IStatisticsEntry
    {
        private readonly List<CombatLogEntry> combatLogEntries = new List<CombatLogEntry>();

        public void AddCombatLogEntry(CombatLogEntry entry)
        {
            lock (this.combatLogEntries)
            {
                this.combatLogEntries.Add(entry);
            }
        }

        public StatisticValue this[CombatLogEntry.CombatFlags flags]
        {
            get
            {
                var total = 0d;
                var firstTimestamp = default(DateTime);
                var lastTimestamp = default(DateTime);

                lock (this.combatLogEntries)
                {
                    foreach (var entry in this.combatLogEntries.Where(entry => entry.Flags.HasFlag(flags)).OrderBy(entry => entry.Timestamp))
                    {
                        if (firstTimestamp.Ticks == 0)
                        {
                            firstTimestamp = entry.Timestamp;
                        }

                        lastTimestamp = entry.Timestamp;
                        total += entry.GetEffectiveValue();
                    }
                }

                // Entries of 100 at 0 s and 300 at 4 s give 400 total and 100 per second; one
                // entry, or none, gives 0 per second.
                var valuePerSeconds = firstTimestamp == lastTimestamp ? 0 : total / (lastTimestamp - firstTimestamp).TotalSeconds;
                return new StatisticValue { TotalValue = total, ValuePerSecond = valuePerSeconds };
            }
        }

        /// <summary>
        /// Uses the same HasFlag test as the indexer.
        /// </summary>
        public int Count(CombatLogEntry.CombatFlags flags)
        {
            lock (this.combatLogEntries)
            {
                return this.combatLogEntries.Count(entry => entry.Flags.HasFlag(flags));
            }
        }
    }
}
