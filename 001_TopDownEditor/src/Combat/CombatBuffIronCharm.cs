/*
 * Permanent, non-debuff IronCharm buff that raises healing by a percentage given at construction.
 */
using MonoProtoFramework;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;

namespace TopDownEditor.Combat
{
    class CombatBuffIronCharm : CombatBuffEffect
    {
        public int BuffAmount;

        public CombatBuffIronCharm(Character character, int buffAmount)
            : base(character, CombatBuffType.IronCharm, 0f)
        {
            IsPermanent = true;
            IsDebuff = false;
            BuffAmount = buffAmount;
        }

        public override float GetHealingModifier()
        {
            // BuffAmount is a percent: 25 gives 1.25. The integer is divided by a float, so
            // nothing is truncated.
            return 1f + BuffAmount / 100f;
        }
    }
}
