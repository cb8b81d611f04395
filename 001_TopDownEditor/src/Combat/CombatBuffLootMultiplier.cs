using MonoProtoFramework;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;

namespace TopDownEditor.Combat
{
    /// <summary>
    /// Permanent loot multiplier whose buff type is chosen by the caller, so one class serves
    /// several loot buffs. Without a multiplier the loot is doubled.
    /// </summary>
    class CombatBuffLootMultiplier : CombatBuffEffect
    {
        public int Multipler;

        public CombatBuffLootMultiplier(Character character, CombatBuffType buffType, int multiplier = 2)
            : base(character, buffType, 0f)
        {
            IsPermanent = true;
            IsDebuff = false;
            Multipler = multiplier;
        }
    }
}
