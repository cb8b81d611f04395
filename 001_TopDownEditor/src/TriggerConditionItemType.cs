/*
 * Compares the player's inventory count for category ItemType with Quantity; Less_Than with
 * Quantity 5 holds while four or fewer such items are carried.
 */
using MonoProtoFramework;

namespace TopDownEditor
{
    public class TriggerConditionItemType : TriggerConditionBase
    {
        [Counter(1, 100)]
        public int Quantity = 1;
        public PickupType ItemType = PickupType.FRUIT;

        public ValueComparison QuantityComparison;

        internal override string GetDisplayInfo()
        {
            return $"Requires {QuantityComparison} {Quantity} of item type {ItemType}";
        }

        internal override bool IsConditionMet(int region, System.Collections.Generic.List<int> charactersToFilter)
        {
            return ComparisonCheck(QuantityComparison, Quantity, GameStatePlayGame.player.Inventory.GetCategoryItemCount(ItemType));
        }
    }
}
