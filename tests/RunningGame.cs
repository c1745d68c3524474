using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Linq;
using Microsoft.Xna.Framework;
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
        private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(20);

        private readonly Thread thread;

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
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();

            Poll(() => RunException != null || (game?.Window != null && game.Window.Form.IsHandleCreated), "the window");
            Assert.Null(RunException);
            WaitFor(() => game.MainScreen.Root.Children.Count > 0, "the first screen");
        }

        internal Main Game => game;

        internal Exception RunException { get; private set; }

        internal static RunningGame Start(string combatLogPath)
        {
            WriteConfiguration(new XElement("CombatLogPath", combatLogPath));
            return new RunningGame();
        }

        internal static void WriteConfiguration(params XElement[] settings)
        {
            new XElement("Configuration", settings).Save("Content/Configuration.xml");
        }

        internal T OnLoop<T>(Func<T> func)
        {
            return (T)game.Window.Form.Invoke(func);
        }

        internal void WaitFor(Func<bool> condition, string what)
        {
            Poll(() => OnLoop(condition), what);
        }

        internal string[][] TableRows()
        {
            return OnLoop(() => Widgets().OfType<ListView>().Single().Rows.Select(row => row.Cells.Cast<ListViewTextCell>().Select(cell => cell.Text).ToArray()).ToArray());
        }

        internal string[] Texts()
        {
            return OnLoop(() => Widgets().OfType<Label>().Select(label => label.Text)
                .Concat(Widgets().OfType<ListView>().SelectMany(list => list.Columns.Select(column => column.Label.Text)))
                .Concat(Widgets().OfType<Button>().Select(button => button.Text))
                .Concat(Widgets().OfType<TextArea>().Select(area => area.Text)).ToArray());
        }

        internal void Click(string buttonText)
        {
            var area = OnLoop(() => Widgets().OfType<Button>().Single(button => button.Text == buttonText).LayoutRect);
            ClickAt(area.X + area.Width / 2, area.Y + area.Height / 2);
        }

        /// <summary>
        /// Clicks just below the column headers, on the table's first row.
        /// </summary>
        internal void ClickFirstRow()
        {
            var header = OnLoop(() => Widgets().OfType<ListView>().Single().Columns[0].Label.LayoutRect);
            ClickAt(header.X + 20, header.Y + header.Height + 3);
        }

        /// <summary>
        /// Answers the open or save dialog with a file name, or cancels it when the name is null;
        /// then answers an overwrite question with Yes.
        /// </summary>
        internal void AnswerFileDialog(string fileName)
        {
            var overwrites = File.Exists(fileName);
            var dialog = WaitForDialog(null);
            OnLoop(() =>
            {
                var controls = AllControls(dialog).ToArray();
                if (fileName == null)
                {
                    controls.OfType<System.Windows.Forms.Button>().Single(button => button.Text == "Cancel").PerformClick();
                    return true;
                }

                controls.OfType<ComboBox>().Single(box => box.GetType() == typeof(ComboBox) && box.DropDownStyle == ComboBoxStyle.DropDown).Text = fileName;
                controls.OfType<System.Windows.Forms.Button>().Single(button => new[] { "Open", "Save" }.Contains(button.Text.Replace("&", string.Empty))).PerformClick();
                return true;
            });

            if (overwrites)
            {
                var question = WaitForDialog(dialog);
                OnLoop(() =>
                {
                    AllControls(question).OfType<System.Windows.Forms.Button>().Single(button => button.Text.Replace("&", string.Empty) == "Yes").PerformClick();
                    return true;
                });
            }
        }

        internal void WaitForExit()
        {
            Assert.True(thread.Join(Timeout), "the program did not end");
        }

        public void Dispose()
        {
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
            return new[] { widget }.Concat((widget as Group)?.Children.SelectMany(Walk) ?? Enumerable.Empty<Widget>());
        }

        private static IEnumerable<Control> AllControls(Control control)
        {
            return control.Controls.Cast<Control>().SelectMany(child => new[] { child }.Concat(AllControls(child)));
        }

        private IEnumerable<Form> Dialogs()
        {
            return Application.OpenForms.Cast<Form>().Where(form => form != game.Window.Form && form.Visible);
        }

        private Form WaitForDialog(Form previous)
        {
            Form dialog = null;
            WaitFor(() => (dialog = Dialogs().LastOrDefault(form => form != previous)) != null, "a dialog");
            return dialog;
        }

        /// <summary>
        /// Presses and releases the left button over a point of the window, a frame apart.
        /// </summary>
        private void ClickAt(int x, int y)
        {
            foreach (var handler in new[] { "OnMouseDown", "OnMouseUp" })
            {
                var method = typeof(Control).GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic);
                OnLoop(() => method.Invoke(game.Window.Form, new object[] { new MouseEventArgs(MouseButtons.Left, 1, x, y, 0) }));
                Thread.Sleep(150);
            }
        }
    }

    /// <summary>
    /// Writes combat log files in the game's line format.
    /// </summary>
    internal static class CombatLog
    {
        internal const string Alice = "Alice,P[100@200 Alice@alice1]";

        internal const string Bob = "Bob,P[101@201 Bob@bob7]";

        internal const string Raider = "Raider,C[1 Raider_Ship]";

        internal static string Line(int second, string owner, double magnitude, string flags = "", string type = "Phaser", double baseMagnitude = 1, string source = ",*", string target = Raider)
        {
            return $"24:03:01:10:00:{second:00}.0::{owner},{source},{target},Phaser Array,Pn.Phaser,{type},{flags},{magnitude},{baseMagnitude}";
        }

        internal static string Write(params string[] lines)
        {
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".log");
            File.WriteAllText(path, string.Join("\n", lines) + "\n");
            return path;
        }

        internal static void Append(string path, params string[] lines)
        {
            File.AppendAllText(path, string.Join("\n", lines) + "\n");
        }
    }
}
