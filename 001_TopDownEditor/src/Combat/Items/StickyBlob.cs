/*
 * Implements a blob that sits on its node's base position, drawn flipped horizontally, and
 * deactivates 600 updates after landing. Characters that do not resist the NymphStickyBlob effect
 * are hit by it. Players also get the StickyBlob effect and use the blob up.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MonoProtoFramework;

namespace TopDownEditor.Combat.Items
{
    class StickyBlob : Item
    {
        public StickyBlob() : base(CombatItems.StickyBlob, 128, 8, false, GroundTypes.Ground, ThrowTypes.Manual, CombatWeaponTypes.None)
        {
            Sprite.SetAnimation(SpriteGroup, "stickyblob_idle", true);
            Sprite.SetOrigin(new Vector2(29, 76));
        }

        protected override void ResetForPool()
        {

        }

        protected override void Update()
        {
            Sprite.SpriteEffect = SpriteEffects.FlipHorizontally;

            this.Position = this.Node.BasePosition;
            if (FramesLanded >= 600)
            {
                this.Deactivate();
            }
        }

        public override void SetAnimation(Item.Animations animation, int? frame = null, bool loop = false)
        {
        }

        protected override StepOnResults CharacterStepOn(Character character)
        {
            // The resistance check comes first, so resisting characters are neither hit nor
            // affected.
            if (CombatBuffManager.CheckMoveEffectFailed(character, CombatMoveType.NymphStickyBlob))
            {
                return StepOnResults.Continue;
            }

            CombatHitTypes hit = character.Hit(this.Move, this.ApplyAbility(), CombatWeaponTypes.None, null, this);
            if (character.Player)
            {
                // A player gets the effect and the blob is removed whatever the hit result was.
                character.StickyBlob();
                this.Deactivate();
            }

            // A landed hit stops the character with Cancel; a miss lets them continue.
            if (hit != CombatHitTypes.Miss)
            {
                return StepOnResults.Cancel;
            }
            return StepOnResults.Continue;
        }

        protected override void ReachDestination()
        {
            LandOnNode();
        }
    }
}
