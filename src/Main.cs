/*
 * Hosts the application: a fixed 640x520 window updated 30 times per second, whose single Screen
 * shows whichever widget a game state installs through SetMainScreenContent. Initialize creates
 * the screen and GameStateManager, shows the summary, then opens the combat log. A CombatLogParser
 * feeds a CombatLogStatistics, and the parser's change and error events are forwarded as
 * CombatLogChanged or routed to the exception display. CloseCombatlog undoes that setup and also
 * runs on Dispose, while InitializeCombatlog and LoadContent report failures through
 * RunInExceptionHandlingContext instead of throwing.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using NuclearWinter;
using NuclearWinter.UI;
using StoCombatLogHUD.Configuration;
using StoCombatLogHUD.GameStates;
using StoCombatLogHUD.Parsing;
using StoCombatLogHUD.Statistics;
using StoCombatLogHUD.Styles;
using StoCombatLogHUD.Toolkit.ExtensionMethods;
using System;
using System.IO;
using System.Threading;

namespace StoCombatLogHUD
{
    public class Main : NuclearGame
    {
        private const int TargetFramesPerSecond = 30;

        public CombatLogStatistics CombatLogStatistics { get; private set; }

        public UIStyle UIStyle { get; private set; }

        private CombatLogParser combatLogParser;

        public event EventHandler CombatLogChanged;

        public Screen MainScreen { get; set; }

        public GameStateManager GameStateManager { get; set; }

        public MainConfiguration Configuration { get; set; }

        public Main()
            : base(debugMode: true)
        {
            Configuration = new MainConfiguration();

            UIStyle = new UIStyle(this);

            Graphics.PreferredBackBufferWidth = 640;
            Graphics.PreferredBackBufferHeight = 520;

            IsFixedTimeStep = true;
            // TicksPerSecond / 30 is 10,000,000 / 30 = 333,333 ticks, about 33.3 ms per update.
            TargetElapsedTime = TimeSpan.FromTicks(TimeSpan.TicksPerSecond / TargetFramesPerSecond);
        }

        protected override void Initialize()
        {
            base.Initialize();
            Window.AllowUserResizing = false;
            IsMouseVisible = true;

            // Sized from the current viewport; resizing is disabled just above, so the size stays
            // fixed.
            MainScreen = new Screen(this, UIStyle, GraphicsDevice.Viewport.Width, GraphicsDevice.Viewport.Height)
            {
                IsActive = true
            };
            // GameStateManager must exist before the combat log opens, since OnException displays
            // errors through it.
            GameStateManager = new GameStateManager(this);
            GameStateManager.DisplaySummary();

            InitializeCombatlog(Configuration.CombatLogPath);
        }

        protected override void Dispose(bool disposing)
        {
            CloseCombatlog();
            base.Dispose(disposing);
        }

        protected override void LoadContent()
        {
            RunInExceptionHandlingContext(delegate
            {
                UIStyle.LoadContent();
            });

            base.LoadContent();
        }

        protected override void UnloadContent()
        {
        }

        protected override void Update(GameTime gameTime)
        {
            MainScreen.HandleInput();

            base.Update(gameTime);
        }

        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.Black);
            MainScreen.Draw();

            base.Draw(gameTime);
        }

        public void SetMainScreenContent(Widget widget)
        {
            // The previous widget is removed so only one state's content is shown; Resize then
            // lays out the new tree at the viewport size.
            MainScreen.Root.Clear();
            MainScreen.Root.AddChild(widget);
            MainScreen.Resize(GraphicsDevice.Viewport.Width, GraphicsDevice.Viewport.Height);
        }

        public void CloseCombatlog()
        {
            // Statistics are disposed before the parser, and both fields are set to null so a
            // second call does nothing.
            if (CombatLogStatistics != null)
            {
                CombatLogStatistics.Dispose();
                CombatLogStatistics = null;
            }

            if (combatLogParser != null)
            {
                // Handlers are detached before disposal so later events from the old parser no
                // longer reach this game.
                combatLogParser.CombatLogEntriesChanged -= OnCombatLogChanged;
                combatLogParser.ExceptionOccured -= OnException;
                combatLogParser.Dispose();
                combatLogParser = null;
            }
        }

        public void InitializeCombatlog(string combatLogPath)
        {
            RunInExceptionHandlingContext(delegate
            {
                try
                {
                    combatLogParser = new CombatLogParser(combatLogPath);
                }
                catch (FileNotFoundException)
                {
                    // A missing log file is not reported: no statistics are created and parsing
                    // never starts. Other exceptions reach OnException.
                    return;
                }

                // Statistics and handlers are in place before parsing begins so no entry or
                // error is produced before they can receive it.
                CombatLogStatistics = new CombatLogStatistics(combatLogParser);
                combatLogParser.CombatLogEntriesChanged += OnCombatLogChanged;
                combatLogParser.ExceptionOccured += OnException;
                combatLogParser.BeginParse();
            });
        }

        public void RunInExceptionHandlingContext(Action action)
        {
            try
            {
                action.Invoke();
            }
            catch (Exception exception)
            {
                // Wraps the exception in ThreadExceptionEventArgs so the same handler serves both
                // this path and the parser's ExceptionOccured event.
                OnException(this, new ThreadExceptionEventArgs(exception));
            }
        }

        private void OnCombatLogChanged(object sender, EventArgs args)
        {
            // Re-raises with this game as sender, so states subscribe to Main rather than to a
            // parser that InitializeCombatlog replaces.
            CombatLogChanged.InvokeNullSafe(this);
        }

        private void OnException(object sender, ThreadExceptionEventArgs args)
        {
            // An AggregateException is flattened and its first inner exception shown; any other
            // exception is shown as is, and ToString includes its type, message and stack trace.
            var exception = args.Exception is AggregateException ? (args.Exception as AggregateException).Flatten().InnerException : args.Exception;
            GameStateManager.DisplayException(exception.ToString());
        }
    }
}
