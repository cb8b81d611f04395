/*
 * Tests a line segment against the parent's axis-aligned box, which runs from leftcorner to
 * leftcorner plus Size, and passes collision damage to the entity's health components.
 */
using Microsoft.Xna.Framework;

namespace MonoProtoFramework.Entity
{
    public class CollisionComponent : ComponentBase
    {
        public bool CollidesWith(Vector3 linestart, Vector3 lineend)
        {
            Vector3 res;
            // Only the hit/no-hit result is returned; the intersection point in res is dropped.
            return CollisionDetection.CheckLineBox(parent.leftcorner, parent.leftcorner + parent.Size, linestart, lineend, out res);
        }

        public override void Draw(BaseGame game)
        {
        }

        public override void Update()
        {
        }

        public override void Init()
        {
        }

        internal void CollisionDamageToProcess(DamageComponent dmgcomp)
        {
            // Every HealthComponent in the list gets the damage, not only the first one found.
            foreach (var comp in parent.components)
            {
                if (comp is HealthComponent)
                {
                    (comp as HealthComponent).ProcessDamage(dmgcomp);
                }
            }
        }
    }
}
