/*
 * Each test starts the real program on a temporary combat log through RunningGame, then waits on
 * the game loop until the rows, labels or buttons it expects appear, since the log is parsed in
 * the background and results show only in later frames. Buttons and rows are clicked through the
 * window's mouse events, and file and message dialogs are answered through their Windows Forms
 * controls. Lines are appended to the open log to check that the program keeps following it.
 * Disposing the running game exits Main and joins its thread.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using Xunit;
using static StoCombatLogHUD.Tests.CombatLog;

namespace StoCombatLogHUD.Tests
{
    /// <summary>
    /// The program's features, used as a user uses them: Main on the engine's loop, clicks on its window.
    /// </summary>
    public class ProgramTests
    {
        [Fact]
        public void StartListsPlayersByDpsAndFollowsTheLog()
        {
            var malformed = "not a combat log line " + Guid.NewGuid();
            // Bob deals 300 at 0 s and 10 s, so 600 over 10 s gives 60.0 per second, while Alice's
            // 200 gives 20.0, so Bob's row comes first. The GUID keeps the malformed text unique,
            // so finding it in Error.log shows that this run wrote it.
            var log = Write(Line(0, Alice, 100), Line(0, Bob, 300), malformed, Line(10, Bob, 300), Line(10, Alice, 100));

            using (var running = RunningGame.Start(log))
            {
                // The end timestamp reaching second 10 means the last line has been read; the
                // statistics stay null until the program has created them.
                running.WaitFor(() => running.Game.CombatLogStatistics?.EndTimeStamp.Second == 10, "the log's lines");
                running.WaitFor(() => running.TableRows().Length == 2, "the table");
                Assert.Equal(new[] { new[] { "Bob@bob7", "600.0", "60.0" }, new[] { "Alice@alice1", "200.0", "20.0" } }, running.TableRows());
                Assert.Subset(running.Texts().ToHashSet(), new[] { "Begin: 03/01/2024 10:00:00", "End: 03/01/2024 10:00:10", "Tracked: 00:00:10" }.ToHashSet());
                Assert.Contains(malformed, File.ReadAllText("Error.log"));

                // Alice's total becomes 2200, shown as 2.2k, and over 20 s that is 110.0 per
                // second, while Bob's 600 falls to 30.0, so Alice moves to the first row.
                Append(log, Line(20, Alice, 2000));
                running.WaitFor(() => running.TableRows()[0][0] == "Alice@alice1", "the appended line");
                Assert.Equal(new[] { "Alice@alice1", "2.2k", "110.0" }, running.TableRows()[0]);
            }
        }

        [Fact]
        public void MissingLogShowsThatItCouldNotBeOpened()
        {
            // A fresh GUID name in the temp folder is a path at which no file exists.
            using (var running = RunningGame.Start(Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".log")))
            {
                running.WaitFor(() => running.Texts().Contains("Combatlog file could not be opened."), "the error label");
                Assert.Empty(running.TableRows());
            }
        }

        [Fact]
        public void OpenLiveCombatLogReopensTheLogTheConfigurationNames()
        {
            using (var running = RunningGame.Start(Write(Line(0, Alice, 100))))
            {
                running.WaitFor(() => running.TableRows().Length == 1, "the first log");
                // The configuration is rewritten while the program runs, so the click must read it
                // again to find the log that holds only Bob's line.
                RunningGame.WriteConfiguration(new XElement("CombatLogPath", Write(Line(0, Bob, 300))));

                running.Click("Open Live CombatLog");
                running.WaitFor(() => running.TableRows().SingleOrDefault()?[0] == "Bob@bob7", "the configured log");
            }
        }

        [Fact]
        public void ImportReplacesTheLogAndCancelKeepsIt()
        {
            var first = Write(Line(0, Alice, 100));
            using (var running = RunningGame.Start(first))
            {
                running.WaitFor(() => running.TableRows().Length == 1, "the first log");

                running.Click("Import from Combatlog");
                // Cancelling the first dialog must leave the parser on the first log. This is
                // checked while the second dialog is open, before that dialog is answered with a
                // new log.
                running.AnswerFileDialog(null);
                running.Click("Import from Combatlog");
                Assert.Equal(first, running.OnLoop(() => running.Game.CombatLogStatistics.CombatLogParser.LogFilePath));
                running.AnswerFileDialog(Write(Line(0, Bob, 300)));

                running.WaitFor(() => running.TableRows().SingleOrDefault()?[0] == "Bob@bob7", "the imported log");
            }
        }

        [Fact]
        public void ExportWritesTheEntriesSinceBeginOverAnEarlierExport()
        {
            var lines = new[] { Line(0, Alice, 100), Line(10, Bob, 300, "Critical") };
            // The destination is longer than the export, so the exact comparison below also shows
            // that the old content was replaced.
            var destination = Write(new string('x', 5000));
            using (var running = RunningGame.Start(Write(lines)))
            {
                running.WaitFor(() => running.Game.CombatLogStatistics?.EndTimeStamp.Second == 10, "the log's lines");

                running.Click("Export to Combatlog");
                // The save dialog is kept so that the dialog opened after it can be told apart
                // from it and answered with OK.
                var dialog = running.AnswerFileDialog(destination);
                running.AnswerDialog(dialog, controls => "OK");

                // Both lines fall at or after the begin timestamp, so both are written, each
                // ending in a newline.
                running.WaitFor(() => File.ReadAllText(destination) == string.Join("\n", lines) + "\n", "the export");
            }
        }

        [Fact]
        public void CopyToClipboardPutsEachPlayersRatesThere()
        {
            // An empty log has no players, so copying must leave the earlier clipboard text
            // untouched.
            var log = Write();
            using (var running = RunningGame.Start(log))
            {
                running.OnLoop(() => { Clipboard.SetText("before"); return true; });
                running.Click("Copy to Clipboard");
                Assert.Equal("before", running.OnLoop(Clipboard.GetText));

                // Bob's HitPoints lines on himself, with negative magnitude and zero base, are
                // hull healing: 100 over 10 s is 10.0 per second. Alice has no healing, and a
                // value below one shows as a dash.
                Append(log, Line(0, Alice, 100), Line(0, Bob, 300), Line(0, Bob, -50, type: "HitPoints", baseMagnitude: 0, target: Bob), Line(10, Alice, 100), Line(10, Bob, 300), Line(10, Bob, -50, type: "HitPoints", baseMagnitude: 0, target: Bob));
                running.WaitFor(() => running.TableRows().Length == 2 && running.TableRows()[1][2] == "20.0", "the players");
                running.Click("Copy to Clipboard");
                // Players appear by the part after the at sign, in the table's order, joined by a
                // comma and a space.
                Assert.Equal("bob7: 60.0dps 10.0hps, alice1: 20.0dps -hps", running.OnLoop(Clipboard.GetText));
            }
        }

        [Fact]
        public void ClearDisplayEmptiesTheTableButNotTheLog()
        {
            var log = Write(Line(0, Alice, 100), Line(10, Alice, 100));
            var bytes = File.ReadAllBytes(log);
            using (var running = RunningGame.Start(log))
            {
                running.WaitFor(() => running.TableRows().Length == 1, "the log");

                running.Click("Clear Display");
                running.WaitFor(() => running.TableRows().Length == 0, "an empty table");
                Assert.Subset(running.Texts().ToHashSet(), new[] { "Begin: -", "End: -", "Tracked: -" }.ToHashSet());
                // The display is reset to dashes, but the file must stay byte for byte the same.
                Assert.Equal(bytes, File.ReadAllBytes(log));
            }
        }

        [Fact]
        public void ClearLogFileEmptiesTheLogAndCountsNewLines()
        {
            var log = Write(Line(0, Alice, 100), Line(10, Alice, 100));
            using (var running = RunningGame.Start(log))
            {
                running.WaitFor(() => running.TableRows().Length == 1, "the log");

                running.Click("Clear LogFile");
                running.WaitFor(() => running.TableRows().Length == 0, "an empty table");
                // After truncation the program must follow the file from its new start, so the
                // appended line becomes the only row.
                Assert.Equal(0, new FileInfo(log).Length);

                Append(log, Line(20, Bob, 300));
                running.WaitFor(() => running.TableRows().SingleOrDefault()?[0] == "Bob@bob7", "the new line");
            }
        }

        [Fact]
        public void PlayerRowOpensDetailsThatFollowTheLogUntilBack()
        {
            // Damage of 100 + 50 + 300 = 450 over 10 s gives 45.0 per second. One critical hit
            // among three is 33.3 percent, and a percentage has no per-second value, so that cell
            // shows a dash.
            var log = Write(Line(0, Alice, 100), Line(5, Alice, 50, type: "Shield", baseMagnitude: 40), Line(10, Alice, 300, "Critical|Kill"));
            using (var running = RunningGame.Start(log))
            {
                running.WaitFor(() => running.TableRows().Length == 1, "the log");

                running.ClickFirstRow();
                running.WaitFor(() => running.Texts().Contains("Back"), "the details");
                Assert.Contains("Alice@alice1", running.Texts());
                Assert.Equal(
                    new[] { "Kills", "Overall Damage", "Critical Damage", "Critical Hits (%)", "Miss Hits (%)", "Peak Damage", "Damage to Shields", "Damage to Hull", "Pet Damage", "Overall Healing", "Shield Healing", "Hull Healing", "Dummy" },
                    running.TableRows().Select(row => row[0]));
                Assert.Equal(new[] { "Overall Damage", "450.0", "45.0" }, running.TableRows()[1]);
                Assert.Equal(new[] { "Critical Hits (%)", "33.3", "-" }, running.TableRows()[3]);

                Append(log, Line(20, Alice, 650));
                // The total becomes 1100, shown as 1.1k, which shows that the details screen
                // follows the log.
                running.WaitFor(() => running.TableRows()[1][1] == "1.1k", "the appended line");

                running.Click("Back");
                // The Exit button belongs to the summary screen, so seeing it means Back has
                // returned there.
                running.WaitFor(() => running.Texts().Contains("Exit"), "the summary");
            }
        }

        [Fact]
        public void ExitEndsTheProgram()
        {
            using (var running = RunningGame.Start(Write(Line(0, Alice, 100))))
            {
                running.Click("Exit");
                running.WaitForExit();
                // A null exception means Run returned rather than ending by throwing.
                Assert.Null(running.RunException);
            }
        }

        [Fact]
        public void ExceptionInTheProgramShowsTheErrorScreen()
        {
            using (var running = RunningGame.Start(string.Empty))
            {
                // An empty log path makes the program fail; the error screen shows the exception's
                // text, beginning with its type name.
                running.WaitFor(() => running.Texts().Any(text => text.StartsWith("Ooops")), "the error screen");
                Assert.Contains(running.Texts(), text => text.StartsWith("System.ArgumentException"));
            }
        }
    }
}
