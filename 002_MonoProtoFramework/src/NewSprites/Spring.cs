using Microsoft.Xna.Framework;

namespace MonoProtoFramework
{
    /// <summary>
    /// A damped spring for swaying things: Push adds to its velocity, each Update pulls the end
    /// back towards rest by Tension and slows it by Dampening, and EndPos stays within Limit of
    /// rest.
    /// </summary>
    public class Spring
    {
        public Vector2 EndPos;
        public Vector2 Velocity;
        public float Tension = 0.02f;
        public float Dampening = 0.05f;
        public float Limit = 32;

        public void Push(Vector2 force)
        {
            Velocity += force;
        }

        public void Update()
        {
            Velocity -= EndPos * Tension;
            Velocity *= 1 - Dampening;
            EndPos += Velocity;
            if (EndPos.Length() > Limit)
            {
                EndPos = Vector2.Normalize(EndPos) * Limit;
                Velocity = Vector2.Zero;
            }
        }

        /// <summary>
        /// Puts the spring at rest at once.
        /// </summary>
        public void HaltBounce()
        {
            EndPos = Vector2.Zero;
            Velocity = Vector2.Zero;
        }
    }

    /// <summary>
    /// A spring set for foliage in the wind: stiff and quick to settle, swaying a few pixels.
    /// </summary>
    public class FoliageSpring : Spring
    {
        public FoliageSpring()
        {
            Tension = 0.05f;
            Dampening = 0.1f;
            Limit = 8;
        }
    }
}
