/*
 * Stores, for each player stat, a table of 20 per-level effect entries that the editor can tune.
 * Index 0 holds level 1. The constructor fills every slot with a default entry. Each stat has a
 * Get…StatForLevel lookup that clamps the level into the table. It also has a
 * Get…StatForPlayerLevel wrapper that reads the player's current stat from the loaded save data
 * and passes it to that lookup. The small …AffectedStats classes hold the values for one level,
 * each with editor ranges and tooltips.
 */
using System.Linq;
using MonoProtoFramework;
using TopDownEditor.Combat;

namespace TopDownEditor
{
    /// <summary>
    /// Below are the affected stats for each stat level, there are 20 levels so first item is level 1 last is level 20
    /// </summary>
    public class CharacterStatBalance
    {
        /// <summary>
        /// Sets the array sizes when an instance is created. Changing it later does not resize
        /// arrays that already exist.
        /// </summary>
        private static int STAT_MAX_LEVEL = 20;

        /// <summary>
        /// Entry i holds the effects for stat level i + 1.
        /// </summary>
        public StrengthAffectedStats[] strengthAffectedStats = new StrengthAffectedStats[STAT_MAX_LEVEL];
        public IntelligenceAffectedStats[] intelligenceAffectedStats = new IntelligenceAffectedStats[STAT_MAX_LEVEL];
        public StaminaAffectedStats[] staminaAffectedStats = new StaminaAffectedStats[STAT_MAX_LEVEL];
        public BarterAffectedStats[] barterAffectedStats = new BarterAffectedStats[STAT_MAX_LEVEL];
        public CharmAffectedStats[] charmAffectedStats = new CharmAffectedStats[STAT_MAX_LEVEL];
        public AccuracyAffectedStats[] accuracyAffectedStats = new AccuracyAffectedStats[STAT_MAX_LEVEL];
        public ConstitutionAffectedStats[] constitutionAffectedStats = new ConstitutionAffectedStats[STAT_MAX_LEVEL];
        public ToughnessAffectedStats[] toughnessAffectedStats = new ToughnessAffectedStats[STAT_MAX_LEVEL];
        public SpeedAffectedStats[] speedAffectedStats = new SpeedAffectedStats[STAT_MAX_LEVEL];
        public VirilityAffectedStats[] virilityAffectedStats = new VirilityAffectedStats[STAT_MAX_LEVEL];

        /// <summary>
        /// Fills every slot of every table, so a new object has no null entries for the lookups to
        /// return.
        /// </summary>
        public CharacterStatBalance()
        {
            for (int i = 0; i < STAT_MAX_LEVEL; i++)
            {
                strengthAffectedStats[i] = new StrengthAffectedStats();
                intelligenceAffectedStats[i] = new IntelligenceAffectedStats();
                staminaAffectedStats[i] = new StaminaAffectedStats();
                barterAffectedStats[i] = new BarterAffectedStats();
                charmAffectedStats[i] = new CharmAffectedStats();
                accuracyAffectedStats[i] = new AccuracyAffectedStats();
                constitutionAffectedStats[i] = new ConstitutionAffectedStats();
                toughnessAffectedStats[i] = new ToughnessAffectedStats();
                speedAffectedStats[i] = new SpeedAffectedStats();
                virilityAffectedStats[i] = new VirilityAffectedStats();
            }
        }

        /// <summary>
        /// Reads GameStatePlayGame.saveData, so it must only be called once save data is loaded.
        /// The other …ForPlayerLevel wrappers have the same requirement.
        /// </summary>
        public StrengthAffectedStats GetStrengthStatForPlayerLevel()
        {
            return GetStrengthStatForLevel(GameStatePlayGame.saveData.PlayerData.characterStats.GetPlayerStrength());
        }

        /// <summary>
        /// Clamps the level to the table. Below 1 returns the level-1 entry and above 19 returns
        /// index 19. Example: 0 gives index 0, 7 gives index 6, and 25 gives index 19. The bounds
        /// are fixed numbers, so they must change together with STAT_MAX_LEVEL.
        /// </summary>
        public StrengthAffectedStats GetStrengthStatForLevel(int level)
        {
            if (level < 1)
                return strengthAffectedStats[0];
            if (level > 19)
                return strengthAffectedStats[19];

            return strengthAffectedStats[level - 1];
        }

        public IntelligenceAffectedStats GetIntelligenceStatForPlayerLevel()
        {
            return GetIntelligenceStatForLevel(GameStatePlayGame.saveData.PlayerData.characterStats.GetPlayerIntelligence());
        }

        /// <summary>
        /// Same clamping as the strength lookup: out-of-range levels map to the first or last
        /// entry.
        /// </summary>
        public IntelligenceAffectedStats GetIntelligenceStatForLevel(int level)
        {
            if (level < 1)
                return intelligenceAffectedStats[0];
            if (level > 19)
                return intelligenceAffectedStats[19];

            return intelligenceAffectedStats[level - 1];
        }

        public StaminaAffectedStats GetStaminaStatForPlayerLevel()
        {
            return GetStaminaStatForLevel(GameStatePlayGame.saveData.PlayerData.characterStats.GetPlayerStamina());
        }

        public StaminaAffectedStats GetStaminaStatForLevel(int level)
        {
            if (level < 1)
                return staminaAffectedStats[0];
            if (level > 19)
                return staminaAffectedStats[19];

            return staminaAffectedStats[level - 1];
        }

        public BarterAffectedStats GetBarterStatForPlayerLevel()
        {
            return GetBarterStatForLevel(GameStatePlayGame.saveData.PlayerData.characterStats.GetPlayerBarter());
        }

        /// <summary>
        /// Same clamping: levels below 1 use index 0 and levels above 19 use index 19.
        /// </summary>
        public BarterAffectedStats GetBarterStatForLevel(int level)
        {
            if (level < 1)
                return barterAffectedStats[0];
            if (level > 19)
                return barterAffectedStats[19];

            return barterAffectedStats[level - 1];
        }

        public CharmAffectedStats GetCharmStatForPlayerLevel()
        {
            return GetCharmStatForLevel(GameStatePlayGame.saveData.PlayerData.characterStats.GetPlayerCharm());
        }

        public CharmAffectedStats GetCharmStatForLevel(int level)
        {
            if (level < 1)
                return charmAffectedStats[0];
            if (level > 19)
                return charmAffectedStats[19];

            return charmAffectedStats[level - 1];
        }

        public AccuracyAffectedStats GetAccuracyStatForPlayerLevel()
        {
            return GetAccuracyStatForLevel(GameStatePlayGame.saveData.PlayerData.characterStats.GetPlayerAccuracy());
        }

        public AccuracyAffectedStats GetAccuracyStatForLevel(int level)
        {
            if (level < 1)
                return accuracyAffectedStats[0];
            if (level > 19)
                return accuracyAffectedStats[19];

            return accuracyAffectedStats[level - 1];
        }

        public ConstitutionAffectedStats GetConstitutionStatForPlayerLevel()
        {
            return GetConstitutionStatForLevel(GameStatePlayGame.saveData.PlayerData.characterStats.GetPlayerConstitution());
        }

        /// <summary>
        /// Same clamping rule as the other lookups; level 20 and above share the final entry.
        /// </summary>
        public ConstitutionAffectedStats GetConstitutionStatForLevel(int level)
        {
            if (level < 1)
                return constitutionAffectedStats[0];
            if (level > 19)
                return constitutionAffectedStats[19];

            return constitutionAffectedStats[level - 1];
        }

        public ToughnessAffectedStats GetToughnessStatForPlayerLevel()
        {
            return GetToughnessStatForLevel(GameStatePlayGame.saveData.PlayerData.characterStats.GetPlayerToughness());
        }

        public ToughnessAffectedStats GetToughnessStatForLevel(int level)
        {
            if (level < 1)
                return toughnessAffectedStats[0];
            if (level > 19)
                return toughnessAffectedStats[19];

            return toughnessAffectedStats[level - 1];
        }

        public SpeedAffectedStats GetSpeedStatForPlayerLevel()
        {
            return GetSpeedStatForLevel(GameStatePlayGame.saveData.PlayerData.characterStats.GetPlayerSpeed());
        }

        public SpeedAffectedStats GetSpeedStatForLevel(int level)
        {
            if (level < 1)
                return speedAffectedStats[0];
            if (level > 19)
                return speedAffectedStats[19];

            return speedAffectedStats[level - 1];
        }

        public VirilityAffectedStats GetVirilityStatForPlayerLevel()
        {
            return GetVirilityStatForLevel(GameStatePlayGame.saveData.PlayerData.characterStats.GetPlayerVirility());
        }

        /// <summary>
        /// Same clamping as the other stat tables, applied to virility.
        /// </summary>
        public VirilityAffectedStats GetVirilityStatForLevel(int level)
        {
            if (level < 1)
                return virilityAffectedStats[0];
            if (level > 19)
                return virilityAffectedStats[19];

            return virilityAffectedStats[level - 1];
        }
    }

    /// <summary>
    /// Strength effects for one level. Each adjustment is limited to -5 to 5 in the editor.
    /// </summary>
    public class StrengthAffectedStats
    {
        [TooltipAttribute("Adjusts the anvil hit leniency")]
        [CounterAttribute(-5, 5)]
        public int AnvilHitAdjust;

        [TooltipAttribute("Adjusts the attack animation speed")]
        [CounterAttribute(-5, 5)]
        public int AnimSpeed;

        [TooltipAttribute("Adjusts the damage dealt")]
        [CounterAttribute(-5, 5)]
        public int Damage;

        [TooltipAttribute("Adjusts the stamina recovery")]
        [CounterAttribute(-5, 5)]
        public int StaminaRecovery;
    }

    /// <summary>
    /// Intelligence effects for one level, stored as a whole-number percentage.
    /// </summary>
    public class IntelligenceAffectedStats
    {
        [TooltipAttribute("XP boost")]
        [CounterAttribute(-100, 100)]
        public int XPBoost;

        /// <summary>
        /// Turns the percentage into a fraction. Example: 25 becomes 0.25, and the editor range of
        /// -100 to 100 maps to -1.0 to 1.0.
        /// </summary>
        internal double GetXPBoost()
        {
            return XPBoost / 100.0f;
        }
    }

    public class StaminaAffectedStats
    {
    }

    /// <summary>
    /// Barter wheel settings for one level.
    /// </summary>
    public class BarterAffectedStats
    {
        [TooltipAttribute("Default speed before player to npc skill")]
        [FloatCounterAttribute(1, 10)]
        public float DefaultWheelSpeed = 5;

        /// <summary>
        /// Per the tooltip, the largest effect is 19 times this value. With the default of 0.12
        /// that is 19 * 0.12 = 2.28.
        /// </summary>
        [TooltipAttribute("Speed adjust to wheel based on player to npc skill to max affect is 19 times the value")]
        [FloatCounterAttribute(0.0f, 2.0f)]
        public float WheelSpeedAdjust = 0.12f;
    }

    /// <summary>
    /// Charm effects for one level: the rep-loss percent, the price range adjustment and the
    /// opinion multiplier.
    /// </summary>
    public class CharmAffectedStats
    {
        [TooltipAttribute("Adjust rep hit for shops percent")]
        [CounterAttribute(0, 150)]
        public int RepLossPercentAdjust = 0;

        [TooltipAttribute("Adjustment to prices to affect their range for rep consideration")]
        [CounterAttribute(0, 20)]
        public int PriceAdjust = 0;

        [TooltipAttribute("Extra Multiplier for positive opinion changes to the base")]
        [FloatCounterAttribute(0, 2)]
        public float CharmMultiplier = 0;
        
    }

    /// <summary>
    /// Accuracy effects for one level: the ranged critical chance as a percentage and the angle
    /// accuracy.
    /// </summary>
    public class AccuracyAffectedStats
    {
        [TooltipAttribute("Chance of a critical hit with ranged")]
        [CounterAttribute(0, 100)]
        public int CriticalHitChance = 0;

        [TooltipAttribute("Angle Accuracy of ranged attacks")]
        [FloatCounterAttribute(0, 100)]
        public float AngleAccuracy = 0;
    }

    /// <summary>
    /// Constitution effects for one level. The negative-effect reduction is in hours, and the
    /// disease chance is a percentage.
    /// </summary>
    public class ConstitutionAffectedStats
    {
        [TooltipAttribute("Reduces length of negative effects in hours")]
        [CounterAttribute(-10, 10)]
        public int ReducedNegativeEffectDuration = 0;

        [TooltipAttribute("NPC chance of negative effects from working in certain situations")]
        [CounterAttribute(0, 100)]
        public int ChanceOfCatchingDiseaseAtWork = 0;
    }
}
