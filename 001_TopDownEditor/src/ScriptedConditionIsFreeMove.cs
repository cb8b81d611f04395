/*
 * Scripted condition that holds while the player is in PlayerMode.FreeMove. It has no parameters,
 * so its saved form is the type ID alone and it has only a parameterless constructor.
 */
using MonoProtoFramework;

namespace TopDownEditor
{
    public class ScriptedConditionIsFreeMove : ScriptedConditionBase
    {
        public static ScriptedConditionType ID = ScriptedConditionType.IS_FREEMOVE;

        public ScriptedConditionIsFreeMove()
        {
            
        }

        public override string GetDetails()
        {
            return "Check when player is free to move";
        }

        public override bool IsConditionMet()
        {
            return GameStatePlayGame.player.IsPlayerMode(PlayerMode.FreeMove);
        }

        internal override string GetSaveInfo()
        {
            return ID + "";
        }
    }
}
