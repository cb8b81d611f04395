/*
 * Removes a sequence task from the player's task manager by its name ID in one call. Run always
 * returns Success.
 */
using System;
using TopDownEditor.Editor;

namespace TopDownEditor.AI
{
    [EditorTooltip("MISSING.")]
    [BehaviourCategory(BehaviourCategoryType.Action)]
    public class RemovePlayerSequenceTask : Behaviour
    {
        public BehaviourData Data;

        public RemovePlayerSequenceTask(BehaviourTree tree, BehaviourData data) : base(tree, BehaviourType.RemovePlayerSequenceTask, data)
        {
            Data = data;
        }

        public override BehaviourStatus Run()
        {
            // The call's outcome is not inspected, so the node succeeds whether or not such a task
            // was present.
            GameStatePlayGame.player.ptm.RemoveSequenceTask(Data.TaskNameID);

            return BehaviourStatus.Success;
        }

        public class BehaviourData : BaseBehaviourData
        {
            [EditorTooltip("MISSING.")]
            [Text]
            public string TaskNameID;

            public BehaviourData() : base(BehaviourType.RemovePlayerSequenceTask)
            {
            }
        }
    }
}
