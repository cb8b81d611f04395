/*
 * Buff whose type, permanence and duration are chosen by the caller. It reports BuffAmount through
 * the ModifyEffigyChargeMax hook, again overriding the base zero duration with the given one.
 */
using MonoProtoFramework;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;

namespace TopDownEditor.Combat
{
    class CombatBuffModifyEffigyChargeMax : CombatBuffEffect
    {
        public int BuffAmount;

        public CombatBuffModifyEffigyChargeMax(Character character, CombatBuffType buffType, int buffAmount, bool isPermanent, float duration)
            : base(character, buffType, 0f)
        {
            IsPermanent = isPermanent;
            Duration = duration;
            IsDebuff = false;
            BuffAmount = buffAmount;
        }

        /// <summary>
        /// Returns the stored amount unchanged; combining it with other buffs is left to the
        /// caller.
        /// </summary>
        public override int ModifyEffigyChargeMax()
        {
            return BuffAmount;
        }
    }
}
