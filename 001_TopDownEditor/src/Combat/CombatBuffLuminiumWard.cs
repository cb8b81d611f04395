/*
 * Permanent, non-debuff LuminiumWard buff that gives a percent chance to stun an attacker.
 */
using MonoProtoFramework;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;

namespace TopDownEditor.Combat
{
    class CombatBuffLuminiumWard : CombatBuffEffect
    {
        public int BuffAmount;

        public CombatBuffLuminiumWard(Character character, int buffAmount)
            : base(character, CombatBuffType.LuminiumWard, 0f)
        {
            IsPermanent = true;
            IsDebuff = false;
            BuffAmount = buffAmount;
        }

        public override bool CheckStunAttacker(Character attacker)
        {
            // Next(1, 101) yields 1 to 100, so BuffAmount 30 stuns on 30 of every 100 rolls; 0
            // never stuns, and 100 or more always does.
            if (BaseGame.randgenerator.Next(1, 101) <= BuffAmount)
            {
                return true;
            }
            return false;
        }
    }
}
