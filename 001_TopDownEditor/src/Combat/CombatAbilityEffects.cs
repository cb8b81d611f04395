/*
 * Concrete ability effects, each applied to one target node: damage, stamina drain, and stat buffs
 * with either fixed or per-level values. Each effect first asks the node for a living character
 * and returns without changes when there is none. Damage resolves projectile blocks, temporary
 * shields, blocking and crits in that order, then applies any buff-based percentage reduction,
 * writing its outcome into the shared results and logging through the current combat's log. The
 * two buff effects share the same failure checks and both add a stat buff with duration 5,
 * recording its type in results.
 */
using System.Collections.Generic;
using MonoProtoFramework;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;

namespace TopDownEditor.Combat
{
    class AbilityEffectDamage : CombatAbilityEffect
    {
        /// <summary>
        /// Damage per difficulty level, read at difficultyLevel - 1, so level 1 reads element 0; a
        /// level below 1 or above the list's count throws.
        /// </summary>
        public readonly List<int> BaseDamage;
        /// <summary>
        /// When set, any active buff on the target that reports a projectile block cancels the
        /// damage.
        /// </summary>
        public readonly bool IsProjectile;

        public AbilityEffectDamage(List<int> baseDamage, bool isProjectile = false)
        {
            BaseDamage = baseDamage;
            IsProjectile = isProjectile;
        }

        public override void Apply(ref CombatAbilityResults results, CombatMoveData move, Character source, CharacterNode targetNode, int difficultyLevel)
        {
            Character target = targetNode.GetCharacterAtNode(mustBeAlive: true);

            if (target == null)
            {
                return;
            }

            bool projectileBlocked = false;
            if (IsProjectile)
            {
                // The loop does not stop at a match, so CheckBlockProjectile is called on every
                // active buff; one match is enough to block.
                foreach (CombatBuffEffect buff in target.ActiveBuffs)
                {
                    if (buff.CheckBlockProjectile())
                    {
                        projectileBlocked = true;
                    }
                }
            }

            CombatStats attackerStats = CombatStatsManager.GetCharacterStats(source);
            // Defender stats are fetched with the attacker passed in as well, unlike the
            // attacker's own stats.
            CombatStats defenderStats = CombatStatsManager.GetCharacterStats(target, source);

            int baseDamage = BaseDamage[difficultyLevel - 1];

            bool wasBlocking = target.IsBlocking;

            // Unblockable moves ignore the target's blocking stance and take the full-damage path
            // below.
            if (!move.IsBlockable)
            {
                wasBlocking = false;
            }

            // WasBlocked is written before the projectile and shield checks, so it is recorded
            // even when those return early.
            results.WasBlocked = wasBlocking;

            // A projectile block zeroes damage and skips the shield, crit and reduction steps, so
            // it does not use up a temporary shield.
            if (projectileBlocked)
            {
                results.Damage = 0;
                CombatStatsManager.CurrentCombat.CombatLog.LogEnemyProjectileBlocked(move);
                return;
            }

            // A temporary shield absorbs one whole hit and is removed, so the next hit lands
            // normally.
            if (CombatBuffManager.HasBuff(target, CombatBuffType.TemporaryShield))
            {
                CombatBuffManager.RemoveBuff(target, CombatBuffType.TemporaryShield);
                results.Damage = 0;
                results.WasShielded = true;
                CombatStatsManager.CurrentCombat.CombatLog.LogEnemyDamageShielded(move);
                return;
            }

            if (!wasBlocking)
            {
                results.Damage = baseDamage;

                // A crit multiplies base damage by 1.5 and truncates: base 7 gives 10.5, stored as
                // 10.
                if (CombatStatsManager.CheckCrit(target, attackerStats, move))
                {
                    results.Damage = (int)(baseDamage * 1.5f);
                    results.WasCriticalHit = true;
                }

                CombatStatsManager.CurrentCombat.CombatLog.LogEnemyDamage(results, move, baseDamage);
            }
            else
            {
                // Blocked damage is strength minus toughness, clamped to the range 0 to
                // baseDamage: strength 8, toughness 3 and base 4 give 5, which is clamped to 4.
                int baseStrength = attackerStats.Strength;

                // For those moves that have a specific strength modifier.
                if (move.OverrideBaseStrength != null)
                {
                    // Read with the same difficultyLevel - 1 index as BaseDamage.
                    baseStrength = move.OverrideBaseStrength[difficultyLevel - 1];
                }

                results.Damage = baseStrength - defenderStats.Toughness;

                if (results.Damage < 0)
                {
                    results.Damage = 0;
                }

                if (results.Damage > baseDamage)
                {
                    results.Damage = baseDamage;
                }

                CombatStatsManager.CurrentCombat.CombatLog.LogEnemyDamageBlocked(results, move, baseDamage, baseStrength, defenderStats.Toughness);
            }

            // The reduction is a percentage applied after blocking and crits; the projectile and
            // shield paths never reach it.
            float? damageReduction = CombatBuffManager.CheckDamageReduction(target, source, move);

            // Both values are nullable; the reduction applies only when both are set.
            if (results.Damage != null && damageReduction != null)
            {
                int origDamage = (int)results.Damage;
                // Example: 10 damage with a reduction of 25 gives 10 - 2.5 = 7.5, truncated to 7.
                results.Damage = (int)(origDamage - origDamage * (damageReduction / 100.0f));
                CombatStatsManager.CurrentCombat.CombatLog.LogEnemyDamageReduced(origDamage, results.Damage.Value);
            }
        }
    }

    /// <summary>
    /// Sets the living target's stamina to zero whatever the move or difficulty; results are left
    /// unchanged.
    /// </summary>
    class AbilityEffectDrainStamina : CombatAbilityEffect
    {
        public AbilityEffectDrainStamina()
            : base()
        {

        }

        public override void Apply(ref CombatAbilityResults results, CombatMoveData move, Character source, CharacterNode targetNode, int difficultyLevel)
        {
            Character target = targetNode.GetCharacterAtNode(mustBeAlive: true);

            if (target == null)
            {
                return;
            }

            target.Stamina = 0;
        }
    }

    /// <summary>
    /// Applies the same fixed stat changes at every difficulty level.
    /// </summary>
    class AbilityEffectStatsBuff : CombatAbilityEffect
    {
        public readonly CombatStats StatChanges;
        public readonly CombatBuffType BuffType;

        public AbilityEffectStatsBuff(CombatBuffType buffType, CombatStats statChanges)
        {
            BuffType = buffType;
            StatChanges = statChanges;
        }

        public override void Apply(ref CombatAbilityResults results, CombatMoveData move, Character source, CharacterNode targetNode, int difficultyLevel)
        {
            Character target = targetNode.GetCharacterAtNode(mustBeAlive: true);

            if (target == null)
            {
                return;
            }

            // The move-type failure check runs first, and the resist roll is made only when that
            // check passes.
            bool buffFailed = CombatBuffManager.CheckMoveEffectFailed(target, move.MoveType);

            if (!buffFailed)
            {
                buffFailed = CombatBuffManager.CheckStatusEffectResisted(target);
            }

            // A failed buff is logged and leaves results.BuffApplied unset.
            if (buffFailed)
            {
                CombatStatsManager.CurrentCombat.CombatLog.LogAbilityFailed(source, target, move.MoveType);
                return;
            }

            results.BuffApplied = BuffType;
            // The duration is fixed at 5; CombatBuffStats marks the buff as a debuff when the stat
            // changes contain one.
            CombatBuffManager.AddBuffToCharacter(new CombatBuffStats(target, 5.0f, this.StatChanges, BuffType));
        }
    }

    /// <summary>
    /// Like AbilityEffectStatsBuff, but it picks its stat changes by difficulty level and can be
    /// limited to one side relative to the source.
    /// </summary>
    class AbilityEffectStatsBuffPerLevel : CombatAbilityEffect
    {
        public enum TargetType
        {
            // This is the default way, and always checks the buff vs all targets
            Any,

            // This is the default (any) way, but forces the check to always only work against targets that are different from the source
            // (i.e. players vs monsters or monsters vs players)
            Ally,

            // This is just like 'Ally' above, except it reverses it so the check is only done against an enemy compared to the source.
            Enemy
        };

        public readonly CombatStatsPerLevel StatChanges;
        public readonly CombatBuffType BuffType;
        public readonly TargetType Target;

        public AbilityEffectStatsBuffPerLevel(CombatBuffType buffType, CombatStatsPerLevel statChanges, TargetType target = TargetType.Any)
        {
            BuffType = buffType;
            StatChanges = statChanges;
            Target = target;
        }

        public override void Apply(ref CombatAbilityResults results, CombatMoveData move, Character source, CharacterNode targetNode, int difficultyLevel)
        {
            Character target = targetNode.GetCharacterAtNode(mustBeAlive: true);

            if (target == null)
            {
                return;
            }

            // Make sure we're executing against a proper node (i.e. never effect players with a NymphMushroomBrope)
            if (Target != TargetType.Any)
            {
                // Traced for each pair: Ally passes only when source and target are both players
                // or both non-players, and Enemy passes only when exactly one of them is a player.
                if (source is Player)
                {
                    if (target is Player)
                    {
                        if (Target != TargetType.Ally)
                        {
                            return;
                        }
                    }
                    else if (Target == TargetType.Ally)
                    {
                        return;
                    }
                }
                else
                {
                    if (target is Player)
                    {
                        if (Target == TargetType.Ally)
                        {
                            return;
                        }
                    }
                    else
                    {
                        if (Target == TargetType.Enemy)
                        {
                            return;
                        }
                    }
                }
            }

            bool buffFailed = CombatBuffManager.CheckMoveEffectFailed(target, move.MoveType);

            if (!buffFailed)
            {
                buffFailed = CombatBuffManager.CheckStatusEffectResisted(target);
            }

            if (buffFailed)
            {
                CombatStatsManager.CurrentCombat.CombatLog.LogAbilityFailed(source, target, move.MoveType);
                return;
            }

            results.BuffApplied = BuffType;
            // Unlike the damage lists, the difficulty level is passed to GetStats unchanged.
            CombatBuffManager.AddBuffToCharacter(new CombatBuffStats(target, 5.0f, this.StatChanges.GetStats(difficultyLevel), BuffType));
        }
    }
}
