/*
 * Storyline action that adds a named sequence task, identified by text ids rather than a TaskType,
 * to the player's task manager with a reward. IsStoryTask is set only by the typed constructor, so
 * a task read from text keeps it false and uses the reward in the text in place of the default 2.
 */
using MonoProtoFramework;

namespace TopDownEditor
{
    public class ScriptedActionAddSequenceTask : ScriptedActionBase
    {
        public static new ScriptedActionType ID = ScriptedActionType.ADD_SEQUENCE_TASK;

        public string TaskNameID;
        public string TaskDescriptionID;
        public int TaskReward = 2;

        public bool IsStoryTask;
        
        public ScriptedActionAddSequenceTask() { }
        public ScriptedActionAddSequenceTask(string line)
        {
            string[] data = line.Split(':');
            // The text form is name id, description id and reward, in that order. The space the
            // save form writes before the reward's ':' is trimmed off the description id.
            this.TaskNameID = data[0];
            this.TaskDescriptionID = data[1].Trim();
            TaskReward = UtilityFunctions.ParseInt(data[2]);
        }
        public ScriptedActionAddSequenceTask(string tid, string descID, int reward, bool isstory)
        {
            this.TaskNameID = tid;
            this.TaskDescriptionID = descID;
            this.TaskReward = reward;
            IsStoryTask = isstory;
        }
        public override void DoStuff(int uid)
        {
            // The uid handed in by the storyline becomes the task's id, and the reward is set on
            // the new task before AddTask receives it.
            GameStatePlayGame.player.ptm.AddTask(new GameTask(TaskNameID, TaskDescriptionID, uid) { Reward = TaskReward }, false, IsStoryTask);
        }

        public override string GetDetails()
        {
            return "Add Task " + TaskNameID + " : " + TaskDescriptionID + " : " + TaskReward;
        }

        public override string GetSaveInfo()
        {
            return ID + ":" + TaskNameID + ":" + TaskDescriptionID + " : " + TaskReward;
        }
    }
}
