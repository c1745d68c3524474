// Stand-in for the graphics types of the XNA engine (Microsoft.Xna.Framework and its Graphics
// namespace): the device is a back buffer bitmap that the game's window shows, a texture is a
// bitmap and a sprite font a System.Drawing font.
using System.Drawing;

namespace Microsoft.Xna.Framework
{
    /// <summary>
    /// Holds the back buffer size the window is opened with.
    /// </summary>
    public class GraphicsDeviceManager
    {
        public GraphicsDeviceManager(Game game)
        {
            game.GraphicsDeviceManager = this;
        }

        public int PreferredBackBufferWidth { get; set; } = 800;

        public int PreferredBackBufferHeight { get; set; } = 480;
    }
}

namespace Microsoft.Xna.Framework.Graphics
{
    /// <summary>
    /// A back buffer bitmap that each frame is drawn into before the window shows it.
    /// </summary>
    public class GraphicsDevice
    {
        internal GraphicsDevice(int width, int height)
        {
            Viewport = new Viewport(width, height);
            BackBuffer = new Bitmap(width, height);
            Canvas = System.Drawing.Graphics.FromImage(BackBuffer);
            Canvas.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.NearestNeighbor;
            Canvas.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.Half;
        }

        public Viewport Viewport { get; }

        internal Bitmap BackBuffer { get; }

        internal System.Drawing.Graphics Canvas { get; }

        public void Clear(Color color)
        {
            Canvas.Clear(color.Value);
        }
    }

    public struct Viewport
    {
        internal Viewport(int width, int height)
        {
            Width = width;
            Height = height;
        }

        public int Width { get; }

        public int Height { get; }
    }

    public class Texture2D
    {
        internal Texture2D(Image image)
        {
            Image = image;
        }

        internal Image Image { get; }
    }

    public class SpriteFont
    {
        internal SpriteFont(Font font)
        {
            Font = font;
        }

        internal Font Font { get; }
    }
}
