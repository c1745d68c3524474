// Stand-in for the content manager of the XNA engine (Microsoft.Xna.Framework.Content): assets
// are read as plain files under RootDirectory in the program's folder, a texture from
// "<asset>.png" and a sprite font from XNA's font description "<asset>.spritefont".
using System;
using System.Drawing;
using System.IO;
using System.Xml.Linq;
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework.Content
{
    public class ContentManager
    {
        public string RootDirectory { get; set; } = string.Empty;

        public T Load<T>(string assetName)
        {
            var path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, RootDirectory, assetName);

            if (typeof(T) == typeof(Texture2D))
            {
                return (T)(object)new Texture2D(Image.FromFile(FindFile(path + ".png")));
            }

            if (typeof(T) == typeof(SpriteFont))
            {
                var description = XDocument.Load(FindFile(path + ".spritefont")).Root.Element("Asset");
                var font = new Font((string)description.Element("FontName"), (float)description.Element("Size"));
                return (T)(object)new SpriteFont(font);
            }

            throw new ContentLoadException("Assets of type " + typeof(T).Name + " cannot be loaded.");
        }

        private static string FindFile(string path)
        {
            if (!File.Exists(path))
            {
                throw new ContentLoadException("File not found: " + path);
            }

            return path;
        }
    }

    public class ContentLoadException : Exception
    {
        internal ContentLoadException(string message)
            : base(message)
        {
        }
    }
}
