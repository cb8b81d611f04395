/*
 * Runs the ranged combat tutorial inside the barrow. When the player's location overlaps a fixed
 * trigger rectangle, the NPC is moved into the barrow and a one-way sequence starts. It queues the
 * "BARROW" chat, waits for those lines to finish, then begins ranged-tutorial combat. After that
 * it completes the MOON_RANGED task and sets the saved completion flag. On a level load with that
 * flag already set, AdjustToLevelLoad removes the order, clears its routine override and returns
 * the NPC to its start position.
 */
using Microsoft.Xna.Framework;
using System.Collections.Generic;

namespace TopDownEditor
{
    class SimOrder_MoonRanged : SimOrder
    {
        private enum TutorialState
        {
            WAITING,
            SAIDINTRO,
            TUTORIAL_END,
            AWAITING_BARROW_EXIT
        }

        /// <summary>
        /// Only ever set to true in this class, so the sequence keeps advancing after the player
        /// leaves the trigger rectangle.
        /// </summary>
        private bool inBarrow = false;
        /// <summary>
        /// Tested against the player's location on every Update.
        /// </summary>
        private Microsoft.Xna.Framework.Rectangle barrowTrigger = new Microsoft.Xna.Framework.Rectangle(8053, 1696, 1028, 576);
        TutorialState state;
        public override SimActivity GetActivity()
        {
            return SimActivity.MOON_RANGED;
        }

        internal override void AdjustToLevelLoad()
        {
            // The flag is set in TUTORIAL_END, so the order removes itself on the first level load
            // after the tutorial.
            if(GameStatePlayGame.saveData.PlayerData.RangedTutorialCompleted)
            {
                sim.BrainOrders.Remove<SimOrder_MoonRanged>();
                GameStatePlayGame.saveData.ClearNPCRoutineOverride(sim.UniqueID, NPCRoutineOverride.MoonRangedTutorial);

                sim.UseStartPosition();
            }
        }

        public override void Update()
        {
            if (barrowTrigger.Intersects(GameStatePlayGame.player.MovementComp.Location))
            {
                // The NPC is placed again on every frame the player overlaps the trigger, not only
                // the first.
                sim.moveComp.SetPosition(new Point(8453, 1806), false);
                inBarrow = true;
            }

            if (inBarrow)
            {
                switch(state)
                {
                    case TutorialState.WAITING:
                        ScriptSim_NPC npc = sim as ScriptSim_NPC;
                            // The chat group is queued once, and the state advances on the same
                            // frame.
                            npc.saveData.simChatData.AddWholeGroupToSay("BARROW", true, TextContextType.General);
                        state = TutorialState.SAIDINTRO;
                        break;
                    case TutorialState.SAIDINTRO:
                        // The tutorial combat starts only after every queued chat line has been
                        // said.
                        if (sim.saveData.simChatData.HasNoLines())
                        {
                            GameStatePlayGame.combat.Begin(Combat.Combat.Modes.RangedTutorial, Combat.CombatDungeonType.Simplewood);
                            // Player movement is cleared on the same frame that combat begins.
                            GameStatePlayGame.player.ClearMovement();

                            state = TutorialState.TUTORIAL_END;
                        }
                        break;
                    case TutorialState.TUTORIAL_END:
                        // The task may not be on the player's list, so it is completed only if
                        // found. The saved flag is set either way.
                        GameTask task = GameStatePlayGame.player.ptm.GetTask(TaskType.MOON_RANGED);
                        if (task != null)
                        {
                            task.SetComplete();
                        }
                        GameStatePlayGame.saveData.PlayerData.RangedTutorialCompleted = true;

                        state = TutorialState.AWAITING_BARROW_EXIT;
                        break;
                    // Final state; nothing more happens here.
                    case TutorialState.AWAITING_BARROW_EXIT:
                        break;


                }
            }
        }
    }
}
