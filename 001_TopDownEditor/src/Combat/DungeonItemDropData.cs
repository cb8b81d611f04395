using System.Collections.Generic;

namespace TopDownEditor.Combat
{
    /// <summary>
    /// RatingRangePerLevel and QuantityRangePerLevel each hold one MinMaxRange per enemy combat
    /// level.
    /// </summary>
    public struct DungeonItemDropData
    {
        public ItemLookup? ItemType;
        public CombatSpecialDropType? SpecialDropType;
        /// <summary>
        /// Map enemy combat level to a minimum drop that should be considered
        /// </summary>
        public int MinDropLevel;
        /// <summary>
        /// A null value here means the drop is not tied to one entity type.
        /// </summary>
        public CombatEntityType? DroppedByEntityType;
        public List<MinMaxRange> RatingRangePerLevel;
        public List<MinMaxRange> QuantityRangePerLevel;
        public CombatDropRarity? Rarity;
    }
}
