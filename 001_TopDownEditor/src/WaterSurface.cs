/*
 * Animates a water sprite. Each instance keeps a source rectangle into the sprite sheet and a
 * destination rectangle, twice the sprite's size, at a random point inside the given area. Update
 * counts frames down; each time the count expires, the source steps one sprite height down the
 * sheet and the position shifts by dir. Past six heights below sprite 2463's row, the source
 * restarts 0 to 9 heights above that row at a new random spot.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MonoProtoFramework;

namespace TopDownEditor
{

    public class WaterSurface
    {
        private Rectangle waterRect;
        private Rectangle position;
        private int sprite;
        private int waterspeed = 10;
        /// <summary>
        /// The number of Update calls between animation steps; the constructor replaces it with its
        /// speed argument.
        /// </summary>
        int WATER_SPEED = 30;

        public WaterSurface(int sprite, Rectangle area, int speed)
        {
            this.sprite = sprite;
            waterRect.Location = BaseGame.allSprites.sprites[sprite].sourcerect.Location;
            waterRect.Size = BaseGame.allSprites.sprites[sprite].sourcerect.Size;
            WATER_SPEED = speed;

            position = new Rectangle(
              new Point(BaseGame.randgenerator.Next(area.X, area.Right),
              BaseGame.randgenerator.Next(area.Y, area.Bottom)),
              waterRect.Size * new Point(2));
        }

        public void Update(ref Vector2 dir, ref Rectangle area)
        {
            // waterspeed starts at 10, so the first step comes after 10 updates whatever speed was
            // given; later steps use WATER_SPEED.
            waterspeed--;
            if (waterspeed <= 0)
            {
                waterspeed = WATER_SPEED;
                waterRect.Y += waterRect.Height;
                if (waterRect.Y > BaseGame.allSprites.sprites[2463].sourcerect.Y + waterRect.Height * 6)
                {
                    waterRect.Y = BaseGame.allSprites.sprites[2463].sourcerect.Y - waterRect.Height * BaseGame.randgenerator.Next(10);
                    position.X = BaseGame.randgenerator.Next(area.X, area.Right);
                    position.Y = BaseGame.randgenerator.Next(area.Y, area.Bottom);
                }
                else
                {
                    position.Location += dir.ToPoint();
                }
            }
        }

        public void Draw(BaseGame game)
        {
        }


    }

}
