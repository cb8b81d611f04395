/*
 * A sprite placed on the map, drawn at twice its source size and hit-tested against a rectangle.
 * The hit box is built lazily on the first Intersects call, and AdjustLocation keeps it in step
 * when the decoration moves.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;

namespace TopDownEditor
{
    public class MapDecoration
    {
        public int Sprite;
        public Point Location;
        private Rectangle storedSize;

        public Rectangle StoredSize
        {
            get { return storedSize; }
        }

        internal void Draw(BaseGame game, Point offset)
        {
            Point size = BaseGame.allSprites.sprites[Sprite].sourceSize * new Point(2);
            game.DrawSprite(BaseGame.allSprites.sprites[Sprite], new Rectangle(Location + offset, size), Color.White);
        }

        internal bool Intersects(Rectangle mouseRelativePosition)
        {
            // A zero size means the box has not been built yet. A 16x8 sprite gets a 32x16 box at
            // Location, the same size Draw uses.
            if (storedSize.Size == Point.Zero)
            {
                storedSize.Location = Location;
                storedSize.Size = BaseGame.allSprites.sprites[Sprite].sourceSize * new Point(2);
            }
            return storedSize.Intersects(mouseRelativePosition);
        }

        internal void AdjustLocation(Point point)
        {
            Location += point;
            storedSize.Location = Location;
        }
    }
}
