/*
 * Draws a small animated marker sprite that plays a seven-step ping-pong animation and then jumps
 * to a new jittered spot around the given center. Call Draw once per frame, because both the
 * countdown and the frame counter advance on each call.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using System;

namespace TopDownEditor
{
    /// <summary>
    /// Not very nice but this is used to make a visible pulse when interacting with stuff.
    /// </summary>
    public class Pulse
    {
        Point location = Point.Zero;
        int frame;
        int framesTillChange = 5;

        public int variation = 6;
        public Pulse()
        {
            // A random start of 0–9 staggers separate pulses so they don't animate in step.
            framesTillChange = BaseGame.randgenerator.Next(10);
        }
        public void Draw(BaseGame game, Point locationCenter) 
        {
            if (location == Point.Zero)
            {
                location = locationCenter;
            }
            Rectangle destr = new Rectangle(location, new Point(26));                
            int frameid = 3036;
            // frame 0..6 gives offsets 3,2,1,0,1,2,3, so the sprite runs from 3039 down to 3036
            // and back.
            frameid += Math.Abs(frame - 3);

            game.DrawSprite(BaseGame.allSprites.sprites[frameid], destr, Microsoft.Xna.Framework.Color.White);

            if(framesTillChange <= 0)
            {
                                
                framesTillChange = 5;
                frame++;
                if(frame > 6)
                {
                    // Random.Next excludes its upper bound, so with variation 6 the jitter is
                    // -6..5 on each axis around the centered top-left.
                    location.X = locationCenter.X - (destr.Width / 2) + BaseGame.randgenerator.Next(-variation, variation);
                    location.Y = locationCenter.Y - (destr.Height / 2) + BaseGame.randgenerator.Next(-variation, variation);
                    frame = 0;
                }
            }
            else
            {
                framesTillChange--;
            }
        }
    }


}
