/*
 * Pins a sibling NPC at a fixed point facing the player, clearing its destination and route on
 * every frame. When the player becomes visible it starts the "Day13" conversation. Once the player
 * is back in free-move mode, it clears the SiblingNorthGate routine override and completes the
 * "DAY_13_SIBLING_TITLE" sequence task.
 */
using Microsoft.Xna.Framework;

namespace TopDownEditor
{
    public class SimOrder_SiblingNorthGate : SimOrder
    {
        public enum SiblingTaskState
        {
            WAITING_TO_TALK,
            WAITING_FOR_TALK_END
        }
        /// <summary>
        /// Defaults to WAITING_TO_TALK, so the conversation comes first.
        /// </summary>
        SiblingTaskState siblingTaskState;

        public override SimActivity GetActivity()
        {
            return SimActivity.SIBLING_NORTHGATE;
        }

        internal override int GetLevelForOrder()
        {
            return 16;
        }

        public override void Update()
        {

            // Set force position
            sim.moveComp.SetPosition(3884, 3414);


            // These calls run before the switch, so the NPC stays in place in both states.
            sim.moveComp.TurnToFaceObject(GameStatePlayGame.player.MovementComp.Centre);

            sim.ClearDestination();
            sim.moveComp.ClearRoute();

            switch (siblingTaskState)
            {
                case SiblingTaskState.WAITING_TO_TALK:
                    // The order waits here on every frame until IsPlayerVisible(100) returns true.
                    if (!sim.IsPlayerVisible(100))
                    {
                        break;
                    }
                    GameStatePlayGame.player.MovementComp.TurnToFaceObject(sim.moveComp.Centre);
                    GameStatePlayGame.player.TalkToPlayer(sim, "Day13");
                    // Moving on at once means TalkToPlayer is called only once.
                    siblingTaskState = SiblingTaskState.WAITING_FOR_TALK_END;

                    break;

                case SiblingTaskState.WAITING_FOR_TALK_END:
                    // The player's return to FreeMove is taken as the end of the conversation; the
                    // override is cleared before the task is completed.
                    if (GameStatePlayGame.player.IsPlayerMode(PlayerMode.FreeMove))
                    {
                        GameStatePlayGame.saveData.ClearNPCRoutineOverride(sim.UniqueID, NPCRoutineOverride.SiblingNorthGate);
                        GameStatePlayGame.player.ptm.CompleteSequenceTask("DAY_13_SIBLING_TITLE");
                    }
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
