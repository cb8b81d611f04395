/*
 * Permanent, non-debuff ZincWard buff that may make the effect of a NymphStickyBlob move fail.
 */
using MonoProtoFramework;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;

namespace TopDownEditor.Combat
{
    class CombatBuffZincWard : CombatBuffEffect
    {
        public float FailChance;

        public CombatBuffZincWard(Character character, float failChance)
            : base(character, CombatBuffType.ZincWard, 0f)
        {
            IsPermanent = true;
            IsDebuff = false;
            FailChance = failChance;
        }

        public override bool CheckMoveEffectFailed(Combat combat, CombatMoveType moveType)
        {
            // Only this move type is affected. The ward flashes whenever the move is checked,
            // whatever the roll. Next(1, 101) gives 1 to 100, so FailChance 40 fails on rolls of
            // 40 or less.
            if (moveType == CombatMoveType.NymphStickyBlob)
            {
                combat.FlashWard(false);
                return BaseGame.randgenerator.Next(1, 101) <= FailChance;
            }

            return false;
        }
    }
}
