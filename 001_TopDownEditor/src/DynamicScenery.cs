/*
 * Animates short-lived scenery. The base class is a 16x16 leaf that drifts down to a ground line,
 * changing sprite as it goes. RippleScenery is a fading ellipse that can spawn smaller rings
 * inside itself. Each object counts down every update and sets Dead when its timer runs out.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;

namespace TopDownEditor
{
    public class DynamicScenery
    {
        public bool Dead = false;

        /// <summary>
        /// Y value at which a falling leaf stops moving down.
        /// </summary>
        protected int groundHeight = 0;

        protected Rectangle Location;
        

        /// <summary>
        /// Ticks left before Dead is set.
        /// </summary>
        protected int CountdownTimer = 500;

        int[] leavesprites = new int[] { 372, 373, 374, 375, 377, 378, 379, 380 };
        int currentsprite = 372;

        Color leafColor = new Color(50, 69, 69);

        public DynamicScenery()
        {

        }

        public DynamicScenery(int x, int y, int widthRange, int heightRange, int groundHeight)
        {
            // Spawns at a random point in [x, x+widthRange) by [y, y+heightRange).
            Location.X = x + BaseGame.randgenerator.Next(widthRange);
            Location.Y = y + BaseGame.randgenerator.Next(heightRange);

            Location.Height = 16;
            Location.Width = 16;

            this.groundHeight = groundHeight;
        }

        internal virtual void Update()
        {
            // The else branch runs whenever this test fails, including on the 3 out of 4 updates
            // that fail the roll while the leaf is still falling. The countdown therefore also
            // ticks during the fall.
            if (Location.Y < groundHeight && BaseGame.randgenerator.Next(4) == 1)
            {
                Location.Y += 1;

                if(BaseGame.randgenerator.Next(4) <3)
                {
                    currentsprite = leavesprites[BaseGame.randgenerator.Next(leavesprites.Length)];
                    // Next(-1, 1) excludes its upper bound, so X shifts by -1 or 0.
                    Location.X += BaseGame.randgenerator.Next(-1, 1);
                }
           
            }
            else
            {
                CountdownTimer--;

                if (CountdownTimer <= 0)
                {
                    Dead = true;
                }
            }
        }

        internal virtual void Draw(BaseGame game)
        {
            game.DrawSprite(BaseGame.allSprites.sprites[currentsprite], Location, Color.White);
        }

        /// <summary>The draw layer; scenery sits on the ground layer.</summary>
        public virtual int GetLayer()
        {
            return 0;
        }
    }

    public class RippleScenery : DynamicScenery
    {
        public static int DURATION = 20;

        private int additionalRipples = 0;

        private int initialDuration = 0;

        /// <summary>
        /// The location rectangle is the ellipse's bounding box. The duration sets both the
        /// countdown and the fade length, and knockons limits how many inner rings this ripple can
        /// spawn.
        /// </summary>
        public RippleScenery(int x, int y, int widthRange, int heightRange, int knockons, int duration)
        {
            Location.X = x ;
            Location.Y = y;

            Location.Width = widthRange;
            Location.Height = heightRange;


            CountdownTimer = duration;
            initialDuration = duration;
            additionalRipples = knockons;
        }

        internal override void Update()
        {
            CountdownTimer--;

            // The counter is decremented before this check, so with duration 20 inner rings can
            // spawn at ticks 16, 8 and 0. A ring spawns only while the box inset by 3 on each side
            // keeps a positive size.
            if(additionalRipples > 0 && CountdownTimer % 8 == 0 && Location.Width-6 > 0 && Location.Height-6 > 0)
            {
                // Each inner ring is 6 pixels smaller, has no knock-ons of its own, and lasts 5
                // ticks longer than this ripple.
                GameStatePlayGame.AddRipple(Location.X + 3, Location.Y + 3, Location.Width - 6, Location.Height - 6, 0, initialDuration+5);
                additionalRipples--;
            }

            if(CountdownTimer <= 0)
            {
                Dead = true;
            }
        }

        internal override void Draw(BaseGame game)
        {
            // Size grows from 0 to Location.Width while opacity falls from 1 to 0. For example,
            // duration 20 at timer 15 gives 0.25 of the width at 0.75 opacity. The (1, 0.5) scale
            // halves the height.
            game.DrawEllipse(Location.Center.ToVector2(), (float)(initialDuration-CountdownTimer)/(float)initialDuration * Location.Width, GameStatePlayGame.DARK_WATER_COLOR * ((float)CountdownTimer/(float)initialDuration),  new Vector2(1,0.5f),2,24);
        }
    }
}
