/*
 * Buff holding an amount by which enemy crit chance is lowered. With no duration given it is
 * permanent with zero duration; otherwise it lasts the given duration.
 */
using MonoProtoFramework;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;

namespace TopDownEditor.Combat
{
    class CombatBuffLowerEnemyCritChance : CombatBuffEffect
    {
        public int Amount;

        public CombatBuffLowerEnemyCritChance(Character character, int amount, CombatBuffType type, float? duration = null)
            : base(character, type, duration.HasValue ? duration.Value : 0f)
        {
            Amount = amount;
            IsPermanent = !duration.HasValue;
            IsDebuff = false;
        }
    }
}
