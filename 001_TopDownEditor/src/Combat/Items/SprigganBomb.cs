/*
 * Implements a lobbed bomb that bounces on landing and, after 240 landed updates, plays its
 * explode animation and then explodes. Being hit, or being stepped on by a non-enemy, sets it off
 * at once, unless that character is a Spriggan using SprigganBristle. Explode shakes the camera,
 * plays sound and effect, hits any non-spriggan occupant and unsets the sprite. Update checks
 * exploded first, then exploding, then the idle countdown. After exploding it lingers for up to 15
 * updates, hitting non-spriggan occupants and deactivating on the first non-miss hit.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MonoProtoFramework;
using MonoProtoFramework.NewSprites;

namespace TopDownEditor.Combat.Items
{
    class SprigganBomb : Item
    {
        /// <summary>
        /// exploding: the explode animation is playing. exploded: Explode has run and the damage
        /// phase is active.
        /// </summary>
        private bool exploding;
        private bool exploded;
        private int painFrames;

        public SprigganBomb()
            : base(CombatItems.SprigganBomb, 128, 8, false, GroundTypes.Ground, ThrowTypes.Lob, CombatWeaponTypes.Fire)
        {
            Sprite.SetOrigin(new Vector2(80, 96));
            this.bounceSound = "Combat_Spriggan_BombBounce";
        }

        protected override void ResetForPool()
        {
            exploding = false;
            exploded = false;
            painFrames = 0;
        }

        protected override void Update()
        {
            if (this.exploded)
            {
                this.painFrames++;

                // Inflict explosion damage
                var victim = this.Node.GetCharacterAtNode(true);
                // Both spriggan types are spared and give null, as does an empty node.
                CombatHitTypes? result = (victim?.EntityType == CombatEntityType.Spriggan || victim?.EntityType == CombatEntityType.SprigganBig) ? null : victim?.Hit(this.Move, this.ApplyAbility(), CombatWeaponTypes.Explosion, null, this);

                // If inflict explosion damage hit, then end the explosion
                if (result != CombatHitTypes.Miss && result.HasValue)
                {
                    Deactivate();
                }

                // Caps the lingering damage phase at 15 updates.
                if (this.painFrames >= 15)
                {
                    Deactivate();
                }
            }
            else if (this.exploding)
            {
                // Returns right after Explode so the damage phase starts on the next update.
                if (this.Sprite.AnimationEnded("spriggan_bomb_explode"))
                {
                    this.Explode();
                    return;
                }
            }
            else
            {
                if (FramesLanded >= 240)
                {
                    this.exploding = true;
                    this.Sprite.SetAnimation(SpriteGroup, "spriggan_bomb_explode", false);
                    return;
                }

                // Re-set on every idle update; it loops, so the animation keeps playing.
                this.Sprite.SetAnimation(SpriteGroup, "spriggan_bomb", true);
            }
        }

        public override void SetAnimation(Item.Animations animation, int? frame = null, bool loop = false)
        {
        }

        protected override void Init()
        {
            this.Sprite.SetAnimation(SpriteGroup, "spriggan_bomb", true);
        }

        protected override Item.StepOnResults CharacterStepOn(Character character)
        {
            // Once exploded, or for enemies, stepping on the bomb does nothing.
            if (this.exploded || character.IsEnemy)
            {
                return StepOnResults.Continue;
            }

            // Set off by hitting a non-spriggan
            if (character.EntityType != CombatEntityType.Spriggan || !(character.Move?.MoveType == CombatMoveType.SprigganBristle))
            {
                this.Explode();
            }

            // Non-spriggans are stopped with Cancel; a spriggan walks on.
            if (character.EntityType != CombatEntityType.Spriggan)
            {
                return StepOnResults.Cancel;
            }
            return StepOnResults.Continue;
        }

        protected override void ReachDestination()
        {
            this.LandOnNode();
            // Gives an upward kick of 5 after landing.
            Bounce(new Vector2(0, -5));
            this.height = 0;
        }

        /// <summary>
        /// Any hit detonates the bomb at once.
        /// </summary>
        public override CombatHitTypes Hit(CombatMoveData move, CombatAbilityResults result, CombatWeaponTypes type, Character byChar = null, Item byItem = null, HitKnockbacks knockbackType = HitKnockbacks.Normal, float hitPitch = 0.0f, float knockbackMultiplier = 0.0f, bool ignoreDistance = false, bool hitStop = true)
        {
            this.Explode();
            return CombatHitTypes.Hit;
        }

        private void Explode()
        {
            BaseGame.camera.Shake(6);
            SoundManager.PlayTracked("Combat_Bomb_Explode", this.Position);
            Effect.StartEffect("spriggan_bomb_explode", this.Position + new Vector2(0, -40), NewSprite.Origins.MiddleCenter, SpriteEffects.None, 0, DrawLayer.FLYING);

            // Temporarily store the character
            this.Node.TempCharacter = this.Node.GetCharacterAtNode(true);

            // Can't hit spriggans
            if (this.Node.TempCharacter?.EntityType != CombatEntityType.Spriggan && this.Node.TempCharacter?.EntityType != CombatEntityType.SprigganBig)
            {
                // Inflict explosion damage
                this.Node.GetCharacterAtNode(true)?.Hit(this.Move, this.ApplyAbility(), CombatWeaponTypes.Explosion, null, this);
            }

            // Return the temporarily stored node char back to null so we don't break other things
            if (this.Node != null)
            {
                this.Node.TempCharacter = null;
            }

            // Clearing the animation hides the bomb, and exploded switches Update into the damage
            // phase.
            Sprite.UnsetAnimation();
            exploded = true;
        }
    }
}
