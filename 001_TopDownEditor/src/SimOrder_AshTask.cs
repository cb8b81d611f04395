/*
 * Holds an NPC at a fixed map point, facing the player, until the player comes into view; it then
 * starts the "Day11Intro" conversation and moves to a final state that does nothing. Update
 * rewrites the position and clears any route on each frame while it waits, so the NPC cannot walk
 * off. Cleanup only has an effect once the conversation has started and the player has entered the
 * sandbox. In that case it may queue a line about the missing butterfly, removes this order from
 * the NPC's brain, and clears the matching routine override in save data.
 */
using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TopDownEditor
{
    public class SimOrder_AshTask : SimOrder
    {
        public enum AshTaskState
        {
            WAITING_TO_TALK,
            MOVE_WEST,
            WAITING_FOR_ORDER_END
        }

        /// <summary>
        /// Starts as WAITING_TO_TALK, the first enum value, so a new order waits for the player
        /// before anything else happens.
        /// </summary>
        AshTaskState ashTaskState;
        List<Point> locations;
        int currentPoint;

        int pausetime = 0;

        public override void Init(ScriptSimBase sim, object inObject)
        {
            base.Init(sim, inObject);

            // Rebuilt on every Init, so calling Init again replaces the six points rather than
            // adding to them.
            locations = new List<Point>();
            locations.Add(new Point(4276, 3620));
            locations.Add(new Point(2893, 2861));
            locations.Add(new Point(3187, 4147));
            locations.Add(new Point(4579, 5566));
            locations.Add(new Point(5468, 4179));
            locations.Add(new Point(4677, 2255));
        }

        public override SimActivity GetActivity()
        {
            return SimActivity.ASH_TASK;
        }


        internal override int GetLevelForOrder()
        {
            return 3;
        }

        protected override void InternalCleanup()
        {
            base.InternalCleanup();

            // Failsafe in the ORDER
            if(ashTaskState != AshTaskState.WAITING_TO_TALK && GameStatePlayGame.saveData.PlayerData.EnteredSandbox)
            {
                ScriptSim_NPC npc = sim as ScriptSim_NPC;
                // The line is queued only when the first entry of SimManager.SpecialInsects is not
                // in the player's insect collection.
                if (npc != null && !GameStatePlayGame.player.InsectCollection.Contains(SimManager.SpecialInsects[0].UID))
                {
                    npc.saveData.simChatData.AddWholeGroupToSay("NotFoundButterfly", true, TextContextType.General);
                }

                // Both the brain order and the save-data override are cleared here, so the order's
                // removal is also recorded in the save.
                npc.BrainOrders.Remove<SimOrder_AshTask>();
                GameStatePlayGame.saveData.ClearNPCRoutineOverride(sim.UniqueID, NPCRoutineOverride.AshButterfly);
            }
        }

        public override void Update()
        {
            // Set force position
            sim.moveComp.SetPosition(6036, 6032);
            

            switch (ashTaskState)
            {
                case AshTaskState.WAITING_TO_TALK:
                    // These calls run on each frame while waiting, so any destination or route set
                    // elsewhere is dropped before it can move the NPC.
                    sim.moveComp.TurnToFaceObject(GameStatePlayGame.player.MovementComp.Centre);

                    sim.ClearDestination();
                    sim.moveComp.ClearRoute();

                    if (sim.IsPlayerVisible(100))
                    {
                        GameStatePlayGame.player.MovementComp.TurnToFaceObject(sim.moveComp.Centre);
                        GameStatePlayGame.player.TalkToPlayer(sim, "Day11Intro");
                        // Skipping straight to the final state means TalkToPlayer is called only
                        // once, on the first frame the player is visible.
                        ashTaskState = AshTaskState.WAITING_FOR_ORDER_END;
                    }

                    break;

                case AshTaskState.WAITING_FOR_ORDER_END:
                    // Do nothing
                    break;

            }
        }

        /// <summary>
        /// Reports "Idle" whatever the current state is.
        /// </summary>
        public override string ToString()
        {
            return "Idle";
        }
    }
}
