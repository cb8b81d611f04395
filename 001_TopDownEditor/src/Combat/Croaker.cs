/*
 * Runs one opponent character's turn through four custom moves: an arcing jump onto the target
 * node, a repeated chorus, a spit that throws an item, and a tongue that reaches across to the
 * player's row. DoMove puts every move into the Custom state at the Pre sub-state. Update then
 * calls the handler for the current move type on each frame, and each handler walks its sub-states
 * until it calls SetState(States.Idle). The tongue move hands its motion, hit test and effects on
 * the player to the nested Tongue object, which ends its part by setting the owner's sub-state to
 * Return. From Idle, a new move is only picked while the player's HasCroakerSlime flag is set.
 */
using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;
using System.Linq;
using TopDownEditor.Combat.Items;
using MonoProtoFramework;
using MonoProtoFramework.NewSprites;

namespace TopDownEditor.Combat
{
    class Croaker : Character
    {
        /// <summary>
        /// The sprite origin set at construction. The Post sub-state of the jump moves the origin
        /// up 32 pixels while spinning and restores this value when it lands.
        /// </summary>
        static readonly Vector2 DefaultOrigin = new Vector2(64, 125);

        /// <summary>
        /// The tongue's tip and middle segment, driven once per owner Update during the Action
        /// sub-state. Its progress value lerp runs from 0 to 1 and the tip's X offset is
        /// sin(lerp·π)·-distance, so the tongue is fully out at 0.5 and back home at 1.
        /// </summary>
        private class Tongue : IDraw
        {
            private enum Modes
            {
                Hold,
                Pull
            }

            private enum States
            {
                None,
                Out,
                Wait,
                Return,
                Parried
            }

            /// <summary>
            /// Set by Hit: Pull when the obstacle node on the owner's row holds an item, Hold when
            /// that node is empty.
            /// </summary>
            Modes mode;

            float lerp;
            Croaker owner;
            NewSprite sprite, spriteMiddle;
            CombatMoveData move;

            Vector2 position;
            bool active;
            bool hitPlayer, parried;
            /// <summary>
            /// holdPlayerCounter counts Update calls spent holding the player in Hold mode, and
            /// maxHoldPlayerCount caps it by combat level.
            /// </summary>
            int holdPlayerCounter, maxHoldPlayerCount;

            public bool Active
            {
                get { return active; }
            }

            public Tongue(Croaker owner)
            {
                this.owner = owner;
                sprite = new NewSprite(heightOverride: 2);
                spriteMiddle = new NewSprite(heightOverride: 2);
                sprite.SetAnimation(owner.SpriteGroup, "croaker_tongue_end", true, false);
                spriteMiddle.SetAnimation(owner.SpriteGroup, "croaker_tongue_middle", true, false);
                // The tip uses the owner's sprite origin, so at lerp 0 it sits exactly where the
                // owner is drawn.
                sprite.SetOrigin(owner.Sprite.Origin);
                spriteMiddle.SetOrigin(NewSprite.Origins.MiddleLeft);
                // Hold limits are counted in Update calls. For example, level 2 gives
                // (int)(2.5·60) = 150 and level 10 gives 480. A level outside 1–10 leaves the
                // limit at 0, so after a hit the tongue starts pulling back at once and Fear is
                // never called.
                switch (owner.Combat.CurrentLevel)
                {
                    case 1: maxHoldPlayerCount = 2 * 60; break;
                    case 2: maxHoldPlayerCount = (int)(2.5f * 60); break;
                    case 3: maxHoldPlayerCount = 3 * 60; break;
                    case 4: maxHoldPlayerCount = (int)(3.5f * 60); break;
                    case 5: maxHoldPlayerCount = 4 * 60; break;
                    case 6: maxHoldPlayerCount = (int)(4.5f * 60); break;
                    case 7: maxHoldPlayerCount = 5 * 60; break;
                    case 8: maxHoldPlayerCount = (int)(5.5f * 60); break;
                    case 9: maxHoldPlayerCount = 6 * 60; break;
                    case 10: maxHoldPlayerCount = 8 * 60; break;
                }
            }

            /// <summary>
            /// Resets all per-attack state, because the owner creates one Tongue and reuses it for
            /// every tongue attack.
            /// </summary>
            public void Start(CombatMoveData move)
            {
                this.move = move;
                lerp = 0;
                active = true;
                hitPlayer = false;
                parried = false;
                holdPlayerCounter = 0;
            }

            public void Update()
            {
                // Sets the lerp step for this call. A parried tongue moves at 0.05 and is drawn
                // from an origin shifted by (64, -12). A tongue that has not hit, or whose hold
                // has run out, moves at 0.02, which is 50 calls for a full out-and-back. A pulling
                // tongue moves at 0.0075. While a Hold is still counting, lerp does not move, so
                // the tongue stays fully extended.
                Vector2 parried = Vector2.Zero;
                if (this.parried)
                {
                    lerp = MathHelper.Clamp(lerp + 0.05f, 0, 1);
                    parried = new Vector2(64, -12);
                }
                else if (!hitPlayer || holdPlayerCounter >= maxHoldPlayerCount)
                {
                    lerp = MathHelper.Clamp(lerp + 0.02f, 0, 1);
                }
                else if (hitPlayer && mode == Modes.Pull)
                {
                    lerp = MathHelper.Clamp(lerp + 0.0075f, 0, 1);
                }

                // The reach is the gap between the two nodes less 104 pixels. For example, nodes
                // 400 apart give a 296-pixel reach toward negative X.
                var distance = Vector2.Distance(owner.Node.BasePosition, owner.TargetNode.BasePosition) - 104;
                var originalPosition = owner.Position + parried;

                // At lerp 0.25 the sine is about 0.707, so the tip is about 209 pixels out for a
                // 296 reach. At 0.5 it is fully out.
                position = originalPosition + new Vector2((float)Math.Sin(lerp * MathHelper.Pi) * -distance, 0);

                var tongueDistance = Vector2.Distance(this.position, originalPosition);

                sprite.Update(position);
                spriteMiddle.Update(position + new Vector2(-96, -26));
                // The middle segment is anchored 96 pixels left of and 26 pixels above the tip. It
                // is stretched in X by half the current tip distance, so a 296-pixel tip distance
                // gives an X scale of 148.
                spriteMiddle.SetScale(new Vector2(2 * tongueDistance / 4, 2));

                // A parried tongue only travels. It applies no effects to the player and makes no
                // further hit checks.
                if (!this.parried)
                {
                    if (hitPlayer)
                    {
                        if (mode == Modes.Hold)
                        {
                            // Each held call raises the counter and frightens the player until the
                            // limit. When the limit is reached, the first branch above resumes
                            // retraction from 0.5.
                            holdPlayerCounter++;
                            if (holdPlayerCounter < maxHoldPlayerCount)
                            {
                                owner.Combat.Player.Fear(8);
                            }
                        }
                        else
                        {
                            // While pulling, the player is pinned 96 pixels left of the tip, so
                            // they travel back with it. The pinning stops at 0.95, just before the
                            // tongue finishes.
                            if (lerp < 0.95f)
                            {
                                owner.Combat.Player.HitForNothing(CombatWeaponTypes.None);
                                owner.Combat.Player.Position = position + new Vector2(-96, 0);
                            }
                        }
                    }
                    else if (lerp > 0.45f && lerp < 0.55f && move != null)
                    {
                        // The hit test runs only near full extension. At a 0.02 step that is about
                        // five calls, for example lerp 0.46 to 0.54. A Miss leaves hitPlayer
                        // false, so later calls in the window try again. An empty target node
                        // yields null through the ?. and also counts as no hit.
                        var hit = owner.TargetNode.GetCharacterAtNode()?.Hit(move, owner.ApplyAbility(move, owner.TargetNode), CombatWeaponTypes.Blunt, null, null, HitKnockbacks.None);
                        if (hit != null)
                        {
                            if (hit != CombatHitTypes.Miss)
                            {
                                if (hit == CombatHitTypes.Parry)
                                {
                                    // A parry speeds up the rest of the retraction and switches
                                    // the owner to its parry animation. It blocks every further
                                    // effect on the player.
                                    this.parried = true;
                                    owner.Sprite.SetAnimation(owner.SpriteGroup, "croaker_parry", false, false);
                                }
                                else
                                {
                                    Hit();
                                }
                            }
                        }
                    }
                }

                // Finishing hands control back to the owner's Return sub-state. Clearing active
                // also stops AdditionalDrawObjects from queuing this tongue.
                if (lerp >= 1)
                {
                    owner.SetSubState(SubStates.Return);
                    active = false;
                }
            }

            /// <summary>
            /// Marks the player as caught and snaps lerp to 0.5, which is full extension, so any
            /// hold or pull starts from the tip's furthest point. It then picks Pull or Hold from
            /// the obstacle node in the owner's row: Top maps to ObstacleTop, Bottom to
            /// ObstacleBottom, and any other location to ObstacleMiddle.
            /// </summary>
            private void Hit()
            {
                hitPlayer = true;
                lerp = 0.5f;

                SoundManager.PlayTracked("Combat_Croaker_TongueHit", owner.Combat.Player.Position);

                CharacterNode node;
                switch (owner.Node.Location)
                {
                    case CharacterNode.Locations.OpponentTop:
                        node = owner.Combat.GetNode(CharacterNode.Locations.ObstacleTop);
                        break;
                    case CharacterNode.Locations.OpponentBottom:
                        node = owner.Combat.GetNode(CharacterNode.Locations.ObstacleBottom);
                        break;
                    default:
                        node = owner.Combat.GetNode(CharacterNode.Locations.ObstacleMiddle);
                        break;
                }
                mode = node.Item != null ? Modes.Pull : Modes.Hold;
            }

            PaletteSwapInstance IDraw.PaletteSwapInstance()
            {
                return null;
            }

            public int GetAddress()
            {
                return 0;
            }

            public virtual int GetMaxHeight()
            {
                return (int)position.Y;
            }

            public int GetLayer()
            {
                return 1;
            }

            /// <summary>
            /// Drawn only while active, while the owner is alive, and while the owner's current
            /// move is still the tongue move.
            /// </summary>
            public virtual void Draw(BaseGame game)
            {
                if (active && !owner.Dead && owner.Move.MoveType == CombatMoveType.CroakerTongueTwister)
                {
                    sprite.Draw();
                    spriteMiddle.Draw();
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
        /// frogMarchLerp is the jump's progress from the home node (0) to the target (1), and Post
        /// runs it back down. frogMarchHit limits each jump to one landed hit.
        /// </summary>
        float frogMarchLerp;
        bool frogMarchHit;
        /// <summary>
        /// Created the first time the tongue move fires and reused after that.
        /// </summary>
        Tongue tongue;

        public Croaker(Combat combat, CharacterNode.Locations location)
            : base(Categories.Character, CombatEntityType.Croaker, combat, location, 34, "shadow_croaker_0")
        {
            config.DeathType = DeathTypes.BounceBack;
            config.Weight = Weights.Medium;
            config.DeathSoundFrequency = 0;
            config.DeathSoundFrameOffset += 30;
            StunnedStarsXOffset = -4;

            SpriteGroup = "Combat/Characters/Croaker";
            Sprite = new NewSprite(heightOverride: 2).SetOrigin(DefaultOrigin);
            // The hit sprite copies the main sprite's origin so both line up when swapped.
            Sprite_Hit = new NewSprite(SpriteGroup, "croaker_hit_0", heightOverride: 2).SetOrigin(Sprite.Origin);
            HitVocal = "Combat_Croaker_Hit";
            HitVocalDead = "Combat_Croaker_Death";
            this.HealthBar = new HealthBar(this, false);
        }

        public override void AdditionalDrawObjects(List<IDraw> iDraws)
        {
            // The tongue is queued for drawing only while an attack is in progress. A tongue that
            // was never created counts as inactive.
            if (tongue?.Active ?? false)
            {
                iDraws.Add(tongue);
            }
        }

        public override void DoMove()
        {
            // Every case, including default and a null move, enters Custom at the Pre sub-state.
            // The moves differ only in the Update handler that Update picks by move type.
            switch (this.Move?.MoveType)
            {
                default:
                    SetState(States.Custom, SubStates.Pre);
                    break;
                case CombatMoveType.CroakerTongueTwister:
                    SetState(States.Custom, SubStates.Pre);
                    break;
                case CombatMoveType.CroakerFrogMarch:
                case CombatMoveType.CroakerFrogChorus:
                    SetState(States.Custom, SubStates.Pre);
                    break;
                case CombatMoveType.CroakerToadInTheHole:
                    SetState(States.Custom, SubStates.Pre);
                    break;
            }
        }

        protected override string GetAnimation(Animations name)
        {
            switch (name)
            {
                case Animations.PreMelee:
                    return "croaker_march_pre";
                case Animations.Run:
                    return "croaker_march_air";
                case Animations.Melee:
                    return "croaker_march_land";
                case Animations.Dead:
                    return "croaker_hit";
                case Animations.Hit:
                    return "croaker_hit";
                case Animations.Parried:
                    return "croaker_parry";
                case Animations.ThrowItem:
                    return "hob_throw_bomb";
                default:
                    return "croaker_idle";
            }
        }

        protected override void Update()
        {
            switch (this.State)
            {
                case States.Idle:
                    config.GroundType = GroundTypes.Ground;
                    SetAnimation(Animations.Idle);

                    // Moves are only chosen while the player carries the slime flag. Whatever
                    // target the AI picks, the target is then forced to the player's own node.
                    if (this.Combat.Player.HasCroakerSlime)
                    {
                        SetMove(this.Combat.CombatAIManager.GetMove(this, targetNodes, mustProvideTarget: false));
                        if (Move != null)
                        {
                            TargetNode = this.Combat.Player.Node;
                            DoMove();
                        }
                    }
                    break;

                case States.Custom:
                    switch (this.Move?.MoveType)
                    {
                        case CombatMoveType.CroakerFrogMarch:
                            UpdateFrogMarch();
                            break;
                        case CombatMoveType.CroakerFrogChorus:
                            UpdateChorus();
                            break;
                        case CombatMoveType.CroakerToadInTheHole:
                            UpdateToadInTheHole();
                            break;
                        case CombatMoveType.CroakerTongueTwister:
                        // The tongue branch also catches default, so a null or unlisted move type
                        // runs the tongue. Its target is reset on each call to the player node in
                        // the same row as the owner.
                        default:
                            switch (this.Node.Location)
                            {
                                case CharacterNode.Locations.OpponentTop:
                                    TargetNode = this.Combat.GetNode(CharacterNode.Locations.PlayerTop);
                                    break;
                                case CharacterNode.Locations.OpponentBottom:
                                    TargetNode = this.Combat.GetNode(CharacterNode.Locations.PlayerBottom);
                                    break;
                                default:
                                    TargetNode = this.Combat.GetNode(CharacterNode.Locations.PlayerMiddle);
                                    break;
                            }
                            UpdateTongueTwister();
                            break;
                    }
                    break;
            }
        }

        /// <summary>
        /// Restarts the chorus animation each time it ends, until StateCounter reaches 180 and the
        /// owner returns to Idle. Each restart plays the sound with a random pitch from -0.1 to
        /// 0.09, because Next(20) gives 0–19. Stamina is spent at StateCounter 1, and the ability
        /// is applied to every target node at 120.
        /// </summary>
        private void UpdateChorus()
        {
            if (Sprite.Animation.Name != "croaker_chorus" || Sprite.AnimationEnded())
            {
                if (StateCounter >= 3 * 60)
                {
                    SetState(States.Idle);
                }
                else
                {
                    Sprite.SetAnimation(SpriteGroup, "croaker_chorus", false, true);
                    SoundManager.PlayTracked("Combat_Croaker_Chorus", Position, pitch: -0.1f + BaseGame.randgenerator.Next(20) / 100f);
                }
            }
            if (StateCounter == 1)
            {
                DepleteStamina();
            }
            if (StateCounter == 2 * 60)
            {
                foreach (CharacterNode node in targetNodes)
                {
                    ApplyAbility(Move, node);
                }
            }
        }
        /// <summary>
        /// Pre plays the suck animation, with its sound on StateCounter 1, until it ends. Action
        /// plays the spit. Frame 3 plays its sound, and frame 5 spends stamina, selects the slime
        /// item and throws it with a (0, -16) offset. When the spit animation ends, the owner
        /// returns to Idle.
        /// </summary>
        private void UpdateToadInTheHole()
        {
            switch (SubState)
            {
                case SubStates.Pre:
                    if (StateCounter == 1)
                    {
                        SoundManager.PlayTracked("Combat_Croaker_Suck", Position);
                    }
                    Sprite.SetAnimation(SpriteGroup, "croaker_suck", false, false);
                    if (Sprite.AnimationEnded())
                    {
                        SetSubState(SubStates.Action);
                    }
                    break;
                case SubStates.Action:
                    Sprite.SetAnimation(SpriteGroup, "croaker_spit", false, false);
                    if (Sprite.AnimationHitFrame(3))
                    {
                        SoundManager.PlayTracked("Combat_Croaker_Spit", Position);
                    }
                    if (Sprite.AnimationHitFrame(5))
                    {
                        DepleteStamina();
                        SelectItem(Item.CombatItems.CroakerSlime);
                        HeldItem.BaseThrow(new Vector2(0, -16));
                    }
                    if (Sprite.AnimationEnded())
                    {
                        SetState(States.Idle);
                    }
                    break;
            }
        }
        private void UpdateFrogMarch()
        {
            // Applies at most one hit per jump. A Miss leaves the flag clear, so the Action
            // sub-state's later calls retry. A parry shakes the camera and sends the owner into
            // Post, which sends it back along the arc.
            void FrogMarchHit()
            {
                if (frogMarchHit)
                {
                    return;
                }

                CombatHitTypes hit = TargetNode.Hit(Move, ApplyAbility(), CombatWeaponTypes.Blunt, this, null, HitKnockbacks.Normal);
                if (hit != CombatHitTypes.Miss)
                {
                    frogMarchHit = true;
                    BaseGame.camera.Shake(4);

                    if (hit == CombatHitTypes.Parry)
                    {
                        SetState(States.Custom, SubStates.Post);
                        SoundManager.PlayTracked("Combat_Croaker_Parry", Position);
                    }
                }
            }

            switch (SubState)
            {
                case SubStates.Pre:
                    config.GroundType = GroundTypes.HighFlying;
                    if (StateCounter == 1)
                    {
                        SoundManager.PlayTracked("Combat_Croaker_Lean", Position);
                    }
                    SetAnimation(Animations.PreMelee, false);
                    frogMarchLerp = 0;
                    frogMarchHit = false;
                    // Pre resets the jump values on every frame. It waits at least 45 frames, and
                    // until AnyoneElseActive returns false, before launching.
                    if (StateCounter >= 0.75f * 60 && !AnyoneElseActive())
                    {
                        SetSubState(SubStates.GoToTarget);
                        DepleteStamina();
                        SoundManager.PlayTracked("Combat_Croaker_Jump", Position);
                    }
                    break;
                case SubStates.GoToTarget:
                    SetAnimation(Animations.Run, false);
                    // At 0.03 per call the jump takes about 34 calls. The height offset peaks at
                    // -128 pixels at lerp 0.5.
                    frogMarchLerp = Math.Min(frogMarchLerp + 0.03f, 1);
                    GoToMode = GoToModes.None;

                    Position = Vector2.Lerp(Node.BasePosition, TargetNode.BasePosition, frogMarchLerp);
                    spriteOffset = new Vector2(0, (float)Math.Sin(frogMarchLerp * MathHelper.Pi) * -128);

                    if (frogMarchLerp >= 1)
                    {
                        SetSubState(SubStates.Action);
                        BaseGame.camera.Shake(4);
                    }

                    // The hit is tested once within 24 pixels of the target. For nodes 400 apart
                    // that is lerp above 0.94, so the hit lands near touchdown.
                    if (Vector2.Distance(TargetNode.BasePosition, Position) < 24)
                    {
                        FrogMarchHit();
                    }
                    break;
                case SubStates.Action:
                    config.GroundType = GroundTypes.Ground;
                    if (StateCounter == 0)
                    {
                        SoundManager.PlayTracked("Combat_Croaker_Land", Position);
                    }
                    GoToMode = GoToModes.None;
                    SetAnimation(Animations.Melee, false);
                    spriteOffset = Vector2.Zero;
                    // Called every landing frame; it does nothing once the jump has already hit.
                    FrogMarchHit();
                    if (Sprite.AnimationEnded())
                    {
                        SetSubState(SubStates.Return);
                    }
                    break;
                case SubStates.Post:
                    SetAnimation(Animations.Run, false);
                    // Runs the jump arc backward from wherever the parry happened. The sprite
                    // spins at StateCounter/4.5 radians around an origin raised 32 pixels, and
                    // both are restored when lerp reaches 0.
                    frogMarchLerp = Math.Max(frogMarchLerp - 0.03f, 0);
                    GoToMode = GoToModes.None;

                    Position = Vector2.Lerp(Node.BasePosition, TargetNode.BasePosition, frogMarchLerp);
                    spriteOffset = new Vector2(32, (float)Math.Sin(frogMarchLerp * MathHelper.Pi) * -128);
                    Sprite.Rotation = StateCounter / 4.5f;
                    Sprite.SetOrigin(DefaultOrigin + new Vector2(0, -32));

                    if (frogMarchLerp <= 0)
                    {
                        Sprite.SetOrigin(DefaultOrigin);
                        spriteOffset = Vector2.Zero;
                        SetState(States.Idle);
                        Sprite.Rotation = 0;
                        SetAnimation(Animations.Idle, false);
                    }
                    break;
                case SubStates.Return:
                    SetAnimation(Animations.Idle, false);
                    // Plays an effect after 10 frames. From then on it moves back toward the home
                    // node and returns to Idle on arrival.
                    if (StateCounter == 10)
                    {
                        Effect.StartEffect("player_forward", Position + new Vector2(0, -56), NewSprite.Origins.MiddleCenter);
                    }
                    if (StateCounter >= 10)
                    {
                        SetGoToNode(Node, 0.5f, float.MaxValue, GoToModes.Normal);
                        if (ReachedTarget)
                        {
                            SetState(States.Idle);
                        }
                    }
                    break;
            }
        }
        private void UpdateTongueTwister()
        {
            switch (SubState)
            {
                case SubStates.Pre:
                    Sprite.SetAnimation(SpriteGroup, "croaker_tongue_out", false, false);
                    // On frame 5 of the tongue-out animation it spends stamina, starts the (lazily
                    // created) tongue with the current move and hands over to Action.
                    // Tongue.Update later sets Return.
                    if (Sprite.AnimationHitFrame(5))
                    {
                        SoundManager.PlayTracked("Combat_Croaker_TongueOut", Position);
                        DepleteStamina();
                        if (tongue == null)
                        {
                            tongue = new Tongue(this);
                        }
                        tongue.Start(Move);
                        SetSubState(SubStates.Action);
                    }
                    break;
                case SubStates.Action:
                    tongue.Update();
                    break;
                case SubStates.Return:
                    Sprite.SetAnimation(SpriteGroup, "croaker_tongue_in", false, false);
                    if (StateCounter == 1)
                    {
                        SoundManager.PlayTracked("Combat_Croaker_Lean", Position, pitch: 0.25f);
                    }
                    if (Sprite.AnimationEnded())
                    {
                        SetState(States.Idle);
                    }
                    break;
            }
        }
    }
}
