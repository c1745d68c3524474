/*
 * Starts the program for one test. Start writes Content/Configuration.xml naming the log, and the
 * constructor runs Main on an STA thread of its own and waits for its window and first screen.
 * Everything that touches widgets or forms goes through OnLoop, which invokes on the window's form
 * thread, while waiting and sleeping stay on the test thread so that frames keep running. Clicks
 * reach the game by placing the cursor and raising the form's mouse handlers by reflection, and
 * dialogs are found among the open forms and answered through their controls. Parallel runs are
 * off because the runs share the configuration file, working folder, cursor and clipboard.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Linq;
using NuclearWinter.UI;
using Xunit;
using Button = NuclearWinter.UI.Button;
using Label = NuclearWinter.UI.Label;
using ListView = NuclearWinter.UI.ListView;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace StoCombatLogHUD.Tests
{
    /// <summary>
    /// Runs Main on a thread of its own as Program does, and reads and clicks its screen on the
    /// game loop's thread, where the user's clicks arrive.
    /// </summary>
    internal sealed class RunningGame : IDisposable
    {
        /// <summary>
        /// This is the shared limit for every wait and for the program's thread to end.
        /// </summary>
        private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(20);

        private readonly Thread thread;

        /// <summary>
        /// Set on the program's thread once Main is constructed and read on the test thread; it
        /// stays null until then.
        /// </summary>
        private Main game;

        static RunningGame()
        {
            // The program reads its configuration relative to its working folder.
            Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);
        }

        private RunningGame()
        {
            thread = new Thread(() =>
            {
                try
                {
                    // Run blocks until the game exits, and disposing Main then ends the thread.
                    // Anything thrown by construction or by the loop is kept in RunException
                    // rather than lost on this thread.
                    using (var created = new Main())
                    {
                        game = created;
                        created.Run();
                    }
                }
                catch (Exception exception)
                {
                    RunException = exception;
                }
            });
            // STA is required for Windows Forms common dialogs and the clipboard, which the tests
            // use on this thread.
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();

            // Polled directly rather than through OnLoop, since no form handle exists yet to
            // invoke on; the wait also stops early if Main threw while starting.
            Poll(() => RunException != null || (game?.Window != null && game.Window.Form.IsHandleCreated), "the window");
            Assert.Null(RunException);
            // The root is filled during the first frames, so tests begin only once something is
            // shown.
            WaitFor(() => game.MainScreen.Root.Children.Count > 0, "the first screen");
        }

        internal Main Game => game;

        internal Exception RunException { get; private set; }

        internal static RunningGame Start(string combatLogPath)
        {
            // Every Start overwrites the configuration, so each test sees only the log it names.
            WriteConfiguration(new XElement("CombatLogPath", combatLogPath));
            return new RunningGame();
        }

        internal static void WriteConfiguration(params XElement[] settings)
        {
            // The path is relative to the working folder that the static constructor set. The
            // whole file is replaced, so any setting not passed is gone.
            new XElement("Configuration", settings).Save("Content/Configuration.xml");
        }

        internal T OnLoop<T>(Func<T> func)
        {
            // Invoke blocks until the function has run on the form's thread and returns the result
            // as an object, hence the cast; an exception thrown there comes back to the caller.
            return (T)game.Window.Form.Invoke(func);
        }

        internal void WaitFor(Func<bool> condition, string what)
        {
            // Only each check runs on the loop, and the sleeps between checks happen here, so the
            // loop keeps drawing frames.
            Poll(() => OnLoop(condition), what);
        }

        internal string[][] TableRows()
        {
            // Expects exactly one list view on screen. Each row becomes its cells' texts, so a
            // cell that is not a text cell fails the cast.
            return OnLoop(() => Widgets().OfType<ListView>().Single().Rows.Select(row => row.Cells.Cast<ListViewTextCell>().Select(cell => cell.Text).ToArray()).ToArray());
        }

        internal string[] Texts()
        {
            // Gathers labels, column headers, buttons and text areas, so a test can look for any
            // shown text.
            return OnLoop(() => Widgets().OfType<Label>().Select(label => label.Text)
                .Concat(Widgets().OfType<ListView>().SelectMany(list => list.Columns.Select(column => column.Label.Text)))
                .Concat(Widgets().OfType<Button>().Select(button => button.Text))
                .Concat(Widgets().OfType<TextArea>().Select(area => area.Text)).ToArray());
        }

        internal void Click(string buttonText)
        {
            // Single fails when no button or several buttons carry the text. The click lands on
            // the centre of the layout rectangle: a 100 by 30 button at (10, 40) is clicked at
            // (60, 55).
            var area = OnLoop(() => Widgets().OfType<Button>().Single(button => button.Text == buttonText).LayoutRect);
            ClickAt(area.X + area.Width / 2, area.Y + area.Height / 2);
        }

        /// <summary>
        /// Clicks just below the column headers, on the table's first row.
        /// </summary>
        internal void ClickFirstRow()
        {
            var header = OnLoop(() => Widgets().OfType<ListView>().Single().Columns[0].Label.LayoutRect);
            // A point 20 pixels in from the header's left and 3 below its bottom edge lies within
            // the first row.
            ClickAt(header.X + 20, header.Y + header.Height + 3);
        }

        /// <summary>
        /// Answers the open or save dialog with a file name, or cancels it when the name is null.
        /// </summary>
        internal Form AnswerFileDialog(string fileName)
        {
            return AnswerDialog(null, controls =>
            {
                if (fileName != null)
                {
                    // The file name box is taken as the plain ComboBox with the DropDown style,
                    // which excludes derived combo boxes and drop-down lists.
                    controls.OfType<ComboBox>().Single(box => box.GetType() == typeof(ComboBox) && box.DropDownStyle == ComboBoxStyle.DropDown).Text = fileName;
                }

                // A null name cancels. Otherwise the confirming button is the one whose text
                // contains Open or Save, and there must be exactly one.
                return fileName == null ? "Cancel" : controls.OfType<System.Windows.Forms.Button>().Select(button => button.Text).Single(text => text.Contains("Open") || text.Contains("Save"));
            });
        }

        /// <summary>
        /// Presses a button of the dialog that opens after <paramref name="previous"/>.
        /// </summary>
        internal Form AnswerDialog(Form previous, Func<Control[], string> buttonText)
        {
            Form dialog = null;
            // The dialog is the last visible open form other than the program's window and the
            // earlier dialog; the assignment inside the condition keeps the form that was found.
            WaitFor(() => (dialog = Application.OpenForms.Cast<Form>().LastOrDefault(form => form != game.Window.Form && form != previous && form.Visible)) != null, "a dialog");
            var pressed = OnLoop(() =>
            {
                var controls = AllControls(dialog).ToArray();
                var text = buttonText(controls);
                // Single fails when the dialog has no button with the chosen text.
                return controls.OfType<System.Windows.Forms.Button>().Single(button => button.Text == text);
            });

            // Pressed without waiting, since the press may open another modal dialog.
            game.Window.Form.BeginInvoke(new Action(pressed.PerformClick));
            return dialog;
        }

        internal void WaitForExit()
        {
            // Joining with the shared limit makes a program that never ends fail the test rather
            // than hang it.
            Assert.True(thread.Join(Timeout), "the program did not end");
        }

        public void Dispose()
        {
            // Only a program that is still running is told to exit, on its own thread, before the
            // join.
            if (thread.IsAlive)
            {
                OnLoop(() =>
                {
                    game.Exit();
                    return true;
                });
            }

            WaitForExit();
        }

        private static void Poll(Func<bool> condition, string what)
        {
            var stopwatch = Stopwatch.StartNew();
            // The condition is checked before the first sleep, so one that is already met costs no
            // wait; tries are 50 ms apart.
            while (!condition())
            {
                Assert.True(stopwatch.Elapsed < Timeout, "timed out waiting for " + what);
                Thread.Sleep(50);
            }
        }

        private IEnumerable<Widget> Widgets()
        {
            return Walk(game.MainScreen.Root);
        }

        private static IEnumerable<Widget> Walk(Widget widget)
        {
            // Depth first, with each widget before its children; only Groups are descended into.
            return new[] { widget }.Concat((widget as Group)?.Children.SelectMany(Walk) ?? Enumerable.Empty<Widget>());
        }

        private static IEnumerable<Control> AllControls(Control control)
        {
            // Yields every descendant of the control, depth first, but not the control itself.
            return control.Controls.Cast<Control>().SelectMany(child => new[] { child }.Concat(AllControls(child)));
        }

        /// <summary>
        /// Moves the pointer over a point of the window, then presses and releases the left button
        /// there, a frame apart.
        /// </summary>
        private void ClickAt(int x, int y)
        {
            // The cursor is placed at the screen point under the window's client point (x, y).
            OnLoop(() => Cursor.Position = game.Window.Form.PointToScreen(new System.Drawing.Point(x, y)));
            foreach (var handler in new[] { "OnMouseDown", "OnMouseUp" })
            {
                // OnMouseDown and OnMouseUp are protected members of Control, so they are reached
                // through reflection; calling them raises the form's mouse events as a real click
                // would.
                var method = typeof(Control).GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic);
                OnLoop(() => method.Invoke(game.Window.Form, new object[] { new MouseEventArgs(MouseButtons.Left, 1, x, y, 0) }));
                // The 150 ms pauses after the press and after the release give the loop frames to
                // read each state separately.
                Thread.Sleep(150);
            }
        }
    }

    /// <summary>
    /// Writes combat log files in the game's line format.
    /// </summary>
    internal static class CombatLog
    {
        /// <summary>
        /// Names as the log writes them; only the player names carry an at sign inside the
        /// brackets.
        /// </summary>
        internal const string Alice = "Alice,P[100@200 Alice@alice1]";

        internal const string Bob = "Bob,P[101@201 Bob@bob7]";

        internal const string Raider = "Raider,C[1 Raider_Ship]";

        internal static string Line(int second, string owner, double magnitude, string flags = "", string type = "Phaser", double baseMagnitude = 1, string source = ",*", string target = Raider)
        {
            // The timestamp has two-digit fields and tenths and is followed by two colons. Owner,
            // source, target, two ability names, type, flags, magnitude and base magnitude follow,
            // separated by commas. The default source is an empty name followed by an asterisk.
            return $"24:03:01:10:00:{second:00}.0::{owner},{source},{target},Phaser Array,Pn.Phaser,{type},{flags},{magnitude},{baseMagnitude}";
        }

        internal static string Write(params string[] lines)
        {
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".log");
            // Every line ends in a newline, so Write() with no lines writes a single newline; the
            // GUID name keeps each file apart.
            File.WriteAllText(path, string.Join("\n", lines) + "\n");
            return path;
        }

        internal static void Append(string path, params string[] lines)
        {
            // Uses the same framing as Write, so appended lines continue the file as whole lines.
            File.AppendAllText(path, string.Join("\n", lines) + "\n");
        }
    }
}
