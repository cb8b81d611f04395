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
    public class AddPlayerTask : Behaviour {
        public class BehaviourData : BaseBehaviourData {
            /// <summary>
            /// Type for the task
            /// </summary>
            [EditorTooltip(@"Type for the task")]
            public TaskType TaskID;
            /// <summary>
            /// Should be set as the story task
            /// </summary>
            [EditorTooltip(@"Should be set as the story task")]
            public bool IsStoryTask;
            /// <summary>
            /// How many times task must be done
            /// </summary>
            [EditorTooltip(@"How many times task must be done")]
            public int TaskCount = 1;
            /// <summary>
            /// Whether a popup appears
            /// </summary>
            [EditorTooltip(@"Whether a popup appears")]
            public bool ShowPopup = true;

            public BehaviourData() : base(BehaviourType.AddPlayerTask) { }
        }

        public AddPlayerTask.BehaviourData Data;
        public AddPlayerTask(BehaviourTree tree, AddPlayerTask.BehaviourData data) : base(tree, BehaviourType.AddPlayerTask, data) {
            Data = data;
        }


        /// <summary>
        /// Refreshes sim states straight after adding the task, so sims can react to the new task
        /// state at once.
        /// </summary>
        public override BehaviourStatus Run() {
            GameStatePlayGame.player.ptm.AddTask(new GameTask(Data.TaskID, Data.TaskCount), true, Data.IsStoryTask, Data.ShowPopup);
            GameStatePlayGame.HandleSimsOnTaskState();
            return BehaviourStatus.Success;
        }
    }
}
