/*
 * Pins an NPC at a fixed point and keeps it facing the player, with its destination and route
 * cleared on every frame. When the player becomes visible it starts the "Day7WorshipSetup"
 * conversation. Once the player is back in free-move mode, it adds a GODDESS_OFFERING task and
 * clears the UncleFestival routine override for this NPC.
 */
using Microsoft.Xna.Framework;

namespace TopDownEditor
{
    public class SimOrder_FatherDruida : SimOrder
    {
        public enum SiblingTaskState
        {
            WAITING_TO_TALK,
            WAITING_FOR_TALK_END
        }
        /// <summary>
        /// Defaults to WAITING_TO_TALK, so the conversation is the first step.
        /// </summary>
        SiblingTaskState siblingTaskState;

        public override SimActivity GetActivity()
        {
            return SimActivity.FATHER_DRUIDA;
        }

        internal override int GetLevelForOrder()
        {
            return 14;
        }

        public override void Update()
        {

            // Set force position
            sim.moveComp.SetPosition(4139, 1938);


            // These calls run before the switch, so they apply in both states.
            sim.moveComp.TurnToFaceObject(GameStatePlayGame.player.MovementComp.Centre);

            sim.ClearDestination();
            sim.moveComp.ClearRoute();

            switch (siblingTaskState)
            {
                case SiblingTaskState.WAITING_TO_TALK:
                    // The order stays in this state on every frame until IsPlayerVisible(100)
                    // returns true.
                    if (!sim.IsPlayerVisible(100))
                    {
                        break;
                    }
                    GameStatePlayGame.player.MovementComp.TurnToFaceObject(sim.moveComp.Centre);
                    GameStatePlayGame.player.TalkToPlayer(sim, "Day7WorshipSetup");
                    siblingTaskState = SiblingTaskState.WAITING_FOR_TALK_END;
                    break;

                case SiblingTaskState.WAITING_FOR_TALK_END:
                    // The player's return to FreeMove is taken as the sign that the conversation
                    // has closed.
                    if (GameStatePlayGame.player.IsPlayerMode(PlayerMode.FreeMove))
                    {
                        GameStatePlayGame.player.ptm.AddTask(new GameTask(TaskType.GODDESS_OFFERING, 1), false, true);
                        GameStatePlayGame.saveData.ClearNPCRoutineOverride(sim.UniqueID, NPCRoutineOverride.UncleFestival);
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
