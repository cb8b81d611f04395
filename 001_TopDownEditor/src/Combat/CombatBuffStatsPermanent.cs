/*
 * Same as CombatBuffStats but permanent, with zero duration. Debuff status still follows whether
 * the stat changes contain a debuff.
 */
using MonoProtoFramework;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;

namespace TopDownEditor.Combat
{
    class CombatBuffStatsPermanent : CombatBuffEffect
    {
        public CombatBuffStatsPermanent(Character character, CombatStats effects, CombatBuffType buffType)
            : base(character, buffType, 0f)
        {
            IsPermanent = true;
            Effects = effects;
            IsDebuff = effects.HasDebuff();
        }
    }
}
