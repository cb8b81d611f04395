/*
 * Permanent, non-debuff TempBowLevel buff with no data or hooks; it carries only its type.
 */
using MonoProtoFramework;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;

namespace TopDownEditor.Combat
{
    class CombatBuffTempBowLevel : CombatBuffEffect
    {
        public CombatBuffTempBowLevel(Character character)
            : base(character, CombatBuffType.TempBowLevel, 0f)
        {
            IsPermanent = true;
            IsDebuff = false;
        }
    }
}
