/*
 * A behaviour-tree action that completes the player's sequence task matching TaskNameID and always
 * succeeds.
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
    public class CompletePlayerSequenceTask : Behaviour {
        public class BehaviourData : BaseBehaviourData {
            /// <summary>
            /// MISSING.
            /// </summary>
            [EditorTooltip(@"MISSING.")]
            [TextAttribute]
            public string TaskNameID;

            public BehaviourData() : base(BehaviourType.CompletePlayerSequenceTask) { }
        }

        public CompletePlayerSequenceTask.BehaviourData Data;
        public CompletePlayerSequenceTask(BehaviourTree tree, CompletePlayerSequenceTask.BehaviourData data) : base(tree, BehaviourType.CompletePlayerSequenceTask, data) {
            Data = data;
        }
        
        public override BehaviourStatus Run() {
            // Whatever happens when no task matches the ID is left to CompleteSequenceTask.
            GameStatePlayGame.player.ptm.CompleteSequenceTask(Data.TaskNameID);
            return BehaviourStatus.Success;
        }
    }
}
