/*
 * Scripted condition that holds once the save data records the player entering sandbox. It has no
 * parameters and saves as its type ID alone.
 */
using MonoProtoFramework;

namespace TopDownEditor
{
    public class ScriptedConditionIsSandbox : ScriptedConditionBase
    {
        public static ScriptedConditionType ID = ScriptedConditionType.IS_SANDBOX;

        public ScriptedConditionIsSandbox()
        {
            
        }

        public override string GetDetails()
        {
            return "Check when sandbox is started";
        }

        public override bool IsConditionMet()
        {
            return GameStatePlayGame.saveData.PlayerData.EnteredSandbox;
        }

        internal override string GetSaveInfo()
        {
            return ID + "";
        }
    }
}
