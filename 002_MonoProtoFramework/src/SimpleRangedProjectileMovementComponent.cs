/*
 * Moves a projectile by a fixed velocity each update and reports it finished once the distance it
 * has covered exceeds its range. It also draws debug geometry along the way.
 */
using Microsoft.Xna.Framework;

namespace MonoProtoFramework
{
    class SimpleRangedProjectileMovementComponent : ProjectileMovementComponent
    {
        //velocity measured in world units per frame
        public Vector3 velocity;

        /// <summary>
        /// range is measured in world units
        /// </summary>
        public int range;

        /// <summary>
        /// Horizontal heading in degrees, taken from the X and Z components of the velocity. It is
        /// only used to orient the debug box, and stays 0 in the parameterless constructor.
        /// </summary>
        float angle;

        public SimpleRangedProjectileMovementComponent() : base()
        {
            position = new Vector3(0f,0f,0f);
            velocity = new Vector3(2f, 0f, 0f);
            range = 200;
            hitcount = 1;
        }

        public SimpleRangedProjectileMovementComponent(Vector3 pos, Vector3 vel)
        {
            position = pos;
            velocity = vel;
            angle = VectorMath.GetAngleForVectorInDegrees(new Vector2(vel.X, vel.Z), false);
            range = 100;
            hitcount = 1;
        }

        internal override void Draw()
        {
        }

        internal override bool Update()
        {
            Debug3DLines.AddNewBox(position, 1f, 5f, 1f, angle);
            Debug3DLines.AddNewLine(position, position + velocity);
            position += velocity;
            // The length is truncated to an integer, so a speed below 1 subtracts nothing. For
            // example, range 100 with speed 30 leaves 70, 40, 10 and then −20, so the fourth
            // update returns true.
            range -= (int)velocity.Length();
            if (range < 0)
            {
                return true;
            }
            return false;
        }
    }
}
