/*
 * Each test saves a scripted condition or action with GetSaveInfo and reads it back, either by
 * cutting off the tag and colon and calling the type's text constructor, or by passing the whole
 * line to ScriptedSequenceManager, then compares the fields read back.
 */
using TopDownEditor;
using Xunit;

namespace Tests.GameProgram
{
    /// <summary>
    /// Scripted conditions and actions written with GetSaveInfo and read back as the sequence
    /// loader reads them: the type tag names the type, and the rest, past the tag and its colon,
    /// goes to the type's text constructor.
    /// </summary>
    [Collection("Games")]
    public class ScriptedSaveInfoTests
    {
        [Fact]
        public void SequenceCompletedConditionIsSavedUnderItsOwnTag()
        {
            string saved = new ScriptedConditionSequenceCompleted(5).GetSaveInfo();
            Assert.Equal("SEQUENCE_COMPLETED:5", saved);
            // Skipping the tag's length plus one for the colon leaves "5" of
            // "SEQUENCE_COMPLETED:5"; the rebuilt condition must save to the very same line.
            Assert.Equal(saved, new ScriptedConditionSequenceCompleted(saved.Substring(ScriptedConditionSequenceCompleted.ID.ToString().Length + 1)).GetSaveInfo());
        }

        [Fact]
        public void NPCOverrideActionsReadBackTheirNPCAndRoutine()
        {
            string saved = new ScriptedActionClearNPCOverride(NPCLookup.Uncle_Bill, NPCRoutineOverride.UncleFestival).GetSaveInfo();
            ScriptedActionClearNPCOverride read = new ScriptedActionClearNPCOverride(saved.Substring(ScriptedActionClearNPCOverride.ID.ToString().Length + 1));
            // The read action keeps the NPC and routine as ints, so the enums are cast to compare.
            Assert.Equal((int)NPCLookup.Uncle_Bill, read.NPC_ID);
            Assert.Equal((int)NPCRoutineOverride.UncleFestival, read.ROUTINE_ID);
            // saved is reused for the second action type; its false argument is not checked here.
            saved = new ScriptedActionSetNPCRoutineOverride(NPCLookup.Lucy_Arrows, NPCRoutineOverride.LucyArrowsHenge, false).GetSaveInfo();
            ScriptedActionSetNPCRoutineOverride set = new ScriptedActionSetNPCRoutineOverride(saved.Substring(ScriptedActionSetNPCRoutineOverride.ID.ToString().Length + 1));
            Assert.Equal((int)NPCLookup.Lucy_Arrows, set.NPC_ID);
            Assert.Equal((int)NPCRoutineOverride.LucyArrowsHenge, set.ROUTINE_ID);
        }

        [Fact]
        public void DayConditionKeepsItsIncludeDaysAfterFlag()
        {
            string saved = new ScriptedConditionIsDay(14, 2, 7, true).GetSaveInfo();
            // Here the whole line, tag included, goes to GetConditionToAdd, which picks the type
            // by the tag; IsType fails if another type comes back.
            ScriptedConditionIsDay read = Assert.IsType<ScriptedConditionIsDay>(ScriptedSequenceManager.GetConditionToAdd(saved));
            Assert.True(read.IncludeDaysAfter);
            // A line saved before the flag was written still reads, with the flag off.
            Assert.False(((ScriptedConditionIsDay)ScriptedSequenceManager.GetConditionToAdd("IS_DAY:14:2:7")).IncludeDaysAfter);
        }

        [Fact]
        public void CalendarEventActionKeepsItsLevelAndEventType()
        {
            string saved = new ScriptedActionAddCalendarEvent(6, 2, "Pig Market", 14, CalendarEventType.PIG_AUCTION).GetSaveInfo();
            // Only the level, event type and name are checked; the first two arguments, 6 and 2,
            // are not.
            ScriptedActionAddCalendarEvent read = Assert.IsType<ScriptedActionAddCalendarEvent>(ScriptedSequenceManager.GetActionToAdd(saved));
            Assert.Equal(14, read.levelID);
            Assert.Equal(CalendarEventType.PIG_AUCTION, read.eventType);
            Assert.Equal("Pig Market", read.Name);
        }
    }
}
