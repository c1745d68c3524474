// Stand-in for the game class of the XNA engine (Microsoft.Xna.Framework.Game), which no
// registry serves for net48 under Mono. Run() opens a Windows Forms window of the preferred back
// buffer size, calls Initialize(), then on a timer of TargetElapsedTime calls Update and Draw and
// shows the frame; a frame is skipped while an Update still runs, so a modal dialog opened from
// Update blocks the loop. Exit() closes the window, and an exception from Initialize, Update or
// Draw ends Run() and comes out of it.
using System;
using System.Diagnostics;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Microsoft.Xna.Framework
{
    public class Game : IDisposable
    {
        private bool exitRequested;

        private Exception loopException;

        public Game()
        {
            Content = new ContentManager();
        }

        public ContentManager Content { get; }

        public GraphicsDevice GraphicsDevice { get; private set; }

        public GameWindow Window { get; private set; }

        public bool IsMouseVisible { get; set; }

        /// <summary>
        /// This defaults to false here, while XNA's Game defaults to a fixed time step.
        /// </summary>
        public bool IsFixedTimeStep { get; set; }

        public TimeSpan TargetElapsedTime { get; set; } = TimeSpan.FromTicks(166667);

        internal GraphicsDeviceManager GraphicsDeviceManager { get; set; }

        public void Run()
        {
            GraphicsDevice = new GraphicsDevice(GraphicsDeviceManager.PreferredBackBufferWidth, GraphicsDeviceManager.PreferredBackBufferHeight);

            using (var form = new GameForm(GraphicsDevice) { Text = GetType().Assembly.GetName().Name })
            using (var timer = new Timer { Interval = Math.Max(1, (int)TargetElapsedTime.TotalMilliseconds) })
            {
                Window = new GameWindow(form);
                Initialize();

                var clock = Stopwatch.StartNew();
                var lastFrame = TimeSpan.Zero;
                var inFrame = false;
                timer.Tick += (sender, args) =>
                {
                    if (inFrame)
                    {
                        return;
                    }

                    inFrame = true;
                    try
                    {
                        var now = clock.Elapsed;
                        // With a fixed step, each tick runs one Update with the target time and
                        // never runs extra Updates to catch up, unlike XNA's fixed-step loop.
                        var gameTime = new GameTime(IsFixedTimeStep ? TargetElapsedTime : now - lastFrame);
                        lastFrame = now;
                        Update(gameTime);
                        Draw(gameTime);
                        form.Invalidate();
                    }
                    catch (Exception exception)
                    {
                        loopException = exception;
                        exitRequested = true;
                    }
                    finally
                    {
                        inFrame = false;
                    }

                    if (exitRequested)
                    {
                        timer.Stop();
                        form.Close();
                    }
                };
                timer.Start();
                Application.Run(form);
            }

            UnloadContent();
            if (loopException != null)
            {
                ExceptionDispatchInfo.Capture(loopException).Throw();
            }
        }

        public void Exit()
        {
            exitRequested = true;
        }

        protected virtual void Initialize()
        {
            LoadContent();
        }

        protected virtual void LoadContent()
        {
        }

        protected virtual void UnloadContent()
        {
        }

        protected virtual void Update(GameTime gameTime)
        {
        }

        protected virtual void Draw(GameTime gameTime)
        {
        }

        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
        }
    }

    public class GameTime
    {
        internal GameTime(TimeSpan elapsedGameTime)
        {
            ElapsedGameTime = elapsedGameTime;
        }

        /// <summary>
        /// Only the elapsed time is kept; XNA's GameTime also gives the total game time and whether
        /// the game is running slowly.
        /// </summary>
        internal TimeSpan ElapsedGameTime { get; }
    }

    /// <summary>
    /// The game's window.
    /// </summary>
    public class GameWindow
    {
        internal GameWindow(Form form)
        {
            Form = form;
        }

        public bool AllowUserResizing
        {
            get { return Form.FormBorderStyle == FormBorderStyle.Sizable; }
            set { Form.FormBorderStyle = value ? FormBorderStyle.Sizable : FormBorderStyle.FixedSingle; }
        }

        internal Form Form { get; }
    }

    /// <summary>
    /// Shows the back buffer and reports the pointer to the engine's mouse state.
    /// </summary>
    internal class GameForm : Form
    {
        private readonly GraphicsDevice graphicsDevice;

        internal GameForm(GraphicsDevice graphicsDevice)
        {
            this.graphicsDevice = graphicsDevice;
            ClientSize = new System.Drawing.Size(graphicsDevice.Viewport.Width, graphicsDevice.Viewport.Height);
            MaximizeBox = false;
            DoubleBuffered = true;
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            e.Graphics.DrawImageUnscaled(graphicsDevice.BackBuffer, 0, 0);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            Mouse.Move(e.X, e.Y);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                Mouse.Press(e.X, e.Y);
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                Mouse.Release(e.X, e.Y);
            }
        }
    }
}
