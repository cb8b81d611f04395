/*
 * Permanent, non-debuff TempSwordLevel buff with no data or hooks; it carries only its type.
 */
using MonoProtoFramework;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;

namespace TopDownEditor.Combat
{
    class CombatBuffTempSwordLevel : CombatBuffEffect
    {
        public CombatBuffTempSwordLevel(Character character)
            : base(character, CombatBuffType.TempSwordLevel, 0f)
        {
            IsPermanent = true;
            IsDebuff = false;
        }
    }
}
