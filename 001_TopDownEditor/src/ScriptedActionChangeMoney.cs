/*
 * Storyline action that changes the player's money by a fixed amount, stored as a single signed
 * int in its text form after the type tag.
 */
using MonoProtoFramework;

namespace TopDownEditor
{
    public class ScriptedActionChangeMoney : ScriptedActionBase
    {
        public static new ScriptedActionType ID = ScriptedActionType.CHANGE_MONEY;

        public int amount;

        public ScriptedActionChangeMoney() { }
        public ScriptedActionChangeMoney(int change)
        {
            this.amount = change;
        }
        public ScriptedActionChangeMoney(string line)
        {
            string[] data = line.Split(':');
            this.amount = UtilityFunctions.ParseInt(data[0]);
        }
        public override void DoStuff(int uid)
        {
            // The amount is passed with its sign unchanged, so a value of -50 reaches ChangeBrass
            // as -50.
            GameStatePlayGame.player.ChangeBrass(amount);
        }

        public override string GetDetails()
        {
            return "Change player's money by " + amount;
        }

        public override string GetSaveInfo()
        {
            return ID + ":" + amount;
        }
    }
}
