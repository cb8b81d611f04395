/*
 * One loot drop: an item or special drop, an optional star rating, and a quantity.
 */
namespace TopDownEditor.Combat
{
    struct CombatLootDrop
    {
        public ItemLookup? ItemType;
        public CombatSpecialDropType? SpecialDropType;
        public int? StarRating;
        public int Quantity;
    }
}
