/*
 * Measures how many draw calls and update calls happen per second and prints both counts with a
 * drop shadow. Update adds elapsed game time and counts updates, while Draw counts draws. Once
 * more than a second has built up, both counts are latched for display and reset.
 */
using System;
using Microsoft.Xna.Framework;

namespace MonoProtoFramework.Debug
{
    class FrameRateCounter
    {
        int frameRate = 0;
        int frameCounter = 0;
        int updateframeRate = 0;
        int updateCounter = 0;

        TimeSpan elapsedTime = TimeSpan.Zero;

        public FrameRateCounter()
        {

        }
        public void Update(GameTime gametime)
        {

            elapsedTime += gametime.ElapsedGameTime;
            updateCounter++;

            if (elapsedTime > TimeSpan.FromSeconds(1))
            {
                // Subtracting one second instead of zeroing keeps the leftover time, so the next
                // window starts on time.
                elapsedTime -= TimeSpan.FromSeconds(1);
                frameRate = frameCounter;
                updateframeRate = updateCounter;
                frameCounter = 0;
                updateCounter = 0;
            }
        }
        public void Draw(BaseGame game)
        {
            frameCounter++;
            string fps = string.Format("Engine fps: {0}", frameRate);
            string ufps = string.Format("Game fps: {0}", updateframeRate);
            // Each label is drawn in white one pixel down and right, then in black on top, which
            // gives a shadow.
            game.DrawString(fps, new Vector2(33, 33), Color.White);
            game.DrawString(fps, new Vector2(32, 32), Color.Black);

            game.DrawString(ufps, new Vector2(33, 63), Color.White);
            game.DrawString(ufps, new Vector2(32, 62), Color.Black);

        }
    }
}
