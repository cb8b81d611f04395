using MonoProtoFramework;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System;


namespace TopDownEditor
{
    /// <summary>
    /// A script condition tied to one sequence ID. It describes itself by looking up that
    /// sequence's name and saves itself as type, colon, ID.
    /// </summary>
    public class ScriptedConditionSequenceCompleted : ScriptedConditionBase
    {
        public static ScriptedConditionType ID = ScriptedConditionType.SEQUENCE_COMPLETED;

        private int SequenceID;

        public ScriptedConditionSequenceCompleted()
        {
        }

        public ScriptedConditionSequenceCompleted(int sid)
        {
            SequenceID = sid;
        }

        public ScriptedConditionSequenceCompleted(string line)
        {
            string[] idSplit = line.Split(':');
            // Only the part before the first colon is parsed as the sequence ID.
            SequenceID = UtilityFunctions.ParseInt(idSplit[0]);
        }

        public override string GetDetails()
        {
            // The ID is turned into a name through ScriptedSequenceManager, so a sequence named
            // Intro reads "Is Intro completed?".
            return "Is " + ScriptedSequenceManager.GetSequenceName(SequenceID) + " completed?";
        }

        public override bool IsConditionMet()
        {
            return false;
        }

        internal override string GetSaveInfo()
        {
            // Writes the static condition type, a colon and the sequence ID.
            return ID + ":" + SequenceID.ToString();
        }
    }
}
