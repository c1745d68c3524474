using System;
using System.IO;
using System.Linq;
using Xunit;
using static StoCombatLogHUD.Tests.CombatLog;

namespace StoCombatLogHUD.Tests
{
    /// <summary>
    /// The program's jobs, run as a user runs them: Main on the engine's loop, clicks on its window.
    /// </summary>
    public class ProgramTests
    {
        [Fact]
        public void StartListsPlayersByDpsAndFollowsTheLog()
        {
            var malformed = "not a combat log line " + Guid.NewGuid();
            var log = Write(Line(0, Alice, 100), Line(0, Bob, 300), malformed, Line(10, Bob, 300), Line(10, Alice, 100));

            using (var running = RunningGame.Start(log))
            {
                running.WaitFor(() => running.Game.CombatLogStatistics?.EndTimeStamp.Second == 10, "the log's lines");
                running.WaitFor(() => running.TableRows().Length == 2, "the table");
                Assert.Equal(new[] { new[] { "Bob@bob7", "600.0", "60.0" }, new[] { "Alice@alice1", "200.0", "20.0" } }, running.TableRows());
                Assert.Subset(running.Texts().ToHashSet(), new[] { "Begin: 03/01/2024 10:00:00", "End: 03/01/2024 10:00:10", "Tracked: 00:00:10" }.ToHashSet());
                Assert.Contains(malformed, File.ReadAllText("Error.log"));

                Append(log, Line(20, Alice, 2000));
                running.WaitFor(() => running.TableRows()[0][0] == "Alice@alice1", "the appended line");
                Assert.Equal(new[] { "Alice@alice1", "2.2k", "110.0" }, running.TableRows()[0]);
            }
        }

        [Fact]
        public void MissingLogShowsThatItCouldNotBeOpened()
        {
            using (var running = RunningGame.Start(Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".log")))
            {
                running.WaitFor(() => running.Texts().Contains("Combatlog file could not be opened."), "the error label");
                Assert.Empty(running.TableRows());
            }
        }
    }
}
