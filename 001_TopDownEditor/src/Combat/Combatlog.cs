/*
 * Collects readable combat messages in order, mostly explanations of how enemy and player damage
 * figures were reached. Each Log method only formats the numbers its caller passes in and sends
 * the sentence to LogMessage, which appends it to Messages; nothing here computes damage.
 * ConsoleLog writes straight to the console and is kept apart from Messages.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace TopDownEditor.Combat
{
    class CombatLog
    {
        /// <summary>
        /// Read only for CurrentLevel, which the enemy damage messages report.
        /// </summary>
        public Combat Combat;

        public List<string> Messages = new List<string>();

        public CombatLog(Combat combat)
        {
            Combat = combat;
        }

        public void LogEnemyDamageShielded(CombatMoveData move)
        {
            LogMessage($"Enemy ability damage: Ability {move.MoveType} did no damage because it was blocked by a shield.");
        }

        public void LogEnemyProjectileBlocked(CombatMoveData move)
        {
            LogMessage($"Enemy ability damage: Ability {move.MoveType} did no damage because the projectile was blocked.");
        }

        public void LogEnemyDamageBlocked(CombatAbilityResults abilityResult, CombatMoveData move,
            int maxDamage, int sourceStrength, int targetToughness)
        {
            // The subtraction is printed as text only. The block damage shown is
            // abilityResult.Damage, as the caller already computed it.
            LogMessage($"Enemy ability damage: Ability {move.MoveType} at level {Combat.CurrentLevel} has {maxDamage} max damage, " +
                $"source strength {sourceStrength} - target toughness {targetToughness} = {abilityResult.Damage} block damage.");
        }

        public void LogEnemyDamage(CombatAbilityResults abilityResult, CombatMoveData move, int baseDamage)
        {
            // The crit part is added only when WasCriticalHit is set and shows a fixed 1.5. For
            // example, a caller with base damage 20 and a stored Damage of 30 gets "base damage 20
            // * crit multiplier 1.5 = 30 damage."
            LogMessage($"Enemy ability damage: Ability {move.MoveType} at level {Combat.CurrentLevel} has {baseDamage} base damage" +
                (abilityResult.WasCriticalHit ? $" * crit multiplier {1.5f}" : "")
                +
                $" = {abilityResult.Damage} damage.");
        }

        public void LogEnemyDamageReduced(int prevDamage, int reducedDamage)
        {
            LogMessage($"Enemy damage reduced from {prevDamage} to {reducedDamage} by active buffs.");
        }

        public void LogPlayerSwordDamage(CombatAbilityResults attackResult, ItemLookup swordType, int swordDamage, 
            int augmentBonus, int bonusVsEnemy, int swordLevel, int strength, int comboBonus, int wishingWellDamage)
        {
            // Lists every additive term passed in, then the optional crit factor, and ends with
            // attackResult.Damage as the total.
            LogMessage($"Player sword damage: {swordType} damage {swordDamage} at level {swordLevel} + augment {augmentBonus} + bonus vs enemy {bonusVsEnemy} + " +
                $"strength {strength} + combo bonus {comboBonus} + wishing well bonus {wishingWellDamage}" +
                (attackResult.WasCriticalHit ? $" * crit multiplier {1.5f}" : "") +
                $" = {attackResult.Damage}");
        }

        public void LogPlayerSwordDamageBlocked(CombatAbilityResults attackResult, ItemLookup swordType, int swordDamage,
            int augmentBonus, int bonusVsEnemy, int swordLevel, int strength, int sourceStrength, int targetToughness, int comboBonus, int wishingWellDamage)
        {
            LogMessage($"Player sword damage: Max damage with {swordType} is sword damage {swordDamage} at level {swordLevel} + augment {augmentBonus} + bonus vs enemy {bonusVsEnemy} + " +
                $"strength {strength} + combo bonus {comboBonus} + wishing well bonus {wishingWellDamage}" + 
                $" = {attackResult.Damage}, source strength {sourceStrength} - target toughness {targetToughness} = {attackResult.Damage} block damage");
        }

        public void LogAbilityFailed(Character source, Character target, CombatMoveType moveType)
        {
            LogMessage($"Ability {moveType} from {source.EntityType} against {target.EntityType} failed due to active buffs.");
        }

        /// <summary>
        /// Single sink for every Log method; messages keep their call order.
        /// </summary>
        public void LogMessage(string message)
        {
            Messages.Add(message); 
        }

        /// <summary>
        /// Conditional("DEBUG") removes calls to this method from builds compiled without the DEBUG
        /// symbol, so it writes to the console only in debug builds.
        /// </summary>
        [Conditional("DEBUG")]
        public void ConsoleLog(string message)
        {
            Console.WriteLine(message);
        }
    }
}
