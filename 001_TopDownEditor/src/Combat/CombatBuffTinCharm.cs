/*
 * Permanent, non-debuff TinCharm buff that adds BuffAmount strength against Hob, Lob and Nob
 * enemies.
 */
using System;
using System.Collections.Generic;
using MonoProtoFramework;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;

namespace TopDownEditor.Combat
{
    class CombatBuffTinCharm : CombatBuffEffect
    {
        public int BuffAmount;

        /// <summary>
        /// A public list created per instance, so the covered types can be changed after
        /// construction.
        /// </summary>
        public List<CombatEntityType> CoveredTypes = new List<CombatEntityType>
        {
            CombatEntityType.Hob,
            CombatEntityType.Lob,
            CombatEntityType.Nob,
        };

        public CombatBuffTinCharm(Character character, int buffAmount)
            : base(character, CombatBuffType.TinCharm, 0f)
        {
            IsPermanent = true;
            IsDebuff = false;
            BuffAmount = buffAmount;
        }

        public override CombatStats? GetBuffVsEnemy(Combat combat, Character enemy)
        {
            // On a match it calls combat.FlashCharm(false) and returns stats with only Strength
            // set. Any other enemy gets null, meaning no bonus.
            if (CoveredTypes.Contains(enemy.EntityType))
            {
                combat.FlashCharm(false);
                return new CombatStats(){ Strength = BuffAmount };
            }
            return null;
        }
    }
}
