/*
 * Aggregates per-player statistics from the batches a CombatLogParser delivers: each batch moves
 * the overall start and end timestamps and routes player-owned entries into a PlayerStatistics
 * keyed by name. The event handler, the Statistics copy and ResetStatistics all lock the
 * dictionary, since the parser raises its event on a timer thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using StoCombatLogHUD.Parsing;

namespace StoCombatLogHUD.Statistics
{
    /// <summary>
    /// This class just maintains statistics from a combat log.
    /// </summary>
    public class CombatLogStatistics : IDisposable
    {
        public CombatLogParser CombatLogParser { get; private set; }

        public DateTime StartTimeStamp { get; set; }

        public DateTime EndTimeStamp { get; set; }

        /// <summary>
        /// Returns a new dictionary built under the lock; the PlayerStatistics values are the same
        /// objects, not copies.
        /// </summary>
        public Dictionary<string, PlayerStatistics> Statistics
        {
            get
            {
                lock (this.statistics)
                {
                    return this.statistics.ToDictionary(pair => pair.Key, pair => pair.Value);
                }
            }
        }

        private readonly Dictionary<string, PlayerStatistics> statistics = new Dictionary<string, PlayerStatistics>();

        public CombatLogStatistics(CombatLogParser combatLogParserInstance)
        {
            this.CombatLogParser = combatLogParserInstance;
            this.CombatLogParser.CombatLogEntriesChanged += this.UpdateStatistics;
        }

        private void UpdateStatistics(object sender, CombatLogParser.CombatLogEntriesChangedEventArgs args)
        {
            lock (this.statistics)
            {
                foreach (var entry in args.NewEntries)
                {
                    // Zero ticks marks an unset start, so the first entry after construction or
                    // ResetStatistics fixes it; the end follows each entry in arrival order.
                    if (this.StartTimeStamp.Ticks == 0)
                    {
                        this.StartTimeStamp = entry.Timestamp;
                    }

                    this.EndTimeStamp = entry.Timestamp;

                    if (!entry.Owner.IsPlayerName())
                    {
                        continue; // We only care about the player...
                    }

                    // Owners that map to the same actual name accumulate into one
                    // PlayerStatistics.
                    var owner = entry.Owner.GetActualName();

                    if (!this.statistics.ContainsKey(owner))
                    {
                        this.statistics.Add(owner, new PlayerStatistics());
                    }

                    this.statistics[owner].UpdateFromCombatLogEntry(entry);
                }
            }
        }

        public void ResetStatistics()
        {
            lock (this.statistics)
            {
                StartTimeStamp = default(DateTime);
                EndTimeStamp = default(DateTime);

                this.statistics.Clear();
            }
        }

        public void ExportToCombatLog(string filePath)
        {
            // Nothing has arrived since the last reset, so there is no start time to export from.
            if (this.StartTimeStamp.Ticks == 0)
            {
                return;
            }

            CombatLogParser.ExportCombatLog(filePath, this.StartTimeStamp);
        }

        #region IDisposable Support

        public bool IsDisposed { get; private set; }

        public void Dispose()
        {
            if (IsDisposed)
            {
                return;
            }

            this.IsDisposed = true;

            // Stops updates from the parser, which is left running and is not disposed here.
            CombatLogParser.CombatLogEntriesChanged -= UpdateStatistics;
        }

        #endregion
    }
}
