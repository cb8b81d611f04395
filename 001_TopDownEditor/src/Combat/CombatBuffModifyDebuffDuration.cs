/*
 * Buff carrying a number of seconds by which debuff durations change. Type, permanence and
 * duration come from the caller, and Duration replaces the zero passed to the base constructor.
 */
using MonoProtoFramework;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;

namespace TopDownEditor.Combat
{
    class CombatBuffModifyDebuffDuration : CombatBuffEffect
    {
        public float BuffAmountSeconds;

        public CombatBuffModifyDebuffDuration(Character character, CombatBuffType buffType, float buffAmountSeconds, bool isPermanent, float duration)
            : base(character, buffType, 0f)
        {
            IsPermanent = isPermanent;
            Duration = duration;
            IsDebuff = false;
            BuffAmountSeconds = buffAmountSeconds;
        }
    }
}
