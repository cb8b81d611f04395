/*
 * Plans and tracks one date with an NPC. When created, it builds a sequence of date options and
 * turns them one at a time into DateStep objects; each new step is created with the previous one,
 * so its index advances through the sequence. Before the date begins, it reports the NPC's home
 * level and a meeting window ending at TimeLimit's hour. Once InProgress is set, it reports the
 * current step's level and description instead. Update switches the NPC to the OnDate behaviour
 * when two hours or fewer remain, and a date that has not started expires once the limit passes.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using MonoProtoFramework;

namespace TopDownEditor
{
    public class DateTask
    {
        public IngameTime TimeLimit;
        [XmlIgnore]
        private ScriptSim_NPC _npc;
        [XmlIgnore]
        public ScriptSim_NPC NPC 
        { 
            get
            {
                if (_npc == null)
                {
                    // Resolved lazily and cached, in the same way as DateStep.NPC.
                    _npc = SimManager.PermanentSimLookup[NPC_ID] as ScriptSim_NPC;
                }

                return _npc;
            } 
        }

        public int NPC_ID;
        public int LevelToMeet;
        public Point Location;
        public DateStep CurrentDateStep;
        public bool InProgress = false;
        public List<DateOption> DateSequence = new List<DateOption>();

        /// <summary>
        /// Static test switches shared by every task. FixedSequence gives each new task the full
        /// fixed order, and TestStep forces a single-step date for the next task only.
        /// </summary>
        internal static bool FixedSequence = false;

        internal static DateOption TestStep = DateOption.NONE;

        public DateTask()
        {
            if (CurrentDateStep != null && CurrentDateStep.NPCID <= 0)
            {
                CurrentDateStep.NPCID = NPC_ID;
            }
        }

        public DateTask(ScriptSim_NPC npc)
        {
            NPC_ID = npc.UniqueID;
            // Next(17, 19) yields 17 or 18.
            TimeLimit = new IngameTime(1, BaseGame.randgenerator.Next(17, 19));
            LevelToMeet = npc.AssociatedLevel;
            Location = npc.GetHomeStartPosition();

            // The sequence must exist before GetDateStep runs, because it reads DateSequence[0]
            // while CurrentDateStep is still null.
            ConstructDateSequence();
            CurrentDateStep = GetDateStep();
        }

        private void ConstructDateSequence()
        {
            // The fixed order has four or five steps, with PLAY_MUSIC first only when the player
            // carries the Lute.
            if (FixedSequence)
            {
                // Only add music if that's even a thing we can have on dates
                if (GameStatePlayGame.player.Inventory.ContainsItemOfID(ItemLookup.Lute))
                {
                    DateSequence.Add(DateOption.PLAY_MUSIC);
                }
                DateSequence.Add(DateOption.VISIT_PLACE);
                DateSequence.Add(DateOption.COOK_MEAL);
                DateSequence.Add(DateOption.GET_GIFT);
                DateSequence.Add(DateOption.GO_TO_SHOW);
            }
            else if (TestStep != DateOption.NONE)
            {
                // this lets the next date step be set directly, bypassing the order system
                // reverting back to the normal random order after exactly one use
                DateSequence.Add(TestStep);
                TestStep = DateOption.NONE;
            }
            else
            {
                // Next(3) gives option 0, 1 or 2 for the first step; the third step is then either
                // PLAY_MUSIC or GET_GIFT.
                int firstStep = BaseGame.randgenerator.Next(GetFirstOutOfTierOption()); // make sure no top tier item
                DateSequence.Add((DateOption)firstStep);
                // second step is always different from the first
                firstStep += BaseGame.randgenerator.Next(1, GetFirstOutOfTierOption());
                // Adding 1 or 2 and wrapping past 2 keeps the second option in the range 0..2 and
                // different from the first; for example, a first option of 2 plus 2 gives 4, which
                // wraps to 1.
                if (firstStep > 2)
                {
                    firstStep = firstStep - 3;
                }
                DateSequence.Add((DateOption)firstStep);

                // music only appears as the final step if the player has the Lute
                if (BaseGame.randgenerator.Next(10) < 3 && GameStatePlayGame.player.Inventory.ContainsItemOfID(ItemLookup.Lute))
                {
                    DateSequence.Add(DateOption.PLAY_MUSIC);
                }
                else
                {
                    DateSequence.Add(DateOption.GET_GIFT);
                }
            }
        }

        private static int GetFirstOutOfTierOption()
        {
            return 3;
        }

        public DateOption GetCurrentDateStep()
        {
            if (CurrentDateStep != null)
            {
                // CurrentStepInDate indexes DateSequence, so it must stay below the sequence's
                // count.
                return DateSequence[CurrentDateStep.CurrentStepInDate];
            }

            return DateOption.NONE;
        }

        private DateStep GetDateStep()
        {
            DateOption step;

            // With no current step, this selects the first option. Otherwise it selects the option
            // after the current step's index, or returns null past the end, which ends the
            // sequence.
            if (CurrentDateStep == null)
            {
                step = DateSequence[0];
            }
            else if (CurrentDateStep.NextStep < DateSequence.Count)
            {
                step = DateSequence[CurrentDateStep.NextStep];
            }
            else
            {
                return null;
            }

            switch (step)
            {
                case DateOption.COOK_MEAL:
                    // Passing CurrentDateStep as the previous step gives the new step an index of
                    // previous + 1, or 0 when there is none.
                    return new CookMealDateStep(NPC, CurrentDateStep);
                case DateOption.VISIT_PLACE:
                    return new VisitPlaceDateStep(NPC, CurrentDateStep, (RegionRep)NPC.GetAssociatedRegion());
                case DateOption.GO_TO_SHOW:
                    return new GoToShowDateStep(NPC, CurrentDateStep, (RegionRep)NPC.GetAssociatedRegion());
                case DateOption.GET_GIFT:
                    return new GetGiftDateStep(NPC, CurrentDateStep);
                case DateOption.PLAY_MUSIC:
                    return new PlayMusicDateStep(NPC, CurrentDateStep);
                default:
                    return null;
            }
        }

        internal int GetReward()
        {
            return 20;
        }

        internal int GetMapID()
        {
            // Before the date is in progress, and after the last step, this returns the home
            // level. During a step it returns the step's level, which can be -1.
            return InProgress && CurrentDateStep != null ? CurrentDateStep.AssociatedLevel : LevelToMeet;
        }

        internal bool HasExpired()
        {
            // A date that is in progress never expires, and neither does one with a null
            // TimeLimit.
            return TimeLimit != null && TimeLimit.HasTimePassed() && !InProgress;
        }

        internal void ExpireCleanup()
        {
            NPC.Opinion.AddReaction(OpinionType.SAD, 1.0f);
            // The script is cleared only if the NPC is still in the OnDate behaviour.
            if (NPC.CurrentScriptedBehaviour == ScriptedBehaviours.OnDate)
            {
                NPC.ClearScript();
            }
        }

        internal string GetDialogueForStartTask()
        {
            switch (GetCurrentDateStep())
            {
                case DateOption.COOK_MEAL:
                    return TextManager.Get("DateChatTextCook");
                case DateOption.VISIT_PLACE:
                    return CurrentDateStep.GetShortDescription();
                case DateOption.GO_TO_SHOW:
                    return TextManager.Get("DateChatTextShow");
                case DateOption.GET_GIFT:
                    return TextManager.Get("DateChatTextGift");
                case DateOption.PLAY_MUSIC:
                    return TextManager.Get("DateChatTextMusic");
                case DateOption.NONE:
                default:
                    return TextManager.Get("Unknown");
            }
        }

        internal void Update()
        {
            // The OnDate check makes this block run once per switch rather than on every update.
            if (TimeLimit.GetHoursLeft() <= 2 && !HasExpired() && NPC.CurrentScriptedBehaviour != ScriptedBehaviours.OnDate)
            {
                NPC.SetCurrentScriptedBehaviour(ScriptedBehaviours.OnDate);
                NPC.UpdateScript();

                NPC.UpdateLevelBasedOnOrders();
            }
        }

        internal string GetTask()
        {
            if (CurrentDateStep != null)
            {
                return CurrentDateStep.GetShortDescription();
            }
            else
            {
                return "No Step detected";
            }
        }

        internal string GetDisplayDescription()
        {
            // With TimeLimit.Hour at 18, the displayed window runs from hour 16 to hour 18.
            return CurrentDateStep == null || !InProgress ?
                ("Meet " + NPC.Name + " for a date at their house in " + GameStatePlayGame.Overview.MapLookup[LevelToMeet].LevelName + 
                " on " + TimeLimit.GetDayAndSeason() + " between " + GameStatePlayGame.GetTimeOfDayString(TimeLimit.Hour - 2, "00") + "-" + GameStatePlayGame.GetTimeOfDayString(TimeLimit.Hour, "00")) :
                (GetDisplayText() + "\n" + CurrentDateStep.GetShortDescription());
        }

        internal void SetNextDateStep()
        {
            // End runs on the outgoing step before it is replaced. The replacement is null once
            // the sequence is used up.
            CurrentDateStep?.End();
            CurrentDateStep = GetDateStep();
        }

        internal string GetDisplayText()
        {
            return TextManager.GetSub("DateDisplayText", NPC.Name, NPC);
        }

        internal string GetRewardText()
        {
            return TextManager.Get("DateReward");
        }
    }
}
