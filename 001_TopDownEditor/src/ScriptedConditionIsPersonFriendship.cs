/*
 * Condition that compares an NPC's current friendship rating with a required rating using a chosen
 * comparison, which is Greater_Or_Equal_To unless set. The text form is the person id, the rating
 * as an int and an optional comparison int.
 */
using MonoProtoFramework;
using Microsoft.Xna.Framework;
using TopDownEditor;

namespace TopDownEditor
{
    public class ScriptedConditionIsPersonFriendship : ScriptedConditionBase
    {
        public static new ScriptedConditionType ID = ScriptedConditionType.PERSON_FRIENDSHIP;

        public int PersonID;
        public FriendshipRating Rating;

        public ValueComparison Comparison = ValueComparison.Greater_Or_Equal_To;
        public ScriptedConditionIsPersonFriendship() { }
        public ScriptedConditionIsPersonFriendship(NPCLookup cid, FriendshipRating rat)
        {
            PersonID = (int)cid;
            Rating = rat;
        }
        public ScriptedConditionIsPersonFriendship(string line)
        {
            string[] data = line.Split(':');
            PersonID = UtilityFunctions.ParseInt(data[0]);
            // Without a comparison in the text form it stays Greater_Or_Equal_To.
            Rating = (FriendshipRating)UtilityFunctions.ParseInt(data[1]);
            if (data.Length > 2)
                Comparison = (ValueComparison)UtilityFunctions.ParseInt(data[2]);
        }

        public override string GetDetails()
        {
            // Indexes PermanentSimLookup directly, so PersonID must be present for the details
            // text.
            return "" + SimManager.PermanentSimLookup[PersonID].Name + " " + Comparison + " " + Rating;
        }

        public override bool IsConditionMet()
        {
            // An unknown PersonID makes the condition false. Otherwise the required rating and the
            // NPC's current rating are passed to ComparisonCheck as ints, in that order.
            return SimManager.PermanentSimLookup.ContainsKey(PersonID) &&
                TriggerConditionBase.ComparisonCheck(this.Comparison, ((int)Rating), ((int)SimManager.PermanentSimLookup[PersonID].Opinion.CurrentRating));
        }

        /// <summary>
        /// With person 3 and rating 2, the default comparison gives tag:3:2, and any other
        /// comparison adds its int as a fourth field.
        /// </summary>
        internal override string GetSaveInfo()
        {
            // Comparison is added only when it is not the default, so other saves keep their form.
            return ID + ":" + PersonID + ":" + ((int)Rating) + (Comparison != ValueComparison.Greater_Or_Equal_To ? ":" + ((int)Comparison) : "");
        }       
        public override string GetError()
        {
            return "";
        }
    }
}
