/*
 * Fachen is a combat enemy built on Character. The constructor sets its sprites and death
 * settings, and sets how many hops Spring Bunion makes from the combat level. DoMove sends Club
 * Sandwich through the inherited melee path and starts the other moves in the Custom state. Each
 * frame, Update picks a branch by State; in Custom it then picks a per-move state machine by move
 * type, each stepped by SubState and StateCounter. The nested ThrowClub projectile is added to the
 * draw list by AdditionalDrawObjects and updated at the end of every Fachen Update, and it returns
 * Fachen to Idle when it flies home.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MonoProtoFramework;
using MonoProtoFramework.NewSprites;
using System.Linq;

namespace TopDownEditor.Combat
{
    internal class Fachen : Character
    {
        /// <summary>
        /// A projectile that is reused for every throw: UpdateStraightMaceFlush creates it once and
        /// calls Start for each throw. While its state is None it makes no sound, does not move, is
        /// not drawn and does no hit checks.
        /// </summary>
        private class ThrowClub : IDraw
        {
            /// <summary>
            /// Out flies toward owner.TargetNode. Return and Parried both fly back to owner.Node;
            /// Parried also skips hit checks and begins its return at speed 10.
            /// </summary>
            private enum States
            {
                None,
                Out,
                Wait,
                Return,
                Parried
            }
            
            private Vector2 position;
            /// <summary>
            /// Velocity kept across frames and passed by ref into VectorMath.VelocityMove while the
            /// club flies out.
            /// </summary>
            private Vector2 outVelocity;
            /// <summary>
            /// Return speed in pixels per frame; it grows by 0.15 each frame so the club speeds up
            /// on its way home.
            /// </summary>
            private float returnVelocity;
            private NewSprite sprite;
            private States state = States.None;
            private CombatMoveData move;

            private Fachen owner;
            /// <summary>
            /// Frames left before the next hit check; it is set to 15 after any result other than
            /// Miss, so a club held within 32 pixels of the target does not hit every frame.
            /// </summary>
            private int cooldown;
            /// <summary>
            /// Counts frames while the club is active and is only read modulo 20 to time the swing
            /// sounds.
            /// </summary>
            private int frames;

            /// <summary>
            /// Copies the owner's sprite origin so the club is placed the same way as Fachen's own
            /// sprite.
            /// </summary>
            public ThrowClub(Fachen owner) 
            {
                this.owner = owner;
                this.sprite = new NewSprite();
                this.sprite.SetAnimation(owner.SpriteGroup, "fachen_spinning_club", true);
                this.sprite.SetOrigin(owner.Sprite.Origin);
            }

            /// <summary>
            /// Called once per throw. The club starts 20 pixels above the given position. Both
            /// velocities are zeroed so speed from an earlier throw does not carry into this one.
            /// </summary>
            public void Start(Vector2 position, CombatMoveData move)
            {
                this.move = move;
                this.sprite.SetAnimation(owner.SpriteGroup, "fachen_spinning_club", true);
                this.sprite.SetOrigin(owner.Sprite.Origin);

                this.state = States.Out;
                this.position = position + new Vector2(0, -20);
                this.returnVelocity = 0f;
                this.outVelocity = Vector2.Zero;
            }
            
            public void Update()
            {
                if (state != States.None)
                {
                    frames++;
                    // Grows with the distance from the owner and is clamped to the range 0 to 0.6.
                    // For example, 200 pixels gives 0.5, and anything past 240 pixels gives 0.6.
                    // It is added to the swing sound's second numeric argument.
                    var distanceLerp = MathHelper.Clamp(Vector2.Distance(this.owner.Position, this.position) / 400f, 0f, 0.6f);

                    // Two swing sounds alternate 10 frames apart in each 20-frame cycle, and their
                    // second numeric argument differs by 0.2.
                    if (frames % 20 == 0)
                    {
                        SoundManager.PlayTracked("Combat_Fachen_Swing", this.position, 0.5f, 0.2f + distanceLerp, false, null, 0, 0);
                    }
                    else if (frames % 20 == 10)
                    {
                        SoundManager.PlayTracked("Combat_Fachen_Swing", this.position, 0.5f, 0.4f + distanceLerp, false, null, 0, 0);
                    }
                }

                Vector2 target = Vector2.Zero;

                switch (state)
                {
                    case States.Out:
                        target = this.owner.TargetNode.BasePosition;

                        // Approach rate for VelocityMove; it rises from 0.08 to 0.2 once the club
                        // is within 32 pixels, so it closes in sharply near the target.
                        float velocity = 0.08f;
                        if (Vector2.Distance(this.position, target) < 32f)
                        {
                            velocity = 0.2f;
                        }

                        this.position = VectorMath.VelocityMove(this.position, target, ref this.outVelocity, velocity, 1f);
                        // Arriving within 1 pixel of the target goes straight to Return.
                        if (Vector2.Distance(this.position, target) < 1f)
                        {
                            state = States.Return;
                        }
                        break;
                    case States.Return:
                    case States.Parried:
                        this.returnVelocity += 0.15f;
                        target = this.owner.Node.BasePosition;

                        // The step is capped at the remaining distance, so the club cannot
                        // overshoot the owner. For example, 0.6 pixels left with a speed of 0.75
                        // moves it exactly 0.6.
                        float distance = Math.Min(this.returnVelocity, Vector2.Distance(this.position, target));
                        this.position += VectorMath.Move(VectorMath.AngleBetween(this.position, target), distance);
                        // Arriving home ends the whole move: the owner goes back to Idle and the
                        // club becomes inactive, which hides it.
                        if (Vector2.Distance(this.position, target) < 1f)
                        {
                            this.owner.SetState(Character.States.Idle);
                            this.state = States.None;
                        }
                        break;
                }

                if (cooldown > 0)
                {
                    cooldown--;
                }
                else 
                {
                    // Hits are checked in both Out and Return, whenever the club is within 32
                    // pixels of the target node's base. A parried club never hits.
                    if (state != States.None && state != States.Parried && Vector2.Distance(this.position, this.owner.TargetNode.BasePosition) < 32f)
                    {
                        var character = this.owner.TargetNode.GetCharacterAtNode(true);
                        // The character must exist and ReachedNode must be true for the target
                        // node with 0.5, or the club passes by without a hit.
                        if (character != null && character.ReachedNode(this.owner.TargetNode, 0.5f))
                        {
                            var hit = this.owner.TargetNode.GetCharacterAtNode(true).Hit(move, this.owner.ApplyAbility(this.move, this.owner.TargetNode), CombatWeaponTypes.Blunt, null, null, HitKnockbacks.None, 0, 1f, false);
                            // A clean Hit shakes the camera and plays a hit sound. Any other
                            // non-Miss result also adds a 5-frame hit stop, and a Parry sends the
                            // club home fast and unable to hit.
                            if (hit == CombatHitTypes.Hit)
                            {
                                BaseGame.camera.Shake(4f);
                                SoundManager.PlaySound("Combat_Sword_Hit", 1f, 0f);
                                cooldown = 15;
                            }
                            else if (hit != CombatHitTypes.Miss)
                            {
                                BaseGame.HitStop(5);
                                BaseGame.camera.Shake(4f);

                                if (hit == CombatHitTypes.Parry)
                                {
                                    this.returnVelocity = 10f;
                                    this.state = States.Parried;
                                }

                                cooldown = 15;
                            }
                        }
                    }
                }

                sprite.Update(this.position);
            }
            
            PaletteSwapInstance IDraw.PaletteSwapInstance()
            {
                return null;
            }

            public int GetAddress()
            {
                return 0;
            }

            /// <summary>
            /// Returns the club's current Y as an integer.
            /// </summary>
            public virtual int GetMaxHeight()
            {
                return (int)position.Y;
            }

            public int GetLayer()
            {
                return 1;
            }

            public virtual void Draw(BaseGame game)
            {
                // Hidden while inactive or once the owner is DeadAndGone, so a club in flight
                // vanishes along with the owner.
                if (state != States.None && !owner.DeadAndGone)
                {
                    sprite.Draw();
                }
            }

            public bool IsOnScreen()
            {
                return true;
            }

            public void DrawPartial(BaseGame game, int mistHeight)
            {
            }
        }

        /// <summary>
        /// Stopped and set to null when Fachen enters the Parried state.
        /// </summary>
        Effect effectSlash = null;

        /// <summary>
        /// Created the first time Straight Mace Flush throws, then reused.
        /// </summary>
        private ThrowClub club = null;

        /// <summary>
        /// Start point of the current Spring Bunion hop; it is recorded in Pre and again at each
        /// landing.
        /// </summary>
        private Vector2 springBunionLastPosition;

        /// <summary>
        /// Progress of the Flat Footed jump, from 0 at the home node to 1 at the target. It rises
        /// in GoToTarget and falls in Return, 0.05 per frame, so each leg takes about 20 frames.
        /// </summary>
        private float flatFootedLerp = 0f;

        /// <summary>
        /// Landings counted in the current Spring Bunion.
        /// </summary>
        private int springBunionBounces = 0;
        private int springBunionMaxBounces = 0;
        /// <summary>
        /// Bounce index that has already dealt a hit or block, so each hop connects at most once.
        /// It is -1 before the first hop.
        /// </summary>
        private int springBunionLastHitBounce = 0;
        /// <summary>
        /// Hop progress from 0 to 1. It rises 0.018 per frame, so it first reaches 1 on frame 56
        /// (56 × 0.018 = 1.008).
        /// </summary>
        private float springBunionLerp = 0f;

        public Fachen(Combat combat, CharacterNode.Locations location, bool elite = false)
            : base(Categories.Character, 
                  elite ? CombatEntityType.EliteFachen : CombatEntityType.Fachen, 
                  combat, 
                  location, 
                  54, 
                  "shadow_fachen_0")
        {
            this.config.DeathType = DeathTypes.BounceBack;
            this.config.Weight = Weights.Medium;
            this.config.DeathSoundFrequency = 0f;
            // Adds 30 to the inherited death sound frame offset rather than replacing it.
            this.config.DeathSoundFrameOffset += 30;
            this.config.MeleeDelayAtBase = 30;
            this.config.MeleeDelayAtTarget = 10;

            this.StunnedStarsXOffset = -10;

            this.SpriteGroup = "Combat/Characters/Fachen";
            this.Sprite = new NewSprite();

            this.Sprite.SetOrigin(new Vector2(70, 120));
            this.Sprite_Hit = new NewSprite("Combat/Characters/Fachen", "fachen_get_hit_0").SetOrigin(this.Sprite.Origin);

            this.SetAnimation(Animations.Idle, false, false);
            // Starts the idle animation at a random point between 0 and 0.99, so several Fachens
            // do not animate in step.
            this.Sprite.Animation.SetFrameLerp((float)(BaseGame.randgenerator.Next(100) / 100.0f), this.Sprite);

            this.HitVocal = "Combat_Fachen_Hurt";
            this.HitVocalDead = "Combat_Fachen_Killed";

            this.HealthBar = new HealthBar(this, false, null, elite);

            // Elite Fachens get a palette swap, and the hit sprite shares the same instance so
            // both sprites use the same colors.
            if (elite)
            {
                this.Sprite.PaletteSwap = new PaletteSwapInstance("EliteFachen");
                this.Sprite.PaletteSwap.Set(0, 1);

                this.Sprite_Hit.PaletteSwap = this.Sprite.PaletteSwap;
            }

            // Sets the Spring Bunion hop count by level. Level 10 gives 7 and level 9 gives 6. Any
            // other level of 7 or more gives 5, so level 8 or 11 gives 5. Levels 4 to 6 give 4,
            // and anything lower gives 3.
            switch (combat.CurrentLevel)
            {
                case 10:
                    springBunionMaxBounces = 7;
                    break;
                case 9:
                    springBunionMaxBounces = 6;
                    break;
                default:
                    if (combat.CurrentLevel >= 7)
                    {
                        springBunionMaxBounces = 5;
                    }
                    else if (combat.CurrentLevel >= 4)
                    {
                        springBunionMaxBounces = 4;
                    }
                    else
                    {
                        springBunionMaxBounces = 3;
                    }
                    break;
            }
        }

        /// <summary>
        /// Adds the club whenever it exists, even when inactive; ThrowClub.Draw hides it itself.
        /// </summary>
        public override void AdditionalDrawObjects(List<IDraw> iDraws)
        {
            if (this.club != null)
            {
                iDraws.Add(this.club);
            }
        }

        /// <summary>
        /// Club Sandwich uses the inherited melee flow, which the Melee case in Update adds sounds
        /// and the hit to. The other three moves enter Custom at Pre. Flat Footed first retargets
        /// to the ObstacleMiddle node, so it jumps onto that node instead of the chosen target.
        /// </summary>
        public override void DoMove()
        {
            switch (this.Move.MoveType)
            {
                case CombatMoveType.FachenClubSandwich:
                    this.Melee(null, true, false, false, false);
                    break;
                case CombatMoveType.FachenSpringBunion:
                    this.SetState(States.Custom, SubStates.Pre);
                    break;
                case CombatMoveType.FachenStraightMaceFlush:
                    this.SetState(States.Custom, SubStates.Pre);
                    break;
                case CombatMoveType.FachenFlatFlooted:
                    this.TargetNode = this.Combat.GetNode(CharacterNode.Locations.ObstacleMiddle);

                    this.SetState(States.Custom, SubStates.Pre);
                    break;
            }
        }

        protected override string GetAnimation(Animations name)
        {
            switch (name)
            {
                case Animations.PreMelee:
                    return "fachen_attack_pre";
                case Animations.Run:
                    return "fachen_attack_jump";
                case Animations.Melee:
                    return "fachen_attack_action";
                case Animations.Dead:
                case Animations.Hit:
                    return "fachen_get_hit";
                case Animations.Parried:
                    return "fachen_parry";
                case Animations.ThrowItem:
                    return "hob_throw_bomb";
                default:
                    return "fachen_idle";
            }
        }

        protected override void Update()
        {
            switch (this.State)
            {
                case States.Idle:
                    this.config.GroundType = GroundTypes.Ground;
                    this.SetAnimation(Animations.Idle);

                    // One footstep sound per idle loop, on animation frame 6.
                    if (this.Sprite.AnimationHitFrame(6))
                    {
                        SoundManager.PlayTracked("Footstep_Run_Interior", this.Position, 0.25f, 0f, false, null, 0, 0);
                    }
                    break;

                case States.Parried:
                    this.effectSlash?.Stop();
                    this.effectSlash = null;
                    break;

                // UpdateMelee from the base class runs first. This block only changes GroundType,
                // plays sounds and applies the hit at the right frames.
                case States.Melee:
                    this.UpdateMelee();

                    switch (this.SubState)
                    {
                        case SubStates.Pre:
                            // HighFlying during Pre; GroundType is reset to Ground in Action and
                            // Idle.
                            this.config.GroundType = GroundTypes.HighFlying;

                            if (this.StateCounter == 1)
                            {
                                SoundManager.PlayTracked("Combat_Fachen_Creak", this.Position, 1f, 0f, false, null, 0, 0);
                            }
                            break;

                        case SubStates.GoToTarget:
                            if (this.StateCounter == 1)
                            {
                                SoundManager.PlayTracked("Combat_Fachen_Spring", this.Position, 1f, 0f, false, null, 0, 0);
                                SoundManager.PlayTracked("Combat_Fachen_Breathe", this.Position, 1f, 0f, false, null, 0, 0);
                            }

                            SetAnimation(Animations.Run, false);

                            if (this.StateCounter == 0)
                            {
                                Effect.StartEffect("player_forward", this.Position + new Vector2(0f, -56f), NewSprite.Origins.BottomCenter, SpriteEffects.FlipHorizontally, 0, DrawLayer.FLYING, true);
                            }
                            break;

                        case SubStates.Action:
                            this.PassedObstacle = false;
                            this.config.GroundType = GroundTypes.Ground;

                            if (this.StateCounter == 1)
                            {
                                SoundManager.PlayTracked("Combat_Fachen_Swing", this.Position, 1f, 1f, false, null, 0, 0);
                            }

                            // The hit lands MeleeDelayAtTarget frames into Action, which the
                            // constructor sets to 10. The camera shakes by 6 on a clean hit and by
                            // 4 for any other result, Miss included. The smash sound plays in
                            // every case.
                            if (this.StateCounter == config.MeleeDelayAtTarget)
                            {
                                var hit = TargetNode.Hit(Move, ApplyAbility(), CombatWeaponTypes.Blunt, this, null, HitKnockbacks.Normal, 0f, 1.0f, false);
                                
                                if (hit != CombatHitTypes.Miss)
                                {
                                    BaseGame.camera.Shake(hit == CombatHitTypes.Hit ? 6f : 4f);
                                }
                                else
                                {
                                    BaseGame.camera.Shake(4f);
                                }

                                SoundManager.PlayTracked("Combat_Fachen_Smash", this.Position, 1f, 0f, false, null, 0, 0);
                            }
                            break;
                    }
                    break;

                case States.Custom:
                    // Any move type not listed falls back to Straight Mace Flush.
                    switch (Move.MoveType)
                    {
                        case CombatMoveType.FachenStraightMaceFlush:
                        default:
                            this.UpdateStraightMaceFlush();
                            break;

                        case CombatMoveType.FachenFlatFlooted:
                            this.UpdateFlatFooted();
                            break;
                        case CombatMoveType.FachenSpringBunion:
                            this.UpdateSpringBunion();
                            break;
                    }
                    break;
            }

            // Runs every frame whatever Fachen's state, so a club in flight keeps moving while
            // Fachen is hit or parried.
            this.club?.Update();
        }

        /// <summary>
        /// During Pre's first two frames, StateCounter is set back to 1 while AnyoneElseActive is
        /// true, which holds Fachen until no one else is active. After that, the throw animation
        /// plays, with sounds on frame 6. Frame 7 launches the club, spends one stamina and moves
        /// to GoToTarget. No sub-state after Pre has handling here, so the move ends only when the
        /// club returns and sets Idle.
        /// </summary>
        private void UpdateStraightMaceFlush()
        {
            switch (this.SubState)
            {
                case SubStates.Pre:
                    if (this.StateCounter <= 2)
                    {
                        if (AnyoneElseActive())
                        {
                            this.StateCounter = 1;
                            break;
                        }
                    }
                    else
                        {
                        Sprite.SetAnimation(SpriteGroup, "fachen_throw");

                        if (Sprite.AnimationHitFrame(6))
                        {
                            SoundManager.PlayTracked("Combat_Fachen_Grunt", this.Position, 1f, 0.2f, false, null, 0, 0);
                            SoundManager.PlayTracked("Combat_Fachen_Swing", this.Position, 1f, 0f, false, null, 0, 0);
                        }

                        if (Sprite.AnimationHitFrame(7))
                        {
                            SetSubState(SubStates.GoToTarget);

                            if (club == null)
                            {
                                club = new ThrowClub(this);
                            }

                            club.Start(this.Position, this.Move);
                            this.DepleteStamina(1);
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// GoToMode is set to None every frame, and Position is set directly from flatFootedLerp.
        /// The order is Pre, then GoToTarget, Action, Return and Post, each moving on when an
        /// animation ends or the lerp hits its limit.
        /// </summary>
        private void UpdateFlatFooted()
        {
            GoToMode = GoToModes.None;

            switch (SubState)
            {
                case SubStates.Pre:
                    if (StateCounter == 1)
                    {
                        SoundManager.PlayTracked("Combat_Fachen_Creak", this.Position, 1f, 0f, false, null, 0, 0);
                    }

                    // Reset every frame of Pre, so the jump always starts from 0 whenever
                    // GoToTarget begins.
                    flatFootedLerp = 0f;

                    Sprite.SetAnimation(SpriteGroup, "fachen_jump_forward_pre");
                    if (Sprite.AnimationEnded())
                    {
                        SetSubState(SubStates.GoToTarget);
                        SoundManager.PlayTracked("Combat_Fachen_Spring", this.Position, 1f, 0f, false, null, 0, 0);
                    }
                    break;

                case SubStates.GoToTarget:
                    Sprite.SetAnimation(SpriteGroup, "fachen_jump_forward_air");

                    flatFootedLerp += 0.05f;
                    // The outward leg ends at TargetNode.Position(this, true), while the return
                    // leg below lerps against TargetNode.BasePosition. The two legs can therefore
                    // follow different paths.
                    Position = Vector2.Lerp(Node.BasePosition, TargetNode.Position(this, true), flatFootedLerp);

                    // Landing shakes the camera, spends one stamina and deactivates any item on
                    // the target node.
                    if (flatFootedLerp >= 1f)
                    {
                        SetSubState(SubStates.Action);
                        BaseGame.camera.Shake(4f);

                        Sprite.SetAnimation(SpriteGroup, "fachen_jump_forward_land");
                        DepleteStamina(1);

                        if (TargetNode.Item != null)
                        {
                            TargetNode.Item.Deactivate();
                        }

                        SoundManager.PlayTracked("Combat_Fachen_Smash", this.Position, 1f, -0.5f, false, null, 0, 0);
                    }
                    break;

                case SubStates.Action:
                    // After landing, the land animation plays first, then the pre animation as a
                    // crouch before the jump back. Return starts when that pre animation ends.
                    if (Sprite.AnimationEnded("fachen_jump_forward_land"))
                    {
                        Sprite.SetAnimation(SpriteGroup, "fachen_jump_forward_pre");
                        SoundManager.PlayTracked("Combat_Fachen_Creak", this.Position, 1f, 0f, false, null, 0, 0);
                    }

                    if (Sprite.AnimationEnded("fachen_jump_forward_pre"))
                    {
                        SetSubState(SubStates.Return);
                        SoundManager.PlayTracked("Combat_Fachen_Spring", this.Position, 0.5f, 0.2f, false, null, 0, 0);
                    }
                    break;

                case SubStates.Return:
                    Sprite.SetAnimation(SpriteGroup, "fachen_jump_forward_air");

                    flatFootedLerp -= 0.05f;
                    Position = Vector2.Lerp(Node.BasePosition, TargetNode.BasePosition, flatFootedLerp);

                    // At 0 Fachen is back on its own node; it plays the return animation, and Post
                    // waits for it to end before going Idle.
                    if (flatFootedLerp <= 0f)
                    {
                        Sprite.SetAnimation(SpriteGroup, "fachen_jump_forward_return");
                        SetSubState(SubStates.Post);
                        SoundManager.PlayTracked("Combat_Fachen_Smash", this.Position, 1f, 0f, false, null, 0, 0);
                        BaseGame.camera.Shake(2f);
                    }
                    break;

                case SubStates.Post:
                    if (Sprite.AnimationEnded())
                    {
                        SetState(States.Idle);
                    }
                    break;
            }

            // Lifts the sprite in an arc without moving Position. Out, sin(lerp·π)·-64 peaks at 64
            // pixels up when lerp is 0.5; at 0.25 it is about -45. The return arc uses -32, half
            // the height.
            if (SubState == SubStates.GoToTarget)
            {
                spriteOffset = new Vector2(0f, (float)Math.Sin(flatFootedLerp * MathHelper.Pi) * -64f);
            }
            else if (SubState == SubStates.Return)
            {
                spriteOffset = new Vector2(0f, (float)Math.Sin(flatFootedLerp * MathHelper.Pi) * -32f);
            }
            else
            {
                spriteOffset = Vector2.Zero;
            }
        }

        /// <summary>
        /// Fachen hops repeatedly toward the player side, with Position lerped from
        /// springBunionLastPosition to TargetNode. After each landing the target steps toward the
        /// player's node. Once the bounce count reaches springBunionMaxBounces, the target becomes
        /// Fachen's own node for a final hop home.
        /// </summary>
        private void UpdateSpringBunion()
        {
            GoToMode = GoToModes.None;

            switch (SubState)
            {
                case SubStates.Pre:
                    if (StateCounter == 1)
                    {
                        SoundManager.PlayTracked("Combat_Fachen_Creak", this.Position, 1f, 0f, false, null, 0, 0);
                    }

                    // These resets repeat every frame of Pre, so a fresh Spring Bunion always
                    // starts with zero bounces, no recorded hit and a hop start at the current
                    // position.
                    springBunionBounces = 0;
                    springBunionLastHitBounce = -1;
                    springBunionLerp = 0f;

                    Sprite.SetAnimation(SpriteGroup, "fachen_into_bounce");
                    this.springBunionLastPosition = this.Position;

                    // Takeoff waits for both the end of the into-bounce animation and no other
                    // active combatant; only then is one stamina spent.
                    if (this.Sprite.AnimationEnded() && !AnyoneElseActive())
                    {
                        this.DepleteStamina(1);
                        this.SetSubState(SubStates.Action);

                        SoundManager.PlayTracked("Combat_Fachen_Spring", this.Position, 1f, 0f, false, null, 0, 0);
                        SoundManager.PlayTracked("Combat_Fachen_Breathe", this.Position, 1f, 0f, false, null, 0, 0);
                    }
                    break;

                case SubStates.Action:
                    this.springBunionLerp += 0.018f;
                    this.Position = Vector2.Lerp(this.springBunionLastPosition, this.TargetNode.BasePosition, MathHelper.Clamp(this.springBunionLerp, 0f, 1f));

                    int valueFrom = 80;
                    int valueTo = 80;
                    // Vertical sprite offset, computed as 80 - sin(t·π)·160 with t clamped to
                    // 0..1. It gives +80 at t = 0, -80 at t = 0.5 and +80 again at t = 1.
                    this.spriteOffset = new Vector2(0, valueFrom - (float)Math.Sin(MathHelper.Clamp(this.springBunionLerp, 0f, 1f) * MathHelper.Pi) * (valueFrom + valueTo));

                    if (this.springBunionLerp >= 1f)
                    {
                        // The animation name tells the first landing frame from the later squish
                        // frames, so the shake and smash sound happen once per landing. The second
                        // numeric argument is 0.25 for the landing at home and 0.5 for the others.
                        if (Sprite.Animation.Name != "fachen_bounce_squish")
                        {
                            BaseGame.camera.Shake(4f);
                            SoundManager.PlayTracked("Combat_Fachen_Smash", this.Position, 1f, this.TargetNode == this.Node ? 0.25f : 0.5f, false, null, 0, 0);
                        }

                        Sprite.SetAnimation(SpriteGroup, "fachen_bounce_squish");
                        if (Sprite.AnimationEnded())
                        {
                            // Landing on its own node finishes the move. Otherwise the next hop
                            // starts from here, with the lerp set back to 0.
                            if (this.TargetNode == this.Node)
                            {
                                this.SetSubState(SubStates.Post);
                                this.Sprite.SetAnimation(SpriteGroup, "fachen_stand");
                                this.spriteOffset = Vector2.Zero;
                            }
                            else 
                            {
                                springBunionLerp = 0f;
                                springBunionLastPosition = Position;

                                // When the player is not at the target's location, the target
                                // moves one step closer: PlayerTop or PlayerBottom becomes
                                // PlayerMiddle, and PlayerMiddle becomes the player's own node.
                                if (Combat.Player.Node.Location != this.TargetNode.Location)
                                {
                                    switch (this.TargetNode.Location)
                                    {
                                        case CharacterNode.Locations.PlayerTop:
                                        case CharacterNode.Locations.PlayerBottom:
                                            TargetNode = Combat.GetNode(CharacterNode.Locations.PlayerMiddle);
                                            break;
                                        case CharacterNode.Locations.PlayerMiddle:
                                            TargetNode = Combat.Player.Node;
                                            break;
                                    }
                                }

                                // Clears the squish animation so the stretch animation set below
                                // on this same frame starts fresh.
                                Sprite.UnsetAnimation();

                                this.springBunionBounces++;
                                // Triggers once the bounce count equals the maximum. With a
                                // maximum of 3, the third landing on the player side gives 3 > 2,
                                // so the fourth hop goes home.
                                if (this.springBunionBounces > this.springBunionMaxBounces - 1)
                                {
                                    TargetNode = this.Node;
                                    SoundManager.PlayTracked("Combat_Fachen_Spring", this.Position, 1f, 0f, false, null, 0, 0);
                                    SoundManager.PlayTracked("Combat_Fachen_Breathe", this.Position, 1f, 0.1f, false, null, 0, 0);
                                }
                                else 
                                {
                                    SoundManager.PlayTracked("Combat_Fachen_Breathe", this.Position, 1f, 0f, false, null, 0, 0);
                                    SoundManager.PlayTracked("Combat_Fachen_Spring", this.Position, 1f, 0.2f, false, null, 0, 0);
                                }
                            }
                        }
                    }

                    if (this.springBunionLerp < 1f)
                    {
                        // The stretch pose is shown near takeoff and landing (progress below 0.1
                        // or above 0.9), and the air pose between.
                        if (this.springBunionLerp < 0.1f || this.springBunionLerp > 0.9f)
                        {
                            Sprite.SetAnimation(SpriteGroup, "fachen_bounce_stretch");
                        }
                        else
                        {
                            Sprite.SetAnimation(SpriteGroup, "fachen_bounce_air");
                        }
                    }

                    // The hit window is the last 12% of a hop, including squish frames where
                    // progress is at least 1. Fachen's X must be less than the target base X plus
                    // 24, the current bounce must not have connected yet, and the hop must not be
                    // the one going home.
                    if (this.springBunionLerp > 0.88f && this.Position.X < this.TargetNode.BasePosition.X + 24f && this.springBunionLastHitBounce != this.springBunionBounces && this.TargetNode != this.Node)
                    {
                        var character = this.TargetNode.GetCharacterAtNode(true);
                        if (character != null)
                        {
                            var hit = character.Hit(this.Move, this.ApplyAbility(Move, this.TargetNode), CombatWeaponTypes.Blunt, null, null, HitKnockbacks.None, 0f, 1f, false);
                            // Only Hit and Block mark the bounce as used, so any other result is
                            // tried again on each later frame of the window.
                            switch (hit)
                            {
                                case CombatHitTypes.Hit:
                                    BaseGame.camera.Shake(4f);
                                    this.springBunionLastHitBounce = this.springBunionBounces;
                                    break;
                                case CombatHitTypes.Block:
                                    this.springBunionLastHitBounce = this.springBunionBounces;
                                    break;
                            }
                        }
                    }
                    break;
                case SubStates.Post:
                {
                    // Waits for the stand animation set on the final landing to finish before
                    // going Idle.
                    if (Sprite.AnimationEnded())
                    {
                        SetState(States.Idle);
                    }
                    break;
                }
            }
        }
    }
}
