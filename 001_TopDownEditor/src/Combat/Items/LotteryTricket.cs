/*
 * Implements a ticket item that slides from a point beside its owner onto its node with a
 * smoothstep, then waits there. Setup must run after the node is assigned, because it compares the
 * target node with this.Node and starts the movement. On the target node, the first player to step
 * on it is held in place and struck on frame 4 of the attack animation. On any other node, a
 * player stepping on it, or the 300-update timeout, just sets finished. Finished tickets play the
 * disappear animation and then deactivate.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MonoProtoFramework;
using MonoProtoFramework.NewSprites;
using System;
using System.Linq;
using TopDownEditor;

namespace TopDownEditor.Combat.Items
{
    class LotteryTricket : Item
    {
        private WaterHag owner;
        private float lerp;
        /// <summary>
        /// Set in Setup to 0.015 plus up to 0.0049, so the slide takes roughly 51 to 67 updates.
        /// </summary>
        private float lerpSpeed;
        private bool willAttack;
        private bool attack;
        private bool finished;
        private bool move;
        private int frames;
        private Character attackingCharacter;

        public LotteryTricket()
            : base(CombatItems.LotteryTricket, 128, 8, false, GroundTypes.Ground, ThrowTypes.Manual, CombatWeaponTypes.Slash)
        {
            Sprite.SetOrigin(new Vector2(49, 88));
        }

        protected override void ResetForPool()
        {
            owner = null;
            lerp = 0.0f;
            frames = 0;
            attack = false;
            finished = false;
            move = false;
            attackingCharacter = null;
        }

        protected override void Init()
        {
            this.Sprite.SetAnimation(SpriteGroup, "lottery_tricket_appear", false);
        }

        protected override void Update()
        {
            // The 120-update fallback runs only while move is false, that is, before Setup has
            // been called.
            if (move)
            {
                lerp = Math.Min(lerp + lerpSpeed, 1.0f);
            }
            else
            {
                if (frames > 120)
                {
                    attack = false;
                    finished = true;
                }
            }

            // Recomputed every update from the owner's current position, so the ticket follows the
            // owner until lerp reaches 1, where it sits exactly on the node's base position.
            this.Position = Vector2.SmoothStep(this.Owner.Position + new Vector2(-64, 8), this.Node.BasePosition, lerp);

            // The landed flag keeps LandOnNode to a single call on arrival.
            if (!this.landed && lerp >= 1.0f)
            {
                this.LandOnNode();
            }

            if (attack)
            {
                this.Sprite.SetAnimation(SpriteGroup, "lottery_tricket_attack", false);
                // Damage and camera shake happen only on hit frame 4, so once per attack
                // animation.
                if (this.Sprite.AnimationHitFrame(4))
                {
                    attackingCharacter?.Hit(this.Move, this.ApplyAbility(), CombatWeaponTypes.Slash, null, this);
                    BaseGame.camera.Shake(4);
                }
                // Repeated every attack update so the caught character is kept walking to this
                // node while the attack plays.
                attackingCharacter?.SetGoToNode(this.Node, 1.5f, float.MaxValue, Character.GoToModes.Normal);

                if (this.Sprite.AnimationEnded())
                {
                    // The held character is released to idle before the reference is cleared.
                    attackingCharacter?.SetState(Character.States.Idle, Character.SubStates.None);
                    attackingCharacter = null;
                    this.Sprite.SetAnimation(SpriteGroup, "lottery_tricket_idle", true);
                    attack = false;
                    finished = true;
                }
            }
            else if (finished)
            {
                this.Sprite.SetAnimation(SpriteGroup, "lottery_tricket_disappear", false);
                if (this.Sprite.AnimationEnded())
                {
                    this.Deactivate();
                }
            }
            else
            {
                // Idle starts only after the appear animation has ended and the slide is complete.
                if (this.Sprite.AnimationEnded("lottery_tricket_appear") && lerp >= 1.0f)
                {
                    this.Sprite.SetAnimation(SpriteGroup, "lottery_tricket_idle", true);
                }
            }

            this.frames++;
            // After 300 updates without an attack, the ticket finishes as soon as its current
            // animation reaches frame 7.
            if (!attack && frames >= 300)
            {
                if (this.Sprite.AnimationHitFrame(7))
                {
                    finished = true;
                }
            }
        }

        public override void SetAnimation(Item.Animations animation, int? frame = null, bool loop = false)
        {
        }

        public void Setup(CharacterNode attackTargetNode)
        {
            // Next(50) returns 0–49, so the speed ranges from 0.015 to 0.0199.
            lerpSpeed = 0.015f + BaseGame.randgenerator.Next(50) / 10000.0f;
            willAttack = (attackTargetNode == this.Node);
            this.DrawLayer = DrawLayer.GROUND;
            // An attacking ticket catches players from a 64 radius; other tickets use 8.
            this.StepOnCollisionRadius = willAttack ? 64 : 8;

            move = true;
        }

        protected override StepOnResults CharacterStepOn(Character character)
        {
            if (character is Player)
            {
                // Once finished or already holding someone, further players pass through.
                if (finished || attackingCharacter != null)
                {
                    return StepOnResults.Continue;
                }
                if (willAttack)
                {
                    attack = true;
                    attackingCharacter = character;
                    // HaltMovement stops the player on the ticket while the attack plays out.
                    return StepOnResults.HaltMovement;
                }
                else
                {
                    // A ticket that is not on the target node just disappears when a player
                    // touches it.
                    finished = true;
                }
                return StepOnResults.Continue;
            }
            return StepOnResults.Continue;
        }
    }
}
