// Stand-in for XNA 3.1: the sprite batch and fonts, which draw nothing but note, in order, what each
// frame draws (a texture's asset name, each string in quotes): the game loop prints that list as the
// text screen whenever it changes.
using System.Collections.Generic;

namespace Microsoft.Xna.Framework.Graphics
{
    public enum SpriteBlendMode { None, AlphaBlend }
    public enum SpriteSortMode { Deferred, FrontToBack, Immediate }
    public enum SaveStateMode { None }
    public enum SpriteEffects { None }

    public class SpriteFont
    {
        internal SpriteFont() { }

        /// <summary>Every glyph is 16 by 32.</summary>
        public Vector2 MeasureString(string text)
        {
            string[] lines = text.Split('\n');
            int widest = 0;
            foreach (string line in lines)
                widest = System.Math.Max(widest, line.Length);
            return new Vector2(widest * 16, lines.Length * 32);
        }
    }

    public class SpriteBatch : GraphicsResource
    {
        /// <summary>What the current frame has drawn so far.</summary>
        internal static readonly List<string> screen = new List<string>();

        public SpriteBatch(GraphicsDevice graphicsDevice) { }

        /// <summary>A string in quotes, its line breaks written \n so the screen stays one line.</summary>
        static string Quoted(string text)
        {
            return "\"" + text.Replace("\r", "").Replace("\n", "\\n") + "\"";
        }

        public void Begin() { }
        public void Begin(SpriteBlendMode blendMode, SpriteSortMode sortMode, SaveStateMode stateMode) { }
        public void End() { }

        public void Draw(Texture2D texture, Vector2 position, Color color)
        {
            screen.Add(texture.AssetName);
        }

        public void Draw(Texture2D texture, Rectangle destinationRectangle, Color color)
        {
            screen.Add(texture.AssetName);
        }

        public void Draw(Texture2D texture, Vector2 position, Rectangle? sourceRectangle, Color color, float rotation,
            Vector2 origin, float scale, SpriteEffects effects, float layerDepth)
        {
            screen.Add(texture.AssetName);
        }

        public void DrawString(SpriteFont spriteFont, string text, Vector2 position, Color color)
        {
            screen.Add(Quoted(text));
        }

        public void DrawString(SpriteFont spriteFont, string text, Vector2 position, Color color, float rotation,
            Vector2 origin, float scale, SpriteEffects effects, float layerDepth)
        {
            screen.Add(Quoted(text));
        }
    }
}
