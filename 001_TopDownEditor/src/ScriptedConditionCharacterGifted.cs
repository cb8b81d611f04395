/*
 * Scripted condition that holds while ScriptedSequenceManager is handling character PersonID and
 * the gift just received is ItemID. It saves as "ID:PersonID:ItemID".
 */
using System;
using MonoProtoFramework;

namespace TopDownEditor
{
    public class ScriptedConditionCharacterGifted : ScriptedConditionBase
    {
        public static ScriptedConditionType ID = ScriptedConditionType.CHARACTER_GIFTED;

        public int PersonID;
        public int ItemID;

        public ScriptedConditionCharacterGifted()
        {

        }

        /// <summary>
        /// Reads "PersonID:ItemID", the two fields GetSaveInfo writes after the type ID.
        /// </summary>
        public ScriptedConditionCharacterGifted(string line)
        {
            string[] parts = line.Split(new char[] { ':' });
            PersonID = UtilityFunctions.ParseInt(parts[0]);
            ItemID = UtilityFunctions.ParseInt(parts[1]);
        }

        public ScriptedConditionCharacterGifted(NPCLookup person, int item)
        {
            PersonID = (int)person;
            ItemID = item;
        }

        public override string GetDetails()
        {
            // Falls back to the numeric PersonID when no sim has that ID; ItemID must exist in
            // FullItemLookup.
            return "Check when " + (SimManager.PermanentSimLookup.TryGetValue(PersonID, out var sim) ? sim.Name : PersonID.ToString()) + " received gift " + LootManager.FullItemLookup[ItemID].Name;
        }

        public override bool IsConditionMet()
        {
            return ScriptedSequenceManager.characterID == PersonID && ScriptedSequenceManager.GiftRecievedID == ItemID;
        }

        internal override string GetSaveInfo()
        {
            return ID + ":" + PersonID + ":" + ItemID;
        }
    }
}
