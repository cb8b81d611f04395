/*
 * Storyline action that records a letter as found, reloads the mailbox and then shows that letter
 * to the player when the mailbox holds it as an Info mail.
 */
using MonoProtoFramework;

namespace TopDownEditor
{
    public class ScriptedActionGiveLetter : ScriptedActionBase
    {
        public static new ScriptedActionType ID = ScriptedActionType.GIVE_LETTER;

        public int LID;

        public ScriptedActionGiveLetter() { }
        public ScriptedActionGiveLetter(string line)
        {
            string[] data = line.Split(':');
            LID = UtilityFunctions.ParseInt((data[1]));
        }
        public ScriptedActionGiveLetter(int letterID)
        {
            this.LID = letterID;
        }
        public override void DoStuff(int uid)
        {
            GameStatePlayGame.saveData.PlayerData.MailsFound.Add(this.LID);
            GameStatePlayGame.player.ui_Mailbox.LoadMails();
            // The lookup comes after LoadMails, so the mailbox has been reloaded with the new id.
            // If GetMail returns null, the letter stays recorded but nothing is shown.
            Mail mail = GameStatePlayGame.player.ui_Mailbox.GetMail(LID, MailType.Info);
            if (mail != null)
            {
                GameStatePlayGame.player.DisplaySingleMail(mail);
            }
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
