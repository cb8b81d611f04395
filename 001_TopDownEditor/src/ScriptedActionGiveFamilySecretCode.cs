/*
 * Storyline action that gives the player the secret-box code for the home associated with an NPC.
 * DoStuff looks NPCID up in the permanent sim table by indexing it directly, so the id must be
 * present there. The text form holds only the type tag, and the text constructor sets nothing.
 */
using Microsoft.Xna.Framework;

namespace TopDownEditor
{
    public class ScriptedActionGiveFamilySecretCode : ScriptedActionBase
    {
        public static new ScriptedActionType ID = ScriptedActionType.GIVE_CODE;

        public int NPCID;

        public ScriptedActionGiveFamilySecretCode() { }
        public ScriptedActionGiveFamilySecretCode(string line)
        {
        }
        public override void DoStuff(int uid)
        {
            // 3 hacks as sometimes the index seems to be off by 1 for Rudolph
            GameStatePlayGame.saveData.AcquireCodeForSecretBox(SimManager.PermanentSimLookup[NPCID].AssociatedHome);
            GameStatePlayGame.saveData.AcquireCodeForSecretBox(SimManager.PermanentSimLookup[NPCID].AssociatedHome);
            GameStatePlayGame.saveData.AcquireCodeForSecretBox(SimManager.PermanentSimLookup[NPCID].AssociatedHome);

        }

        public override string GetSaveInfo()
        {
            return ID.ToString();
        }

        public override string GetDetails()
        {
            return "Give family secret code for " + NPCID;
        }
    }
}
