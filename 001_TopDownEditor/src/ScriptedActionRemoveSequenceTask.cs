using MonoProtoFramework;
using Newtonsoft.Json;
using TopDownEditor;

namespace TopDownEditor
{
    /// <summary>
    /// Perform this action to remove a task with a certain ID
    /// So Storyline worlds can remove the tasks as per external story layout
    /// </summary>
    public class ScriptedActionRemoveSequenceTask : ScriptedActionBase
    {
        /// <summary>
        /// This removes the task without completing it.
        /// </summary>
        public static new ScriptedActionType ID = ScriptedActionType.REMOVE_SEQUENCE_TASK;

        public string TaskNameID;
        public ScriptedActionRemoveSequenceTask() { }
        public ScriptedActionRemoveSequenceTask(string line)
        {
            string[] data = line.Split(':');
            // Only the first field is read as the task name.
            this.TaskNameID = data[0];
        }
        public override void DoStuff(int uid)
        {
            // The name must match the one used when the sequence task was added.
            GameStatePlayGame.player.ptm.RemoveSequenceTask(TaskNameID);
        }

        public override string GetDetails()
        {
            // The details text is built from the task name only.
            return "Remove Task " + TaskNameID;
        }

        public override string GetSaveInfo()
        {
            return ID + ":" + TaskNameID;
        }
    }
}
