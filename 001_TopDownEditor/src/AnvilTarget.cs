/*
 * Moves a target back and forth horizontally between about 350 and 750, keeping a float position
 * so fractional speeds add up; hits and alpha are left for callers.
 */
using MonoProtoFramework;
using Microsoft.Xna.Framework;

namespace TopDownEditor
{
    public class AnvilTarget
    {
        public Rectangle drawLoc;
        public Sprite associatedSprite;

        public int hits = 0;
        public float alpha = 1;

        float XPosition = 0;
        bool movingright = true;
        internal void MoveTarget(float targetmovespeed)
        {
            // While the float position is still zero, it is seeded from drawLoc.X.
            if (XPosition == 0)
            {
                XPosition = drawLoc.X;
            }

            if (movingright)
            {
                XPosition += targetmovespeed;
            }
            else
            {
                XPosition -= targetmovespeed;
            }

            // The bounds are checked after the step, so the target can overshoot: at speed 10 from
            // 745 it reaches 755, turns, then goes back to 745.
            if (XPosition > 750)
            {
                movingright = false;
            }
            else if (XPosition < 350)
            {
                movingright = true;
            }

            drawLoc.X = (int)XPosition;
        }
    }
}
