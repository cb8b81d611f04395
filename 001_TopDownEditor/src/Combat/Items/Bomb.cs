/*
 * Bomb item that is lobbed onto a node, burns a fuse and explodes, damaging the character there.
 * After landing it shows an idle animation, switches to a warning animation at 180 landed frames
 * and starts the explode animation at 240. When that animation ends, Explode runs, and any Hit on
 * the bomb explodes it at once. After exploding, it retries the hit each frame and deactivates on
 * the first non-miss result or after 15 frames.
 */
using MonoProtoFramework;
using TopDownEditor;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;

namespace TopDownEditor.Combat.Items
{
    class Bomb : Item
    {
        /// <summary>
        /// Looping fuse sound started in Init; StopFuseSound stops it and drops the reference, so a
        /// pooled reuse or a second stop does nothing.
        /// </summary>
        SoundEffectInstance fuseLoop;

        bool exploding;
        bool exploded;
        int painFrames;

        public Bomb() :
            base(CombatItems.Bomb, 128, 8, false, GroundTypes.Ground, ThrowTypes.Lob, CombatWeaponTypes.Fire, CollisionZones.Middle)
        {
            Sprite.SetOrigin(new Vector2(32, 42));

            bounceSound = "Combat_Bomb_Bounce";
        }

        protected override void ResetForPool()
        {
            exploding = false;
            exploded = false;
            painFrames = 0;

            StopFuseSound();
        }

        protected override void Update()
        {
            if (exploded)
            {
                painFrames++;
                // With no character at the node hitResult has no value, so only the 15-frame limit
                // ends the bomb.
                CombatHitTypes? hitResult = Node.GetCharacterAtNode()?.Hit(Move, ApplyAbility(), CombatWeaponTypes.Explosion, null, this, HitKnockbacks.Normal, 0, 1, false, true);
                if (hitResult.HasValue && hitResult.Value != CombatHitTypes.Miss)
                {
                    Deactivate();
                }

                if (painFrames >= 15)
                {
                    Deactivate();
                }
            }
            else if (exploding)
            {
                Sprite.SetAnimation(SpriteGroup, "bomb_explode", false);

                // The explode animation is set every frame while exploding, and Explode runs once
                // that animation reports its end.
                if (Sprite.AnimationEnded("bomb_explode"))
                {
                    Explode();
                }
            }
            else
            {
                if (FramesLanded >= 60 * 4)
                {
                    exploding = true;
                }
                else if (FramesLanded >= 60 * 3)
                {
                    Sprite.SetAnimation(SpriteGroup, "bomb_close", true);
                }
                else
                {
                    Sprite.SetAnimation(SpriteGroup, "bomb", true);
                }
            }
        }

        public override void SetAnimation(Animations animation, int? frame = null, bool loop = false) { }

        protected override void Init()
        {
            Sprite.SetAnimation(SpriteGroup, "bomb", false);

            SoundManager.PlaySound("Combat_Bomb_Light");
            fuseLoop = SoundManager.PlayLoopingSound("Combat_Bomb_Loop", 0.5f);
        }

        private void StopFuseSound()
        {
            fuseLoop?.Stop();
            fuseLoop = null;
        }

        protected override void ReachDestination()
        {
            LandOnNode();

            // Landing attaches the bomb to its node, then bounces it upward and resets its height
            // to ground level.
            Bounce(new Vector2(0, -5));
            height = 0;
        }

        /// <summary>
        /// Being struck by anything detonates the bomb immediately and always reports a hit.
        /// </summary>
        public override CombatHitTypes Hit(CombatMoveData move, CombatAbilityResults result, CombatWeaponTypes type, Character byChar = null, Item byItem = null, HitKnockbacks knockbackType = HitKnockbacks.Normal, float hitPitch = 0, float knockbackMultiplier = 0, bool ignoreDistance = false, bool hitStop = true)
        {
            Explode();
            return CombatHitTypes.Hit;
        }

        private void Explode()
        {
            BaseGame.camera.Shake(6);
            SoundManager.PlaySound("Combat_Bomb_Explode");
            Effect.StartEffect("bomb_ground_explosion", Position + new Vector2(0, -40), MonoProtoFramework.NewSprites.NewSprite.Origins.MiddleCenter, SpriteEffects.None, 0, DrawLayer.FLYING, true);

            StopFuseSound();

            // The visiting character sits in TempCharacter only for this one hit and is cleared
            // right after, so the slot does not outlive the explosion.
            Node.TempCharacter = Node.GetVisitingCharactertAtNode();
            Node.GetCharacterAtNode()?.Hit(Move, ApplyAbility(), CombatWeaponTypes.Explosion, null, this, HitKnockbacks.Normal, 0, 1, false, true);
            Node.TempCharacter = null;

            Sprite.UnsetAnimation();

            exploded = true;
        }
    }
}
