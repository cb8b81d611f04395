/*
 * A behaviour-tree action that adds a calendar event to the player from editor-set day, season,
 * name, level and event type. The event is built from the data when the node runs and always
 * reports Success.
 */
using System;
using TopDownEditor.AI;
using TopDownEditor.Combat;
using TopDownEditor.Editor;

namespace TopDownEditor.AI {
    /// <summary>
    /// MISSING.
    /// </summary>
    [BehaviourCategory(BehaviourCategoryType.Action)]
    [EditorTooltip(@"MISSING.")]
    public class AddCalendarEvent : Behaviour {
        public class BehaviourData : BaseBehaviourData {
            /// <summary>
            /// MISSING.
            /// </summary>
            [EditorTooltip(@"MISSING.")]
            public int Day;
            /// <summary>
            /// MISSING.
            /// </summary>
            [EditorTooltip(@"MISSING.")]
            public int Season;
            /// <summary>
            /// MISSING.
            /// </summary>
            [EditorTooltip(@"MISSING.")]
            public string Name;
            /// <summary>
            /// MISSING.
            /// </summary>
            [EditorTooltip(@"MISSING.")]
            [Level]
            public int LevelID;
            /// <summary>
            /// MISSING.
            /// </summary>
            [EditorTooltip(@"MISSING.")]
            public CalendarEventType EventType;

            public BehaviourData() : base(BehaviourType.AddCalendarEvent) { }
        }

        public AddCalendarEvent.BehaviourData Data;
        public AddCalendarEvent(BehaviourTree tree, AddCalendarEvent.BehaviourData data) : base(tree, BehaviourType.AddCalendarEvent, data) {
            Data = data;
        }
        
        public override BehaviourStatus Run() {
            // The description key is the Name with its spaces removed plus "Desc", so "Harvest
            // Fair" becomes "HarvestFairDesc". Name must be non-null for Replace to run. LevelID
            // is cast straight to LevelLookup.
            GameStatePlayGame.player.AddEventIfUnknown(new CalendarEvent(
                Data.Day, Data.Season, Data.Name.Replace(" ","")+"Desc", (LevelLookup)Data.LevelID, Data.EventType), false, true);
            return BehaviourStatus.Success;
        }
    }
}
