/*
 * Implements a sword that hovers 32 pixels above its node while a target marker is drawn on the
 * ground beneath it, and later plunges. Shake makes it bob. Plunge starts the plunge animation,
 * and it is also triggered automatically when the owner dies. During the plunge a stepping
 * character can be hit once. After the animation the sword fades over about 20 updates and
 * deactivates.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using MonoProtoFramework.NewSprites;
using System.Collections.Generic;

namespace TopDownEditor.Combat.Items
{
    class RemnantSword : Item
    {
        /// <summary>
        /// A separate ground-layer target marker, added to the draw list only while the sword is
        /// alive and not yet landed.
        /// </summary>
        private SpriteIDraw baseSprite;
        private bool shaking;
        private bool plunge;
        private bool impacted;
        private bool madeAttack;
        private float fade;

        public RemnantSword()
            : base(CombatItems.RemnantSword, 0, 0, false, GroundTypes.Tall, ThrowTypes.Manual, CombatWeaponTypes.Slash)
        {
            baseSprite = new SpriteIDraw();
            baseSprite.sprite.SetOrigin(new Vector2(76, 124));
            baseSprite.layer = DrawLayer.GROUND;

            baseSprite.sprite.SetAnimation(SpriteGroup, "remnant_sword_target", true);

            Sprite = new NewSprite(2);
            Sprite.SetOrigin(new Vector2(76, 124));
            this.DrawLayer = DrawLayer.PLAYER;

            CanStepOnWhenPassed = true;
        }

        public override void SetAnimation(Item.Animations animation, int? frame = null, bool loop = false)
        {
        }

        protected override void ResetForPool()
        {
            this.shaking = false;
            this.plunge = false;
            this.madeAttack = false;
            this.fade = 0.0f;
        }

        public override void AdditionalDrawObjects(List<IDraw> iDraws)
        {
            if (!this.landed && this.alive)
            {
                iDraws.Add(this.baseSprite);
            }
        }

        protected override void Init()
        {
            this.Sprite.SetAnimation(SpriteGroup, "remnant_sword_appear", false, true);

            SoundManager.Play("Combat_Remnant_Sword_Appear");
        }

        protected override void Update()
        {
            // Plunging drops the 32-pixel lift. Shaking adds a vertical offset of ((Frames / 2) %
            // 2) * 3.
            this.Position = Node.BasePosition + (plunge ? new Vector2(0, 0) : new Vector2(0, -32)) + (shaking ? new Vector2(0, (Frames / 2) % 2) * 3 : new Vector2(0, 0));


            // The marker is updated at the node's base position every update, even while it is not
            // drawn.
            baseSprite.sprite.Update(Node.BasePosition);
            Sprite.Color = Color.White * MathHelper.Clamp(1.0f - fade, 0.0f, 1.0f);

            // The !plunge guard keeps the plunge animation from restarting on every update after
            // the owner dies.
            if (!plunge && Owner.Dead)
            {
                Plunge();
            }

            if (plunge)
            {
                // Frame 1 is the impact: setting landed hides the marker, and the camera shakes
                // and the impact sound plays.
                if (this.Sprite.AnimationHitFrame(1))
                {
                    landed = true;
                    BaseGame.camera.Shake(4);
                    SoundManager.Play("Combat_Remnant_Sword_Impact");
                }
                if (this.Sprite.AnimationEnded())
                {
                    fade += 0.05f;
                }
            }

            if (this.fade >= 1.0f)
            {
                this.Deactivate();
            }
        }

        protected override StepOnResults CharacterStepOn(Character character)
        {
            // The attack window runs from frame 1 until the animation ends. madeAttack limits it
            // to one landed hit, while a miss leaves the sword free to hit the next character who
            // steps on it.
            if (this.plunge && !madeAttack && this.Sprite.Animation.CurrentFrame >= 1 && !Sprite.AnimationEnded())
            {
                var result = character.Hit(this.Move, this.ApplyAbility(), CombatWeaponTypes.Slash, null, this);
                if (result != CombatHitTypes.Miss)
                {
                    madeAttack = true;
                    return StepOnResults.Continue;
                }
            }
            return StepOnResults.Continue;
        }

        /// <summary>
        /// Only switches flags; the current animation keeps playing.
        /// </summary>
        public void Shake()
        {
            this.shaking = true;
            this.plunge = false;
        }

        public void Plunge()
        {
            this.shaking = false;
            this.plunge = true;
            Sprite.SetAnimation(SpriteGroup, "remnant_sword_plunge", false);
        }
    }
}
