using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;

namespace MonoProtoFramework
{
    /// <summary>
    /// A box drawn from a UI_BoxSourceData: the four corner tiles at the corners, the edge tiles
    /// repeated along the sides and the middle tile repeated over the inside. The pieces are laid
    /// out when the box is made, moved (AdjustLocation) or given a new source (SetSource); a
    /// change made straight to Location shows after SetSource(null).
    /// </summary>
    public class UI_TileBox
    {
        /// <summary>
        /// How far in from a box's left edge its heading is written, clear of the corner tile.
        /// </summary>
        public const int HEADER_OFFSET = 40;

        public Rectangle Location;
        private UI_BoxSourceData source;
        private readonly List<Rectangle> destinations = new List<Rectangle>();
        private readonly List<Rectangle> sources = new List<Rectangle>();

        public UI_TileBox(Rectangle location, UI_BoxSourceData source)
        {
            Location = location;
            SetSource(source);
        }

        /// <summary>
        /// A null source keeps the current one and lays the pieces out again for Location.
        /// </summary>
        public void SetSource(UI_BoxSourceData newSource)
        {
            if (newSource != null)
            {
                source = newSource;
            }
            Layout();
        }

        public void AdjustLocation(int x, int y, int width, int height)
        {
            Location = new Rectangle(x, y, width, height);
            Layout();
        }

        private void Layout()
        {
            destinations.Clear();
            sources.Clear();
            if (source == null || source.TextureIndex < 0 || source.TextureIndex >= BaseGame.BackgroundTextureCount || BaseGame.GetBackgroundTexture(source.TextureIndex) == null)
            {
                return;
            }
            var texture = BaseGame.GetBackgroundTexture(source.TextureIndex);
            int tileW = texture.Width / 3;
            int tileH = texture.Height / 3;
            // The box is never drawn smaller than the art allows: at least its minimum size and
            // room for two corners.
            int width = Math.Max(Location.Width, Math.Max(source.MINIMUM_WIDTH, tileW * 2));
            int height = Math.Max(Location.Height, Math.Max(source.MINIMUM_HEIGHT, tileH * 2));
            int[] xs = { Location.X, Location.X + tileW, Location.X + width - tileW };
            int[] ws = { tileW, width - tileW * 2, tileW };
            int[] ys = { Location.Y, Location.Y + tileH, Location.Y + height - tileH };
            int[] hs = { tileH, height - tileH * 2, tileH };
            for (int row = 0; row < 3; row++)
            {
                for (int col = 0; col < 3; col++)
                {
                    if (ws[col] <= 0 || hs[row] <= 0)
                    {
                        continue;
                    }
                    destinations.Add(new Rectangle(xs[col], ys[row], ws[col], hs[row]));
                    sources.Add(new Rectangle(col * tileW, row * tileH, tileW, tileH));
                }
            }
        }

        public void Draw(BaseGame game)
        {
            Draw(game, Color.White);
        }

        public void Draw(BaseGame game, Color color)
        {
            if (destinations.Count == 0)
            {
                // The texture may not have been loaded when the box was made.
                Layout();
            }
            for (int i = 0; i < destinations.Count; i++)
            {
                game.DrawTiledTexture(BaseGame.GetBackgroundTexture(source.TextureIndex), destinations[i], sources[i], color);
            }
        }
    }
}
