/*
 * Removes a player task by numeric ID through the player's task manager. Run always returns
 * Success after that one call.
 */
using System;
using TopDownEditor.Editor;

namespace TopDownEditor.AI
{
    [EditorTooltip("MISSING.")]
    [BehaviourCategory(BehaviourCategoryType.Action)]
    public class RemovePlayerTask : Behaviour
    {
        public BehaviourData Data;

        public RemovePlayerTask(BehaviourTree tree, BehaviourData data) : base(tree, BehaviourType.RemovePlayerTask, data)
        {
            Data = data;
        }

        public override BehaviourStatus Run()
        {
            // The key here is an int TaskID, unlike the text name used by the sequence-task
            // removal node.
            GameStatePlayGame.player.ptm.RemoveTask(Data.TaskID);

            return BehaviourStatus.Success;
        }

        public class BehaviourData : BaseBehaviourData
        {
            /// <summary>
            /// TaskID is forwarded unchanged to RemoveTask.
            /// </summary>
            [EditorTooltip("MISSING.")]
            public int TaskID;

            public BehaviourData() : base(BehaviourType.RemovePlayerTask)
            {
            }
        }
    }
}
