/*
 * Loot multiplier buff of a caller-chosen type, flagged permanent with RoomsDuration set to 1.
 * Multipler holds the caller's factor, and there is no default value.
 */
using MonoProtoFramework;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;

namespace TopDownEditor.Combat
{
    class CombatBuffTempLootMultiplier : CombatBuffEffect
    {
        public int Multipler;

        public CombatBuffTempLootMultiplier(Character character, CombatBuffType buffType, int multiplier)
            : base(character, buffType, 0f)
        {
            IsPermanent = true;
            IsDebuff = false;
            RoomsDuration = 1;
            Multipler = multiplier;
        }
    }
}
