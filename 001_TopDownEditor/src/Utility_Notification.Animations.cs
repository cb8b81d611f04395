/*
 * Time-driven UI pop-ins that scale and fade linearly from start values to end values over a set
 * number of seconds. Each starts timing from the game time at construction. Update interpolates
 * until the time runs out and then snaps to the end state, setting Finished. Complete makes the
 * same snap at once. AnimatedUISprite takes its base size from the sprite table and draws through
 * the game's sprite drawing instead of a sprite-sheet frame.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;

namespace TopDownEditor
{
    public class AnimatedUI
    {
        /// <summary>
        /// Set once the end size and alpha have been applied, after which Update changes nothing.
        /// </summary>
        public bool Finished;

        protected int sprite;
        protected float alpha = 1;
        /// <summary>
        /// Start and end sizes are multipliers of initsize, not pixel sizes.
        /// </summary>
        protected float startsize = 1;
        protected float endsize = 1;
        protected float startalpha = 1;
        protected float endalpha = 1;
        protected double starttime;
        protected double displaytime;
        protected Point size; //animated size
        protected Point initsize;
        protected Point center;

        public AnimatedUI() { }

        public AnimatedUI(int spriteidx, float startalp, float endalp, float startsize, float endsize, Point pos, double timeToDisplay)
        {
            sprite = spriteidx;
            initsize = BaseGame.GetBackgroundTexture(spriteidx).Bounds.Size;
            center = pos;

            // Seconds of game time at creation; the elapsed time is measured from here.
            starttime = BaseGame.gametime.TotalGameTime.TotalSeconds;
            displaytime = timeToDisplay;
            this.startsize = startsize;
            this.endsize = endsize;
            startalpha = startalp;
            endalpha = endalp;

            size.X = (int)(initsize.X * startsize);
            size.Y = (int)(initsize.Y * startsize);

            // Elapsed time is zero here, so alpha starts at startalpha.
            CalculateAlpha();
        }

        public void Update()
        {
            // The first update past the end snaps to the exact end values, so rounding from the
            // interpolation does not remain.
            if (starttime + displaytime < BaseGame.gametime.TotalGameTime.TotalSeconds && !Finished)
            {
                size.X = (int)(initsize.X * endsize);
                size.Y = (int)(initsize.Y * endsize);
                alpha = endalpha;
                Finished = true;
            }
            else if (starttime + displaytime >= BaseGame.gametime.TotalGameTime.TotalSeconds)
            {
                // For a star going from 3.5 to 2 over 0.4 s, at 0.2 s this gives (2-3.5)*0.5+3.5 =
                // 2.75 times the base size.
                float newsize = (float)(((endsize - startsize) * ((BaseGame.gametime.TotalGameTime.TotalSeconds - starttime) / displaytime)) + startsize);

                size.X = (int)(initsize.X * newsize);
                size.Y = (int)(initsize.Y * newsize);

                CalculateAlpha();
            }
        }

        protected void CalculateAlpha()
        {
            alpha = (float)(((endalpha - startalpha) * ((BaseGame.gametime.TotalGameTime.TotalSeconds - starttime) / displaytime)) + startalpha);
        }

        /// <summary>
        /// Draws the sprite-sheet frame in a rectangle centred on center and tinted white scaled by
        /// alpha.
        /// </summary>
        public virtual void Draw(BaseGame game)
        {
            MonoProtoFramework.NewSprites.SpriteSheets.DrawFrame(sprite, MonoProtoFramework.NewSprites.SpriteTypes.NoScale,
                new Rectangle(center.X - size.X / 2, center.Y - size.Y / 2, size.X, size.Y),
                Color.White * alpha);
        }

        /// <summary>
        /// Skips the rest of the animation and applies the end size and alpha, whatever the time.
        /// </summary>
        internal void Complete()
        {
            size.X = (int)(initsize.X * endsize);
            size.Y = (int)(initsize.Y * endsize);
            alpha = endalpha;
            Finished = true;
        }
    }

    public class AnimatedUISprite : AnimatedUI
    {
        /// <summary>
        /// This runs the parameterless base constructor and then repeats the setup, using the
        /// sprite's sourceSize as the base size.
        /// </summary>
        public AnimatedUISprite(int spriteidx, float startalp, float endalp, float startsize, float endsize, Point pos, double timeToDisplay)
        {
            sprite = spriteidx;
            initsize = BaseGame.allSprites.sprites[sprite].sourceSize;
            center = pos;

            starttime = BaseGame.gametime.TotalGameTime.TotalSeconds;
            displaytime = timeToDisplay;
            this.startsize = startsize;
            this.endsize = endsize;
            startalpha = startalp;
            endalpha = endalp;

            size.X = (int)(initsize.X * startsize);
            size.Y = (int)(initsize.Y * startsize);

            CalculateAlpha();
        }

        public override void Draw(BaseGame game)
        {
            game.DrawSprite(BaseGame.allSprites.sprites[sprite], new Rectangle(center.X - size.X / 2, center.Y - size.Y / 2, size.X, size.Y), Color.White * alpha);
        }
    }
}
