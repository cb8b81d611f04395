/*
 * Scripted condition that holds while sim PersonID has LineID among the lines in its chat data. It
 * saves as "ID:PersonID:LineID", and its GetError always reports no error.
 */
using System;
using MonoProtoFramework;

namespace TopDownEditor
{
    public class ScriptedConditionPersonThingToSay : ScriptedConditionBase
    {
        public static ScriptedConditionType ID = ScriptedConditionType.THING_TO_SAY;

        public int PersonID;
        public string LineID;

        public ScriptedConditionPersonThingToSay()
        {

        }

        public ScriptedConditionPersonThingToSay(NPCLookup cid, string lid)
        {
            PersonID = (int)cid;
            LineID = lid;
        }

        public ScriptedConditionPersonThingToSay(string line)
        {
            // LineID must not contain a colon, since only the second part is kept.
            string[] parts = line.Split(new char[] { ':' });
            PersonID = UtilityFunctions.ParseInt(parts[0]);
            LineID = parts[1];
        }

        public override string GetDetails()
        {
            return (SimManager.PermanentSimLookup.TryGetValue(PersonID, out var sim) ? sim.Name : PersonID.ToString()) + " ready to say " + LineID;
        }

        public override bool IsConditionMet()
        {
            // Indexes PermanentSimLookup directly, so PersonID must belong to a loaded sim;
            // GetDetails instead falls back to the numeric ID.
            return SimManager.PermanentSimLookup[PersonID].saveData.simChatData.HasLine(LineID);
        }

        internal override string GetSaveInfo()
        {
            return ID + ":" + PersonID + ":" + LineID;
        }

        public override string GetError()
        {
            return "";
        }
    }
}
