// Stand-in for the colour and rectangle types of the XNA engine (Microsoft.Xna.Framework),
// which no registry serves for net48 under Mono: the colours the program names and the
// rectangle its widgets are laid out in.
namespace Microsoft.Xna.Framework
{
    /// <summary>
    /// A colour, kept as the System.Drawing colour the window draws with.
    /// </summary>
    public struct Color
    {
        private Color(System.Drawing.Color value)
        {
            Value = value;
        }

        public static Color Black => new Color(System.Drawing.Color.Black);

        public static Color WhiteSmoke => new Color(System.Drawing.Color.WhiteSmoke);

        public static Color DarkRed => new Color(System.Drawing.Color.DarkRed);

        public static Color ForestGreen => new Color(System.Drawing.Color.ForestGreen);

        internal System.Drawing.Color Value { get; }
    }

    /// <summary>
    /// An area of the window, in pixels.
    /// </summary>
    public struct Rectangle
    {
        internal Rectangle(int x, int y, int width, int height)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }

        internal int X { get; }

        internal int Y { get; }

        internal int Width { get; }

        internal int Height { get; }

        internal bool Contains(int x, int y)
        {
            return x >= X && x < X + Width && y >= Y && y < Y + Height;
        }

        internal System.Drawing.Rectangle ToDrawing()
        {
            return new System.Drawing.Rectangle(X, Y, Width, Height);
        }
    }
}
