/*
 * Holds the tunable settings for one gather encounter: its weight among a location's encounters, a
 * description, stamina and health effects, and the loot rolls to make and tables to draw from.
 */
namespace TopDownEditor
{
    using System.Collections.Generic;

    using MonoProtoFramework;

    /// <summary>
    /// Chance is a weight, not a percentage: GatherLocationBalance.RollDice sums the Chance values
    /// of every encounter at a location and picks this one in proportion to its share.
    /// </summary>
    public class GatherDiceRollBalance
    {
        //=====================================================================================
        // Data
        //=====================================================================================

        [Tooltip("Chance on dice roll out of the sum total of all rolls")]
        [Counter(1, 100)]
        public int Chance = 1;

        [Tooltip("Description of this encounter")]
        public string Description = null;

        [Tooltip("How much stamina is used in this encounter")]
        [FloatCounter(0f, 10f)]
        public float StaminaReduction = 1f;

        [Tooltip("Effect on health in this encounter ")]
        [Counter(-10, 10)]
        public int HealthAffect = 0;

        [Tooltip("Number of loot rolls, 0 for no loot")]
        [Counter(0, 10)]
        public int LootTableRolls = 1;

        [LootTable]
        public List<int> LootTablesToUse = new List<int>();
    }
}
