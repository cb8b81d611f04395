/*
 * A condition that succeeds when the player has the chosen task and that task is exactly on the
 * configured step.
 */
using TopDownEditor.Editor;

namespace TopDownEditor.AI
{
    [BehaviourCategory(BehaviourCategoryType.Condition)]
    [EditorTooltip("MISSING.")]
    public class IsTaskOnStep : Behaviour, IConditional
    {
        public BehaviourData Data;

        public IsTaskOnStep(BehaviourTree tree, BehaviourData data) : base(tree, BehaviourType.IsTaskOnStep, data)
        {
            Data = data;
        }

        public override BehaviourStatus Run()
        {
            GameTask task = GameStatePlayGame.player.ptm.GetTask(Data.taskType);
            // Only an exact match passes. A task past TaskStep fails just as one before it does,
            // and so does a task the player doesn't have.
            if(task != null && task.CurrentTaskStep == Data.TaskStep)
                return BehaviourStatus.Success;

            return BehaviourStatus.Failure;
        }

        public class BehaviourData : BaseBehaviourData
        {
            [EditorTooltip("Which task type to check?")]
            public TaskType taskType;
            [EditorTooltip("Task step")]
            public int TaskStep;

            public BehaviourData() : base(BehaviourType.IsTaskOnStep)
            {
            }
        }
    }
}
