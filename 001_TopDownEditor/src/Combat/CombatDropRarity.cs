/*
 * Three rarity tiers for combat drops, valued 0 to 2 in order.
 */
namespace TopDownEditor.Combat
{
    public enum CombatDropRarity
    {
        Common,
        Uncommon,
        Rare
    }
}
