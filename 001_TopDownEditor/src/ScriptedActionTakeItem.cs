/*
 * Storyline action that removes a number of items of one id from the player's inventory, taking
 * the lowest-rated ones first. Its id and quantity are private and are set only by the
 * constructors.
 */
using MonoProtoFramework;

namespace TopDownEditor
{
    public class ScriptedActionTakeItem : ScriptedActionBase
    {
        public static new ScriptedActionType ID = ScriptedActionType.TAKE_ITEM;

        [Item]
        int itemID;
        int itemQuantity;

        public ScriptedActionTakeItem() { }
        public ScriptedActionTakeItem(int id, int quant)
        {
            this.itemID = id;
            this.itemQuantity = quant;
        }
        public ScriptedActionTakeItem(string line)
        {
            string[] data = line.Split(':');
            this.itemID = UtilityFunctions.ParseInt(data[0]);
            this.itemQuantity = UtilityFunctions.ParseInt(data[1]);
        }
        public override void DoStuff(int uid)
        {
            // The lowest rating is looked up again on every pass, so with ratings 1, 1 and 3 held
            // and a quantity of 2, both rating-1 items are removed.
            for(int i=0;i<itemQuantity;i++)
                GameStatePlayGame.player.Inventory.RemoveOneItemOfIDAtRating(itemID, GameStatePlayGame.player.Inventory.GetLowestRatingOfItem(itemID), null);
        }

        public override string GetSaveInfo()
        {
            return ID + ":" + itemID + ":" + itemQuantity;
        }

        public override string GetDetails()
        {
            return "Take " + itemQuantity + " of item " + LootManager.FullItemLookup[itemID].Name;
        }
    }
}
