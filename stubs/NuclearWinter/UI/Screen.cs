// Stand-in for the screen of the NuclearWinter UI toolkit (NuclearWinter.UI), which no registry
// serves: it holds the widget tree, lays it out to the window, sends a click of the left mouse
// button to the widget under the pointer and draws the tree into the game's back buffer.
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace NuclearWinter.UI
{
    public class Screen
    {
        private readonly NuclearGame game;

        private ButtonState previousLeftButton;

        private Widget pressedWidget;

        public Screen(NuclearGame game, Style style, int width, int height)
        {
            this.game = game;
            Style = style;
            Width = width;
            Root = new Group(this);
        }

        public bool IsActive { get; set; }

        public Group Root { get; }

        public int Width { get; private set; }

        internal Style Style { get; }

        public void Resize(int width, int height)
        {
            Width = width;
            Root.DoLayout(new Rectangle(0, 0, width, height));
        }

        /// <summary>
        /// A click is a press and a release of the left button over the same widget.
        /// </summary>
        public void HandleInput()
        {
            if (!IsActive)
            {
                return;
            }

            var mouse = Mouse.GetState();
            if (mouse.LeftButton == ButtonState.Pressed && previousLeftButton == ButtonState.Released)
            {
                pressedWidget = Root.HitTest(mouse.X, mouse.Y);
            }
            else if (mouse.LeftButton == ButtonState.Released && previousLeftButton == ButtonState.Pressed)
            {
                var widget = Root.HitTest(mouse.X, mouse.Y);
                var pressed = pressedWidget;
                pressedWidget = null;
                if (widget != null && widget == pressed)
                {
                    widget.OnClick(mouse.X, mouse.Y);
                }
            }

            previousLeftButton = mouse.LeftButton;
        }

        public void Draw()
        {
            Root.Draw(game.GraphicsDevice.Canvas);
        }

        internal bool IsPressed(Widget widget)
        {
            return widget != null && widget == pressedWidget;
        }
    }
}
