/*
 * Scripts a story NPC as a one-off order that leads the player from an introduction, through
 * Druida's Cross and Testy Acres, to Crumblechalk Mine. Update runs one step of a state machine
 * per call. Each state waits for a condition, such as the player seeing the sim, the sim leaving
 * the screen, the player reaching a map or the UI closing. It then triggers dialogue, moves the
 * sim to another level, hands over items or retargets the MEET_FAIRWEATHER task. GetLevelForOrder
 * reads the same state to report where the sim should be, and once the player data marks the
 * grotto sequence complete the order removes itself from the sim.
 */
using MonoProtoFramework;
using MonoProtoFramework.NewUI;
using TopDownEditor;
using TopDownEditor.NewUI;

namespace TopDownEditor
{
    class SimOrder_Grotto : SimOrder
    {
        /// <summary>
        /// Order matters: GetLevelForOrder compares states with &lt;, so inserting or reordering
        /// values changes which level each state maps to.
        /// </summary>
        enum TwigGrottoState {
            INIT,
            INTRO,
            INTRO_WAIT,
            INDRUIDA,
            DRUIDA,
            DRUIDA_TUTORIAL,
            DRUIDA_WAIT,
            INTESTY,
            TESTY,
            TESTY_WAIT,
            INCRUMBLECHALK,
            CRUMBLECHALK,
            WAIT_LIGHT_USE,
            DONE
        }

        TwigGrottoState state = TwigGrottoState.INIT;
        /// <summary>
        /// Null when the sim is not a ScriptSim_NPC; only the WAIT_LIGHT_USE step and the camera
        /// check read it.
        /// </summary>
        ScriptSim_NPC npc;

        public override void Init(ScriptSimBase sim, object inObject)
        {
            base.Init(sim, inObject);
            npc = sim as ScriptSim_NPC;
        }
        public override SimActivity GetActivity()
        {
            return SimActivity.NONE;
        }
        public override string ToString()
        {
            return GetLevelForOrder() + " " + state;
        }


        /// <summary>
        /// Maps the state to a level: INIT to INTRO_WAIT give 0, INDRUIDA to DRUIDA_WAIT give
        /// Druida's Cross, INTESTY to TESTY_WAIT give Testy Acres, and later states give
        /// Crumblechalk. For example, state TESTY fails the first two checks and returns
        /// TESTYACRES_ID. After completion the sim's own AssociatedLevel is used instead.
        /// </summary>
        internal override int GetLevelForOrder()
        {
            if (GameStatePlayGame.saveData.PlayerData.CompletedGrottoSequence)
            {
                return sim.AssociatedLevel;
            }

            if (state < TwigGrottoState.INDRUIDA)
            {
                return 0;
            }
            if (state < TwigGrottoState.INTESTY)
            {
                return GameStatePlayGame.DRUIDA_CROSS_ID;
            }
            if (state < TwigGrottoState.INCRUMBLECHALK)
            {
                return GameStatePlayGame.TESTYACRES_ID;
            }

            // From INCRUMBLECHALK on, the sim stays on Testy Acres while the player is still
            // there, and is only sent to the mine once the player is on another map.
            if (GameStatePlayGame.GetCurrentMapID() == GameStatePlayGame.TESTYACRES_ID)
            {
                return GameStatePlayGame.TESTYACRES_ID;
            }
            else
            {
                if (sim.CurrentLevel == GameStatePlayGame.TESTYACRES_ID)
                {
                    // This getter has a side effect: a sim still on Testy Acres is moved to a
                    // fixed mine position facing up.
                    SimManager.SetSimToLevel(sim, GameStatePlayGame.CRUMBLECHALK_ID);
                    sim.SetAndUseStartLocation(9500, 3500);
                    sim.moveComp.FacingDirection = new Microsoft.Xna.Framework.Vector2(0, -1);
                }
            }

            return GameStatePlayGame.CRUMBLECHALK_ID;
        }


        internal override bool HasDialogue()
        {
            return true;
        }
        internal override string GetDialogue()
        {
            // The three wait states point the player onward; every other state, DONE included,
            // uses the greeting.
            if (state == TwigGrottoState.DRUIDA_WAIT || state == TwigGrottoState.INTRO_WAIT || state == TwigGrottoState.TESTY_WAIT)
            {
                return "Follow the faerys that mark the way";
            }

            return "Hey! Over here!";
        }

        public override void Update()
        {
            switch (state)
            {
                case TwigGrottoState.INIT:
                    // A fixed start spot, replaced by the GROTTO_TWIG marker position when that
                    // marker is found.
                    sim.SetAndUseStartLocation(5130, 2140);
                    sim.moveComp.FacingDirection = new Microsoft.Xna.Framework.Vector2(0, -1);
                    UseGrottoTwigMarkerPosition();
                    state = TwigGrottoState.INTRO;
                    break;

                case TwigGrottoState.INTRO: //Wait for player to see the sim
                    // The state changes in the same frame the dialogue starts, so the intro talk
                    // and the task are added only once.
                    if (sim.IsPlayerVisible(100, false))
                    {
                        GameStatePlayGame.player.TalkToPlayer(sim, "GrottoIntro", true, false, false, false, DialogueBox.Colors.Story);
                        // The task is created here and its level is retargeted at each later
                        // stage, so the map it points to follows the sim.
                        GameStatePlayGame.player.ptm.AddTask(new GameTask(TaskType.MEET_FAIRWEATHER, 1), false, true, true);
                        GameStatePlayGame.player.ptm.SetLevelForTask(TaskType.MEET_FAIRWEATHER, GameStatePlayGame.DRUIDA_CROSS_ID);
                        state = TwigGrottoState.INTRO_WAIT;
                    }
                    break;

                case TwigGrottoState.INTRO_WAIT: //Wait for NPC off screen then move to druida
                    // This runs on every update while waiting, so the intro lines are re-queued
                    // whenever they run out.
                    if (sim.saveData.simChatData.HasLine("GrottoIntro") == false)
                    {
                        //Dialogue is done, override their last line if there is no text left
                        sim.saveData.simChatData.OverrideImportantLineToSay("GrottoIntro", SimSaveData.TextType.WholeGroup, TextContextType.Story);
                    }

                    // The sim is moved only while off screen, so it never disappears in front of
                    // the player.
                    if (sim.IsOnScreen() == false)
                    {
                        SimManager.SetSimToLevel(sim, LevelLookup.Druidas_Cross);
                        sim.SetAndUseStartLocation(3150, 3600);
                        sim.moveComp.FacingDirection = new Microsoft.Xna.Framework.Vector2(0, -1);
                        state = TwigGrottoState.INDRUIDA;
                    }
                    break;
                case TwigGrottoState.INDRUIDA: //Wait for player to get to druida then update NPC to correct position
                    // Positioning waits until the player is on Druida's Cross; until then the sim
                    // keeps the fixed start location set above.
                    if (GameStatePlayGame.IsCurrentMap(LevelLookup.Druidas_Cross))
                    {
                        UseGrottoTwigMarkerPosition();
                        state = TwigGrottoState.DRUIDA;
                    }
                    break;
                case TwigGrottoState.DRUIDA: //Wait for player to see the sim
                    if (sim.IsPlayerVisible(300, false))
                    {
                        GameStatePlayGame.player.TalkToPlayer(sim, "GrottoDruida", true, false, false, false, DialogueBox.Colors.Story);
                        // The augment, dialogue and task update happen together in one frame; the
                        // Obscura is held back until the conversation UI is gone.
                        GameStatePlayGame.player.GiveDarklightAugment();
                        GameStatePlayGame.player.ptm.SetLevelForTask(TaskType.MEET_FAIRWEATHER, GameStatePlayGame.TESTYACRES_ID);
                        state = TwigGrottoState.DRUIDA_TUTORIAL;
                    }
                    break;
                case TwigGrottoState.DRUIDA_TUTORIAL: //Wait for player to be free to gain the Obscura
                    // Free movement with no UI active means the conversation has closed. The
                    // Obscura is given only if none is held, so this step can't duplicate it.
                    if (GameStatePlayGame.player.IsPlayerMode(PlayerMode.FreeMove) && UIManagerBase.Instance.IsUIActive == false)
                    {
                        if (GameStatePlayGame.player.Inventory.GetItemIDCount(ItemLookup.Obscura) == 0)
                        {
                            GameStatePlayGame.player.TakePickup(LootManager.GetNewPickupableBasedOnID(ItemLookup.Obscura), true, false, true);
                        }
                        state = TwigGrottoState.DRUIDA_WAIT;
                    }
                    break;

                case TwigGrottoState.DRUIDA_WAIT: //Wait for NPC off screen then move to Testy
                    // Keeps GrottoDruida as the only queued dialogue, replacing any other lines,
                    // on each update until the sim moves on.
                    if (sim.saveData.simChatData.HasLine("GrottoDruida") == false)
                    {
                        sim.saveData.simChatData.ClearAllLines();
                        sim.saveData.simChatData.AddSpecificLineToSay("GrottoDruida", false, 2, TextContextType.Story);
                    }
                    //Dialogue is done, override their last line if there is no text left

                    if (sim.IsOnScreen() == false)
                    {
                        SimManager.SetSimToLevel(sim, LevelLookup.Testy_Acres);
                        sim.SetAndUseStartLocation(7040, 5060);
                        sim.moveComp.FacingDirection = new Microsoft.Xna.Framework.Vector2(0, -1);
                        state = TwigGrottoState.INTESTY;
                    }
                    break;

                case TwigGrottoState.INTESTY: //Wait for player to get to Testy then update NPC to correct position
                    if (GameStatePlayGame.IsCurrentMap(LevelLookup.Testy_Acres))
                    {
                        UseGrottoTwigMarkerPosition();
                        state = TwigGrottoState.TESTY;
                    }
                    break;

                case TwigGrottoState.TESTY: //Wait for player to see the sim
                    if (sim.IsPlayerVisible(300, false))
                    {
                        GameStatePlayGame.player.TalkToPlayer(sim, "GrottoTesty", true, false, false, false, DialogueBox.Colors.Story);
                        // The task now points at the mine; the key is handed over in the next
                        // state once the UI closes.
                        GameStatePlayGame.player.ptm.SetLevelForTask(TaskType.MEET_FAIRWEATHER, GameStatePlayGame.CRUMBLECHALK_ID);
                        state = TwigGrottoState.TESTY_WAIT;
                    }
                    break;

                case TwigGrottoState.TESTY_WAIT: //Wait for player to get to gain Red mine key
                    // A Red Mine Key is given only if the player does not already hold one; the
                    // sequence moves on either way.
                    if (GameStatePlayGame.player.IsPlayerMode(PlayerMode.FreeMove) && UIManagerBase.Instance.IsUIActive == false)
                    {
                        if (GameStatePlayGame.player.Inventory.GetItemIDCount(ItemLookup.Red_Mine_Key) == 0)
                        {
                            GameStatePlayGame.player.TakePickup(LootManager.GetNewPickupableBasedOnID(ItemLookup.Red_Mine_Key), true, false, true);
                        }
                        state = TwigGrottoState.INCRUMBLECHALK;
                    }
                    break;

                case TwigGrottoState.INCRUMBLECHALK: //Wait for player to get to Crumblechalk then update NPC to correct position
                    // Same re-queueing as the Druida wait, but with GrottoTesty, until the player
                    // reaches the mine.
                    if (sim.saveData.simChatData.HasLine("GrottoTesty") == false)
                    {
                        sim.saveData.simChatData.ClearAllLines();
                        sim.saveData.simChatData.AddSpecificLineToSay("GrottoTesty", false, 1, TextContextType.Story);
                    }
                    //Dialogue is done, override their last line if there is no text left

                    if (GameStatePlayGame.IsCurrentMap(LevelLookup.Crumblechalk_Mine))
                    {
                        UseGrottoTwigMarkerPosition();
                        state = TwigGrottoState.CRUMBLECHALK;
                    }
                    break;

                case TwigGrottoState.CRUMBLECHALK: //Wait for player to head up into the mine
                    // A smaller Y is further up the map; crossing the 4023 threshold triggers the
                    // send-off dialogue once.
                    if (GameStatePlayGame.player.MovementComp.Location.Y < 4023)
                    {
                        GameStatePlayGame.player.TalkToPlayer(sim, "GrottoGo", true, false, false, false, DialogueBox.Colors.Story);
                        state = TwigGrottoState.WAIT_LIGHT_USE;
                    }
                    break;

                case TwigGrottoState.WAIT_LIGHT_USE: //let the player wander until they use the portal
                    // The completion flag is only read here; whichever code sets it ends the quest
                    // on the next update.
                    if (GameStatePlayGame.saveData.PlayerData.CompletedGrottoSequence)
                    {
                        state = TwigGrottoState.DONE;
                    }
                    else if (npc != null && npc.saveData.simChatData.HasLine("GrottoGo") == false)
                    {
                        npc.saveData.simChatData.AddWholeGroupToSay("GrottoGo", true, TextContextType.Story);
                    }

                    break;

                case TwigGrottoState.DONE:    //Quest is done destroy ourselves
                    // Removal ends the script; from this state GetLevelForOrder already returns
                    // the sim's AssociatedLevel.
                    sim.BrainOrders.RemoveAndCleanup<SimOrder_Grotto>();
                    break;
            }


            //Keep the camera on the sim while they are in conversation
            DialogueConversation conv = UIManagerBase.Instance.CurrentRoot?.FindChildRecursive(typeof(DialogueConversation)) as DialogueConversation;
            // Runs after every state: while a dialogue conversation with this NPC is open, the
            // camera eases toward a point 48 units above the sim's center.
            if (conv != null && conv.Sim == npc)
            {
                GameStatePlayGame.player.cameraAdjust.SmoothAway(sim.moveComp.Location.Center + new Microsoft.Xna.Framework.Point(0, -48));
            }
        }

        /// <summary>
        /// Centers the sim on the GROTTO_TWIG marker by subtracting half the sim's size from the
        /// marker center. For example, center (1000, 800) and size (32, 48) give a start of (984,
        /// 776). Without a marker the location is left as it was.
        /// </summary>
        void UseGrottoTwigMarkerPosition()
        {
            ScriptObject_LevelMarker marker = GameStatePlayGame.FindMarker(MarkerType.GROTTO_TWIG);
            if (marker != null)
            {
                sim.SetAndUseStartLocation(marker.Location.Center.X - sim.moveComp.Location.Size.X / 2, marker.Location.Center.Y - sim.moveComp.Location.Size.Y / 2);
            }
        }
    }
}
