// Stand-in for XNA 3.1: the content manager. There are no content files: the first Load of a name
// makes a blank placeholder (a texture that keeps its asset name, a fixed-size font, an effect with
// no set parameters, a model with no meshes) and later loads return the same one.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework.Content
{
    public class ContentManager
    {
        readonly Game game;
        readonly Dictionary<string, object> loaded = new Dictionary<string, object>();

        internal ContentManager(Game game) { this.game = game; }

        public string RootDirectory { get; set; }

        public T Load<T>(string assetName)
        {
            object asset;
            if (!loaded.TryGetValue(assetName, out asset))
            {
                if (typeof(T) == typeof(Texture2D))
                    asset = new Texture2D(game.GraphicsDevice, 128, 128, assetName);
                else if (typeof(T) == typeof(SpriteFont))
                    asset = new SpriteFont();
                else if (typeof(T) == typeof(Effect))
                    asset = new Effect(game.GraphicsDevice);
                else if (typeof(T) == typeof(Model))
                    asset = new Model();
                else
                    throw new NotSupportedException("no placeholder for " + typeof(T).Name);
                loaded[assetName] = asset;
            }
            return (T)asset;
        }
    }
}
