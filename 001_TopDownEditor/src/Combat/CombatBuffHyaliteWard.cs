/*
 * Permanent, non-debuff HyaliteWard buff holding a damage-reduction amount. It overrides no hook,
 * so it acts only where its DamageReduction field is read directly.
 */
using MonoProtoFramework;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;

namespace TopDownEditor.Combat
{
    class CombatBuffHyaliteWard : CombatBuffEffect
    {
        public float DamageReduction;

        public CombatBuffHyaliteWard(Character character, float damageReduction)
            : base(character, CombatBuffType.HyaliteWard, 0f)
        {
            IsPermanent = true;
            IsDebuff = false;
            DamageReduction = damageReduction;
        }
    }
}
