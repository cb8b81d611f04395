/*
 * Describes the data behind one combat move, plus an inclusive integer range used for random
 * rolls. CombatMoveData carries targeting, trigger types, parry and crit flags, tags, per-level
 * values, and the ability effects that CombatStatsManager.ApplyAbility runs in list order.
 */
using System.Collections.Generic;

namespace TopDownEditor.Combat
{
    public struct MinMaxRange
    {
        public int Min;
        public int Max;

        public MinMaxRange(int min, int max)
        {
            Min = min;
            Max = max;
        }

        /// <summary>
        /// Both Min and Max range are inclusive, so when cast to an int it has a range of [Min,Max]
        /// </summary>
        /// <param name="rng"></param>
        /// <returns></returns>
        public int GetRandomValue(System.Random rng)
        {
            // Next excludes its upper bound, so adding one makes Max reachable: Min 2 and Max 5
            // yield 2, 3, 4 or 5.
            return rng.Next(Min, Max + 1);
        }
    }

    class CombatMoveData
    {
        public enum ParryTypes
        {
            None,
            ParryOnly,
            ParryAndCounter
        }
        
        public CombatMoveType MoveType;
        public CombatMoves CharacterMoveType;
        public CombatTargetType TargetType;
        public List<CombatMoveTriggerType> TriggerTypes;
        public CombatMoveRangeType RangeType;
        public int? TriggerValue;
        public int Weighting;
        public bool IsBlockable;
        public ParryTypes IsParryable = ParryTypes.ParryAndCounter;  // combat only game mechanic
        public bool CanCrit = true;  // some moves only
        public bool CanRepeat = true; // combat only game mechanic
        public HashSet<CombatMoveTagType> Tags;
        public List<int> OverrideBaseStrength;
        public List<CombatAbilityEffect> AbilityEffects;
        public List<int> CountPerLevel;

        /// <summary>
        /// Self, Ally and AllAllies targets count as buffs; every other target type does not.
        /// </summary>
        public bool IsBuff()
        {
            return TargetType == CombatTargetType.Self || TargetType == CombatTargetType.Ally || TargetType == CombatTargetType.AllAllies;
        }

        /// <summary>
        /// Returns true at the first effect that is an AbilityEffectDamage, subclasses included; an
        /// empty effect list gives false.
        /// </summary>
        public bool DoesDamage()
        {
            foreach (CombatAbilityEffect abilityEffect in AbilityEffects)
            {
                if (abilityEffect is AbilityEffectDamage)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
