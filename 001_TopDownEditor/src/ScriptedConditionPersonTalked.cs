/*
 * Scripted condition that holds while ScriptedSequenceManager is handling PersonID with a context
 * equal to LineID. GetError lets callers check whether LineID resolves to any text for that sim.
 */
using System;
using MonoProtoFramework;

namespace TopDownEditor
{
    public class ScriptedConditionPersonTalked : ScriptedConditionBase
    {
        public static ScriptedConditionType ID = ScriptedConditionType.PERSON_TALKED;

        public int PersonID;
        public string LineID;

        public ScriptedConditionPersonTalked()
        {
            
        }

        public ScriptedConditionPersonTalked(NPCLookup cid, string lid)
        {
            PersonID = (int)cid;
            LineID = lid;
        }

        public ScriptedConditionPersonTalked(string line)
        {
            // LineID must not contain a colon, since only the second colon-separated part is kept.
            string[] parts = line.Split(new char[] { ':' });
            PersonID = UtilityFunctions.ParseInt(parts[0]);
            LineID = parts[1];
        }

        public override string GetDetails()
        {
            return (SimManager.PermanentSimLookup.TryGetValue(PersonID, out var sim) ? sim.Name : PersonID.ToString()) + " to say " + LineID;
        }

        public override bool IsConditionMet()
        {
            return ScriptedSequenceManager.characterID == PersonID && ScriptedSequenceManager.context == LineID;
        }

        internal override string GetSaveInfo()
        {
            return ID + ":" + PersonID + ":" + LineID;
        }

        public override string GetError()
        {
            // PersonID must be a key of PermanentSimLookup here. An empty result is reported as
            // "No Text Found", and "" means no error.
            string t = TextManager.GiveMeTextWithFallbacks(LineID, SimManager.PermanentSimLookup[PersonID]);

            if(t == "")
            {
                return "No Text Found";

            }
            return "";
        }
    }
}
