/*
 * Scripts the combat-tutorial NPC as a state machine driven from Update. It greets the player and
 * waits for them to reach the barrow area or carry a weapon. It starts the melee tutorial once
 * they are armed and within range, and afterwards records the task and tutorial as finished. Each
 * frame the sim is pinned to one of two fixed spots and turned to face the player.
 * AdjustToLevelLoad reconciles state with saved progress: a finished tutorial removes the order,
 * and an existing JOGON_MELEE task with a UniqueID above zero skips the greeting.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MonoProtoFramework;
using System;
using TopDownEditor.Combat;
namespace TopDownEditor
{
    internal class SimOrder_JogonCombatIntro : SimOrder
    {
        public bool WaitForFreeMove;

        /// <summary>
        /// Distance passed to IsPlayerVisible, both for the greeting and for starting the tutorial.
        /// </summary>
        public int Range = 100;

        /// <summary>
        /// Declaration order matters: Update compares with &lt; BARROW, so the first three states
        /// use the intro spot and the rest use the barrow spot.
        /// </summary>
        public enum JogonState { INTRO, AWAITING_TALK_END, AWAITING_BARROW, BARROW, TUTORIAL_START, AWAITING_BARROW_EXIT };

        private JogonState state = JogonState.INTRO;

        /// <summary>
        /// Set in Init from the sim; the chat-line steps and ClearAllQueuedText go through it.
        /// </summary>
        private ScriptSim_NPC npc;

        private Point overridePosition = Point.Zero;

        public void SetOverridePosition(Point newpos)
        {
            overridePosition = newpos;
        }


        public override SimActivity GetActivity()
        {
            return SimActivity.NONE;
        }


        public override void Init(ScriptSimBase sim, object inObject)
        {
            base.Init(sim, inObject);
            npc = sim as ScriptSim_NPC;
        }

        /// <summary>
        /// World-space area the player must enter; the barrow spot at (1977, 2664) lies inside it.
        /// </summary>
        private Rectangle barrowarea = new Rectangle(1777, 2284, 1158, 689);

        internal override void AdjustToLevelLoad()
        {
            if (GameStatePlayGame.saveData.PlayerData.CombatTutorialCompleted)
            {
                // With the tutorial already done, the order removes itself, and the sim drops its
                // script and returns to its start position.
                sim.BrainOrders.RemoveAndCleanup<SimOrder_JogonCombatIntro>();
                sim.ClearScript();
                sim.UseStartPosition();
            }
            else
            {
                GameTask task = GameStatePlayGame.player.ptm.GetTask(TaskType.JOGON_MELEE);
                if (task != null)
                {
                    // UpdateTextForTask sets UniqueID to 1 when the greeting ends, so after a
                    // reload the greeting is not replayed.
                    if (task.UniqueID > 0 && state == JogonState.INTRO)
                        state = JogonState.AWAITING_BARROW;
                }
                else
                {
                    // With no task yet, one is created so the player holds JOGON_MELEE from the
                    // first load.
                    task = new GameTask(TaskType.JOGON_MELEE, 1);
                    GameStatePlayGame.player.ptm.AddTask(task, false);
                }
            }
        }

        public override void Update()
        {
            // The position is forced every frame, and the destination and route are cleared, so no
            // other movement takes effect.
            if (state < JogonState.BARROW)
            {
                sim.moveComp.SetPosition(8505, 4490, false, true, false);
            }
            else
            {
                sim.moveComp.SetPosition(1977, 2664, false, true, false);
            }

            sim.moveComp.TurnToFaceObject(GameStatePlayGame.player.MovementComp.Centre);
            sim.ClearDestination();
            sim.moveComp.ClearRoute();

            switch (state)
            {
                case JogonState.INTRO:
                    if (sim.IsPlayerVisible(Range) && GameStatePlayGame.player.IsPlayerMode(PlayerMode.FreeMove))
                    {
                        GameStatePlayGame.player.AddKnownInfo(sim as ScriptSim_NPC, InfoType.NAME);
                        GameStatePlayGame.player.MovementComp.TurnToFaceObject(sim.moveComp.Centre);
                        GameStatePlayGame.player.TalkToPlayer(sim, "INTRO", true, false, true, false, NewUI.DialogueBox.Colors.Neutral);
                        state = JogonState.AWAITING_TALK_END;
                    }
                    break;
                case JogonState.AWAITING_TALK_END:
                    // FreeMove again means the INTRO dialogue has closed.
                    if (GameStatePlayGame.player.IsPlayerMode(PlayerMode.FreeMove))
                    {
                        UpdateTextForTask();
                        state = JogonState.AWAITING_BARROW;
                    }
                    break;
                case JogonState.AWAITING_BARROW:
                    // Advances on entering the barrow area, or, while the sim is off screen, as
                    // soon as the player carries a weapon.
                    if (barrowarea.Intersects(GameStatePlayGame.player.MovementComp.Location) || (sim.IsOnScreen() == false && GameStatePlayGame.player.Inventory.HasAtLeastOneFromFilter(FilterForItems.WEAPONS)))
                        state = JogonState.BARROW;
                    // Re-queues INTRO as an important line whenever it is not already queued.
                    if (npc.saveData.simChatData.HasLine("INTRO") == false)
                        npc.saveData.simChatData.OverrideImportantLineToSay("INTRO", SimSaveData.TextType.WholeGroup);
                    break;
                case JogonState.BARROW:
                    // Without a weapon the sim only queues the need-weapon line; the tutorial
                    // dialogue starts only when the player is armed and within Range.
                    if (GameStatePlayGame.player.Inventory.HasAtLeastOneFromFilter(FilterForItems.WEAPONS))
                    {
                        if (sim.IsPlayerVisible(Range))
                        {
                            GameStatePlayGame.player.TalkToPlayer(sim, "COMBAT_TUTORIAL_BEGIN", true, false, true, false, NewUI.DialogueBox.Colors.Neutral);
                            state = JogonState.TUTORIAL_START;
                        }
                    }
                    else
                        if (npc.saveData.simChatData.HasLine("COMBAT_TUTORIAL_NEED_WEAPON") == false)
                        npc.saveData.simChatData.OverrideImportantLineToSay("COMBAT_TUTORIAL_NEED_WEAPON", SimSaveData.TextType.WholeGroup);
                    break;
                case JogonState.TUTORIAL_START:
                    // Waits for the tutorial-begin dialogue to close before starting the melee
                    // tutorial in the Simplewood dungeon.
                    if (GameStatePlayGame.player.IsPlayerMode(PlayerMode.FreeMove))
                    {
                        GameStatePlayGame.combat.Begin(Combat.Combat.Modes.MeleeTutorial, CombatDungeonType.Simplewood);
                        npc.ClearAllQueuedText();
                        GameStatePlayGame.player.ClearMovement();

                        state = JogonState.AWAITING_BARROW_EXIT;
                    }
                    break;
                case JogonState.AWAITING_BARROW_EXIT:
                    // Runs once: the completion flag set below blocks it afterwards, and the next
                    // AdjustToLevelLoad then removes this order.
                    if (!BaseGame.uiManager.IsUIActive && !GameStatePlayGame.combat.Active && !GameStatePlayGame.saveData.PlayerData.CombatTutorialCompleted)
                    {
                        GameTask task = GameStatePlayGame.player.ptm.GetTask(TaskType.JOGON_MELEE);
                        task.SetComplete();

                        // The ranged tutorial task is added next unless that tutorial is already
                        // completed.
                        if (!GameStatePlayGame.saveData.PlayerData.RangedTutorialCompleted)
                        {
                            GameStatePlayGame.player.ptm.AddTask(new GameTask(TaskType.MOON_RANGED, 1), true);
                        }

                        GameStatePlayGame.saveData.PlayerData.CombatTutorialCompleted = true;
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Makes sure the JOGON_MELEE task exists, then marks it as past the greeting with UniqueID
        /// 1 and step 2.
        /// </summary>
        static void UpdateTextForTask()
        {
            GameTask task = GameStatePlayGame.player.ptm.GetTask(TaskType.JOGON_MELEE);
            if (task == null)
            {
                task = new GameTask(TaskType.JOGON_MELEE, 1);
                GameStatePlayGame.player.ptm.AddTask(task, false);
            }

            task.UniqueID = 1;
            task.CurrentTaskStep = 2;
        }
    }
}
