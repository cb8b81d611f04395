/*
 * Buff that reduces damage from moves carrying one particular tag. Type, permanence and duration
 * are chosen by the caller. The reduction is reported through CheckDamageReduction; other
 * overrides in this namespace also return null when they do not apply.
 */
using System;
using MonoProtoFramework;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;

namespace TopDownEditor.Combat
{
    class CombatBuffReduceDamageFromMoveWithTag : CombatBuffEffect
    {
        public float BuffAmount;
        public CombatMoveTagType TagType;

        public CombatBuffReduceDamageFromMoveWithTag(Character character, CombatBuffType buffType, float buffAmount, CombatMoveTagType tagType, bool isPermanent, float duration)
            : base(character, buffType, 0f)
        {
            IsPermanent = isPermanent;
            Duration = duration;
            IsDebuff = false;
            BuffAmount = buffAmount;
            TagType = tagType;
        }

        public override float? CheckDamageReduction(Combat combat, Character damageSource, CombatMoveData move)
        {
            // A move with no tag list gets no reduction instead of raising an error.
            if (move.Tags == null)
            {
                return null;
            }

            // A match returns BuffAmount as the reduction; null means this buff adds no reduction
            // for the move.
            if (move.Tags.Contains(TagType))
            {
                return BuffAmount;
            }
            return null;
        }
    }
}
