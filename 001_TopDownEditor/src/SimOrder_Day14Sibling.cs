/*
 * Drives the sibling's day-14 story as a state machine stepped by Update. The steps are an opening
 * talk, the funeral cutscene, a follow-up talk, handing over the cellar key, moving the sibling to
 * the festival map with a birthday banner and new tasks, and a goodbye there. The sibling is
 * pinned in place facing +Y on every call. Most steps wait for the player to be in FreeMove, so
 * the previous dialogue has ended first. GetLevelForOrder reports 0 before the festival step and
 * 14 from then on.
 */
using TopDownEditor.NewUI;
using MonoProtoFramework.NewUI;
namespace TopDownEditor
{
    class SimOrder_Day14Sibling : SimOrder
    {
        /// <summary>
        /// Cast of sim, used for the chat-line check in FestivalEnd.
        /// </summary>
        ScriptSim_NPC npc;
        enum Day14State
        {
            Talk,
            Cutscene,
            PostCutsceneTalk,
            Leaving,
            MovingToFestival,
            Festival,
            FestivalEnd,
        }
        /// <summary>
        /// Starts at Talk, the enum's default value, and steps only forward through the declaration
        /// order.
        /// </summary>
        Day14State state;
        public override SimActivity GetActivity()
        {
            return SimActivity.NONE;
        }

        public override void Init(ScriptSimBase sim, object inObject)
        {
            base.Init(sim, inObject);
            // Uses the adult player animation set picked by SimGender, with 0 selecting the male
            // set.
            sim.Opinion.SetCurrentRating(FriendshipRating.Hatred);
            npc = sim as ScriptSim_NPC;

            if (sim.SimGender == 0)
            {
                sim.AnimComp.SetAnimInfo(CharacterManager.CharacterLookup["PlayerAdultM"]);
            }
            else
            {
                sim.AnimComp.SetAnimInfo(CharacterManager.CharacterLookup["PlayerAdultF"]);
            }
        }

        internal override int GetLevelForOrder()
        {
            // Relies on enum order: Talk through MovingToFestival sort below Festival and return
            // 0, while Festival and FestivalEnd return 14.
            if (state < Day14State.Festival)
            {
                return 0;
            }
            return 14;
        }


        public override void Update()
        {

            if (GameStatePlayGame.IsCurrentMap(LevelLookup.Willowdown_Farm))
            {
                sim.moveComp.SetPosition(5110, 1880, false, true);
            }
            else
            {
                sim.moveComp.SetPosition(4265, 2052 + 424, false, true);   
            }
            
            sim.moveComp.FacingDirection = new Microsoft.Xna.Framework.Vector2(0, 1);
            sim.ClearDestination();
            sim.moveComp.ClearRoute();

            // The first two checks are separate ifs, so one call can start both the talk and the
            // cutscene. The chain that follows runs at most one of its steps per call.
            if (state == Day14State.Talk && sim.IsPlayerVisible(100))
            {
                GameStatePlayGame.player.TalkToPlayer(sim, "Day14", true, false, true,false,DialogueBox.Colors.Story);
                GameStatePlayGame.player.MovementComp.TurnToFaceObject(sim.moveComp.Centre);
                state = Day14State.Cutscene;
            }
            // The cutscene waits until the player is in FreeMove and no UI root is open or waiting
            // to be added.
            if (state == Day14State.Cutscene && GameStatePlayGame.player.IsPlayerMode(PlayerMode.FreeMove) && ! MonoProtoFramework.NewUI.UIManagerBase.Instance.HasCurrentRootOrRootToAdd)
            {
                GameStatePlayGame.StartCutscene("Funeral");
                state = Day14State.PostCutsceneTalk;
            }

            if (state == Day14State.PostCutsceneTalk && !GameStatePlayGame.CutsceneMode)
            {
                GameStatePlayGame.player.TalkToPlayer(sim, "AfterD14", true, false, true,false,DialogueBox.Colors.Story);
                state = Day14State.Leaving;
            }
         
            else if (state == Day14State.Leaving && GameStatePlayGame.player.IsPlayerMode(PlayerMode.FreeMove))
            {
                // Hands over the cellar key and enters sandbox play; because of the else-if chain,
                // the festival step runs on the next call.
                GameStatePlayGame.player.TakePickup(LootManager.GetMasterItemEntryFromUID(ItemLookup.Cellar_Key), true);
                GameStatePlayGame.EnteredSandbox();
                state = Day14State.MovingToFestival;

            }
            else if (state == Day14State.MovingToFestival)// needs to happen after map loads in case the map is Festival Green
            {
                ScreenBannerManager.SetupTextToDisplay(BannerType.Large, TextManager.GiveMeTextFromSingleLineGroup("HappyBirthdayHeader", sim), TextManager.GiveMeTextFromSingleLineGroup("HappyBirthdayText", sim));
                SimManager.SetSimToLevel(sim, LevelLookup.Festival_Green);
                GameStatePlayGame.player.ptm.AddTask(new GameTask(TaskType.STORY, 1), false, true, true);
                GameStatePlayGame.player.ptm.AddTask(new GameTask(TaskType.PLANT_KYNSEED, 1), false, false, true);
                state = Day14State.Festival;
            }
            
            else if (state == Day14State.Festival)
            {
                if (sim.IsPlayerVisible(100))
                {
                    GameStatePlayGame.player.TalkToPlayer(sim, "SiblingGoodbye", true, false, true, false, DialogueBox.Colors.Neutral);//talk to the sibling here
                    GameStatePlayGame.player.MovementComp.TurnToFaceObject(sim.moveComp.Centre);
                    GameStatePlayGame.saveData.PlayerData.SiblingHidden = true;
                    state = Day14State.FestivalEnd;
                }
            }
            else if (state == Day14State.FestivalEnd && GameStatePlayGame.player.IsPlayerMode(PlayerMode.FreeMove))
            {
                // Checking HasLine first keeps the line from being queued again on every call.
                if (!npc.saveData.simChatData.HasLine("SiblingLeaveMe"))
                    npc.OverrideLineToSay("SiblingLeaveMe");
            }
        }
    }
}
