/*
 * A behaviour-tree action that completes the player's task of the configured TaskType and always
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
    public class CompletePlayerTask : Behaviour {
        public class BehaviourData : BaseBehaviourData {
            /// <summary>
            /// MISSING.
            /// </summary>
            [EditorTooltip(@"MISSING.")]
            public TaskType TaskType;

            public BehaviourData() : base(BehaviourType.CompletePlayerTask) { }
        }

        public CompletePlayerTask.BehaviourData Data;
        public CompletePlayerTask(BehaviourTree tree, CompletePlayerTask.BehaviourData data) : base(tree, BehaviourType.CompletePlayerTask, data) {
            Data = data;
        }
        
        public override BehaviourStatus Run() {
            // The type is passed as set in the editor, and the lookup and completion are handled
            // by the task manager.
            GameStatePlayGame.player.ptm.CompleteTask(Data.TaskType);
            return BehaviourStatus.Success;
        }
    }
}
