/*
 * Storyline action that gives the player a number of items of one id, one pickup at a time, and
 * describes itself by the item's name from the loot table.
 */
using MonoProtoFramework;

namespace TopDownEditor
{
    public class ScriptedActionGiveItem : ScriptedActionBase
    {
        public static new ScriptedActionType ID = ScriptedActionType.GIVE_ITEM;

        [Item]
        public int itemID;        
        public int itemQuantity;

        /// <summary>
        /// Not part of the text form, so an action read from text keeps it false.
        /// </summary>
        public bool suppressItemFound;
        public ScriptedActionGiveItem() { }
        public ScriptedActionGiveItem(ItemLookup id, int quant)
        {
            itemID = (int)id;
            itemQuantity = quant;
        }
        public ScriptedActionGiveItem(string line)
        {
            string[] data = line.Split(':');
            this.itemID = UtilityFunctions.ParseInt(data[0]);
            this.itemQuantity = UtilityFunctions.ParseInt(data[1]);
        }
        public override void DoStuff(int uid)
        {
            // A fresh pickup is made for each unit, so a quantity of 3 gives three TakePickup
            // calls and a quantity of 0 gives none.
            for (int i = 0; i < itemQuantity; i++)
                GameStatePlayGame.player.TakePickup(LootManager.GetNewPickupableBasedOnID(itemID), true, suppressItemFound, true);
        }

        public override string GetSaveInfo()
        {
            return ID + ":" + itemID + ":" + itemQuantity;
        }

        public override string GetDetails()
        {
            return "Give " + itemQuantity + " of item " + LootManager.FullItemLookup[itemID].Name;
        }
    }
}
