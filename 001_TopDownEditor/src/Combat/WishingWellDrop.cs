/*
 * Pairs a wishing well value with an optional item reward.
 */
namespace TopDownEditor.Combat
{
    struct WishingWellDrop
    {
        public CombatData.WishingWellValue Value;
        public ItemLookup? Item;
    }
}
