using MonoProtoFramework;
using Newtonsoft.Json;
using TopDownEditor;

namespace TopDownEditor
{
    /// <summary>
    /// Perform this action to complete a task with a certain ID
    /// So Storyline worlds can complete the tasks as per external story layout
    /// </summary>
    public class ScriptedActionCompleteSequenceTask : ScriptedActionBase
    {
        /// <summary>
        /// Sequence tasks are keyed by their name string and not by TaskType.
        /// </summary>
        public static new ScriptedActionType ID = ScriptedActionType.COMPLETE_SEQUENCE_TASK;

        public string TaskNameID;
        public ScriptedActionCompleteSequenceTask() { }
        public ScriptedActionCompleteSequenceTask(string line)
        {
            string[] data = line.Split(':');
            // Only the first field is read as the task name.
            this.TaskNameID = data[0];
        }
        public override void DoStuff(int uid)
        {
            // The name must match the one given when the sequence task was added.
            GameStatePlayGame.player.ptm.CompleteSequenceTask(TaskNameID);
        }

        public override string GetDetails()
        {
            return "Complete Task " + TaskNameID;
        }

        public override string GetSaveInfo()
        {
            // The save form is the action type followed by the task name.
            return ID + ":" + TaskNameID;
        }
    }
}
