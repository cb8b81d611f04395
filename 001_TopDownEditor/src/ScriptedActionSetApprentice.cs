/*
 * Storyline action that switches on the blacksmith apprenticeship flag in the player's save data.
 * It carries no settings, so its text form is only the type tag and the text constructor ignores
 * the line it is given.
 */
using Microsoft.Xna.Framework;

namespace TopDownEditor
{
    public class ScriptedActionSetApprentice : ScriptedActionBase
    {
        public static new ScriptedActionType ID = ScriptedActionType.SET_APPRENTICE;

        
        public ScriptedActionSetApprentice() { }
        public ScriptedActionSetApprentice(string line)
        {
        }
        public override void DoStuff(int uid)
        {
            GameStatePlayGame.saveData.PlayerData.BlacksmithApprentice = true;
        }

        public override string GetSaveInfo()
        {
            return ID.ToString();
        }

        public override string GetDetails()
        {
            return "Set Apprenticeship active";
        }
    }
}
