/*
 * Bundles damage, movement and collision components into one projectile. Each `Update` records the
 * position before and after movement. The manager then tests the segment from `Start` to `End` for
 * hits during that frame.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework.Entity;

namespace MonoProtoFramework
{
    public class Projectile
    {
        public DamageComponent DamageComp;
        ProjectileMovementComponent pmcomp;
        CollisionComponent colcomp;

        public Vector3 Start;
        public Vector3 End;

        /// <summary>
        /// The movement component decides when the bullet expires; here that is by distance
        /// travelled.
        /// </summary>
        public static Projectile CreateBullet(Vector3 startpos, Vector3 velocity, int damage)
        {
            return new Projectile()
            {
                colcomp = new CollisionComponent(),
                DamageComp = new DamageComponent(damage),
                pmcomp = new SimpleRangedProjectileMovementComponent(startpos, velocity)
            };
        }

        public bool Update()
        {
            Start = pmcomp.position;
            var b = pmcomp.Update();
            End = pmcomp.position;
            // True means the movement component reports the projectile is finished.
            return b;
        }

        public void Draw()
        {
            pmcomp.Draw();
        }

    }
}
