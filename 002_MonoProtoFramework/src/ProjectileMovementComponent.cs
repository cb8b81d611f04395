using Microsoft.Xna.Framework;

namespace MonoProtoFramework
{
    abstract class ProjectileMovementComponent
    {

        /// <summary>
        /// The ammount of collisions this projectile allows
        /// </summary>
        protected int hitcount;

        public Vector3 position;

        /// <summary>
        /// Returns true when the projectile should be removed by its manager.
        /// </summary>
        internal abstract bool Update();

        internal abstract void Draw();
    }
}
