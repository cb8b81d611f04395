using MonoProtoFramework;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;


namespace TopDownEditor
{
    /// <summary>
    /// A scripted action that asks the player's task manager to remove a task ID. It is built from
    /// an ID or from a line whose first colon field is that ID, and it saves as type, colon, ID.
    /// </summary>
    public class ScriptedActionRemoveTask : ScriptedActionBase
    {
        public static ScriptedActionType ID = ScriptedActionType.REMOVE_TASK;


        int taskID; 

        public ScriptedActionRemoveTask()
        {
        }

        public ScriptedActionRemoveTask(int tid)
        {
            taskID = tid;
        }

        public ScriptedActionRemoveTask(string line)
        {
            // Only field 0 is parsed, so the text passed in must start with the task ID and not
            // with the type prefix.
            string[] idSplit = line.Split(':');
            taskID = UtilityFunctions.ParseInt(idSplit[0]);
        }

        public override void DoStuff(int uid)
        {
            // The uid argument is ignored; the removal always targets the global player's task
            // manager.
            GameStatePlayGame.player.ptm.RemoveTask(taskID);
        }

        public override string GetDetails()
        {
            return "Remove all tasks of ID " + taskID;
        }

        public override string GetSaveInfo()
        {
            return ID + ":" + taskID.ToString();
        }
    }
}
