/*
 * Storyline action that empties all text an NPC has queued to say. Its text form is the character
 * id alone after the type tag.
 */
using MonoProtoFramework;

namespace TopDownEditor
{
    public class ScriptedActionClearCharacterLines : ScriptedActionBase
    {
        public static new ScriptedActionType ID = ScriptedActionType.CLEAR_LINES;

        // UID of character in level
        [NPC]
        public int CharacterID;

        public ScriptedActionClearCharacterLines() { }
        public ScriptedActionClearCharacterLines(NPCLookup cid)
        {
            CharacterID = (int)cid;
        }
        public ScriptedActionClearCharacterLines(string line)
        {
            string[] data = line.Split(':');
            CharacterID = UtilityFunctions.ParseInt(data[0]);
        }
        public override void DoStuff(int uid)
        {
            // TryGettingNPC's result is checked for null, so an id with no matching NPC makes this
            // a no-op.
            ScriptSim_NPC npc = SimManager.TryGettingNPC(this.CharacterID);
            if (npc != null)
            {
                npc.ClearAllQueuedText();
            }
        }

        public override string GetDetails()
        {
            // Like DoStuff, this handles a CharacterID that does not resolve to an NPC.
            ScriptSim_NPC npc = SimManager.TryGettingNPC(CharacterID);
            return "Clear " + (npc != null ? npc.Name : CharacterID.ToString()) + " saying anything";
        }

        public override string GetSaveInfo()
        {
            return ID + ":" + CharacterID;
        }
    }
}
