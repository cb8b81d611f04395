/*
 * Permanent, non-debuff LuminiumCharm buff that only carries BuffAmount. It overrides no hook, so
 * the amount matters only where the field is read.
 */
using MonoProtoFramework;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;

namespace TopDownEditor.Combat
{
    class CombatBuffLuminiumCharm : CombatBuffEffect
    {
        public int BuffAmount;

        public CombatBuffLuminiumCharm(Character character, int buffAmount)
            : base(character, CombatBuffType.LuminiumCharm, 0f)    
        {
            IsPermanent = true;
            IsDebuff = false;
            BuffAmount = buffAmount;
        }
    }
}
