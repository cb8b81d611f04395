/*
 * Jitters a placed object around its resting spot after Shake is called, then settles it back
 * there. The first Update records that resting spot, so Update should run before Shake, because
 * both the jitter and the shake sound's position are measured from it.
 */
using MonoProtoFramework;
using Microsoft.Xna.Framework;

namespace TopDownEditor
{
    public class Component_CritterHidePlace 
    {
        Point originalPosition;
        float shake;
        Vector2 offset;
        private ScriptableGameObject obj;
        private bool firstUpdate;

        public Component_CritterHidePlace()
        {

        }

        public Component_CritterHidePlace(Component_CritterHidePlace cloneFrom, ScriptableGameObject obj)
        {
            this.obj = obj;
        }


        public void Update(PlaceableObject placeable)
        {
            if (!firstUpdate)
            {
                originalPosition = placeable.Location.Location;
                firstUpdate = true;
            }

            if (shake > 0)
            {
                if (BaseGame.UpdateFrames % 2 == 0)
                {
                    // Each axis gets a random offset in roughly [-shake, +shake). For example,
                    // shake 1 gives Next(200)/100 in 0 to 1.99, minus 1. Shake drops by 0.2 on
                    // every other frame, so amount 1 lasts about ten frames.
                    offset.X = -shake + BaseGame.randgenerator.Next((int)(shake * 200)) / 100f;
                    offset.Y = -shake + BaseGame.randgenerator.Next((int)(shake * 200)) / 100f;
                    shake -= 0.2f;
                }

            }
            else
            {
                offset = Vector2.Zero;
            }

            placeable.Location.Location = originalPosition + offset.ToPoint();
        }

        /// <summary>
        /// Call this to shake it
        /// </summary>
        public void Shake(float amount)
        {
            shake = amount;
            SoundManager.PlayTracked("Treeshake", originalPosition.ToVector2());
        }

    }
}
