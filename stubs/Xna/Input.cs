// Stand-in for the mouse input of the XNA engine (Microsoft.Xna.Framework.Input): the state of
// the pointer and its left button, as the game's window last reported them.
namespace Microsoft.Xna.Framework.Input
{
    internal enum ButtonState
    {
        Released,
        Pressed
    }

    internal struct MouseState
    {
        internal int X;

        internal int Y;

        internal ButtonState LeftButton;
    }

    /// <summary>
    /// Written by the window's mouse events and read by the game loop, both on the window's thread.
    /// A press released before the loop has read it is still read once, so no click is lost.
    /// </summary>
    internal static class Mouse
    {
        private static MouseState state;

        private static bool pressRead;

        private static bool releasePending;

        internal static MouseState GetState()
        {
            var current = state;
            if (state.LeftButton == ButtonState.Pressed)
            {
                pressRead = true;
                if (releasePending)
                {
                    state.LeftButton = ButtonState.Released;
                    releasePending = false;
                }
            }

            return current;
        }

        internal static void Move(int x, int y)
        {
            state.X = x;
            state.Y = y;
        }

        internal static void Press(int x, int y)
        {
            state = new MouseState { X = x, Y = y, LeftButton = ButtonState.Pressed };
            pressRead = false;
        }

        internal static void Release(int x, int y)
        {
            Move(x, y);
            if (pressRead)
            {
                state.LeftButton = ButtonState.Released;
            }
            else
            {
                releasePending = true;
            }
        }
    }
}
