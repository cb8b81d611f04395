using MonoProtoFramework;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System;

namespace TopDownEditor
{
    /// <summary>
    /// A script condition on a task ID that asks the player's task manager whether that task is
    /// present and complete. It is built from an ID or from text whose first colon field is the ID,
    /// and it saves as type:ID.
    /// </summary>
    public class ScriptedConditionTaskCompleted : ScriptedConditionBase
    {
        public static ScriptedConditionType ID = ScriptedConditionType.TASK_COMPLETED;
        private int TaskID;

        public ScriptedConditionTaskCompleted() 
        {
        }

        public ScriptedConditionTaskCompleted(int tid)
        {
            TaskID = tid;
        }

        public ScriptedConditionTaskCompleted(string line)
        {
            string[] idSplit = line.Split(':');
            // Any text after the first colon is ignored.
            TaskID = UtilityFunctions.ParseInt(idSplit[0]);
        }

        public override string GetDetails()
        {
            return "Check when task " + TaskID + " is complete";
        }

        public override bool IsConditionMet()
        {
            // Delegates the whole check to the global player's task manager, so the result can
            // change between calls as tasks progress.
            return GameStatePlayGame.player.ptm.IsTaskPresentAndComplete(TaskID);
        }

        internal override string GetSaveInfo()
        {
            return ID + ":" + TaskID.ToString();
        }
    }
}
