/*
 * A behaviour-tree action that removes a routine override for the NPC with the given SimID from
 * the save data and always succeeds.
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
    public class ClearNPCRoutineOverride : Behaviour {
        public class BehaviourData : BaseBehaviourData {
            /// <summary>
            /// MISSING.
            /// </summary>
            [EditorTooltip(@"MISSING.")]
            [NPC]
            public int SimID;
            /// <summary>
            /// MISSING.
            /// </summary>
            [EditorTooltip(@"MISSING.")]
            public NPCRoutineOverride Routine;

            public BehaviourData() : base(BehaviourType.ClearNPCRoutineOverride) { }
        }

        public ClearNPCRoutineOverride.BehaviourData Data;
        public ClearNPCRoutineOverride(BehaviourTree tree, ClearNPCRoutineOverride.BehaviourData data) : base(tree, BehaviourType.ClearNPCRoutineOverride, data) {
            Data = data;
        }
        
        public override BehaviourStatus Run() {
            // The change is made in saveData rather than on a live sim, so it applies whether or
            // not that NPC is currently spawned.
            GameStatePlayGame.saveData.ClearNPCRoutineOverride(Data.SimID, Data.Routine);
            return BehaviourStatus.Success;
        }
    }
}
