/*
 * Compares how many of ItemID the player's inventory holds with Quantity; Greater_Or_Equal_To with
 * Quantity 1 holds while one or more is carried.
 */
using System.Collections.Generic;
using MonoProtoFramework;

namespace TopDownEditor
{
    public class TriggerConditionItemID : TriggerConditionBase
    {
        [Counter(0, 100)]
        public int Quantity = 1;
        [Item]
        public int ItemID = 1;

        public ValueComparison QuantityComparison;

        internal override string GetDisplayInfo()
        {
            // Takes the item's name from LootManager.FullItemLookup for the display text.
            return $"Requires {QuantityComparison} {Quantity} of item {LootManager.FullItemLookup[ItemID].Name}";
        }

        internal override bool IsConditionMet(int region, List<int> charactersToFilter)
        {
            return ComparisonCheck(QuantityComparison, Quantity, GameStatePlayGame.player.Inventory.GetItemIDCount(ItemID));
        }
    }
}
