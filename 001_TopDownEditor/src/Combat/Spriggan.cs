/*
 * Spriggan is a combat enemy with a small and a big form, each move driven by a per-frame state
 * machine. Every move enters the Custom state through DoMove, and Update sends it by move type to
 * one of three sub-state routines: Bristle, Spring Strike, or Spike Mulligan (which Stunning Bowl
 * shares). BigMode is the state they share. Spring Strike switches it on. Spike Mulligan reads it
 * to pick sprites, damage and sound, and clears it again once the roll has wrapped off screen. One
 * tracked sound handle is also shared: Update fades and stops it, and two moves start it.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MonoProtoFramework;
using MonoProtoFramework.NewSprites;
using System;
using System.Linq;
using TopDownEditor.Combat.Items;

namespace TopDownEditor.Combat
{
    class Spriggan : Character
    {
        /// <summary>
        /// Starts false. Set true during Spring Strike, and cleared only in the Post sub-state of
        /// Spike Mulligan. Update reads it every frame to pick the shadow, height, star offset and
        /// hit vocals.
        /// </summary>
        public bool BigMode { get; private set; }

        /// <summary>
        /// Reports the big entity type while BigMode is set, so the form the Spriggan is in shows
        /// through this value.
        /// </summary>
        public CombatEntityType EntityType => BigMode ? CombatEntityType.SprigganBig : CombatEntityType.Spriggan;

        public Spriggan(Combat combat, CharacterNode.Locations location)
            : base(Categories.Character, CombatEntityType.Spriggan, combat, location, 32, "shadow_spriggan_0")
        {
            // Base
            this.config.DeathType = DeathTypes.BounceBack;
            // Marks the Spriggan as light, with a bounce-back death and its death sound pushed 30
            // frames later than the base offset.
            this.config.Weight = Weights.Light;
            this.config.DeathSoundFrequency = 0;
            this.config.DeathSoundFrameOffset += 30;

            // Sprites
            this.SpriteGroup = "Combat/Characters/Spriggan";

            // Both sprites share the origin (80, 138), so swapping to the hit sprite does not
            // shift the drawn position.
            this.Sprite = new NewSprite(2).SetOrigin(new Vector2(80, 138));
            this.Sprite_Hit = new NewSprite(this.SpriteGroup, "spriggan_hit_0", 2).SetOrigin(this.Sprite.Origin);

            // Components
            this.HealthBar = new HealthBar(this);
        }

        // Custom moves
        private float rollVelocity = 0, rollVelocityY = 0;
        /// <summary>
        /// Single-hit latches: each attack tries to hit every frame of its window until one attempt
        /// does not miss, then stops.
        /// </summary>
        private bool springStrikeHit = false, rollHit = false;
        /// <summary>
        /// Holds either the Spring Strike transform sound or the looping big roll sound. While it
        /// is non-null, Update fades it and clears it.
        /// </summary>
        private SoundManager.TrackedSound bigRollSound;

        /// <summary>
        /// Every move takes the same entry into Custom/Pre. Update then picks the behaviour from
        /// Move.MoveType each frame.
        /// </summary>
        public override void DoMove()
        {
            CombatMoveType type = this.Move.MoveType;
            SetState(States.Custom, SubStates.Pre);
        }

        /// <summary>
        /// Hit, Dead and Parried all use the hit animation, and every other request falls back to
        /// idle. The "_big" variant is picked while BigMode is set.
        /// </summary>
        protected override string GetAnimation(Animations name)
        {
            switch (name)
            {
                case Animations.Hit:
                case Animations.Dead:
                    return BigMode ? "spriggan_hit_big" : "spriggan_hit";
                case Animations.Parried:
                    return BigMode ? "spriggan_hit_big" : "spriggan_hit";
                default:
                    return BigMode ? "spriggan_idle_big" : "spriggan_idle";
            }
        }

        /// <summary>
        /// Size-dependent values are rewritten every frame, so a change to BigMode shows up on the
        /// next update without other bookkeeping.
        /// </summary>
        protected override void Update()
        {
            Sprite_Shadow.sprite.SetSprite("Combat/Characters/Shadows", BigMode ? "shadow_spriggan_big_0" : "shadow_spriggan_0");
            Sprite_Shadow.sprite.SetOrigin(NewSprite.Origins.BottomCenter);

            StunnedStarsXOffset = BigMode ? -24 : -16;
            Height = BigMode ? 40 : 32;

            HitVocal = BigMode ? "Combat_Spriggan_BigHit" : "Combat_Spriggan_Hit";
            HitVocalDead = BigMode ? "Combat_Spriggan_BigKilled" : "Combat_Spriggan_Killed";

            if (bigRollSound != null)
            {
                bigRollSound.Update();

                // The sound fades by 0.01 per frame only while the Spriggan is left of the
                // target's base X or right of its own node's X. From full volume 1 it takes 100
                // such frames to reach zero.
                if (this.Position.X < this.TargetNode.BasePosition.X || this.Position.X > this.Node.BasePosition.X)
                {
                    bigRollSound.Volume -= 0.01f;
                }

                // Stopping and nulling the handle here means later frames skip this block. A dead
                // Spriggan silences it at once, even mid-fade.
                if (bigRollSound.Volume <= 0 || this.State == States.Dead)
                {
                    bigRollSound.Instance.Stop();
                    bigRollSound = null;
                }
            }

            switch (this.State)
            {
                case States.Dead:
                    bigRollSound?.Instance.Stop();
                    bigRollSound = null;
                    break;
                case States.Idle:
                    // Back on the ground the leftover sprite offset decays by 10% a frame, so 20
                    // becomes 18, then 16.2, settling toward zero rather than snapping.
                    this.config.GroundType = GroundTypes.Ground;
                    this.spriteOffset *= 0.9f;
                    this.SetAnimation(Animations.Idle, true);
                    bigRollSound?.Instance.Stop();
                    bigRollSound = null;
                    break;
                case States.Custom:
                    {
                        // Custom states
                        switch (this.Move.MoveType)
                        {
                            // The two move types share one routine. Only BigMode, not the move
                            // type, changes its sprites, weapon type and sounds.
                            case CombatMoveType.SprigganSpikeMulligan:
                            case CombatMoveType.SprigganStunningBowl:
                                this.UpdateSpikeMulligan();
                                break;
                            case CombatMoveType.SprigganBristle:
                                this.UpdateBristle();
                                break;
                            case CombatMoveType.SprigganSpringStrike:
                                this.UpdateSpringStrike();
                                break;
                        }
                    }
                    break;
                case States.Parried:
                case States.Campfire:
                case States.Revive:
                    // DEFAULT
                    break;
            }
        }

        /// <summary>
        /// Bristle crouches and grows spikes, walks to the target, leaves a bomb there, then walks
        /// home.
        /// </summary>
        private void UpdateBristle()
        {
            switch (this.SubState)
            {
                case SubStates.Pre:
                    {
                        // Stamina and the crouch sound fire only on counter 1. The spike sound
                        // lands at counter 20, partway through the non-looping spikes-out
                        // animation.
                        if (this.StateCounter == 1)
                        {
                            DepleteStamina(1);
                            SoundManager.PlayTracked("Combat_Spriggan_Crouch", this.Position);
                        }

                        if (this.StateCounter == 20)
                        {
                            SoundManager.PlayTracked("Combat_Spriggan_Spikes", this.Position);
                        }

                        this.Sprite.SetAnimation(this.SpriteGroup, "spriggan_spikes_out", false, false);
                        if (this.Sprite.AnimationEnded())
                        {
                            this.SetSubState(SubStates.GoToTarget);
                        }
                    }
                    break;
                case SubStates.GoToTarget:
                    {
                        // The last argument is true here, unlike in the other SetGoToNode calls in
                        // this class.
                        this.SetGoToNode(this.TargetNode, 0.5f, float.MaxValue, GoToModes.Normal, true);

                        if (!this.ReachedTarget)
                        {
                            this.Sprite.SetAnimation(this.SpriteGroup, "spriggan_idle_spikes", true, false);
                        }

                        // A separate check rather than an else, so the frame the target is reached
                        // switches straight to the bomb-placing animation.
                        if (this.ReachedTarget)
                        {
                            this.Sprite.SetAnimation(this.SpriteGroup, "spriggan_place_bomb", false, false);
                            if (this.Sprite.AnimationEnded())
                            {
                                // The sub-state is set before the bomb is made. The bomb is
                                // created on the target node, landed there, and then sent upward
                                // by a bounce of -5 in Y.
                                this.SetSubState(SubStates.Return);

                                Item bomb = Item.Get(this, this.Move, this.TargetNode, Item.CombatItems.SprigganBomb);
                                bomb.LandOnNode();
                                ((Items.SprigganBomb)bomb).Bounce(new Vector2(0, -5));
                            }
                        }
                    }
                    break;
                case SubStates.Return:
                    {
                        this.SetAnimation(Animations.Idle);

                        // The Spriggan stands idle while the counter is 15 or less before starting
                        // back toward its own node at speed 0.5.
                        if (this.StateCounter > 15)
                        {
                            this.SetGoToNode(this.Node, 0.5f);
                            if (this.ReachedTarget)
                            {
                                this.SetState(States.Idle);
                            }
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Spring Strike leaps in an arc onto the target, grows into the big form in mid-air,
        /// smashes down, and walks back big.
        /// </summary>
        private void UpdateSpringStrike()
        {
            switch (this.SubState)
            {
                case SubStates.Pre:
                    // HighFlying is held from the crouch until the smash animation ends.
                    this.config.GroundType = GroundTypes.HighFlying;
                    this.Sprite.SetAnimation(this.SpriteGroup, "spriggan_spring_crouch", false, false);
                    this.springStrikeHit = false;

                    // The Spriggan crouches for at least 30 frames and keeps waiting while any
                    // other combatant is acting. Stamina and the transform sound are taken only
                    // when the jump starts.
                    if (this.StateCounter >= 30 && this.AnyoneElseActive() == false)
                    {
                        this.SetSubState(SubStates.GoToTarget);
                        this.DepleteStamina(1);
                        // Storing the transform sound in bigRollSound hands it to Update, which
                        // fades and stops it.
                        this.bigRollSound = SoundManager.PlayTracked("Combat_Spriggan_SpringStrike_Transform", this.Position);
                        Effect.StartEffect("player_forward", this.Position + new Vector2(0, -48), NewSprite.Origins.BottomCenter, SpriteEffects.FlipHorizontally, 0, DrawLayer.FLYING, true);
                    }
                    break;
                case SubStates.GoToTarget:
                    {
                        this.SetGoToNode(this.TargetNode, 0.5f, 8, GoToModes.Charge);

                        // This is the horizontal gap from the target, positive while the Spriggan
                        // is still to its right. Below 156 it is treated as airborne and BigMode
                        // turns on for the rest of the move.
                        float distanceFrom = this.Position.X - this.TargetNode.Position(this).X;

                        if (distanceFrom < 156)
                        {
                            this.Sprite.SetAnimation(this.SpriteGroup, "spriggan_spring_air", false, false);
                            this.BigMode = true;
                        }
                        else
                        {
                            this.Sprite.SetAnimation(this.SpriteGroup, "spriggan_spring_jump", false, false);
                        }

                        // The sprite is drawn as a solid colour only while the gap is from 156 up
                        // to but not including 172, so it flashes briefly as the jump starts.
                        this.Sprite.SolidColor = distanceFrom >= 156 && distanceFrom < 172;

                        // This is the ratio of the remaining distance to the full distance between
                        // the two nodes. At the start the ratio is about 1, so sin(π)=0 and Y is
                        // -16. Halfway it is 0.5, so sin=1 and Y is -80, the peak. At the target
                        // it is 0, which gives -16 again.
                        float firstHalf = Vector2.Distance(this.Position, this.TargetNode.Position(this)) / Vector2.Distance(this.TargetNode.Position(this), this.Node.Position(this));
                        this.spriteOffset.Y = ((float)Math.Sin(firstHalf * Math.PI)) * -64 - 16;

                        if (this.ReachedTarget)
                        {
                            this.SetSubState(SubStates.Action);
                        }
                    }
                    break;
                case SubStates.Action:
                    {
                        this.spriteOffset = Vector2.Zero;

                        this.Sprite.SetAnimation(this.SpriteGroup, "spriggan_spring_smash", false, false);
                        // The landing sound and a strength-6 camera shake fire once, when the
                        // smash reaches frame 1.
                        if (this.Sprite.AnimationHitFrame(1))
                        {
                            SoundManager.PlayTracked("Combat_Spriggan_SpringStrike_Land", this.Position);
                            BaseGame.camera.Shake(6);
                        }

                        // The hit window is the smash's first three frames, 0 to 2. A miss is
                        // retried on the next frame of the window.
                        if (this.springStrikeHit == false && this.Sprite.Animation.CurrentFrame < 3)
                        {
                            CombatHitTypes hit = this.TargetNode.Hit(this.Move, this.ApplyAbility(), TopDownEditor.Combat.CombatWeaponTypes.Blunt, this);

                            if (hit != CombatHitTypes.Miss)
                            {
                                this.springStrikeHit = true;
                            }
                        }

                        if (this.Sprite.AnimationEnded())
                        {
                            this.config.GroundType = GroundTypes.Ground;
                            // The obstacle flag is cleared on landing, before the walk back.
                            this.PassedObstacle = false;
                            this.SetSubState(SubStates.Return);
                        }
                    }
                    break;
                case SubStates.Return:
                    {
                        // The Spriggan stays big for the trip home. This is slower than the other
                        // returns, at speed 0.3 capped at 12.
                        this.BigMode = true;

                        this.SetGoToNode(this.Node, 0.3f, 12);
                        this.SetAnimation(Animations.Idle);
                        if (this.ReachedTarget)
                        {
                            this.SetState(States.Idle);
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Spike Mulligan spins up and rolls left across the field through the target. It then
        /// either bounces back after a big-form parry, or wraps off the left edge and rolls in from
        /// the right.
        /// </summary>
        private void UpdateSpikeMulligan()
        {
            switch (this.SubState)
            {
                case SubStates.Pre:
                    {
                        if (this.StateCounter == 0)
                        {
                            DepleteStamina(1);
                        }

                        this.Sprite.SetAnimation(this.SpriteGroup, this.BigMode ? "spriggan_sonic_spin_big" : "spriggan_sonic_spin");

                        // The spin sound plays at counters 1, 11, 21 and 31. Its pitch rises as
                        // the counter grows, and big mode lowers it by 0.2; for example counter 21
                        // when big gives 0.21 − 0.2 = 0.01.
                        if ((this.StateCounter - 1) % 10 == 0 && this.StateCounter < 35)
                        {
                            SoundManager.PlayTracked("Combat_Spriggan_Spin", this.Position, 1, StateCounter / 100f + (BigMode ? -0.2f : 0));
                        }

                        if (this.StateCounter == 40)
                        {
                            // Hold the roll back while someone else is going
                            if (AnyoneElseActive())
                            {
                                // Dropping the counter to 29 delays the launch by another 11
                                // counts while others act. The spin sound at 31 repeats on each
                                // wait.
                                this.StateCounter = 29;
                                break;
                            }

                            this.SetSubState(SubStates.Action);
                            rollHit = false;
                            // The roll starts at -6 (leftward) with no vertical speed. Only the
                            // big form starts a looping roll sound, with no position, kept in
                            // bigRollSound.
                            rollVelocity = -6;
                            rollVelocityY = 0;
                            Effect.StartEffect("player_forward", this.Position + new Vector2(0, -48), NewSprite.Origins.BottomCenter, SpriteEffects.FlipHorizontally, 0, DrawLayer.FLYING, true);

                            SoundManager.PlayTracked("Combat_Spriggan_Launch", Position, 1, 0.5f);

                            if (BigMode)
                            {
                                bigRollSound = SoundManager.PlayTracked("Combat_Spriggan_BigRoll", null, 1, 0, loop: true);
                            }
                        }
                    }
                    break;
                case SubStates.Action:
                    {
                        // Automatic node movement is turned off here because Position is moved
                        // directly below.
                        this.GoToMode = GoToModes.None;
                        this.Sprite.SetAnimation(this.SpriteGroup, this.BigMode ? "spriggan_rolling_big" : "spriggan_rolling");

                        // Movement
                        this.rollVelocity = Math.Max(this.rollVelocity - 0.2f, -12);
                        // The roll eases toward the target's Y until it is more than 64 left of
                        // the target. Then it eases, a bit more gently, toward the PlayerMiddle
                        // node's Y.
                        bool goesToPlayer = this.Position.X < this.TargetNode.BasePosition.X - 64;
                        float targetY = goesToPlayer == false ? this.TargetNode.BasePosition.Y : this.Combat.GetNode(CharacterNode.Locations.PlayerMiddle).BasePosition.Y;
                        this.Position = new Vector2(this.Position.X + rollVelocity, VectorMath.VelocityMove(this.Position.Y, targetY, ref this.rollVelocityY, goesToPlayer ? 0.075f : 0.1f));

                        if (this.BigMode)
                        {
                            BaseGame.camera.Shake(2);
                        }

                        // A hit is tried whenever the roll is within 24 of the target's base
                        // position. The big form deals blunt damage with the last argument 5, the
                        // small form slash with 3.
                        if (this.rollHit == false && Vector2.Distance(this.Position, this.TargetNode.BasePosition) < 24)
                        {
                            CombatHitTypes hit = this.TargetNode.Hit(this.Move, this.ApplyAbility(), this.BigMode ? CombatWeaponTypes.Blunt : CombatWeaponTypes.Slash, this, null, HitKnockbacks.Normal, 0, this.BigMode ? 5 : 3);

                            if (hit != CombatHitTypes.Miss)
                            {
                                // Only a parry against the big form stops the roll and sends it
                                // home. A parried small roll counts like any other hit and keeps
                                // going.
                                if (this.BigMode && hit == CombatHitTypes.Parry)
                                {
                                    this.SetState(States.Custom, SubStates.Return);

                                    BaseGame.HitStop(10);
                                    BaseGame.camera.Shake(6);
                                    this.SetAnimation(Animations.Hit);
                                }
                                else
                                {
                                    this.rollHit = true;
                                    BaseGame.camera.Shake(this.BigMode ? 6 : 4);
                                }
                            }
                        }

                        // Passing X -100 wraps the Spriggan to X 1300 for the Post sub-state,
                        // where it comes back in from the right.
                        if (this.Position.X < -100)
                        {
                            this.Position = new Vector2(1300, this.Position.Y);
                            this.SetSubState(SubStates.Post);
                        }

                        this.CheckStepOnItem();
                    }
                    break;
                case SubStates.Return:
                    {
                        this.SetAnimation(Animations.Hit);
                        this.SetGoToNode(this.Node, 0.5f);
                        if (this.ReachedTarget)
                        {
                            this.SetState(States.Idle);
                        }
                    }
                    break;
                // The wrap-around ends the big form.
                case SubStates.Post:
                    {
                        this.BigMode = false;

                        this.Sprite.SetAnimation(this.SpriteGroup, "spriggan_rolling");
                        // This reuses the roll velocities left over from Action, so the X speed is
                        // already near its cap of 12 as it eases back to the node.
                        this.Position = new Vector2(VectorMath.VelocityMove(this.Position.X, this.Node.BasePosition.X, ref this.rollVelocity, 0.1f, 12), VectorMath.VelocityMove(this.Position.Y, this.Node.BasePosition.Y, ref this.rollVelocityY, 0.075f));

                        // The Spriggan snaps onto the node once it is within 2 units to the right
                        // of it. This keeps the eased X from creeping in forever.
                        if (this.Position.X <= this.Node.BasePosition.X + 2)
                        {
                            this.Position = this.Node.BasePosition;
                            this.SetAnimation(Animations.Idle);
                            this.SetState(States.Idle);
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// An item attack whose owner is not the player is turned off and counts as a miss. When
        /// there is no item, byItem?.Owner.Player is null, which is not false, so the base handling
        /// runs.
        /// </summary>
        public override CombatHitTypes OverrideHit(CombatMoveData move, CombatAbilityResults result, CombatWeaponTypes type, Character byChar = null, Item byItem = null, HitKnockbacks knockbackType = HitKnockbacks.Normal)
        {
            if (byItem?.Owner.Player == false)
            {
                byItem.Deactivate();
                return CombatHitTypes.Miss;
            }

            return base.OverrideHit(move, result, type, byChar, byItem, knockbackType);
        }
    }
}
