/*
 * Runs a two-stage script for a sim. It waits for the player to enter a trigger zone, then plays
 * the grandmaster cutscene. Once that ends, it plays at most one follow-up scene or records
 * completion, then re-arms. The stage and the end-scene flag are static, so every instance of this
 * order shares them.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using MonoProtoFramework;
using TopDownEditor.NewUI;
using TopDownEditor.NewUI.Screens;

namespace TopDownEditor
{
    class SimOrder_Grandmasters : SimOrder
    {
        public enum ScriptProgress { AWAITING_APPROACH, CUTSCENE }
        public static ScriptProgress scriptprogress = ScriptProgress.AWAITING_APPROACH;

        /// <summary>
        /// Set before the cutscene when the sim has a TaskComplete line queued, and cleared once
        /// its follow-up scene starts.
        /// </summary>
        internal static bool JabberwockEndScene;

        public override void Init(ScriptSimBase sim, object inObject)
        {
            base.Init(sim, inObject);

            sim.DrawOverride = true;
        }

        public override SimActivity GetActivity()
        {
            return SimActivity.NONE;
        }

        public override void Update()
        {
            switch (scriptprogress)
            {
                case ScriptProgress.AWAITING_APPROACH:
                    // Triggers when the player's centre is less than 512 units below the sim's
                    // centre (or anywhere above it) and its X is past 9000.
                    if (GameStatePlayGame.player.MovementComp.Centre.Y < sim.moveComp.Centre.Y + 512 &&
                        GameStatePlayGame.player.MovementComp.Centre.X > 9000)
                    {
                        if (sim.saveData.simChatData.HasLine("TaskComplete"))
                        {
                            JabberwockEndScene = true;
                        }

                        GameStatePlayGame.StartCutscene("GrandmasterScene");
                        scriptprogress = ScriptProgress.CUTSCENE;

                        // WrightPartialProgress is queued for the whole group only when the sim
                        // has nothing else queued.
                        if (sim.saveData.simChatData.HasLines() == false)
                        {
                            sim.saveData.simChatData.AddLineToSay("WrightPartialProgress", SimSaveData.TextType.WholeGroup);
                        }
                    }
                    break;
                case ScriptProgress.CUTSCENE:

                    // CutsceneMode false means the grandmaster scene has finished; the branches
                    // below are tested in order and at most one runs.
                    if (GameStatePlayGame.CutsceneMode == false)
                    {
                        if (JabberwockEndScene)
                        {
                            // The Jabberwock ending takes priority: the player receives the Hammer
                            // of the Ancients, then PostTombJW plays.
                            GameStatePlayGame.player.TakePickup(LootManager.GetMasterItemEntryFromUID(ItemLookup.Hammer_of_the_Ancients), true, false, true);
                            GameStatePlayGame.StartCutscene("PostTombJW", true);
                            JabberwockEndScene = false;
                        }
                        else if (GameStatePlayGame.saveData.PlayerData.grandmasterProgress.Level > 3 && GameStatePlayGame.saveData.PlayerData.SiblingHidden && GameStatePlayGame.player.ptm.HasTask(TaskType.BECOME_LEGEND))
                        {
                            // Clearing SiblingHidden stops this branch from matching again, so the
                            // scene plays once.
                            GameStatePlayGame.StartCutscene("SiblingOutsideTomb", true);
                            GameStatePlayGame.saveData.PlayerData.SiblingHidden = false;
                        }
                        else if (GameStatePlayGame.saveData.PlayerData.grandmasterProgress.Level >= 10)
                        {
                            // A level of 10 or more marks the progress complete, and finishes
                            // BECOME_LEGEND if the player holds that task.
                            GameStatePlayGame.saveData.PlayerData.grandmasterProgress.Completed = true;
                            if (GameStatePlayGame.player.ptm.HasTask(TaskType.BECOME_LEGEND))
                            {
                                GameStatePlayGame.player.ptm.CompleteTask(TaskType.BECOME_LEGEND);
                            }
                        }

                        // Back to waiting, so the approach check runs again from the next Update.
                        scriptprogress = ScriptProgress.AWAITING_APPROACH;
                    }

                    break;
            }
        }

        /// <summary>
        /// True when dialogue has closed: with MainDialogue on, no UI is active; with it off, the
        /// player is back in FreeMove.
        /// </summary>
        static bool HasEndedTalking()
        {
            return (Settings.MainDialogue && BaseGame.uiManager.IsUIActive == false) ||
             (Settings.MainDialogue == false && GameStatePlayGame.player.IsPlayerMode(PlayerMode.FreeMove));
        }

        internal override void AdjustToLevelLoad()
        {
        }

        internal override void Draw(BaseGame game)
        {
        }
    }
}
