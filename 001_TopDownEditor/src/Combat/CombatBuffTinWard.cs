/*
 * Permanent, non-debuff TinWard buff that reduces damage from Hob, Lob and Nob attackers by
 * DamageReduction.
 */
using System;
using System.Collections.Generic;
using MonoProtoFramework;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;

namespace TopDownEditor.Combat
{
    class CombatBuffTinWard : CombatBuffEffect
    {
        public float DamageReduction;

        public List<CombatEntityType> CoveredTypes = new List<CombatEntityType>
        {
            CombatEntityType.Hob,
            CombatEntityType.Lob,
            CombatEntityType.Nob,
        };

        public CombatBuffTinWard(Character character, float damageReduction)
            : base(character, CombatBuffType.TinWard, 0f)
        {
            IsPermanent = true;
            IsDebuff = false;
            DamageReduction = damageReduction;
        }

        public override float? CheckDamageReduction(Combat combat, Character damageSource, CombatMoveData move)
        {
            // Matches on the attacker's entity type only; the move is ignored. On a match it calls
            // FlashWard(false) and returns DamageReduction; otherwise it returns null.
            if (CoveredTypes.Contains(damageSource.EntityType))
            {
                combat.FlashWard(false);
                return DamageReduction;
            }
            return null;
        }
    }
}
