/*
 * Spawns meteors at the top-right corner of the camera window while the given value is at least
 * 0.01 and drops those that leave an enlarged area. Spawn odds swing with a sine of the frame
 * count times the value, from 1 in 65 up to 1 in 5 per update.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using System.Collections.Generic;

namespace TopDownEditor.Weather
{
    class Meteors
    {
        private List<Meteor> meteors;

        public Meteors()
        {
            meteors = new List<Meteor>(32);
        }

        public void Update(float value)
        {
            if (value < 0.01f)
                return;

            float chance = (float)System.Math.Abs(System.Math.Sin(BaseGame.UpdateFrames / 300f) * value);
            if (BaseGame.randgenerator.Next((int)((1 - chance) * 60 + 5)) == 0)
                meteors.Add(new Meteor(new Vector2(BaseGame.CameraWindowRect.Right, BaseGame.CameraWindowRect.Top)));

            Rectangle onScreen = BaseGame.CameraWindowRect;
            // The cull area reaches 256 px above and right of the window but 1024 px left and
            // below it.
            onScreen.Inflate(256, 256);
            onScreen.X -= 768;
            onScreen.Width += 768;
            onScreen.Height += 768;

            for (int c = meteors.Count -1; c >= 0; c--)
            {
                meteors[c].Update();
                if(!onScreen.Contains(meteors[c].Location.Location))
                    meteors.RemoveAt(c);
            }
        }
    }
}
