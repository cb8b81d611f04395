/*
 * Runs one enemy type whose moves take two routes: the two snap moves go through the base melee
 * flow, and the bark and howl moves go to the Custom state. For melee, Update handles the Pre,
 * GoToTarget and Action substates and then always calls UpdateMelee. Snappy Snap replays the
 * Action substate for up to three bites, counted in snappySnapCount. In the Custom state the bark
 * spawns and throws a fireball item on an animation frame, and the howl applies the move to every
 * Barghest among the opponents. Move types that DoMove does not list start nothing there.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MonoProtoFramework;
using MonoProtoFramework.NewSprites;
using System;
using TopDownEditor.Combat.Items;
using static MonoProtoFramework.NewSprites.NewSprite;

namespace TopDownEditor.Combat
{
    class Barghest : Character
    {
        /// <summary>
        /// Extra bites already done in the current Snappy Snap; reset on every Pre frame.
        /// </summary>
        int snappySnapCount;

        public Barghest (Combat combat, CharacterNode.Locations location) : base(Categories.Character, CombatEntityType.Barghest, combat, location, 36, "shadow_barghest_0")
        {
            config.DeathType = DeathTypes.BounceBack;
            config.Weight = Weights.Medium;
            config.DeathSoundFrequency = 0;
            config.DeathSoundFrameOffset += 30;

            config.MoveSpeedMultiplier = 1.5f;
            config.MeleeDelayAtTarget = 5;
            StunnedStarsXOffset = -16;

            SpriteGroup = "Combat/Characters/Barghest";
            Sprite = new NewSprite(2f).SetOrigin(new Vector2(70, 100));
            Sprite_Hit = new NewSprite(SpriteGroup, "barghest_get_hit_0", 2f).SetOrigin(Sprite.Origin);
            HitVocal = "Combat_Barghest_Hit";
            HitVocalDead = "Combat_Barghest_Dead";
            HealthBar = new HealthBar(this, false);
        }

        public override void DoMove()
        {
            CombatMoveType type = Move.MoveType;
            switch (type)
            {
                case CombatMoveType.BarghestSnap:
                case CombatMoveType.BarghestSnappySnap:
                    // Both snaps use the base melee flow; only the weapon type and repeat count
                    // differ later in Update.
                    Melee("Combat_Knife_Raise", true, false);
                    break;
                case CombatMoveType.BarghestBurningBark:
                case CombatMoveType.BarghestHowlsMovingAssault:
                    SetState(States.Custom, SubStates.Pre);
                    break;
            }
        }

        protected override string GetAnimation(Animations name)
        {
            switch (name)
            {
                case Animations.PreMelee: return "barghest_snap_pre";
                case Animations.Run: return "barghest_snap_go";
                case Animations.Melee: return "barghest_snap";
                case Animations.Dead: return "barghest_get_hit";
                case Animations.Hit: return "barghest_get_hit";
                case Animations.Parried: return "barghest_get_hit";
                default:
                    return "barghest_idle";
            }
        }

        protected override void Update()
        {
            switch (State)
            {
                case States.Idle:
                    SetAnimation(Animations.Idle, true);
                    break;
                    
                case States.Melee:
                    switch (SubState)
                    {
                        case SubStates.Pre:
                            snappySnapCount = 0;

                            if (StateCounter == 1)
                                SoundManager.PlayTracked("Combat_Barghest_Snarl", Position);
                            break;
                        case SubStates.GoToTarget:
                            SetAnimation(Animations.Run);
                            if (StateCounter == 0)
                                Effect.StartEffect("player_forward", Position + new Vector2(0, -56), Origins.MiddleRight, SpriteEffects.FlipHorizontally, 0, DrawLayer.FLYING, true);
                            if (ReachedTarget)
                                Sprite.SetAnimation(SpriteGroup, "barghest_snap", false, false, 10000);
                            break;
                        case SubStates.Action:
                            if (Sprite.AnimationHitFrame(1))
                            {
                                SoundManager.PlayTracked("Combat_Barghest_Gnash", Position);
                                // Snap deals Sharp damage and Snappy Snap deals Bite. The camera
                                // shakes only when the result is exactly Hit, not for other
                                // non-miss results.
                                CombatHitTypes hitType = TargetNode.Hit(Move, ApplyAbility(),  Move.MoveType == CombatMoveType.BarghestSnap ? CombatWeaponTypes.Sharp : CombatWeaponTypes.Bite, this);
                                if (hitType != CombatHitTypes.Miss && hitType == CombatHitTypes.Hit)
                                {
                                    BaseGame.camera.Shake(4);
                                }
                            }
                            // Once more than 10 frames have passed and the bite animation has
                            // ended, Snappy Snap restarts Action with the counter at
                            // MeleeDelayAtTarget and a fresh animation, so the frame-1 hit fires
                            // again. The count goes 0→1→2, giving a second and third bite, and
                            // then stops.
                            if (Move.MoveType == CombatMoveType.BarghestSnappySnap && StateCounter > 10 && Sprite.AnimationEnded() && snappySnapCount < 2)
                            {
                                SetSubState(SubStates.Action, true);
                                StateCounter = config.MeleeDelayAtTarget;
                                Sprite.SetAnimation(SpriteGroup, "barghest_snap", false, true, 10000);
                                snappySnapCount++;
                            }
                            break;
                    }
                    // Runs after the substate code on every Melee frame, whichever substate is
                    // active.
                    UpdateMelee();
                    break;
                    
                case States.Custom:
                    if (Move.MoveType == CombatMoveType.BarghestBurningBark)
                        UpdateBurningBark();

                    if(Move.MoveType == CombatMoveType.BarghestHowlsMovingAssault)
                        UpdateHowl();

                    break;
                case States.Block:  break;
                case States.Item:   break;
                case States.Parried:  break;
            }
        }

        /// <summary>
        /// Pre plays the into-howl animation once; when it ends, the move is applied to the node of
        /// each Barghest in the opponents list. Action then plays the howl loop once without
        /// repeating and returns to Idle.
        /// </summary>
        private void UpdateHowl()
        {
            switch (SubState)
            {
                case SubStates.Pre:
                    Sprite.SetAnimation(SpriteGroup, "barghest_idle_into_howl", false);
                    if (Sprite.AnimationEnded())
                    {
                        SetSubState(SubStates.Action);

                        foreach (Character opponent in Combat.opponents)
                        {

                            if (opponent is Barghest bOpponent)
                                ApplyAbility(Move, bOpponent.Node);
                        }
                    }
                    break;
                case SubStates.Action:
                    Sprite.SetAnimation(SpriteGroup, "barghest_howl_loop", false);
                    if (Sprite.AnimationEnded())
                        SetState(States.Idle);
                    break;
            }
        }

        /// <summary>
        /// On animation frame 6 it spends one stamina, places the fireball 20 pixels left of and 64
        /// pixels above the body, and throws it; the end of the animation returns to Idle.
        /// </summary>
        private void UpdateBurningBark ()
        {
            Sprite.SetAnimation(SpriteGroup, "barghest_spit_fireball", false);
            if (Sprite.AnimationHitFrame(6))
            {
                DepleteStamina(1);
                Item item = Item.Get(this, Move, TargetNode, Item.CombatItems.BarghestFireball);
                item.Position = Position + new Vector2(-20, -64);
                item.BaseThrow();
            }
            if (Sprite.AnimationEnded())
                SetState(States.Idle);
        }
    }
}
