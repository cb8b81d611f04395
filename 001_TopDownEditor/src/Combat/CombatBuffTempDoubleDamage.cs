/*
 * TempDoubleDamage buff flagged permanent, with zero duration and RoomsDuration set to 1. It
 * carries no data or hooks of its own.
 */
using MonoProtoFramework;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;

namespace TopDownEditor.Combat
{
    class CombatBuffTempDoubleDamage : CombatBuffEffect
    {
        public CombatBuffTempDoubleDamage(Character character)
            : base(character, CombatBuffType.TempDoubleDamage, 0f)
        {
            IsPermanent = true;
            IsDebuff = false;
            RoomsDuration = 1;
        }
    }
}
