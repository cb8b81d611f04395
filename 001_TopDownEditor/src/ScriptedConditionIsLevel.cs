/*
 * Scripted condition that holds while the current map ID equals LevelID; it saves as "ID:LevelID".
 */
using MonoProtoFramework;

namespace TopDownEditor
{
    public class ScriptedConditionIsLevel : ScriptedConditionBase
    {
        public static ScriptedConditionType ID = ScriptedConditionType.IS_LEVEL;

        public int LevelID;

        public ScriptedConditionIsLevel()
        {
            
        }

        public ScriptedConditionIsLevel(int level)
        {
            LevelID = level;
        }

        public override string GetDetails()
        {
            // Takes the level name from the play-game overview first, then the editor overview,
            // and prints the raw ID when neither is loaded. Whenever an overview is loaded,
            // LevelID must be a key of its MapLookup.
            if(GameStatePlayGame.Overview != null)
            {
                return "Check if it is the level " + GameStatePlayGame.Overview.MapLookup[LevelID].LevelName;
            }
            else if(GameStateGameModeEditor.currentOverview != null)
            {
                return "Check if it is the level " + GameStateGameModeEditor.currentOverview.MapLookup[LevelID].LevelName;
            }
            return "Check if it is the level id " + LevelID;
        }

        public override bool IsConditionMet()
        {
            return GameStatePlayGame.GetCurrentMapID() == LevelID;
        }

        internal override string GetSaveInfo()
        {
            return ID + ":" + LevelID;
        }
    }
}
