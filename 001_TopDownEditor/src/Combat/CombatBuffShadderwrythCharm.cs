/*
 * Permanent, non-debuff ShadderwrythCharm buff that only carries BuffAmount. It overrides no hook,
 * so the amount matters only where the field is read.
 */
using MonoProtoFramework;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;

namespace TopDownEditor.Combat
{
    class CombatBuffShadderwrythCharm : CombatBuffEffect
    {
        public int BuffAmount;

        public CombatBuffShadderwrythCharm(Character character, int buffAmount)
            : base(character, CombatBuffType.ShadderwrythCharm, 0f)
        {
            IsPermanent = true;
            IsDebuff = false;
            BuffAmount = buffAmount;
        }
    }
}
