/*
 * Two action nodes that change the player's task state. SetPlayerSequenceTaskKey finds the
 * sequence task keyed by the tree's legacy mapping ID and sets its step key, failing when there is
 * no such task. UpdatePlayerTask creates the chosen task if it is missing, shows a UI panel for
 * two particular story steps, and then sets the step.
 */
using MonoProtoFramework.NewUI;
using TopDownEditor.Editor;
using TopDownEditor.NewUI;
using TopDownEditor.NewUI.Screens;

namespace TopDownEditor.AI
{
    [BehaviourCategory(BehaviourCategoryType.Action)]
    [EditorTooltip("MISSING.")]
    public class SetPlayerSequenceTaskKey : Behaviour
    {
        public BehaviourData Data;

        public SetPlayerSequenceTaskKey(BehaviourTree tree, BehaviourData data) : base(tree, BehaviourType.SetPlayerSequenceTaskKey, data)
        {
            Data = data;
        }

        public override BehaviourStatus Run()
        {
            // The tree's own legacy mapping ID picks the sequence task, so the same node placed in
            // different trees updates different tasks.
            int id = Tree.BaseData.LegacyMappingID;
            GameTask task = GameStatePlayGame.player.ptm.GetSequenceTask(id);
            if (task != null)
            {
                task.SetTaskStepKey(Data.TaskStepKey);
                return BehaviourStatus.Success;
            }
            return BehaviourStatus.Failure;
        }

        public class BehaviourData : BaseBehaviourData
        {
            [EditorTooltip("MISSING.")]
            public string TaskStepKey;

            public BehaviourData() : base(BehaviourType.SetPlayerSequenceTaskKey)
            {
            }
        }
    }

    [BehaviourCategory(BehaviourCategoryType.Action)]
    [EditorTooltip("MISSING.")]
    public class UpdatePlayerTask : Behaviour
    {
        public BehaviourData Data;

        public UpdatePlayerTask(BehaviourTree tree, BehaviourData data) : base(tree, BehaviourType.UpdatePlayerTask, data)
        {
            Data = data;
        }

        public override BehaviourStatus Run()
        {
            GameTask task = GameStatePlayGame.player.ptm.GetTask(Data.TaskType);
            if (task == null)
            {
                // A missing task is created at step 1 and added before the step is set, so this
                // action never returns Failure.
                task = new GameTask(Data.TaskType, 1);
                GameStatePlayGame.player.ptm.AddTask(task, true, Data.IsStoryTask, true);
            }

            // The UI opens before the step is written. Step 2 of the STORY task opens the urn help
            // notice, and step 7 opens a scrolling popup with the GrandmasterInstructions text.
            if (Data.TaskType == TaskType.STORY && Data.StepNumber == 2)
                PottsNotice.OpenUrnHelp();
            else if (Data.TaskType == TaskType.STORY && Data.StepNumber == 7)
                PopUpBoxPrefab.PopUpScrollingText(TextManager.Get("GrandmasterInstructions"), null, null, UIRoot.ClickOutsideActions.Nothing, 320, 256);

            // The step is assigned directly, so this can move a task backwards as well as
            // forwards.
            task.CurrentTaskStep = Data.StepNumber;
            return BehaviourStatus.Success;
        }

        public class BehaviourData : BaseBehaviourData
        {
            [EditorTooltip("MISSING.")]
            public TaskType TaskType;
            [EditorTooltip("MISSING.")]
            public int StepNumber;
            [EditorTooltip("MISSING.")]
            public bool IsStoryTask;

            public BehaviourData() : base(BehaviourType.UpdatePlayerTask)
            {
            }
        }
    }
}
