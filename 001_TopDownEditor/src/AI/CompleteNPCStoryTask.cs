/*
 * A behaviour-tree action that marks the story task for a given NPC as completed. It fails when
 * the player has no such task.
 */
using System;
using TopDownEditor.AI;
using TopDownEditor.Combat;
using TopDownEditor.Editor;

namespace TopDownEditor.AI {
    /// <summary>
    /// Complete the story task for a given NPC.
    /// </summary>
    [BehaviourCategory(BehaviourCategoryType.Action)]
    [EditorTooltip(@"Complete the story task for a given NPC.")]
    public class CompleteNPCStoryTask : Behaviour {
        public class BehaviourData : BaseBehaviourData {
            /// <summary>
            /// The NPC to complete the story task for.
            /// </summary>
            [EditorTooltip(@"The NPC to complete the story task for.")]

            public NPCLookup NPC;

            public BehaviourData() : base(BehaviourType.CompleteNPCStoryTask) { }
        }

        public CompleteNPCStoryTask.BehaviourData Data;
        public CompleteNPCStoryTask(BehaviourTree tree, CompleteNPCStoryTask.BehaviourData data) : base(tree, BehaviourType.CompleteNPCStoryTask, data) {
            Data = data;
        }

        public override BehaviourStatus Run() {
            // The false argument is passed through to GetNPCStoryTask unchanged.
            GameTask gt = GameStatePlayGame.player.ptm.GetNPCStoryTask(Data.NPC, false);
            if (gt == null)
                return BehaviourStatus.Failure;

            // Only the Completed flag on the noticeboard task is set. No other completion call is
            // made here.
            gt.noticeboardTask.Completed = true;

            return BehaviourStatus.Success;
        }
    }
}
