using MonoProtoFramework;

namespace TopDownEditor
{
    /// <summary>
    /// Perform DoStuff to insert a new dialogue line of text into the 'say' queue of a character
    /// Also use text import menu to import extra text entries
    /// </summary>
    public class ScriptedActionCharacterSayLine : ScriptedActionBase
    {
        /// <summary>
        /// The hiding static keeps the action type next to the class, and GetSaveInfo writes it as
        /// the first ':'-separated field.
        /// </summary>
        public static new ScriptedActionType ID = ScriptedActionType.SAY_LINE;

        /// <summary>
        /// LineID as per the text sheet LineID's to get specific responses
        /// </summary>
        public string LineID;

        [NPC]
        public int PersonID;

        public bool SayWholeGroup = true;

        public bool ShouldRepeat = true;

        public ScriptedActionCharacterSayLine() { }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="cid"></param>
        /// <param name="lid">LineID as per the text sheet LineID's to get specific responses
        /// </param>
        public ScriptedActionCharacterSayLine(NPCLookup cid, string lid)
        {
            PersonID = (int)cid;
            LineID = lid;
        }
        public ScriptedActionCharacterSayLine(string line)
        {
            // The text form is person id, then line id, separated by ':'. A string with no ':' has
            // no second field and throws on the line id read.
            string[] data = line.Split(':');
            PersonID = UtilityFunctions.ParseInt(data[0]);
            LineID = data[1];
        }

        public override void DoStuff(int uid)
        {
            ScriptSim_NPC npc = SimManager.TryGettingNPC(this.PersonID);
            if (npc != null)
            {
                // The line is queued and not spoken at once. SayWholeGroup picks whether the whole
                // text group or a single entry is queued.
                npc.saveData.simChatData.AddLineToSay(LineID, SayWholeGroup ? SimSaveData.TextType.WholeGroup : SimSaveData.TextType.RandomLine, true, -1, TextContextType.General);
            }
        }
        public override string GetSaveInfo()
        {
            return ID + ":" + PersonID + ":" + LineID;
        }
        public override string GetDetails()
        {
            // An empty result is replaced with a loud marker so that a missing line id stands out
            // in the details text.
            System.Text.StringBuilder tx = TextManager.GiveMeOrderedTextGroupWithFallbacks(LineID, SimManager.TryGettingNPC(PersonID));
            if (tx.Length == 0)
            {
                tx.Append("!!!!!!!!!!!!!!!!!!!!! ERROR TEXT NOT FOUND !!!!!!!!!!!!!!!!!!!!!");
            }
            // The NPC is looked up again here; when PersonID resolves to no NPC the raw id is shown
            // in place of the name.
            ScriptSim_NPC npc = SimManager.TryGettingNPC(PersonID);
            return "Have " + (npc != null ? npc.Name : PersonID.ToString()) + " say " + LineID + " which says\n" + tx;
        }
    }
}
