/*
 * Scripted condition that holds once LetterID is in the save's MailsOpened collection; it saves as
 * "ID:LetterID".
 */
using System;
using System.Linq;
using MonoProtoFramework;

namespace TopDownEditor
{
    /// <summary>
    /// Checks if a letter has been read Warning won't work if you die before
    /// </summary>
    public class ScriptedConditionLetterRead : ScriptedConditionBase
    {
        public static ScriptedConditionType ID = ScriptedConditionType.READ_LETTER;

        public int LetterID;

        public ScriptedConditionLetterRead()
        {

        }

        /// <summary>
        /// Inside this constructor the parameter named ID hides the static ID field, so the
        /// argument is what gets stored.
        /// </summary>
        public ScriptedConditionLetterRead(int ID)
        {
            LetterID = ID;
        }

        public override string GetDetails()
        {
            return "Check when letter ID " + LetterID + " is read";
        }

        public override bool IsConditionMet()
        {
            return GameStatePlayGame.saveData.PlayerData.MailsOpened.Contains(LetterID);
        }

        internal override string GetSaveInfo()
        {
            return ID + ":" + LetterID;
        }
    }
}
