/*
 * Holds an NPC at a fixed spot facing the player and, once the player comes within range, starts a
 * one-off conversation keyed by AutoTextKey, then hands the NPC back to its normal behaviour. Init
 * records the key in the sim's save data and applies setup for particular NPCs. Update does the
 * rest on each call: it pins the position, tries to trigger the talk once, and then waits. When
 * the talk has happened and the player is back in FreeMove, it clears the saved key, removes this
 * order and runs any follow-up tied to the NPC and the day. The saidThing flag links these stages
 * and also picks the after-talk spot for some NPCs.
 */
using Microsoft.Xna.Framework;

using TopDownEditor.NewUI;

using MonoProtoFramework.Audio;

namespace TopDownEditor
{
    class SimOrder_AutoTalk : SimOrder
    {
        /// <summary>
        /// Dialogue group key passed to TalkToPlayer and stored in save data. It is also compared
        /// against special keys that start a cutscene instead of a talk, and it is removed from
        /// Pott's chat data on completion.
        /// </summary>
        public string AutoTextKey = "Day2";
        internal const string ThatterwayKey = "Thattaway";
        /// <summary>
        /// Used as the position only when it is not Point.Zero and the NPC matches none of the
        /// named cases in Update, so Point.Zero means unset.
        /// </summary>
        Point overridePosition = Point.Zero;
        /// <summary>
        /// Distance passed to IsPlayerVisible to trigger the talk; Init raises it to 180 for Pott.
        /// </summary>
        public int Range = 100;
        /// <summary>
        /// Set once the talk or cutscene has been started. It blocks a second trigger and arms the
        /// completion step in Update.
        /// </summary>
        bool saidThing;
        /// <summary>
        /// When true, the talk waits until the player is in FreeMove mode, and a sleeping player is
        /// woken first.
        /// </summary>
        public bool WaitForFreeMove;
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

            // ClearAutoTalk removes this key again when the order completes.
            sim.saveData.SetAutoTalk(AutoTextKey);

            // On day 14, Uncle_Bill's order also ends in UncleBillDay14, which loads a new map
            // with PlayNewMusic cleared.
            if (GameStatePlayGame.CURRENT_DAY == 14 && sim.IsNPC(NPCLookup.Uncle_Bill))
            {
                NAudioMusicManager.SetupCachedMusic("Mummer music", ConfigSetup.GetMusicVolume());
            }
            if (sim.IsNPC(NPCLookup.Pott))
            {
                Range = 180;
            }
        }

        public override void Update()
        {
            // Each call snaps the NPC to a fixed point chosen per NPC, so it cannot wander while
            // the order runs. For Pott, the point depends on which rectangle the player's location
            // overlaps. The rectangles are checked in order, the first match wins, and a default
            // point is used when none match.
            if (sim.IsNPC(NPCLookup.Pott))
            {
                if (GameStatePlayGame.player.MovementComp.Location.Intersects(new Microsoft.Xna.Framework.Rectangle(4461, 3561, 1361, 791)))
                {
                    sim.moveComp.SetPosition(5115, 3562 + 650, false, true);
                }
                else if (GameStatePlayGame.player.MovementComp.Location.Intersects(new Microsoft.Xna.Framework.Rectangle(6109, 796, 1033, 927)))
                {
                    sim.moveComp.SetPosition(6525 + 69, 796 + 128, false, true);
                }
                else if (GameStatePlayGame.player.MovementComp.Location.Intersects(new Microsoft.Xna.Framework.Rectangle(1651, 654 + 1000, 1629, 1272)))
                {
                    sim.moveComp.SetPosition(1916, 1862 + 348, false, true);
                }
                else
                {
                    sim.moveComp.SetPosition(4426, 948, false, true);
                }
                
            }
            else if (sim.IsNPC(NPCLookup.Herbert_Lemon))
            {
                // Herbert_Lemon and Paige_Turner stand at one point before the talk and move to a
                // second point once saidThing is set.
                if (!saidThing)
                { 
                    sim.moveComp.SetPosition(3872, 2562 + 644, false, true);
                }
                else
                {
                    sim.moveComp.SetPosition(3870, 3498 - 390, false, true);
                }
            }
            else if (sim.IsNPC(NPCLookup.Boots_Winters))
            {
                sim.moveComp.SetPosition(4760, 2209, false, true);
            }
            else if (sim.IsNPC(NPCLookup.Paige_Turner))
            {
                
                if (!saidThing)
                {
                    sim.moveComp.SetPosition(3534, 866 + 834, false, true);
                }
                else
                {
                    sim.moveComp.SetPosition(3534, 1700 - 88, false, true);
                }
                
            }
            else if (overridePosition != Point.Zero)
            {
                // An override of exactly (0,0) equals Point.Zero and so is never applied.
                sim.moveComp.SetPosition(overridePosition);
            }
            else
            {
                sim.moveComp.SetPosition(5110, 1880, false, true);
                
            }
            // Clearing the destination and route on every call keeps any queued movement from
            // pulling the NPC off the pinned spot.
            sim.moveComp.TurnToFaceObject(GameStatePlayGame.player.MovementComp.Centre);
            sim.ClearDestination();
            sim.moveComp.ClearRoute();

            // Set only when Settings.MainDialogue is on, and only on the call that starts the
            // talk; on later calls it is null again.
            DialogueConversation diag = null;

            if (!saidThing && sim.IsPlayerVisible(Range, false))
            {
                if (!WaitForFreeMove || GameStatePlayGame.player.IsPlayerMode(PlayerMode.FreeMove))
                {
                    // These two NPC and key pairs start a cutscene instead of talking and return
                    // early. Cleanup then happens on a later call, once saidThing is set and the
                    // player is in FreeMove.
                    if (sim.IsNPC(NPCLookup.Herbert_Lemon) && AutoTextKey == "LEAVEVALE")
                    {
                        GameStatePlayGame.StartCutscene("NorthGateOpen");
                        saidThing = true;
                        return;
                    }
                    if (sim.IsNPC(NPCLookup.Paige_Turner) && AutoTextKey == "PaigeEnterDreadwaters")
                    {
                        ScriptedSequenceManager.Update();
                        GameStatePlayGame.StartCutscene("FrogmarshOpen");
                        saidThing = true;
                        return;
                    }
                    // A sleeping player is stopped from sleeping and has its animation updated at
                    // once, then both sides are turned to face each other before the talk opens.
                    if (WaitForFreeMove && GameStatePlayGame.player.sleeping)
                    {
                        GameStatePlayGame.player.StopSleeping();
                        GameStatePlayGame.player.animComponent.Update(GameStatePlayGame.player);
                        GameStatePlayGame.player.MovementComp.TurnToFaceObject(sim.moveComp.Centre);
                        sim.moveComp.TurnToFaceObject(GameStatePlayGame.player.MovementComp.Centre);
                    }
                    GameStatePlayGame.player.MovementComp.TurnToFaceObject(sim.moveComp.Centre);
                    GameStatePlayGame.OpenFarmGates();
                    // Only this branch keeps the returned conversation, so only it can defer the
                    // Uncle_Bill follow-up to that dialogue's AfterClose. The other branch passes
                    // false as the sixth argument and discards the result.
                    if (Settings.MainDialogue)
                    {
                        diag = GameStatePlayGame.player.TalkToPlayer(sim, AutoTextKey, true, false, true, true, DialogueBox.Colors.Neutral);
                    }
                    else
                    {
                        GameStatePlayGame.player.TalkToPlayer(sim, AutoTextKey, true, false, true, false, DialogueBox.Colors.Neutral);
                    }

                    saidThing = true;
                }
            }
            // Completion waits for FreeMove. On the same call as the talk, it runs only if the
            // player is still in FreeMove after TalkToPlayer.
            if (saidThing && GameStatePlayGame.player.IsPlayerMode(PlayerMode.FreeMove))
            {
                sim.saveData.ClearAutoTalk();
                sim.BrainOrders.RemoveAndCleanup<SimOrder_AutoTalk>();
                sim.ClearScript();

                if (sim.IsNPC(NPCLookup.Pott))
                {
                sim.SetCurrentScriptedBehaviour(ScriptedBehaviours.Pott, false);
                sim.saveData.simChatData.RemoveLine(AutoTextKey);
                }
                else if (sim.IsNPC(NPCLookup.Uncle_Bill))
                {
                    // Uncle_Bill's follow-up depends on the current day. When diag is null (no
                    // captured dialogue, or a later call), it runs at once; otherwise it is hooked
                    // to the dialogue root's AfterClose. Days other than 2, 3 and 14 have no
                    // follow-up.
                    if (GameStatePlayGame.CURRENT_DAY == 2)
                    {
                        if (diag == null)
                            UncleBillDay2();
                        else
                        {
                            diag.Root.AfterClose += UncleBillDay2;
                        }         
                    }
                    else if (GameStatePlayGame.CURRENT_DAY == 3)
                    {
                        if (diag == null)
                            UncleBillDay3();
                        else
                        {
                            diag.Root.AfterClose += UncleBillDay3;
                        }
                    }
                    else if (GameStatePlayGame.CURRENT_DAY == 14)
                    {
                        if (diag == null)
                            UncleBillDay14();
                        else
                        {
                            diag.Root.AfterClose += UncleBillDay14;
                        }
                    }
                }
            }
        }

        void UncleBillDay2()
        {
         
            // Unlocks the status screen and shows its tutorial banner, pointing at the status
            // d-pad slot.
            GameStatePlayGame.player.statusUnlocked = true;
            ScreenBannerManager.SetupTextToDisplay(BannerType.Tutorial, TextManager.Get("StatusInstructionsTitle"), TextManager.GiveMeTextFromSingleLineGroup("StatusInstructions", sim), -1, PlayerEntity.dpadStatusInfoIdx, -1, false, true);
       
            
        }
        void UncleBillDay3()
        {
            // Clears any banner already showing before putting up the Thattaway instructions.
            ScreenBannerManager.ClearText();
            ScreenBannerManager.SetupTextToDisplay(BannerType.Tutorial, TextManager.GiveMeTextFromSingleLineGroup("RemTitleThattaway", sim), TextManager.GiveMeTextFromSingleLineGroup("ThattawayInstructions", sim), -1, -1, -1, false, true);
        }

        void UncleBillDay14()
        {
            // Queues a load of the Festival Green map at a fixed point with a left-to-right wipe,
            // then turns off PlayNewMusic.
            GameStatePlayGame.PrepareToLoadMap("Festival Green", "", new Point(4868,1614), false, false, MonoProtoFramework.Renderer.Transitions.WIPE_LEFT_TO_RIGHT);
            GameStatePlayGame.PlayNewMusic = false;
        }
    }
}
