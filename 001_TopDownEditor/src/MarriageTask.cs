/*
 * Tracks a multi-day marriage quest with one NPC as a step counter, CurrentStep, which starts at
 * 1. Each step below 7 is active only on day StartDay + CurrentStep: before that day it waits, and
 * after it the task expires. Update advances steps 2 to 5 when the player's events controller
 * records a matching pickup or make event. IsMarriageOfferingAccepted moves step 6 on. Update
 * moves step 7 on once a specific gift has been received and the player is in free movement,
 * fixing the wedding date. At step 8 the task expires once that date passes without the wedding
 * cutscene playing.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using Steamworks;

namespace TopDownEditor
{
    public class MarriageTask
    {
        public int StartDay; //granted to player on start day;
        public int NPC_ID;
        public int LevelToMeet;
        public Point Location;
        public bool InProgress;
        public IngameTime MarriageDate;
        public string Hint;
        /// <summary>
        /// Steps 1 to 6 correspond to days StartDay+1 to StartDay+6; steps 7 and 8 are not tied to
        /// a day.
        /// </summary>
        public int CurrentStep = 1;
        /// <summary>
        /// Set once the gift is seen, so step 7 can finish on a later Update when the player is
        /// back in FreeMove.
        /// </summary>
        bool ReadyForMarriageDate;

        public MarriageTask() { }
        /// <summary>
        /// Captures the current day, the NPC's associated level and its home start position at the
        /// moment the quest is created.
        /// </summary>
        public MarriageTask(ScriptSim_NPC npc)
        {
            StartDay = GameStatePlayGame.CURRENT_DAY;
            LevelToMeet = npc.AssociatedLevel;
            Location = npc.GetHomeStartPosition();
            NPC_ID = npc.UniqueID;

        }

        internal int GetReward()
        {
            return 20;
        }

        /// <summary>
        /// Returns -1 on any day that isn't the active step's day, and also for steps 2 to 4. For
        /// example, with StartDay 10, CurrentStep 3 and current day 12, 10 + 3 ≠ 12, so the result
        /// is -1. On step 1 a Hint sends the player to LevelToMeet; without one it uses the NPC's
        /// current level.
        /// </summary>
        internal int GetMapID()
        {
            if (CurrentStep < 7 && StartDay + CurrentStep != GameStatePlayGame.CURRENT_DAY)
            {
                return -1;
            }
            switch (CurrentStep)
            {
                case 1:
                    if (string.IsNullOrEmpty(Hint))
                    {
                        return SimManager.PermanentSimLookup[NPC_ID].CurrentLevel;

                    }
                    else
                    {
                        return LevelToMeet;
                    }
                case 2:
                case 3:
                case 4:
                    return -1;
                case 5:
                    return 0;
                case 6:
                    return 23;
                case 7:
                    return SimManager.PermanentSimLookup[NPC_ID].CurrentLevel;
                case 8:
                    return 23;
                default:
                    return LevelToMeet;
            }
        }

        /// <summary>
        /// Uses the same day check as GetMapID. Only steps 1 and 7 match the quest NPC; step 6
        /// matches a fixed ID instead.
        /// </summary>
        internal bool InvolvesNPC(int npcID)
        {
            if (CurrentStep < 7 && StartDay + CurrentStep != GameStatePlayGame.CURRENT_DAY)
            {
                return false;
            }

            switch (CurrentStep)
            {
                case 1:
                    return npcID == NPC_ID;
                case 6:
                    return npcID == 85;
                case 7:
                    return (npcID == NPC_ID);
                default:
                    return false;
            }
        }

        /// <summary>
        /// With StartDay 10 and CurrentStep 2, the task expires once the day passes 12. The last
        /// branch also treats a current day earlier than StartDay as expired, unless StartDay is 1.
        /// </summary>
        internal bool HasExpired()
        {
            if (CurrentStep == 8) 
            {
                return MarriageDate.HasTimePassed() == true && GameStatePlayGame.CutsceneThing.GetCutsceneID() != CutsceneID.Wedding;
            }
            else if (CurrentStep < 8 && StartDay + CurrentStep < GameStatePlayGame.CURRENT_DAY)
            {
                return true;
            }
            else
            {
                return StartDay != 1 && GameStatePlayGame.CURRENT_DAY < StartDay;
            }
        }

        /// <summary>
        /// Missing the wedding itself, at step 8, sets the NPC to Hatred; expiring earlier only
        /// adds a SAD reaction of 5. Nothing happens if the NPC is no longer in the lookup.
        /// </summary>
        internal void ExpireCleanup()
        {
            if (SimManager.PermanentSimLookup.ContainsKey(NPC_ID))
            {
                if (CurrentStep == 8)
                {
                    SimManager.PermanentSimLookup[NPC_ID].Opinion.SetCurrentRating(FriendshipRating.Hatred);
                }
                else
                {
                    SimManager.PermanentSimLookup[NPC_ID].Opinion.AddReaction(OpinionType.SAD, 5);

                }
            }
        }

        /// <summary>
        /// Copies the step into the GameTask on every call. Steps 1 to 6 are acted on only on their
        /// own day, while steps 7 and 8 are checked whatever the day. Steps 1, 6 and 8 are not
        /// advanced here. Because each step can only complete on its own day, at most one step
        /// below 7 advances per day.
        /// </summary>
        internal void Update(GameTask thisTask)
        {
            thisTask.CurrentTaskStep = CurrentStep;
            if (StartDay + CurrentStep == GameStatePlayGame.CURRENT_DAY || CurrentStep > 6)
            {
                switch (CurrentStep)
                {
                    default:
                        return;
                    case 1:
                    case 6:
                    case 8:
                        return;
                    case 2:
                        if (GameStatePlayGame.player.eventsController.ContainsEvent(EventType.PICKUP, 409))
                        {
                            MoveOnStep();

                        }
                        break;
                    case 3:
                        if (GameStatePlayGame.player.eventsController.ContainsEvent(EventType.PICKUP, 389))
                        {
                            MoveOnStep();

                        }
                        break;

                    case 4:
                        if (GameStatePlayGame.player.eventsController.ContainsEvent(EventType.PICKUP, 326))
                        {
                            MoveOnStep();

                        }
                        break;
                    case 5:
                        if (GameStatePlayGame.player.eventsController.ContainsEvent(EventType.MAKE, 472))
                        {
                            MoveOnStep();

                        }
                        break;

                    case 7:
                        if (ScriptedSequenceManager.characterID == NPC_ID && ScriptedSequenceManager.GiftRecievedID == 308)
                        {
                            ReadyForMarriageDate = true;
                        }
                        // The wedding date is fixed and passed to the player before the step moves
                        // to 8, so step 8 code can rely on MarriageDate being set.
                        if (ReadyForMarriageDate && GameStatePlayGame.player.IsPlayerMode(PlayerMode.FreeMove))
                        {
                            MarriageDate = new IngameTime(1, 13);
                            GameStatePlayGame.player.PrepForWeddingDate(MarriageDate);
                            MoveOnStep();
                        }
                        break;
                }

            }
        }

        private void MoveOnStep()
        {
            CurrentStep++;
        }

        /// <summary>
        /// Returns empty while the current step's day hasn't arrived. The step 8 text is filled
        /// with the NPC's name, the date's day and season, and StringCache.Get of the date's hour
        /// minus 12.
        /// </summary>
        internal string GetDisplayDescription()
        {
            if(IsAwaitingNextDay(CurrentStep))
            {
                return "";
            }
            // Confirm we have processed the first step
            if (CurrentStep == 2 && string.IsNullOrEmpty(Hint))
            {
                return TextManager.Get("Day2MarriageDesc");
            }
            else if (CurrentStep == 8)
            {
                return TextManager.GiveMeRandomTextFromGroupWithSubstitution("MarriageDayDescription", SimManager.PermanentSimLookup[NPC_ID].Name, MarriageDate.GetDayAndSeason(), StringCache.Get(MarriageDate.Hour - 12));
            }
            return "";
        }

        internal bool ShouldOnlyLeadToRegion()
        {
            return true;
        }
        internal virtual Vector2 GetExactThatterwayTarget()
        {
            return Vector2.Zero;
        }

        /// <summary>
        /// True while the current step's day is still ahead. For example, with StartDay 10 and
        /// CurrentStep 2, on day 11 12 &gt; 11 holds, so the task waits.
        /// </summary>
        private bool IsAwaitingNextDay(int step)
        {
            return CurrentStep < 7 && StartDay + CurrentStep > GameStatePlayGame.CURRENT_DAY;
        }

        internal string GetCurrentStepDescription()
        {
            
            return GetTaskStepDescription(CurrentStep);
        }

        /// <summary>
        /// The waiting text applies only when asked about the current step. Text keys run one day
        /// ahead of the step number, so step 1 uses "Day2MarriageStep" unless a Hint supplies a
        /// random text group.
        /// </summary>
        internal string GetTaskStepDescription(int taskstep)
        {
            if (IsAwaitingNextDay(taskstep) == true && CurrentStep == taskstep)
            {
                return TextManager.Get("MarriageAwaitNextDay");
            }
            else
            {
                switch (taskstep)
                {
                    default:
                        return "Unknown step";

                    case 1:
                        if (!string.IsNullOrEmpty(Hint))
                        {
                            return TextManager.GiveMeRandomTextFromGroup(Hint);
                        }
                        return TextManager.GiveMeTextFromSingleLineGroup("Day2MarriageStep");
                    case 2:
                        return TextManager.GiveMeTextFromSingleLineGroup("Day3MarriageStep");

                    case 3:
                            return TextManager.GiveMeTextFromSingleLineGroup("Day4MarriageStep");

                    case 4:
                        return TextManager.GiveMeTextFromSingleLineGroup("Day5MarriageStep");
                    case 5:
                        return TextManager.GiveMeTextFromSingleLineGroup("Day6MarriageStep");

                    case 6:
                        return TextManager.GiveMeTextFromSingleLineGroup("Day7MarriageStep");
                    case 7:
                        return TextManager.GiveMeTextFromSingleLineGroup("Day7BandStep");

                    case 8:
                        return TextManager.GetSub("MarriageDayTaskStep", MarriageDate.GetDayAndSeason());

                    
                }
            }


        }

        internal string GetDisplayText()
        {
            return TextManager.GetSub("MarriageDisplayTask", SimManager.PermanentSimLookup[this.NPC_ID].Name, SimManager.PermanentSimLookup[this.NPC_ID]);
        }

        /// <summary>
        /// True only on exactly day StartDay + 6 while at step 6. IsMarriageOfferingAccepted then
        /// moves the quest to step 7 as a side effect of returning true.
        /// </summary>
        internal bool IsReadyToReceiveBindingBand()
        {
            return StartDay + 6 == GameStatePlayGame.CURRENT_DAY && CurrentStep == 6;
        }



        internal bool IsMarriageOfferingAccepted()
        {
            if(IsReadyToReceiveBindingBand())
            {
                CurrentStep += 1;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Relies on MarriageDate having been set when step 7 completed.
        /// </summary>
        internal bool IsMarriageTime()
        {
            return CurrentStep == 8 && MarriageDate.GetDaysLeft() == 0;
        }

        /// <summary>
        /// Uses the same day check as GetMapID, and also gives no hint on the wedding day itself.
        /// </summary>
        internal bool HasHint()
        {
            if (CurrentStep < 7 && StartDay + CurrentStep != GameStatePlayGame.CURRENT_DAY)
            {
                return false;
            }
            if (IsMarriageTime())
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Hint keys also run one day ahead of the step. Steps 6 and 7 share a key, and step 8 and
        /// any other value fall to the default.
        /// </summary>
        internal string GetHintTag()
        {
            switch (CurrentStep)
            {
                default:
                    return "Day8NPCHint";
                case 1:
                    return "Day2NPCHint";
                case 2:
                    return "Day3NPCHint";
                case 3:
                    return "Day4NPCHint";
                case 4:
                    return "Day5NPCHint";
                case 5:
                    return "Day6NPCHint" ;
                case 6:
                case 7:
                    return "Day7NPCHint" ;
            }
        }
    }
}
