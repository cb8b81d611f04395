/*
 * Storyline action that records a letter id as found in the player's save data and then has the
 * mailbox reload, without showing the letter.
 */
using MonoProtoFramework;

namespace TopDownEditor
{
    public class ScriptedActionAddLetter : ScriptedActionBase
    {
        public static new ScriptedActionType ID = ScriptedActionType.ADD_LETTER;

        public int LID;

        public ScriptedActionAddLetter() { }
        public ScriptedActionAddLetter(string line)
        {
            string[] data = line.Split(':');
            // The id is read from the second ':' field, the slot after the type tag that
            // GetSaveInfo writes first.
            LID = UtilityFunctions.ParseInt((data[1]));
        }
        public ScriptedActionAddLetter(int letterID)
        {
            this.LID = letterID;
        }
        public override void DoStuff(int uid)
        {
            GameStatePlayGame.saveData.PlayerData.MailsFound.Add(this.LID);
            GameStatePlayGame.player.ui_Mailbox.LoadMails();
        }

        public override string GetDetails()
        {
            return "Add Letter with ID " + LID;
        }

        public override string GetSaveInfo()
        {
            return ID + ":" + LID;
        }
    }
}
