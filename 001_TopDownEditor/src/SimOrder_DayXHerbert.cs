/*
 * Holds a sim in place at a fixed spot facing down with conversation off. When the player is
 * visible within 150, it starts the LEAVEVALE talk once; after that, as soon as the player is back
 * in free movement, it clears the sim's script and removes this order.
 */
using MonoProtoFramework;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.Collections.Generic;

namespace TopDownEditor
{
    class SimOrder_DayXHerbert : SimOrder
    {
        bool saidThing;

        public override SimActivity GetActivity()
        {
            return SimActivity.NONE;
        }

        public override void Update()
        {          
            sim.CanConverse = false;

            // Position, facing and route are reset on every update, so the sim stays pinned for as
            // long as this order runs.
            sim.moveComp.SetPosition(3886, 3218);
            sim.moveComp.FacingDirection = new Vector2(0,1);

            sim.ClearDestination();
            sim.moveComp.ClearRoute();

            if (!saidThing)
            {
                if (sim.IsPlayerVisible(150))
                {
                    GameStatePlayGame.player.TalkToPlayer(sim, "LEAVEVALE", true, false);
                    // The flag keeps the talk from starting a second time.
                    saidThing = true;
                }
            }

            if (saidThing)
            {
                if (GameStatePlayGame.player.IsPlayerMode(PlayerMode.FreeMove))
                {
                    sim.ClearScript();
                    sim.BrainOrders.Remove<SimOrder_DayXHerbert>();
                }
            }

        }
    }
}
