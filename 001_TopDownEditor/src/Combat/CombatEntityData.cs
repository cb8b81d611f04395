/*
 * Holds per-entity combat settings and the stat arithmetic used during combat. CombatStatsPerLevel
 * turns a 1-based difficulty level into a CombatStats snapshot. CombatStats values are summed with
 * +, adjusted by sandbox modifiers, clamped, and checked for buffs and debuffs. CombatStats is a
 * mutable struct, so CheckSandboxModifiers and Clamp change only the variable they are called on,
 * and calling them on a copy leaves the original untouched. A stat whose level table is empty
 * reads as zero, so an empty table adds nothing to a sum.
 */
using System.Collections.Generic;

namespace TopDownEditor.Combat
{
    /// <summary>
    /// ValidSpawns, Tags and BaseStats have no initializer, so they stay null unless the loader
    /// fills them in.
    /// </summary>
    class CombatEntityData
    {
        public CombatEntityCategory Category;
        public int ExpOnDeath;
        public int MaxPerRoom;
        public List<CharacterNode.Locations> ValidSpawns;
        public HashSet<CombatEntityTagType> Tags;
        public BaseCombatStats BaseStats;
    }

    public struct CombatStatsPerLevel
    {
        /// <summary>
        /// Each list is indexed by difficulty level minus one, so index 0 holds level 1.
        /// </summary>
        public List<int> Health;
        public List<int> Strength;
        public List<int> Speed;
        public List<int> Toughness;
        public List<int> Constitution;
        public List<int> Intelligence;
        public List<int> Accuracy;
        public List<int> StaminaRechargeRate;

        /// <summary>
        /// Any table passed as null becomes an empty list, so GetStats never dereferences null on a
        /// constructed value. A default(CombatStatsPerLevel) still leaves every list null.
        /// </summary>
        public CombatStatsPerLevel(
            List<int> health = null,
            List<int> strength = null,
            List<int> speed = null, 
            List<int> toughness = null,
            List<int> constitution = null, 
            List<int> intelligence = null, 
            List<int> accuracy = null,
            List<int> staminaRechargeRate = null)
        {
            Health = health ?? new List<int>();
            Strength = strength ?? new List<int>();
            Speed = speed ?? new List<int>();
            Toughness = toughness ?? new List<int>();
            Constitution = constitution ?? new List<int>();
            Intelligence = intelligence ?? new List<int>();
            Accuracy = accuracy ?? new List<int>();
            StaminaRechargeRate = staminaRechargeRate ?? new List<int>();
        }

        /// <summary>
        /// Reads entry difficultyLevel - 1 from each table, so level 3 reads index 2. An empty
        /// table yields 0 for that stat. A non-empty table shorter than the level, or a level below
        /// 1, makes the indexer throw ArgumentOutOfRangeException.
        /// </summary>
        public CombatStats GetStats(int difficultyLevel)
        {
            return new CombatStats
            {
                Health =            Health.Count            == 0 ? 0 : Health           [difficultyLevel - 1],
                Strength =          Strength.Count          == 0 ? 0 : Strength         [difficultyLevel - 1],
                Speed =             Speed.Count             == 0 ? 0 : Speed            [difficultyLevel - 1],
                Toughness =         Toughness.Count         == 0 ? 0 : Toughness        [difficultyLevel - 1],
                Constitution =      Constitution.Count      == 0 ? 0 : Constitution     [difficultyLevel - 1],
                Intelligence =      Intelligence.Count      == 0 ? 0 : Intelligence     [difficultyLevel - 1],
                Accuracy =          Accuracy.Count          == 0 ? 0 : Accuracy         [difficultyLevel - 1],
                StaminaRechargeRate =StaminaRechargeRate.Count == 0 ? 0 : StaminaRechargeRate[difficultyLevel - 1]
            };
        }
    }

    public struct CombatStats
    {
        /// <summary>
        /// Clamp applies these bounds to every stat except Health.
        /// </summary>
        public const int STAT_MIN = 0;
        public const int STAT_MAX = 20;

        public int Health;
        public int Strength;
        public int Speed;
        public int Toughness;
        public int Constitution;
        public int Intelligence;
        public int Accuracy;
        public int StaminaRechargeRate;

        /// <summary>
        /// Passes each stat through EventWeatherManager.ModifyStat with its matching stat type and
        /// stores the result back. As a struct method it rewrites this value in place, so it must
        /// be called on the variable that is kept.
        /// </summary>
        public void CheckSandboxModifiers()
        {
            Health              = EventWeatherManager.ModifyStat(Health,                EventWeatherStatType.Health);
            Strength            = EventWeatherManager.ModifyStat(Strength,              EventWeatherStatType.Strength);
            Speed               = EventWeatherManager.ModifyStat(Speed,                 EventWeatherStatType.Speed);
            Toughness           = EventWeatherManager.ModifyStat(Toughness,             EventWeatherStatType.Toughness);
            Constitution        = EventWeatherManager.ModifyStat(Constitution,          EventWeatherStatType.Constitution);
            Intelligence        = EventWeatherManager.ModifyStat(Intelligence,          EventWeatherStatType.Intelligence);
            Accuracy            = EventWeatherManager.ModifyStat(Accuracy,              EventWeatherStatType.Accuracy);
            StaminaRechargeRate = EventWeatherManager.ModifyStat(StaminaRechargeRate,   EventWeatherStatType.StaminaRechargeRate);
        }

        /// <summary>
        /// Health is not clamped, so values such as the player's base Health of 50 survive. The
        /// other seven stats are forced into [0, 20]: Strength 23 becomes 20 and -3 becomes 0.
        /// </summary>
        public void Clamp()
        {
            Strength = Microsoft.Xna.Framework.MathHelper.Clamp(Strength, STAT_MIN, STAT_MAX);
            Speed = Microsoft.Xna.Framework.MathHelper.Clamp(Speed, STAT_MIN, STAT_MAX);
            Toughness = Microsoft.Xna.Framework.MathHelper.Clamp(Toughness, STAT_MIN, STAT_MAX);
            Constitution = Microsoft.Xna.Framework.MathHelper.Clamp(Constitution, STAT_MIN, STAT_MAX);
            Intelligence = Microsoft.Xna.Framework.MathHelper.Clamp(Intelligence, STAT_MIN, STAT_MAX);
            Accuracy = Microsoft.Xna.Framework.MathHelper.Clamp(Accuracy, STAT_MIN, STAT_MAX);
            StaminaRechargeRate = Microsoft.Xna.Framework.MathHelper.Clamp(StaminaRechargeRate, STAT_MIN, STAT_MAX);
        }

        /// <summary>
        /// True when any single stat is negative. A mix such as Strength +2 with Speed -1 counts as
        /// a debuff here and also as a buff in HasBuff.
        /// </summary>
        public bool HasDebuff()
        {
            return Health < 0
                || Strength < 0
                || Speed < 0
                || Toughness < 0
                || Constitution < 0
                || Intelligence < 0
                || Accuracy < 0
                || StaminaRechargeRate < 0;
        }

        /// <summary>
        /// True when any single stat is positive; all-zero stats report neither a buff nor a
        /// debuff.
        /// </summary>
        public bool HasBuff()
        {
            return Health > 0
                || Strength > 0
                || Speed > 0
                || Toughness > 0
                || Constitution > 0
                || Intelligence > 0
                || Accuracy > 0
                || StaminaRechargeRate > 0;
        }

        /// <summary>
        /// Appends to the caller's list without clearing it, one sprite key per stat sign, in a
        /// fixed order. A zero stat adds nothing, and one stat can never add both its up and down
        /// keys.
        /// </summary>
        public void GetBuffTypeSprites(List<string> buffTypes)
        {
            if (Health > 0)
            {
                buffTypes.Add("health_up");
            }

            if (Health < 0)
            {
                buffTypes.Add("health_down");
            }

            if (Strength > 0)
            {
                buffTypes.Add("str_up");
            }
            if (Strength < 0)
            {
                buffTypes.Add("str_down");
            }

            if (Toughness > 0)
            {
                buffTypes.Add("tgh_up");
            }
            if (Toughness < 0)
            {
                buffTypes.Add("tgh_down");
            }

            if (Constitution > 0)
            {
                buffTypes.Add("con_up");
            }
            if (Constitution < 0)
            {
                buffTypes.Add("con_down");
            }

            if (Intelligence > 0)
            {
                buffTypes.Add("int_up");
            }
            if (Intelligence < 0)
            {
                buffTypes.Add("int_down");
            }

            if (Accuracy > 0)
            {
                buffTypes.Add("acc_up");
            }
            if (Accuracy < 0)
            {
                buffTypes.Add("acc_down");
            }

            if (StaminaRechargeRate > 0)
            {
                buffTypes.Add("sta_up");
            }
            if (StaminaRechargeRate < 0)
            {
                buffTypes.Add("sta_down");
            }            
        }

        /// <summary>
        /// Adds field by field without clamping, so a sum can leave [0, 20] until Clamp runs;
        /// Strength 15 plus a buff of 8 gives 23.
        /// </summary>
        public static CombatStats operator +(CombatStats p1, CombatStats p2)
        {
            return new CombatStats
            {
                Health = p1.Health + p2.Health,
                Strength = p1.Strength + p2.Strength,
                Speed = p1.Speed + p2.Speed,
                Toughness = p1.Toughness + p2.Toughness,
                Constitution = p1.Constitution + p2.Constitution,
                Intelligence = p1.Intelligence + p2.Intelligence,
                Accuracy = (p1.Accuracy + p2.Accuracy),
                StaminaRechargeRate = p1.StaminaRechargeRate + p2.StaminaRechargeRate
            };
        }

        public override string ToString()
        {
            return string.Format("Health {0}, Strength {1}, Speed {2}, Toughness {3}, " +
                                 "Constitution {4}, Intelligence {5}, Accuracy {6}, StaminaRechargeRate {7}",
                                 Health, Strength, Speed, Toughness,
                                 Constitution, Intelligence, Accuracy, StaminaRechargeRate);
        }
    }
}
