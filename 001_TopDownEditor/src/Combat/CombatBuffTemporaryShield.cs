/*
 * Permanent TemporaryShield buff with no data. AbilityEffectDamage checks for this buff type,
 * zeroes one hit and removes it.
 */
using MonoProtoFramework;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;

namespace TopDownEditor.Combat
{
    class CombatBuffTemporaryShield : CombatBuffEffect
    {
        public CombatBuffTemporaryShield(Character character)
            : base(character, CombatBuffType.TemporaryShield, 0f)
        {
            IsPermanent = true;
            IsDebuff = false;
        }
    }
}
