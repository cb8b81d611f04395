/*
 * Owns the live projectiles and advances them every frame. It removes each one that hits something
 * or whose movement has run out. It reports the live count to the debug counter.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework.Entity;
using System;
using System.Collections.Generic;
using System.Linq;
using static MonoProtoFramework.BaseGame;

namespace MonoProtoFramework
{
    public class ProjectileManager
    {
        List<Projectile> projectiles;

        CollisionManager colmanager;

        public ProjectileManager(CollisionManager collisionmanager)
        {
            colmanager = collisionmanager;
            projectiles = new List<Projectile>();
            debugmanager.InitCounter("ProjectileCount", "ProjectileCount:{0}", projectiles.Count);
        }

        public void AddProjectile(Projectile proj)
        {
            projectiles.Add(proj);
        }

        public void Update()
        {
            // Walks backwards so that removing the current entry does not shift entries that are
            // still to be visited.
            for (int i = projectiles.Count - 1; i >= 0; i--)
            {
                var hit = false;
                if (projectiles[i].Update())
                {
                    hit = true;
                }
                // Collision is still tested on the frame a projectile expires, so its final
                // segment can hit. A hit takes priority, but either case removes the projectile.
                if (colmanager.CheckCollision(projectiles[i].Start, projectiles[i].End, projectiles[i].DamageComp, null))
                {
                    projectiles.Remove(projectiles[i]);
                }else if (hit)
                {
                    projectiles.Remove(projectiles[i]);
                }
            }
            // Runs after all removals, so the counter shows the survivors of this frame.
            debugmanager.UpdateCounter("ProjectileCount", projectiles.Count);
        }

        public void Draw()
        {
            for (int i = 0; i < projectiles.Count; i++)
                projectiles[i].Draw();
        }
    }
}
