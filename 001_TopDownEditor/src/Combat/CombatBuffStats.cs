/*
 * Timed stat buff that uses the caller's duration. It counts as a debuff whenever its stat changes
 * report one through HasDebuff.
 */
using MonoProtoFramework;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;

namespace TopDownEditor.Combat
{
    class CombatBuffStats : CombatBuffEffect
    {
        public CombatBuffStats(Character character, float duration, CombatStats effects, CombatBuffType buffType)
            : base(character, buffType, duration)
        {
            Effects = effects;
            IsDebuff = effects.HasDebuff();
        }
    }
}
