/*
 * Runs the sibling's opening tutorial. After the player approaches, it walks them through the
 * journal, map and inventory; each time it shows a tutorial banner, highlights a d-pad slot and
 * waits for the highlight to clear. Then it releases the sibling to normal life. Update steps the
 * state machine one case per call, and most steps wait for the player to be in FreeMove.
 * SetRelevantTextToSay keeps a line matching the state queued. Outside full game mode, or once the
 * intro is finished, Update skips the tutorial and applies its end result at once.
 */
using Microsoft.Xna.Framework;

using TopDownEditor.NewUI;

using BaseGame = MonoProtoFramework.BaseGame;

namespace TopDownEditor
{
    class SimOrder_SiblingIntro : SimOrder
    {
        enum SiblingState
        {
            Start,
            AwaitPlayerApproach,
            SiblingWaitForFirstTalk,
            WaitToPopup,
            WaitingForTasksRead,
            WaitToPopupMap,
            WaitingForMapChecked,
            WaitToPopupInventory,
            WaitingForInventoryChecked,
            End,

        }

        SiblingState state;

        /// <summary>
        /// Game time in seconds when the journal highlight was seen; -1 until then.
        /// </summary>
        double WaitedForTaskReadingStart = -1;
        /// <summary>
        /// Limits the not-read-tasks nag to one play.
        /// </summary>
        bool FirstWaitingLinePlayed;

        /// <summary>
        /// Game time in seconds of the last approach or nag line; -1 until the player first
        /// approaches.
        /// </summary>
        double StartTalkingTime = -1;

        ScriptSim_NPC npc;
        public override void Init(ScriptSimBase sim, object inObject)
        {
            base.Init(sim, inObject);

            npc = sim as ScriptSim_NPC;
            // Offsets the speech bubble and turns off random and event lines, so only tutorial
            // lines are spoken.
            npc.talkComponent.relativePosition.X = 20;
            sim.talkComponent.AllowRandomLines = false;
            npc.CanSayEventLines = false;
        }

        public override SimActivity GetActivity()
        {
            return SimActivity.NONE;
        }

        public override void Update()
        {
            sim.moveComp.SetFacing(new Microsoft.Xna.Framework.Vector2(1, 0));

            // The context line is refreshed before the switch, so it matches the state as it was
            // at the start of this call.
            if (GameStatePlayGame.FullGameMode && !GameStatePlayGame.saveData.PlayerData.FinishedFatherIntro)
            {
                SetRelevantTextToSay();
            }
            else
            {

                // Skip path: reveals all nine info entries, marks the intro finished, removes this
                // order, turns random and event lines back on and sets the home position. An NPC
                // tied to Stonecrown gets the Stonecrown behaviour and a different home point.
                GameStatePlayGame.player.AddKnownInfo(npc, InfoType.NAME, true);
                GameStatePlayGame.player.AddKnownInfo(npc, InfoType.AGE, true);
                GameStatePlayGame.player.AddKnownInfo(npc, InfoType.BIRTHDAY, true);
                GameStatePlayGame.player.AddKnownInfo(npc, InfoType.LIKE_1, true);
                GameStatePlayGame.player.AddKnownInfo(npc, InfoType.LIKE_2, true);
                GameStatePlayGame.player.AddKnownInfo(npc, InfoType.LIKE_3, true);
                GameStatePlayGame.player.AddKnownInfo(npc, InfoType.HATE_1, true);
                GameStatePlayGame.player.AddKnownInfo(npc, InfoType.HATE_2, true);
                GameStatePlayGame.player.AddKnownInfo(npc, InfoType.HATE_3, true);
                GameStatePlayGame.saveData.PlayerData.FinishedFatherIntro = true;
                this.sim.ClearScript(); this.sim.BrainOrders.RemoveAndCleanup<SimOrder_SiblingIntro>();
                sim.talkComponent.AllowRandomLines = true;
                npc.CanSayEventLines = true;
                if (npc.IsAssociatedLevel(LevelLookup.Stonecrown))
                {
                    npc.SetCurrentScriptedBehaviour(ScriptedBehaviours.SiblingStonecrown, false);
                    npc.GetHome(GameStatePlayGame.Overview).Position = new Point(4197, 3259);
                }
                else
                {
                    npc.GetHome(GameStatePlayGame.Overview).Position = new Point(5150, 1630);
                }

       
                return;
            }

            switch (state)
            {
                case SiblingState.Start:
                    // Reveals the same nine entries as the skip path and stops hit reactions and
                    // opinion changes while the tutorial runs. This case always advances after one
                    // call.
                    GameStatePlayGame.player.AddKnownInfo(npc, InfoType.NAME, true);
                    GameStatePlayGame.player.AddKnownInfo(npc, InfoType.AGE, true);
                    GameStatePlayGame.player.AddKnownInfo(npc, InfoType.BIRTHDAY, true);
                    GameStatePlayGame.player.AddKnownInfo(npc, InfoType.LIKE_1, true);
                    GameStatePlayGame.player.AddKnownInfo(npc, InfoType.LIKE_2, true);
                    GameStatePlayGame.player.AddKnownInfo(npc, InfoType.LIKE_3, true);
                    GameStatePlayGame.player.AddKnownInfo(npc, InfoType.HATE_1, true);
                    GameStatePlayGame.player.AddKnownInfo(npc, InfoType.HATE_2, true);
                    GameStatePlayGame.player.AddKnownInfo(npc, InfoType.HATE_3, true);

                    npc.talkComponent.AllowRandomLines = false;
                    npc.CanHitReact = false;
                    npc.Opinion.OpinionCanChange = false;
                    npc.Sleeping = false;
                    state = SiblingState.AwaitPlayerApproach;
                    break;
                case SiblingState.AwaitPlayerApproach:
                    // The player must have moved this frame as well as be within 200, so a player
                    // standing still in range does not trigger the approach.
                    if (GameStatePlayGame.player.MovementComp.MovedThisFrame && npc.IsPlayerVisible(200))
                    {
                        StartTalkingTime = BaseGame.gametime.TotalGameTime.TotalSeconds;
                        npc.talkComponent.AddDialogue(TextManager.GiveMeRandomTextFromGroup("SiblingOnApproach", npc), 7);
                        state = SiblingState.SiblingWaitForFirstTalk;
                    }
                    break;
                case SiblingState.SiblingWaitForFirstTalk:
                    // Re-nags every 15 seconds by resetting the start time: an approach at 100 s
                    // gives a nag once past 115 s, then another once past 130 s.
                    if (BaseGame.gametime.TotalGameTime.TotalSeconds - StartTalkingTime > 15)
                    {
                        
                        npc.talkComponent.AddDialogue(TextManager.GiveMeRandomTextFromGroup("SiblingWaitNoTalk", npc), 7);
                        StartTalkingTime = BaseGame.gametime.TotalGameTime.TotalSeconds;
                    }
                    // The state advances when the player's d-pad highlight becomes Journal; this
                    // order never sets that value itself.
                    if (GameStatePlayGame.player.HighlightForDpad == HighlightingDpad.Journal)
                    {
                        WaitedForTaskReadingStart = BaseGame.gametime.TotalGameTime.TotalSeconds;
                        state = SiblingState.WaitToPopup;
                    }
                    break;
                case SiblingState.WaitToPopup:
                    // Waiting for FreeMove means the banner appears only when the player is free
                    // again.
                    if (GameStatePlayGame.player.IsPlayerMode(PlayerMode.FreeMove))
                    {
                        ScreenBannerManager.SetupTextToDisplay(BannerType.Tutorial, TextManager.Get("JournalInstructionsTitle"), TextManager.GiveMeTextFromSingleLineGroup("JournalInstructions", npc), -1, PlayerEntity.dpadCalendarIdx, -1, false, true);
                        state = SiblingState.WaitingForTasksRead;
                    }

                    break;
                case SiblingState.WaitingForTasksRead:
                    if (!FirstWaitingLinePlayed)
                    {
                        // The 10 seconds count from entering WaitToPopup, not from when the banner
                        // was shown.
                        if (BaseGame.gametime.TotalGameTime.TotalSeconds - WaitedForTaskReadingStart > 10)
                        {
                         
                            npc.talkComponent.AddDialogue(TextManager.GiveMeRandomTextFromGroup("SiblingWaitNotReadTasks", npc), 7);
                            FirstWaitingLinePlayed = true;
                        }
                    } 
                    // A highlight back at None while in FreeMove is taken to mean the journal was
                    // read; the map and inventory steps use the same test.
                    if (GameStatePlayGame.player.HighlightForDpad == HighlightingDpad.None && GameStatePlayGame.player.IsPlayerMode(PlayerMode.FreeMove))
                    {
                        state = SiblingState.WaitToPopupMap;
                        GameStatePlayGame.player.TalkToPlayer(sim, "ReadTasks", true, false, true, false, DialogueBox.Colors.Neutral);
                    }
                    break;
                case SiblingState.WaitToPopupMap:
                    if (GameStatePlayGame.player.IsPlayerMode(PlayerMode.FreeMove))
                    {
                        ScreenBannerManager.SetupTextToDisplay(BannerType.Tutorial, TextManager.Get("MapInstructionsTitle"), TextManager.GiveMeTextFromSingleLineGroup("MapInstructions", npc), -1, PlayerEntity.dpadMapIdx, -1, false, true);
                        // Sets the highlight that WaitingForMapChecked waits to see cleared, and
                        // unlocks the map.
                        GameStatePlayGame.player.HighlightForDpad = HighlightingDpad.Map;
                        GameStatePlayGame.player.mapUnlocked = true;
                        state = SiblingState.WaitingForMapChecked;
                    }
                break;
                case SiblingState.WaitingForMapChecked:
                    if (GameStatePlayGame.player.HighlightForDpad == HighlightingDpad.None && GameStatePlayGame.player.IsPlayerMode(PlayerMode.FreeMove))
                    {
                        state = SiblingState.WaitToPopupInventory;
                        GameStatePlayGame.player.TalkToPlayer(sim, "AfterMap", true, false, true, false, DialogueBox.Colors.Neutral);
                    }
                    break;
                case SiblingState.WaitToPopupInventory:
                    if (GameStatePlayGame.player.IsPlayerMode(PlayerMode.FreeMove))
                    {
                        ScreenBannerManager.SetupTextToDisplay(BannerType.Tutorial, TextManager.Get("InventoryInstructionsTitle"), TextManager.GiveMeTextFromSingleLineGroup("InventoryInstructions", npc), -1, PlayerEntity.dpadBagIdx, -1, false, true);
                        GameStatePlayGame.player.HighlightForDpad = HighlightingDpad.Inventory;
                        GameStatePlayGame.player.inventoryUnlocked = true;
                        state = SiblingState.WaitingForInventoryChecked;
                    }

                    break;
                case SiblingState.WaitingForInventoryChecked:
                    if (GameStatePlayGame.player.HighlightForDpad == HighlightingDpad.None && GameStatePlayGame.player.IsPlayerMode(PlayerMode.FreeMove))
                    {
                        // Lifts the blockage before the final talk is opened.
                        GameStatePlayGame.ToggleBlockage(false);
                        state = SiblingState.End;
                        GameStatePlayGame.player.TalkToPlayer(sim, "AfterInventory", true, false, true, false, DialogueBox.Colors.Neutral);
                    }
                    break;
                case SiblingState.End:

                    // Final release: adds a MEET_CHARACTER task with a count of 5 and restores
                    // random lines. It also removes this order, gives the sibling a home point and
                    // sends it there by pathfinding, marks the intro finished, queues the Signs
                    // line and resets the toilet timer to the current time of day.
                    if (GameStatePlayGame.player.IsPlayerMode(PlayerMode.FreeMove))
                    {
                        GameStatePlayGame.player.ptm.AddTask(new GameTask(TaskType.MEET_CHARACTER, 5), false, true, true);

                        npc.talkComponent.AllowRandomLines = true;
                        
                        npc.ClearScript();

                        this.sim.BrainOrders.RemoveAndCleanup<SimOrder_SiblingIntro>();
                        npc.GetHome(GameStatePlayGame.Overview).Position = new Point(5150, 1630);
                        npc.Move(5150, 1630, SimMovementPathingType.Pathfinding);

                        GameStatePlayGame.saveData.PlayerData.FinishedFatherIntro = true;
                        npc.OverrideLineToSay("Signs");
                        npc.Personality.lastToiletHour = GameStatePlayGame.TimeOfDay;
                    }
                break;
                default:
                    break;
            }
            
        }

        /// <summary>
        /// Forces the state's line only when it is not General and not already queued, so it is not
        /// added again on every call.
        /// </summary>
        void SetRelevantTextToSay()
        {
            string cont = GetContextID();
            if (cont != "General" && !sim.saveData.simChatData.HasLine(cont))
            {
                ScriptSim_NPC npc = sim as ScriptSim_NPC;
                if (npc != null)
                {
                    npc.OverrideLineToSay(cont);
                }
            }
        }

        string GetContextID()
        {
            // States map in pairs to one chat group. End and any other value fall through to
            // General, which makes the caller do nothing.
            switch (state)
            {
                case SiblingState.Start:
                case SiblingState.AwaitPlayerApproach:
                case SiblingState.SiblingWaitForFirstTalk:
                    return "TaskIntro";
                case SiblingState.WaitToPopup:
                case SiblingState.WaitingForTasksRead:
                    return "SiblingWaitNotReadTasks";
                case SiblingState.WaitToPopupMap:
                case SiblingState.WaitingForMapChecked:
                    return "SiblingWaitMapCheck";
                case SiblingState.WaitToPopupInventory:
                case SiblingState.WaitingForInventoryChecked:
                    return "SiblingWaitInventoryCheck";
                case SiblingState.End:
                default:
                    break;
            }
            return "General";
        }
            
    }
}
