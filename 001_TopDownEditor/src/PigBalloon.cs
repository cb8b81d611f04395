/*
 * Draws a balloon that bobs up and down until it is popped, then shows the prize sprite it was
 * given. Popped sets the sprite, the popped flag and a 40-step countdown and plays a sound. Draw
 * then counts the countdown down once per call and overlays a short frame sequence while it runs.
 * Draw also adds a selection highlight for mouse hover or when the caller passes selected.
 */
using System;

using Microsoft.Xna.Framework;
using MonoProtoFramework;
using Microsoft.Xna.Framework.Graphics;


namespace TopDownEditor 
{
    class PigBalloon
    {
        public bool popped;
        /// <summary>
        /// The balloon's sprite box moved up 24 pixels; it is used for the mouse hit test, the
        /// highlight and the prize sprite, while drawpos is where the balloon itself is drawn.
        /// </summary>
        public Rectangle location;
        public Rectangle drawpos;
        public int prize = -1;
        public int itemsprite = -1;

        public int countdown = 0;

        /// <summary>
        /// Phase in [0, 1) from NextDouble, so balloons placed together do not bob in step.
        /// </summary>
        public double offset;

        public PigBalloon(Rectangle location)
        { 
            offset = BaseGame.randgenerator.NextDouble();
            drawpos = location;
            this.location = new Rectangle(location.X, location.Y - 24, location.Width, location.Height);
        }

       

        public void Draw(BaseGame game, bool showSelected, bool selected)
        {
            //were drawing something else if popped
            if (!popped)
            {
                // The sine of twice the elapsed seconds plus the phase, times 3, moves the balloon
                // up to 3 pixels up or down.
                game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(46491), new Rectangle(drawpos.X, drawpos.Y + ((int)(Math.Sin(BaseGame.gametime.TotalGameTime.TotalSeconds * 2f + offset) * 3f)), drawpos.Width, drawpos.Height), Color.White);
            }
            else
            {
                if (countdown > 0)
                {
                    countdown--;
                    UI_Helpers.DrawCenteredExpandedSpriteAndGetDrawnSize(game, itemsprite, location.Center);
                    // Countdown is already decremented here, so it runs from 39 down to 26 and (40
                    // - countdown) / 3 picks frame offsets 0 through 4 from the base sprite index.
                    if(countdown > 25)
                        UI_Helpers.DrawCenteredExpandedSpriteAndGetDrawnSize(game, 32092 + (40-countdown)/3, location.Center);
                }
                else
                {
                    UI_Helpers.DrawCenteredExpandedSpriteAndGetDrawnSize(game, itemsprite, location.Center, 0.2f);
                }
            }

            if(showSelected)
            {
                if((!BaseGame.LastUsedController && BaseGame.mouseInput.MousePosition.Intersects(location)) || selected)
                {
                    UI_Helpers.DrawItemSelectHighlight(game, location.Center, new Point(64), true, 3426);
                }
            }
        }

        public void Popped(int sprite)
        {
            itemsprite = sprite;
            popped = true;
            countdown = 40;

            SoundManager.PlaySound("ConfettiPop", 1f);
        }
    }
}
