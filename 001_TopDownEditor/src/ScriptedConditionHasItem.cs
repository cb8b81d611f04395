/*
 * Scripted condition that holds while the player's inventory has at least ItemQuantity of ItemID.
 * It saves as "ID:ItemID:ItemQuantity" and is read back from "ItemID:ItemQuantity".
 */
using System;
using MonoProtoFramework;

namespace TopDownEditor
{
    public class ScriptedConditionHasItem : ScriptedConditionBase
    {
        public static ScriptedConditionType ID = ScriptedConditionType.HAS_ITEM;

        public int ItemID;
        public int ItemQuantity;

        public ScriptedConditionHasItem()
        {

        }

        public ScriptedConditionHasItem(ItemLookup id, int quant)
        {
            ItemID = (int)id;
            ItemQuantity = quant;
        }

        public ScriptedConditionHasItem(string line)
        {
            string[] parts = line.Split(new char[] { ':' });
            ItemID = UtilityFunctions.ParseInt(parts[0]);
            ItemQuantity = UtilityFunctions.ParseInt(parts[1]);
        }

        public override string GetDetails()
        {
            // ItemID must be a key of FullItemLookup for the description to build.
            return "Having " + ItemQuantity + " of " + LootManager.FullItemLookup[ItemID].Name;
        }

        public override bool IsConditionMet()
        {
            // Uses >=, so a quantity of 3 is met by 3 or more, and a quantity of 0 is always met.
            return GameStatePlayGame.player.Inventory.GetItemIDCount(ItemID) >= ItemQuantity;
        }

        internal override string GetSaveInfo()
        {
            return ID + ":" + ItemID + ":" + ItemQuantity;
        }
    }
}
