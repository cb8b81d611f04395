/*
 * Storyline action that turns on one unlockable ability, saved and read back by the ability's enum
 * name rather than its number.
 */
using Microsoft.Xna.Framework;

namespace TopDownEditor
{
    public class ScriptedActionUnlock : ScriptedActionBase
    {
        public static new ScriptedActionType ID = ScriptedActionType.UNLOCK;
        /// <summary>
        /// This is read from the text form by its enum name.
        /// </summary>
        public UnlockAbilityType abilityThatUnlocks;

        public ScriptedActionUnlock() { }
        public ScriptedActionUnlock(string line)
        {
            string[] data = line.Split(':');            
            // Enum.Parse throws on a name that is not an UnlockAbilityType member. The string
            // concatenation in GetSaveInfo writes that same name, so the text form reads back to
            // the same value.
            abilityThatUnlocks = (UnlockAbilityType)System.Enum.Parse(typeof(UnlockAbilityType), data[0]);
        }
        public override void DoStuff(int uid)
        {
            // Only these two abilities have an effect; any other value does nothing.
            switch (abilityThatUnlocks)
            {
                case UnlockAbilityType.CAT_BUYING:
                    GameStatePlayGame.saveData.PlayerData.CanBuyCats = true;
                    break;
                case UnlockAbilityType.SIBLINGRPS:
                    GameStatePlayGame.SiblingRPSGame = true;
                    break;
            }
        }

        public override string GetDetails()
        {
            return "Unlock " + abilityThatUnlocks.ToString();
        }

        public override string GetSaveInfo()
        {
            return ID + ":" +abilityThatUnlocks;
        }
    }   
}
