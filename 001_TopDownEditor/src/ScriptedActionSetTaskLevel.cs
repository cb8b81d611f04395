/*
 * Storyline action that sets which level a task points to, using the uid the storyline passes in
 * to pick the task. The text form is the level id alone.
 */
using Microsoft.Xna.Framework;

namespace TopDownEditor
{
    public class ScriptedActionSetTaskLevel : ScriptedActionBase
    {
        public static new ScriptedActionType ID = ScriptedActionType.SET_TASK_LEVEL;

        public int LevelID = 2;

        public ScriptedActionSetTaskLevel() { }
        public ScriptedActionSetTaskLevel(string line)
        {
            string[] data = line.Split(':');
            this.LevelID = MonoProtoFramework.UtilityFunctions.ParseInt(data[0]);
        }
        public ScriptedActionSetTaskLevel(LevelLookup level)
        {
            this.LevelID = (int)level;
        }
        public override void DoStuff(int uid)
        {
            // Uid 1 maps to GET_SICKLE and uid 6 to CURE_ILLNESS. Any other uid, for example 4, is
            // passed as the task number itself, giving SetLevelForTask(4, LevelID).
            if (uid == 1) //sickle hack
            {
                GameStatePlayGame.player.ptm.SetLevelForTask(TaskType.GET_SICKLE, LevelID);
            }

            else if (uid == 6) //curiengood cure hack
            {
                GameStatePlayGame.player.ptm.SetLevelForTask(TaskType.CURE_ILLNESS, LevelID);
            }

            else
            {
                GameStatePlayGame.player.ptm.SetLevelForTask(uid, LevelID);
            }
        }

        public override string GetDetails()
        {
            // Uses the editor's current overview to show the level's name, and falls back to the
            // raw id when that map is not in its lookup.
            if (GameStateGameModeEditor.currentOverview.MapLookup.ContainsKey(LevelID))
                return "Set Task Level to " + GameStateGameModeEditor.currentOverview.MapLookup[LevelID].LevelName;
            return "Set Task Level to " + LevelID;
        }

        public override string GetSaveInfo()
        {
            return ID + ":" + LevelID;
        }
    }
}
