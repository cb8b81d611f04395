/*
 * Buff that gives a percent chance to resist status effects. Type, permanence and duration come
 * from the caller.
 */
using MonoProtoFramework;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;

namespace TopDownEditor.Combat
{
    class CombatBuffResistStatusEffect : CombatBuffEffect
    {
        public int Chance;

        public CombatBuffResistStatusEffect(Character character, CombatBuffType buffType, int chance, bool isPermanent, float duration)
            : base(character, buffType, 0f)
        {
            IsPermanent = isPermanent;
            Duration = duration;
            IsDebuff = false;
            Chance = chance;
        }

        public override bool ResistStatusEffect()
        {
            // Each call makes a fresh roll through RollPercentChance with Chance, so repeated
            // checks can give different outcomes.
            return CombatStatsManager.RollPercentChance(Chance);
        }
    }
}
