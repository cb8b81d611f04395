/*
 * Storyline action that moves a TaskType task to a given step, adding the task first if the player
 * does not have it. IsStoryTask is used only when the task has to be added, and it is not part of
 * the text form.
 */
using MonoProtoFramework;

namespace TopDownEditor
{
    public class ScriptedActionUpdateTask : ScriptedActionBase
    {
        public static new ScriptedActionType ID = ScriptedActionType.UPDATE_TASK;

        public TaskType TaskID;
        public int StepNumber;
        public bool IsStoryTask;

        public ScriptedActionUpdateTask() { }
        public ScriptedActionUpdateTask(string line)
        {
            string[] data = line.Split(':');
            TaskID = (TaskType)UtilityFunctions.ParseInt(data[0]);
            StepNumber = UtilityFunctions.ParseInt(data[1]);
        }
        public ScriptedActionUpdateTask(TaskType tid, int step, bool isstory)
        {
            TaskID = tid;
            this.StepNumber = step;
            IsStoryTask = isstory;
        }
        public override void DoStuff(int uid)
        {
            GameTask task = GameStatePlayGame.player.ptm.GetTask(TaskID);
            // When GetTask finds nothing, a task with a count of 1 is created and added, and the
            // step below is then set on that same object.
            if (task == null)
            {
                task = new GameTask(TaskID, 1);
                GameStatePlayGame.player.ptm.AddTask(task, true, IsStoryTask);
            }
            task.CurrentTaskStep = StepNumber;
        }

        public override string GetDetails()
        {
            return "Update Task " + TaskID.ToString() + " to step " + StepNumber;
        }

        public override string GetSaveInfo()
        {
            return ID + ":" + ((int)TaskID) + ":" + StepNumber;
        }
    }
}
