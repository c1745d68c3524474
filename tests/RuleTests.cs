/*
 * Checks the rules beneath the screens without opening a window. Single lines are parsed from
 * CombatLog.Line text. Statistics come from a real CombatLogParser and CombatLogStatistics reading
 * a temp file in the background, polled until the last line is in.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using StoCombatLogHUD.Configuration;
using StoCombatLogHUD.Parsing;
using StoCombatLogHUD.Statistics;
using StoCombatLogHUD.Statistics.StatisticsEntries;
using StoCombatLogHUD.Toolkit;
using Xunit;
using static StoCombatLogHUD.Parsing.CombatLogEntry;
using static StoCombatLogHUD.Tests.CombatLog;

namespace StoCombatLogHUD.Tests
{
    /// <summary>
    /// The rules the program's features rest on: parsing, names, classification, statistics,
    /// formatting and configuration.
    /// </summary>
    public class RuleTests
    {
        [Fact]
        public void EntryParsesAndWritesBackInItsOwnFormat()
        {
            // The timestamp field holds two-digit date and time parts with tenths of a second.
            // Flags separated by a bar parse into one combined flag value, and ToString must give
            // back the same text.
            var flagged = Line(4, Alice, 300.5, "Critical|Kill", baseMagnitude: 280);
            var entry = FromString(flagged);
            Assert.Equal(new DateTime(2024, 3, 1, 10, 0, 4), entry.Timestamp);
            Assert.Equal(CombatFlags.Critical | CombatFlags.Kill, entry.Flags);
            Assert.Equal(300.5, entry.Magnitute);
            Assert.Equal(flagged, entry.ToString());

            // Empty flags parse as Any, so an entry without flags still counts in the Any totals.
            var plain = Line(5, Alice, -100, baseMagnitude: -90);
            Assert.Equal(CombatFlags.Any, FromString(plain).Flags);
            Assert.Equal(plain, FromString(plain).ToString());

            // An eleventh field makes the line fail to parse rather than being ignored.
            Assert.Throws<FormatException>(() => FromString(plain + ",1"));
        }

        [Fact]
        public void OnlyNamesWithAnAtSignArePlayers()
        {
            // Only a name whose brackets hold an at sign counts as a player.
            var entry = FromString(Line(0, Alice, 1));
            Assert.True(entry.Owner.IsPlayerName());
            Assert.Equal("Alice@alice1", entry.Owner.GetActualName());
            Assert.False(entry.Target.IsPlayerName());
            Assert.Equal("Raider", entry.Target.GetActualName());
        }

        [Fact]
        public void EntriesAreSortedIntoShieldHullPetDamageAndHealing()
        {
            // A negative Shield magnitude with a nonzero base is shield damage, 100. The Phaser
            // hit is hull damage, 200. The pet source turns its 50 into pet damage and keeps it
            // out of hull damage. A negative magnitude with a zero base is healing on the target:
            // 30 on shields and 40 on hull. Totals are 100 + 200 + 50 = 350 for damage and 30 + 40
            // = 70 for healing.
            var statistics = BuildStatistics(
                Line(0, Alice, -100, type: "Shield", baseMagnitude: -90),
                Line(1, Alice, 200, type: "Phaser", baseMagnitude: 180),
                Line(2, Alice, 50, source: "Fighter,C[300 Carrier_Pet_Fighter]"),
                Line(3, Alice, -30, type: "Shield", baseMagnitude: 0, target: Bob),
                Line(4, Alice, -40, type: "HitPoints", baseMagnitude: 0, target: Bob),
                Line(5, Raider, 999, target: Alice));

            // The raider's line has no player owner, so Alice is the only entry.
            var alice = Assert.Single(statistics).Value;
            Assert.Equal(100, alice.DamageToShields[CombatFlags.Any].TotalValue);
            Assert.Equal(200, alice.DamageToHull[CombatFlags.Any].TotalValue);
            Assert.Equal(50, alice.PetDamage[CombatFlags.Any].TotalValue);
            Assert.Equal(350, alice.TotalDamage[CombatFlags.Any].TotalValue);
            Assert.Equal(30, alice.ShieldHealing[CombatFlags.Any].TotalValue);
            Assert.Equal(40, alice.HullHealing[CombatFlags.Any].TotalValue);
            Assert.Equal(70, alice.TotalHealing[CombatFlags.Any].TotalValue);
        }

        [Fact]
        public void FlaggedHitsCountTowardOverallDamage()
        {
            // Damage of 100 + 200 + 100 + 300 = 700 over 10 s gives 70 per second, and the two
            // Critical hits give 500. The percentage counts hits, not damage: two criticals among
            // four hits is 50, where 500 of 700 would be about 71.
            var alice = BuildStatistics(
                Line(0, Alice, -100, type: "Shield", baseMagnitude: -90),
                Line(5, Alice, 200, "Critical", baseMagnitude: 180),
                Line(10, Alice, 100, baseMagnitude: 90),
                Line(10, Alice, 300, "Critical|Kill", baseMagnitude: 280))["Alice@alice1"];

            Assert.Equal(700, alice.TotalDamage[CombatFlags.Any].TotalValue);
            Assert.Equal(70, alice.TotalDamage[CombatFlags.Any].ValuePerSecond);
            Assert.Equal(500, alice.TotalDamage[CombatFlags.Critical].TotalValue);
            Assert.Equal(50, alice.TotalDamage.Percentage(CombatFlags.Critical));
            Assert.Equal(1, alice.TotalDamage.Count(CombatFlags.Kill));
            // Peak is the largest single hit, and hull damage is every hit except the shield one:
            // 200 + 100 + 300 = 600.
            Assert.Equal(300, alice.PeakDamage[CombatFlags.Any].TotalValue);
            Assert.Equal(100, alice.DamageToShields[CombatFlags.Any].TotalValue);
            Assert.Equal(600, alice.DamageToHull[CombatFlags.Any].TotalValue);
        }

        [Fact]
        public void ExportJoinsContinuedLinesAndKeepsEntriesSinceStart()
        {
            var continued = Line(5, Alice, 200);
            // The line is split after its first space, which falls inside the owner's brackets, so
            // the file holds it as two lines that export must join back together.
            var split = continued.IndexOf(' ') + 1;
            var log = Write(Line(0, Alice, 100), continued.Substring(0, split), continued.Substring(split), Line(10, Bob, 300));
            var destination = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".log");

            using (var parser = new CombatLogParser(log))
            {
                // Only entries at or after second 5 are exported, so the line at second 0 is
                // dropped.
                parser.ExportCombatLog(destination, new DateTime(2024, 3, 1, 10, 0, 5));
            }

            Assert.Equal(continued + "\n" + Line(10, Bob, 300) + "\n", File.ReadAllText(destination));
        }

        [Fact]
        public void ValuesBelowOneShowAsADashAndAboveAThousandInK()
        {
            // Values below one show as a dash and the rest with one decimal; 1000 itself stays
            // unabbreviated, and only larger values turn into thousands with a k.
            Assert.Equal("-", GameHelpers.StatisticsValueToString(0.7));
            Assert.Equal("12.3", GameHelpers.StatisticsValueToString(12.34));
            Assert.Equal("1000.0", GameHelpers.StatisticsValueToString(1000));
            Assert.Equal("2.5k", GameHelpers.StatisticsValueToString(2500));
        }

        [Fact]
        public void MissingSettingIsReported()
        {
            RunningGame.WriteConfiguration(new XElement("Other", "x"));

            var exception = Assert.Throws<FileNotFoundException>(() => new MainConfiguration().CombatLogPath);
            // The message names the missing element in quotes.
            Assert.Contains("\"CombatLogPath\"", exception.Message);
        }

        /// <summary>
        /// Parses a log as the program does and returns the statistics once its last line is in.
        /// </summary>
        private static Dictionary<string, PlayerStatistics> BuildStatistics(params string[] lines)
        {
            var last = FromString(lines.Last()).Timestamp;
            using (var parser = new CombatLogParser(Write(lines)))
            using (var statistics = new CombatLogStatistics(parser))
            {
                // Parsing runs in the background after BeginParse, so the statistics are polled
                // every 20 ms until their end timestamp equals the last line's, and the test fails
                // after 20 s.
                parser.BeginParse();
                var stopwatch = Stopwatch.StartNew();
                while (statistics.EndTimeStamp != last)
                {
                    Assert.True(stopwatch.Elapsed < TimeSpan.FromSeconds(20), "the log was not parsed");
                    Thread.Sleep(20);
                }

                return statistics.Statistics;
            }
        }
    }
}
