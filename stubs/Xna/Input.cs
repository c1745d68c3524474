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
    /// </summary>
    internal static class Mouse
    {
        private static MouseState state;

        internal static MouseState GetState()
        {
            return state;
        }

        internal static void SetState(int x, int y, ButtonState leftButton)
        {
            state = new MouseState { X = x, Y = y, LeftButton = leftButton };
        }
    }
}
