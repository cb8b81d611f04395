using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MonoProtoFramework
{
    /// <summary>
    /// A flat list scanned in full on each check.
    /// </summary>
    public class CollisionManager
    {
        List<Entity.CollisionComponent> collidableobjects = new List<Entity.CollisionComponent>();

        /// <summary>
        /// Add a collision to the collision manager
        /// </summary>
        /// <param name="comp"></param>
        public void Add(Entity.CollisionComponent comp)
        {
            // No duplicate check; Remove drops only the first match.
            collidableobjects.Add(comp);
        }

        /// <summary>
        /// Remove a collision from the collision manager
        /// </summary>
        /// <param name="comp"></param>
        public void Remove(Entity.CollisionComponent comp)
        {
            if (collidableobjects.Contains(comp))
            {
                collidableobjects.Remove(comp);
            }
        }

        /// <summary>
        /// Check for intersection with a line segment. Will send the damage value to the next damage component. Will return
        /// true if a collision is found; false if no collisions are found.
        /// </summary>
        /// <param name="linestart">Line starting point</param>
        /// <param name="lineend">Line ending point</param>
        /// <param name="dmgcomp">Damage component to send damage with</param>
        /// <param name="excludethis">Collision component to exclude from the search</param>
        /// <returns></returns>
        public bool CheckCollision(Vector3 linestart, Vector3 lineend, Entity.DamageComponent dmgcomp, Entity.CollisionComponent excludethis)
        {            
            // Only the first hit in list order is reported and damaged, then the search stops. A
            // null dmgcomp makes this a plain hit test.
            for (int i = 0; i < collidableobjects.Count; i++)
            {
                if (collidableobjects[i] != excludethis && collidableobjects[i].CollidesWith(linestart, lineend))
                {
                    if (dmgcomp != null)
                    {
                        collidableobjects[i].CollisionDamageToProcess(dmgcomp);
                    }
                    return true;
                }
            }

            return false;
        }
    }
}
