/*
 * Storyline action that adds a counted task of a given TaskType to the player and then lets sims
 * react to the task state. The text form holds the type as an int and the count; IsStoryTask is
 * not part of it and stays false when read back.
 */
using MonoProtoFramework;

namespace TopDownEditor
{
    public class ScriptedActionAddTask : ScriptedActionBase
    {
        public static new ScriptedActionType ID = ScriptedActionType.ADD_TASK;

        public TaskType TaskID;
        public int TaskCount;
        public bool IsStoryTask;

        public ScriptedActionAddTask() { }
        public ScriptedActionAddTask(string line)
        {
            string[] data = line.Split(':');
            TaskID = (TaskType)UtilityFunctions.ParseInt(data[0]);
            TaskCount = UtilityFunctions.ParseInt(data[1]);
        }
        public ScriptedActionAddTask(TaskType tid, int count, bool isstory)
        {
            TaskID = tid;
            TaskCount = count;
            IsStoryTask = isstory;
        }
        public override void DoStuff(int uid)
        {
            // The task is added before HandleSimsOnTaskState is called, so it is already in place
            // when sims are updated.
            GameStatePlayGame.player.ptm.AddTask(new GameTask(TaskID, TaskCount), true, IsStoryTask);
            GameStatePlayGame.HandleSimsOnTaskState();
        }

        public override string GetDetails()
        {
            return "Add Task " + TaskID.ToString() + " with count " + TaskCount;
        }

        public override string GetSaveInfo()
        {
            return ID + ":" + ((int)TaskID) + ":" + TaskCount;
        }
    }
}
