/*
 * Pulls its entity toward the player on each update at a speed fixed at construction, and marks
 * the entity dying once it is within 10 units of the player.
 */
using Microsoft.Xna.Framework;
using System;

namespace MonoProtoFramework.Entity
{
    public class PickupComponent : ComponentBase
    {
        bool readyforpickup;
        float pickupspeed;

        public PickupComponent()
        {
            // Next(20) gives 0 to 19, so the speed is 0.1 to 2.0 units per update in steps of 0.1;
            // for example, a roll of 7 gives 0.8.
            pickupspeed = 0.1f + ((0.1f) * BaseGame.randgenerator.Next(20));
        }

        public override void Draw(BaseGame game)
        {
        }

        public override void Update()
        {
            if (Vector3.Distance(BaseGame.PlayerPos, parent.Position) <= 10)
            {
                readyforpickup = true;
                // Marks the entity for removal; the component itself does not remove it.
                parent.IsDying = true;
            }
            else
            {
                readyforpickup = false;
                Vector3 towardsplayerinMove = BaseGame.PlayerPos - parent.Position;
                towardsplayerinMove.Normalize();
                // A speed larger than the remaining distance overshoots, and later updates pull
                // the entity back toward the player.
                parent.Position += towardsplayerinMove * pickupspeed;
            }
        }

        public override void Init()
        {
        }
    }
}
