/*
 * Defines what a combat attack needs from its target: a single Hit call that reports how the blow
 * resolved.
 */
using Microsoft.Xna.Framework.Audio;
using TopDownEditor.Combat.Items;

namespace TopDownEditor.Combat
{
    interface IHittable
    {
        /// <summary>
        /// Leaving the optional arguments out gives no attacker or item, a normal knockback at
        /// scale 1, and hit stop on.
        /// </summary>
        CombatHitTypes Hit(CombatMoveData move, CombatAbilityResults result, CombatWeaponTypes type, 
            Character byChar = null, Item byItem = null, HitKnockbacks knockbackType = HitKnockbacks.Normal,
            float hitPitch = 0, float knockbackMultiplier = 1, bool ignoreDistance = false, 
            bool hitStop = true);
    }
}
