/*
 * Named source rectangles within one shared texture. Draw looks a sprite up by name, and an
 * unknown name throws from the dictionary indexer.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MonoProtoFramework;
using System.Collections.Generic;

namespace TopDownEditor
{
    public class SpriteAtlas
    {
        public Dictionary<string, Rectangle> Sprites = new Dictionary<string, Rectangle>();
        public Texture2D Texture;

        public void Draw(SpriteBatch spriteBatch, Vector2 position, string sprite)
        {
            spriteBatch.Draw(Texture, position, Sprites[sprite], Color.White);
        }
    }
}
