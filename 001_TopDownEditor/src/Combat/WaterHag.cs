/*
 * An enemy that sinks into water and attacks through three custom moves, each run as a per-frame
 * state machine chosen by Move.MoveType. DoMove only enters the Custom state at its Pre phase;
 * Update then dispatches to one local routine per move, which advances sub-states on animation
 * frames, reached targets and state counters before returning to Idle. OverrideHit makes her
 * unhittable on frames where she is under water, and GetAnimation picks a hit pose that matches
 * the part of her body that is showing. The puddle fields carry spawned items between two frames
 * of one animation, and the nested DeathHand draws a separate hand layer kept in step with her
 * sprite.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MonoProtoFramework;
using MonoProtoFramework.NewSprites;
using System;
using System.Collections.Generic;
using TopDownEditor.Combat.Items;

namespace TopDownEditor.Combat
{
    class WaterHag : Character
    {
        /// <summary>
        /// These items are spawned on frame 7 of the spew animation and held until frame 11 places
        /// them, then cleared.
        /// </summary>
        LotteryTricket puddle1;
        LotteryTricket puddle2;
        LotteryTricket puddle3;

        /// <summary>
        /// The hand is created lazily by the Hand of Death routine and drawn through
        /// AdditionalDrawObjects only while Visible.
        /// </summary>
        DeathHand deathHand;

        public WaterHag(Combat combat, CharacterNode.Locations location, bool elite = false) : base(Categories.Character, elite ? CombatEntityType.EliteWaterHag : CombatEntityType.WaterHag, combat, location, 54)
        {
            config.DeathType = DeathTypes.BounceBack;
            config.Weight = Weights.Medium;
            config.DeathSoundFrameOffset += 30;

            SpriteGroup = "Combat/Characters/WaterHag";
            Sprite = new NewSprite(2).SetOrigin(new Vector2(50, 91));
            // The hit sprite copies the main sprite's origin, so the hit frame lines up with the
            // normal pose.
            Sprite_Hit = new NewSprite(SpriteGroup, "waterhag_hit_0", 2).SetOrigin(Sprite.Origin);

            if (elite)
            {
                Sprite.PaletteSwap = new PaletteSwapInstance("EliteWaterHag");
                Sprite.PaletteSwap.Set(0, 1);
                // The hit sprite shares the main sprite's palette swap instance, so the elite
                // colours apply to it too.
                Sprite_Hit.PaletteSwap = Sprite.PaletteSwap; 
            }

            HitVocal = "Combat_HitTest";
            HitVocalDead = "Combat_HitTest2";
            StunnedStarsXOffset = -12;
            
            HealthBar = new HealthBar(this, false, elite: elite);
        }

        public override void DoMove()
        {
            var type = Move.MoveType;
            // Every move starts in the Custom state at the Pre phase; the actual routine is chosen
            // later in Update from Move.MoveType.
            SetState(States.Custom, SubStates.Pre);
        }

        public override void AdditionalDrawObjects(List<IDraw> iDraws)
        {
            // The null-conditional check covers the time before any Hand of Death has created the
            // hand.
            if (deathHand?.Visible == true)
                iDraws.Add(deathHand);
        }

        public override CombatHitTypes OverrideHit(CombatMoveData move, CombatAbilityResults result, CombatWeaponTypes type, Character byChar = null, Items.Item byItem = null, HitKnockbacks knockbackType = HitKnockbacks.Normal)
        {
            // Returns Miss while she is under water: frames before 3 of the head surfacing or of
            // emerging, frames after 4 of the plunge, and the whole puddle form. Every other frame
            // reports NotOverridden.
            if (Sprite.Animation.Name == "waterhag_head_appear" && Sprite.Animation.CurrentFrame < 3)
                return CombatHitTypes.Miss;
            if (Sprite.Animation.Name == "waterhag_plunge" && Sprite.Animation.CurrentFrame > 4)
                return CombatHitTypes.Miss;
            if (Sprite.Animation.Name == "waterhag_emerge" && Sprite.Animation.CurrentFrame < 3)
                return CombatHitTypes.Miss;
            if (Sprite.Animation.Name == "waterhag_puddle_move" || Sprite.Animation.Name == "waterhag_puddle_idle")
                return CombatHitTypes.Miss;

            return CombatHitTypes.NotOverridden;
        }

        protected override string GetAnimation(Animations name)
        {
            switch (name)
            {
                case Animations.PreMelee: return "waterhag_plunge";
                case Animations.Run: return "waterhag_puddle_move";
                case Animations.Melee: return $"fachen_attack_action";
                // Hit and death pick a pose that matches the visible body. The full-body hit is
                // used for idle, plunge, clap or emerge from frame 3 on, which is where
                // OverrideHit stops missing. The hands hit is used while only the hands are up or
                // when parried. The head hit covers everything else, such as the head surfacing.
                case Animations.Hit:
                case Animations.Dead:
                    if (State == States.Parried) return $"waterhag_hit_hands";
                    if (Sprite.Animation.Name == "waterhag_idle" ||
                        Sprite.Animation.Name == "waterhag_plunge" ||
                        Sprite.Animation.Name == "waterhag_clap" ||
                        (Sprite.Animation.Name == "waterhag_emerge" && Sprite.Animation.CurrentFrame >= 3))
                        return $"waterhag_hit";
                    if (Sprite.Animation.Name == "waterhag_hands_come_out" ||
                        Sprite.Animation.Name == "waterhag_hit_hands" ||
                        Sprite.Animation.Name == "waterhag_hands_go_in")
                        return $"waterhag_hit_hands";
                    return $"waterhag_hit_head";
                // A parried Wet Slash uses the hands pose, matching the hands-only animations that
                // move plays; any other move uses the full-body hit.
                case Animations.Parried: return Move?.MoveType == CombatMoveType.WaterHagWetSlash ? $"waterhag_hit_hands" : "waterhag_hit";
                case Animations.ThrowItem: return "hob_throw_bomb";

                default: return "waterhag_idle";
            }
        }

        protected override void Update()
        {
            // This routine runs entirely off frame events of the spew animation. Frame 4 plays a
            // sound. Frame 7 spends stamina and spawns items at the top, middle and bottom
            // obstacle nodes. Frame 11 places all three, and she goes Idle once the animation
            // ends.
            void UpdateLotteryTricket()
            {
                Sprite.SetAnimation(SpriteGroup, "waterhag_puddle_spew");
                if (Sprite.AnimationHitFrame(4))
                    SoundManager.PlayTracked("Combat_WaterHag_Sick", Position);
                if (Sprite.AnimationHitFrame(7))
                {
                    DepleteStamina();
                    puddle1 = Item.Get(this, Move, Combat.GetNode(CharacterNode.Locations.ObstacleTop), Item.CombatItems.LotteryTricket) as LotteryTricket;
                    puddle2 = Item.Get(this, Move, Combat.GetNode(CharacterNode.Locations.ObstacleMiddle), Item.CombatItems.LotteryTricket) as LotteryTricket;
                    puddle3 = Item.Get(this, Move, Combat.GetNode(CharacterNode.Locations.ObstacleBottom), Item.CombatItems.LotteryTricket) as LotteryTricket;
                }
                if (Sprite.AnimationHitFrame(11))
                {
                    // Next(3) yields 0, 1 or 2, so each obstacle node is equally likely; the value
                    // 2 falls to the default case.
                    CharacterNode.Locations nodeLocation;

                    switch (BaseGame.randgenerator.Next(3))
                    {
                        case 0:
                            nodeLocation = CharacterNode.Locations.ObstacleTop;
                            break;
                        case 1:
                            nodeLocation = CharacterNode.Locations.ObstacleMiddle;
                            break;
                        default:
                            nodeLocation = CharacterNode.Locations.ObstacleBottom;
                            break;
                    }

                    // All three items are set up on the same randomly chosen node, not on the
                    // nodes they were spawned at; the fields are then cleared so a later cast
                    // starts fresh.
                    puddle1.Setup(Combat.GetNode(nodeLocation));
                    puddle2.Setup(Combat.GetNode(nodeLocation));
                    puddle3.Setup(Combat.GetNode(nodeLocation));

                    puddle1 = null;
                    puddle2 = null;
                    puddle3 = null;
                }
                if (Sprite.AnimationEnded())
                {
                    SetState(States.Idle);
                }
            }

            void UpdateHandOfDeath()
            {
                // The hand is created on first use and hidden at the start of every update, so it
                // is drawn only on updates where the grab below sets Visible again.
                if (deathHand == null)
                    deathHand = new DeathHand(this);
                deathHand.Visible = false;

                switch (SubState)
                {
                    case SubStates.Pre:
                        // StateCounter == 1 makes the stamina cost and the splash sound happen on
                        // a single update of the cast.
                        if (StateCounter == 1)
                        {
                            DepleteStamina();
                            SoundManager.PlayTracked("Combat_WaterHag_Plunge", Position, 0.5f);
                        }
                        Sprite.SetAnimation(SpriteGroup, "waterhag_plunge");
                        // She waits under water until the plunge ends and no other combatant is
                        // active before moving.
                        if (Sprite.AnimationEnded() && !AnyoneElseActive())
                        {
                            SetSubState(SubStates.GoToTarget);
                            SoundManager.PlayTracked("Combat_WaterHag_HeadEmerge", Position, 0.5f, 0.5f);
                        }
                        break;
                    case SubStates.GoToTarget:
                        SetGoToNode(TargetNode, 0.5f, 16f, GoToModes.Normal, true);
                        // While travelling as a puddle she draws on the ground layer; Post
                        // restores the player layer.
                        DrawLayer = DrawLayer.GROUND;
                        Sprite.SetAnimation(SpriteGroup, "waterhag_puddle_move");
                        if (ReachedTarget)
                        {
                            Sprite.SetAnimation(SpriteGroup, "waterhag_puddle_idle", true);
                            SoundManager.PlayTracked("Combat_WaterHag_Tense", Position);
                            SetSubState(SubStates.Action);
                        }
                        break;
                    case SubStates.Action:
                        // The puddle waits 110 counter ticks under the target before the grab
                        // starts; the sound fires on exactly that tick.
                        if (StateCounter == 110)
                            SoundManager.PlayTracked("Combat_WaterHag_HeadEmerge", Position, pitch: -0.5f);
                        if (StateCounter >= 110)
                        {
                            Sprite.SetAnimation(SpriteGroup, "waterhag_puddle_hand_grab");
                            deathHand.Visible = true;
                            var hit = 8;
                            if (Sprite.AnimationHitFrame(2))
                                SoundManager.PlayTracked("Combat_WaterHag_Grab", Position);
                            if (Sprite.AnimationHitFrame(6))
                                SoundManager.PlayTracked("Combat_WaterHag_Thrust", Position);
                            if (Sprite.AnimationHitFrame(8))
                            {
                                SoundManager.PlayTracked("Combat_WaterHag_Grasp", Position);
                                SoundManager.PlayTracked("Combat_WaterHag_Plunge", Position, pitch: 0.75f);
                            }
                            // On frames 5 to 7, the character at the target node is feared once,
                            // with a camera shake; a null character yields null, which is not
                            // equal to false, so an empty node is skipped.
                            if (Sprite.Animation.CurrentFrame >= 5 && Sprite.Animation.CurrentFrame < hit &&
                                TargetNode.GetCharacterAtNode(true)?.Feared == false)
                            {
                                TargetNode.GetCharacterAtNode(true)?.Fear(1000);
                                BaseGame.camera.Shake(4);
                            }
                            // On hit frame 8, the character at the target node is removed with
                            // InstantDestroy rather than through a Hit call.
                            if (Sprite.Animation.HitFrame(hit))
                            {
                                TargetNode.GetCharacterAtNode(true)?.InstantDestroy();
                            }
                        }
                        
                        if (Sprite.AnimationEnded())
                        {
                            SetSubState(SubStates.Return);
                            // A dead player gets the cackle; otherwise the surfacing sound
                            // announces the trip home.
                            if (Combat.Player.Dead)
                                SoundManager.PlayTracked("Combat_WaterHag_Cackle", Position, 0.5f);
                            else
                                SoundManager.PlayTracked("Combat_WaterHag_HeadEmerge", Position, 0.5f, 0.5f);
                        }
                        break;
                    case SubStates.Return:
                        // With the player dead she stays as an idle puddle and never moves home,
                        // so the sub-state is left at Return.
                        if (Combat.Player.Dead)
                        {
                            Sprite.SetAnimation(SpriteGroup, "waterhag_puddle_idle", true);
                            break;
                        }

                        SetGoToNode(Node, 0.5f);
                        Sprite.SetAnimation(SpriteGroup, "waterhag_puddle_move");
                        // The puddle sprite is mirrored on the way back, and Post clears the flip
                        // before she emerges.
                        Sprite.SpriteEffect = SpriteEffects.FlipHorizontally;
                        if (ReachedTarget)
                        {
                            SetSubState(SubStates.Post);
                            SoundManager.PlayTracked("Combat_WaterHag_Emerge", Position, 0.5f, 0.5f);
                        }
                        break;
                    case SubStates.Post:
                        DrawLayer = DrawLayer.PLAYER;
                        Sprite.SetAnimation(SpriteGroup, "waterhag_emerge");
                        Sprite.SpriteEffect = SpriteEffects.None;
                        if (Sprite.AnimationEnded())
                        {
                            SetState(States.Idle);
                            SetAnimation(Animations.Idle);
                        }
                        break;
                }
            }

            void UpdateWetSlash()
            {
                // The Pre phase is a chain keyed on the current animation name. On entry, the
                // default case starts the plunge. Each animation's end then starts the next, from
                // plunge to head to hands, and the end of the hands coming out moves to
                // GoToTarget.
                switch (SubState)
                {
                    case SubStates.Pre:
                        if (StateCounter == 1)
                            DepleteStamina();
                        switch (Sprite.Animation.Name)
                        {
                            case "waterhag_plunge":
                                // As with Hand of Death, the head waits under water until nobody
                                // else is active.
                                if (Sprite.AnimationEnded() && !AnyoneElseActive())
                                {
                                    Sprite.SetAnimation(SpriteGroup, "waterhag_head_appear");
                                    SoundManager.PlayTracked("Combat_WaterHag_HeadEmerge", Position, 0.5f);
                                }
                                break;
                            case "waterhag_head_appear":
                                if (Sprite.AnimationEnded())
                                {
                                    Sprite.SetAnimation(SpriteGroup, "waterhag_hands_come_out");
                                    SoundManager.PlayTracked("Combat_WaterHag_HandsEmerge", Position, 0.5f);
                                }
                                break;
                            case "waterhag_hands_come_out":
                                if (Sprite.AnimationEnded())
                                    SetSubState(SubStates.GoToTarget);
                                break;
                            default:
                                Sprite.SetAnimation(SpriteGroup, "waterhag_plunge");
                                SoundManager.PlayTracked("Combat_WaterHag_Plunge", Position, 0.5f);
                                break;
                        }
                        break;
                    case SubStates.GoToTarget:
                        Sprite.SetAnimation(SpriteGroup, "waterhag_hands_scuttle", true);
                        SetGoToNode(TargetNode, 0.2f, 8f, GoToModes.Charge);
                        // A footstep sound plays every 15 counter ticks while the hands scuttle,
                        // both going out and coming back.
                        if (StateCounter % 15 == 0)
                            SoundManager.PlayTracked("Combat_Move_Grass", Position);
                        if (ReachedTarget)
                        {
                            SetSubState(SubStates.Action);
                            SoundManager.PlayTracked("Combat_WaterHag_Slash1", Position);
                        }
                        break;
                    case SubStates.Action:
                        Sprite.SetAnimation(SpriteGroup, "waterhag_hands_attack");
                        if (Sprite.AnimationHitFrame(4))
                            SoundManager.PlayTracked("Combat_WaterHag_Slash2", Position);
                        // Each attack strikes twice, on frames 2 and 4, each strike a separate Hit
                        // on the target node; the shake only follows strikes that did not miss.
                        if (Sprite.AnimationHitFrame(2) || Sprite.AnimationHitFrame(4))
                        {
                            var result = TargetNode.Hit(Move, ApplyAbility(), CombatWeaponTypes.Slash, this);
                            if (result != CombatHitTypes.Miss)
                            {
                                BaseGame.camera.Shake(4);
                            }
                        }
                        if (Sprite.AnimationEnded())
                        {
                            SetSubState(SubStates.Return);
                        }
                        break;
                    case SubStates.Return:
                        Sprite.SetAnimation(SpriteGroup, "waterhag_hands_scuttle", true);
                        SetGoToNode(Node, 0.2f, 8f, GoToModes.Charge);
                        if (StateCounter % 15 == 0)
                            SoundManager.PlayTracked("Combat_Move_Grass", Position);
                        if (ReachedTarget)
                        {
                            SetSubState(SubStates.Post);
                            SoundManager.PlayTracked("Combat_WaterHag_Emerge", Position, 0.5f, 0.5f);
                            // The hands-sinking animation is started here so that Post can wait
                            // for it to end, then for the emerge animation, before going idle.
                            Sprite.SetAnimation(SpriteGroup, "waterhag_hands_go_in");
                        }
                        break;
                    case SubStates.Post:
                        if (Sprite.AnimationEnded("waterhag_hands_go_in"))
                        {
                            Sprite.SetAnimation(SpriteGroup, "waterhag_emerge");
                        }
                        if (Sprite.AnimationEnded("waterhag_emerge"))
                        {
                            SetState(States.Idle);
                            SetAnimation(Animations.Idle);
                        }
                        break;
                }
            }

            switch (State)
            {
                case States.Idle:
                    SetAnimation(Animations.Idle, true);
                    break;
                case States.Melee:
                    switch (SubState)
                    {
                        case SubStates.GoToTarget:
                            SetAnimation(Animations.Run);
                            break;
                        case SubStates.Action:
                            // StateCounter == 0 plays the swing sound on the first update of the
                            // action.
                            if (StateCounter == 0)
                            {
                                SoundManager.PlaySound("Combat_Knife_Swing");
                            }
                            if (Sprite.AnimationHitFrame(1))
                            {
                                var result = TargetNode.Hit(Move, ApplyAbility(), CombatWeaponTypes.Slash, this);
                                if (result != CombatHitTypes.Miss)
                                {
                                    SoundManager.PlaySound("Combat_Knife_Hit");
                                    // Every strike shakes the camera: by 6 for a super-effective
                                    // hit and by 4 otherwise, misses included.
                                    BaseGame.camera.Shake(result == CombatHitTypes.Supereffective ? 6 : 4);
                                }
                                else
                                {
                                    BaseGame.camera.Shake(4);
                                }
                            }
                            break;
                    }
                    UpdateMelee();
                    break;
                case States.Custom:
                    // The Lottery Tricket routine is also the fallback for any move type not
                    // listed.
                    switch (Move.MoveType)
                    {
                        case CombatMoveType.WaterHagWetSlash:
                            UpdateWetSlash();
                            break;
                        case CombatMoveType.WaterHagHandOfDeath:
                            UpdateHandOfDeath();
                            break;
                        case CombatMoveType.WaterHagLotteryTricket:
                        default:
                            UpdateLotteryTricket();
                            break;
                    }
                    break;
            }
        }

        /// <summary>
        /// Draws the extra hand layer of the grab, placed from the hag's sprite draw position and
        /// driven by her current frame rather than by its own timing.
        /// </summary>
        class DeathHand : IDraw
        {
            public bool Visible;

            WaterHag owner;
            NewSprite sprite;

            public DeathHand(WaterHag owner)
            {
                this.owner = owner;

                // The hand shares the hag's origin, so the same draw position lines up both
                // sprites.
                sprite = new NewSprite(owner.SpriteGroup, "waterhag_puddle_hand_grab_hand_00", 2);
                sprite.SetOrigin(owner.Sprite.Origin);
                sprite.SetAnimation(owner.SpriteGroup, "waterhag_puddle_hand_grab_hand");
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
                // The value is 8 more than the hag's Y, so the hand's reported height follows her
                // as she moves.
                return (int)owner.Position.Y + 8;
            }

            public int GetLayer()
            {
                return 1;
            }

            public virtual void Draw(BaseGame game)
            {
                // Nothing is drawn once the hag is dead and gone, even if Visible was left set.
                if (Visible && !owner.DeadAndGone)
                {
                    sprite.SetPosition(owner.Sprite.drawPosition + new Vector2(-12, 0));
                    // The frame is copied from the hag's current frame on every draw, keeping the
                    // hand in step with the grab animation; the 12-unit left shift is applied on
                    // top of the shared origin.
                    sprite.Animation.SetFrame(owner.Sprite.Animation.CurrentFrame, sprite);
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
    }
}
