using Microsoft.Xna.Framework;

namespace MonoProtoFramework
{
    class SimpleLifespanProjectileMovementComponent : ProjectileMovementComponent
    {
        //velocity measured in world units per frame
        public Vector3 velocity;

        /// <summary>
        /// seconds are measured in game seconds
        /// </summary>
        public float seconds;

        public SimpleLifespanProjectileMovementComponent() : base()
        {
            position = new Vector3(0f, 0f, 0f);
            velocity = new Vector3(2f, 0f, 0f);
            seconds = 1f;
        }

        public SimpleLifespanProjectileMovementComponent(Vector3 pos)
        {
            position = pos;
            velocity = new Vector3(1f, 0f, 0f);
            seconds = 1f;
        }

        internal override void Draw()
        {
        }

        internal override bool Update()
        {
            Debug3DLines.AddNewLine(position, position + velocity);
            position += velocity;
            // Fixed one-sixtieth step, so one second lasts 60 updates whatever the real frame
            // rate.
            seconds -= 1f / 60f;
            // Reports removal once the lifespan has run out.
            return seconds <= 0f;
        }
    }
}
