/*
 * Permanent, non-debuff IronWard buff that reflects a fixed amount of damage back, but only onto
 * Remnant attackers or attackers whose entity type carries the Hag tag.
 */
using MonoProtoFramework;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;

namespace TopDownEditor.Combat
{
    class CombatBuffIronWard : CombatBuffEffect
    {
        public int BuffAmount;

        public CombatBuffIronWard(Character character, int buffAmount)
            : base(character, CombatBuffType.IronWard, 0f)
        {
            IsPermanent = true;
            IsDebuff = false;
            BuffAmount = buffAmount;
        }

        public override int GetReflectedDamage(Character damageSource)
        {
            // Every other source gets 0, meaning no reflection.
            if (damageSource.EntityType == CombatEntityType.Remnant
                || CombatData.EntityTypeHasTag(damageSource.EntityType, CombatEntityTagType.Hag))
            {
                return BuffAmount;
            }
            return 0;
        }
    }
}
