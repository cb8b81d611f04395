using MonoProtoFramework;
using Newtonsoft.Json;
using TopDownEditor;

namespace TopDownEditor
{
    /// <summary>
    /// Perform this action to complete a task with a certain ID
    /// So Storyline worlds can complete the tasks as per external story layout
    /// </summary>
    public class ScriptedActionCompleteTask : ScriptedActionBase
    {
        /// <summary>
        /// The hiding static keeps the action type next to the class.
        /// </summary>
        public static new ScriptedActionType ID = ScriptedActionType.COMPLETE_TASK;

        public TaskType TaskNameID;
        public ScriptedActionCompleteTask() { }
        public ScriptedActionCompleteTask(TaskType tid)
        {
            this.TaskNameID = tid;
        }
        public ScriptedActionCompleteTask(string line)
        {
            string[] data = line.Split(':');
            // The task type is read from its int value in the first field.
            this.TaskNameID = (TaskType)UtilityFunctions.ParseInt(data[0]);
        }
        public override void DoStuff(int uid)
        {
            // The task is completed by its enum type. Tasks created by name use the sequence
            // variant.
            GameStatePlayGame.player.ptm.CompleteTask(TaskNameID);
        }

        public override string GetDetails()
        {
            return "Complete Task "+TaskNameID.ToString();
        }

        public override string GetSaveInfo()
        {
            // The type is saved as an int so the text form can read it back.
            return ID + ":" + (int)TaskNameID;
        }    
    }
}
