/*
 * A combat enemy that plays out one of four moves as a per-frame state machine: a spinning
 * multi-hit melee, a protective ability spread over its target nodes, a falling-rock smash, and a
 * summon that adds a Remnant opponent. DoMove sends the flash move through the inherited Melee
 * call and the other three into the Custom state, and Update then advances animation, sound and
 * hits each frame from State, SubState and StateCounter. The rock smash hands off to a nested Rock
 * that is created once and reused. Update ticks it every frame whatever the hag's state, and
 * AdditionalDrawObjects puts it in the draw list, so it finishes falling on its own. The looping
 * swing sound is shared state that is stopped whenever the hag is not in the Melee state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework;
using MonoProtoFramework.NewSprites;

namespace TopDownEditor.Combat
{
    class NightHag : Character
    {
        /// <summary>
        /// Counts spin hit frames in the melee Action sub-state; it is reset on every Pre frame,
        /// and the fifth hit frame ends the spin instead of striking, so one melee lands at most
        /// four hits.
        /// </summary>
        private int spinCounter;
        /// <summary>
        /// Null until the first rock smash and reused afterwards, which is why drawing and updating
        /// check it first.
        /// </summary>
        private Rock rock;

        /// <summary>
        /// Handle to the looping spin sound; it is set only during melee Action, where it fades in,
        /// and Update stops and clears it as soon as State is no longer Melee.
        /// </summary>
        SoundEffectInstance swingLoop = null;

        public NightHag(Combat combat, CharacterNode.Locations location, bool elite = false)
            : base(Character.Categories.Character, elite ? CombatEntityType.EliteNightHag : CombatEntityType.NightHag, combat, location, 70, "shadow_barghest_0")
        {
            config.DeathType = Character.DeathTypes.BounceBack;
            config.Weight = Character.Weights.Medium;
            config.DeathSoundFrequency = 0;
            config.DeathSoundFrameOffset += 30;
            config.MoveSpeedMultiplier = 0.7f;
            config.MeleeDelayAtTarget = 0;
            config.PlayerNodeOffset = new Vector2(80, 0);
            SpriteGroup = "Combat/Characters/CaveHag";
            Sprite = new NewSprite(2).SetOrigin(new Vector2(118, 148));
            // Giving the hit sprite the main sprite's origin keeps the two aligned when one
            // replaces the other.
            Sprite_Hit = new NewSprite(this.SpriteGroup, "cavehag_get_hit_0", 2).SetOrigin(this.Sprite.Origin);
            if (elite)
            {
                Sprite.PaletteSwap = new MonoProtoFramework.NewSprites.PaletteSwapInstance("EliteNightHag");
                Sprite.PaletteSwap.Set(0, 1);
                // Sharing the one palette swap instance keeps the hit sprite in the elite colours
                // as well.
                Sprite_Hit.PaletteSwap = Sprite.PaletteSwap;
            }
            HitVocal = "Combat_HitTest";
            HitVocalDead = "Combat_HitTest2";

            HealthBar = new HealthBar(this, false, null, elite);

            this.SetAnimation(Character.Animations.Idle, true);
        }

		/// <summary>
		/// The rock joins the draw list as soon as it exists; Rock.Draw itself skips drawing while
		/// the rock is inactive.
		/// </summary>
		public override void AdditionalDrawObjects(List<IDraw> iDraws)
		{
            if (rock != null)
                iDraws.Add(rock);
		}

		/// <summary>
		/// Flash of Light goes through the inherited Melee call, while the other three moves enter
		/// Custom/Pre and are picked apart by move type in Update; any move type not listed leaves
		/// the state unchanged.
		/// </summary>
		public override void DoMove()
        {
            switch (Move.MoveType)
            {
                case CombatMoveType.NightHagFlashOfLight:
                    Melee("Combat_Knife_Raise", true, false);
                    break;
                case CombatMoveType.NightHagLanternOfProtection:
                case CombatMoveType.NightHagMeatyOreSmash:
                case CombatMoveType.NightHagRaiseTheDead:
                    SetState(Character.States.Custom, Character.SubStates.Pre);
                    break;
            }
        }

        /// <summary>
        /// Dead, Hit and Parried share the get-hit animation, and any slot not listed, Idle
        /// included, falls back to the idle animation.
        /// </summary>
        protected override string GetAnimation(Animations name)
        {
            switch (name)
            {
                case Animations.Run:
                    return "cavehag_zoom_into_attack";
                case Animations.Melee:
                    return "cavehag_spinning_attack";
                case Animations.Dead:
                    return "cavehag_get_hit";
                case Animations.Hit:
                    return "cavehag_get_hit";
                case Animations.Parried:
                    return "cavehag_get_hit";
            }
            return "cavehag_idle";
        }

        protected override void Update()
        {
            // Stop swing sound if not attacking
            if (State != Character.States.Melee)
            {
                // Clearing the handle here means the next melee Action starts a fresh loop that
                // fades in from zero volume.
                if (swingLoop != null)
                    swingLoop.Stop();
                swingLoop = null;
            }

            switch (State)
            {
                case Character.States.Idle:
                    // Eases the vertical sprite offset toward zero by a tenth of the remaining gap
                    // each frame; from 64 it goes 57.6, 51.84 and so on, closing in without ever
                    // quite reaching zero.
                    spriteOffset.Y += (0 - spriteOffset.Y) * 0.1f;
                    SetAnimation(Character.Animations.Idle, true);
                    break;
                case Character.States.Melee:
                    switch (SubState)
                    {
                        case Character.SubStates.Pre:
                            // Resetting on every Pre frame ensures the hit count starts at zero
                            // when Action begins.
                            spinCounter = 0;
                            Sprite.SetAnimation(SpriteGroup, "cavehag_pull_back");
                            // Checking for a counter of exactly 1 plays the vocal once rather than
                            // on every wind-up frame.
                            if (StateCounter == 1) SoundManager.Play("Combat_NightHag_Vocal1");
                            break;
                        case Character.SubStates.GoToTarget:
                            // The run animation is set only while the counter is below 15; after
                            // that whatever animation is current keeps playing.
                            if (StateCounter < 15)
                                SetAnimation(Character.Animations.Run, false, true);
                            // The forward effect is spawned once, at counter zero, 56 units above
                            // the hag and mirrored horizontally.
                            if (StateCounter == 0)
                                Effect.StartEffect("player_forward", Position + new Vector2(0, -56), NewSprite.Origins.MiddleCenter, SpriteEffects.FlipHorizontally);
                            break;
                        case Character.SubStates.Action:

                            // Swing sound
                            if (swingLoop == null) swingLoop = SoundManager.PlayLoopingSound("Combat_NightHag_Helicopter", 0f);
                            // Volume rises by 0.05 per frame up to 1, so a loop started at 0
                            // reaches full volume after 20 frames.
                            swingLoop.Volume = (float)Math.Min(1.0f, swingLoop.Volume + 0.05f);

                            SetAnimation(Character.Animations.Melee, true, false);
                            // Each time the spin animation hits its frame 0, one spin is counted.
                            if (Sprite.AnimationHitFrame(0))
                            {
                                spinCounter += 1;
                                // Counts 1 to 4 strike the target node; the fifth count moves to
                                // Return and idles instead of hitting.
                                if (spinCounter < 5)
                                {
                                    CombatHitTypes hitType = TargetNode.Hit(Move, ApplyAbility(), CombatWeaponTypes.LightSlash, this, null, HitKnockbacks.Normal, 0f, 1f, false, true);
                                    // Only a plain Hit result plays the impact sound and shakes
                                    // the camera; every other result passes without feedback.
                                    if (hitType != CombatHitTypes.Miss && hitType == CombatHitTypes.Hit)
                                    {
                                        SoundManager.Play("Combat_NightHag_Impact");
                                        BaseGame.camera.Shake(4);
                                    }
                                }
                                else
                                {
                                    SetSubState(Character.SubStates.Return);
                                    SetAnimation(Character.Animations.Idle, false, false);
                                }
                            }
                            break;
                    }
                    // During wind-up and return the sprite settles back toward an offset of zero;
                    // while travelling and spinning it eases toward 64 at the same tenth-per-frame
                    // rate.
                    if (SubState == Character.SubStates.Pre || SubState == Character.SubStates.Return)
                    {
                        spriteOffset.Y += (0 - spriteOffset.Y) * 0.1f;
                    }
                    else
                    {
                        spriteOffset.Y += (64 - spriteOffset.Y) * 0.1f;
                    }
                    // UpdateMelee runs after this frame's sub-state work, so it sees any SubState
                    // change made above on the same frame.
                    UpdateMelee();
                    break;
                case Character.States.Custom:
                    switch (Move.MoveType)
                    {
                        case CombatMoveType.NightHagLanternOfProtection:
                            switch (SubState)
                            {
                                // Pre lasts a single frame: it plays both sounds, moves straight
                                // to Action and spends one stamina.
                                case SubStates.Pre:
                                    SoundManager.Play("Combat_NightHag_Swing");
                                    SoundManager.Play("Combat_NightHag_Vocal2");
                                    SetSubState(SubStates.Action);
                                    DepleteStamina(1);
                                    break;
                                case SubStates.Action:
                                    Sprite.SetAnimation(SpriteGroup, "cavehag_protection");
                                    // On animation frame 3 the move's ability is applied to each
                                    // node in targetNodes in turn; when the animation ends the hag
                                    // goes back to Idle.
                                    if (Sprite.AnimationHitFrame(3))
                                    {
                                        foreach (CharacterNode target in this.targetNodes)
                                        {
                                            ApplyAbility(Move, target);
                                        }
                                    }
                                    if (Sprite.AnimationEnded())
                                        SetState(Character.States.Idle);
                                    break;
                            }
                            break;
                        case CombatMoveType.NightHagMeatyOreSmash:
                            UpdateMeatyOreSmash();
                            break;
                        case CombatMoveType.NightHagRaiseTheDead:
                            UpdateRaiseTheDead();
                            break;
                    }
                    break;
            }
            if (rock != null)
                rock.Update();
        }

        /// <summary>
        /// Wind-up ends by summoning the rock over the target node, the swing animation then loops
        /// until the counter reaches 120, and Post backs out to Idle.
        /// </summary>
        private void UpdateMeatyOreSmash()
        {
            switch (SubState)
            {
                case Character.SubStates.Pre:
                    if (StateCounter == 1)
                    {
                        SoundManager.Play("Combat_NightHag_Swing");
                        SoundManager.Play("Combat_NightHag_Vocal4");
                    }
                    Sprite.SetAnimation(SpriteGroup, "cavehag_rock_summon_start");

                    // The rock-fall sound is cued on wind-up frame 6, before the rock itself is
                    // summoned.
                    if (Sprite.AnimationHitFrame(6))
                        SoundManager.PlayTracked("Combat_NightHag_RockFall", Position);

                    if (Sprite.AnimationEnded())
                    {
                        SetSubState(Character.SubStates.Action);
                        DepleteStamina(1);
                        // The single Rock is reused: Summon resets its position and hit fields, so
                        // a new smash restarts a rock that may still be in flight from the last
                        // one.
                        if (rock == null)
                            rock = new Rock(this);
                        rock.Summon(this.TargetNode);
                    }
                    break;
                case Character.SubStates.Action:
                    Sprite.SetAnimation(SpriteGroup, "cavehag_rock_summon_swing");
                    if (Sprite.AnimationEnded())
                    {
                        // The counter is checked only when a play of the animation ends, so Post
                        // starts at the first loop end on or after counter 120, not exactly at
                        // 120.
                        if (StateCounter < 120)
                            Sprite.SetAnimation(SpriteGroup, "cavehag_rock_summon_swing", false, true);
                        else
                            SetSubState(Character.SubStates.Post);
                    }
                    break;
                case Character.SubStates.Post:
                    Sprite.SetAnimation(SpriteGroup, "cavehag_back_out_of_summon");
                    if (Sprite.AnimationEnded())
                        SetState(Character.States.Idle);
                    break;
            }
        }

        /// <summary>
        /// The same wind-up, looping-action and back-out shape as the rock smash, but the Action
        /// phase adds a Remnant opponent instead of summoning the rock.
        /// </summary>
        private void UpdateRaiseTheDead()
        {
            switch (SubState)
            {
                case Character.SubStates.Pre:
                    if (StateCounter == 1)
                    {
                        SoundManager.Play("Combat_NightHag_Swing");
                    }
                    Sprite.SetAnimation(SpriteGroup, "cavehag_lantern_swing_summon");
                    if (Sprite.AnimationHitFrame(2))
                    {
                        SoundManager.Play("Combat_NightHag_Vocal3");
                    }
                    if (Sprite.AnimationEnded())
                    {
                        SetSubState(Character.SubStates.Action);
                        DepleteStamina(1);
                    }
                    break;
                case Character.SubStates.Action:
                    // Exactly one Remnant is added, on counter 60 of Action, at the target node's
                    // location.
                    if (StateCounter == 60)
                    {
                        this.Combat.AddOpponent(new Remnant(this.Combat, this.TargetNode.Location, true));
                    }
                    Sprite.SetAnimation(SpriteGroup, "cavehag_summoning");
                    if (Sprite.AnimationEnded())
                    {
                        // As with the rock smash, Post begins at the first animation end once the
                        // counter has reached 120.
                        if (StateCounter < 120)
                            Sprite.SetAnimation(SpriteGroup, "cavehag_summoning", false, true);
                        else
                            SetSubState(Character.SubStates.Post);
                            
                    }
                    break;
                case Character.SubStates.Post:
                    Sprite.SetAnimation(SpriteGroup, "cavehag_back_out_of_summon");
                    if (Sprite.AnimationEnded())
                        SetState(Character.States.Idle);
                    break;
            }
        }

        /// <summary>
        /// A rock that falls onto one character node, hits whoever stands there or strikes the
        /// ground, then splits into two halves that bounce apart and crash in smoke before going
        /// inactive.
        /// </summary>
        private class Rock : IDraw
        {
            private NightHag hag;
            private bool active;
            private bool hit;
            private bool hitPlayer;
            private CharacterNode node;
            /// <summary>
            /// Height above the target node's base position; Summon sets it to 600 and each falling
            /// frame takes off 8.
            /// </summary>
            private float height;
            private int frames;
            /// <summary>
            /// Random jitter of -4 to 3 on each axis, re-rolled every third frame to shake the
            /// falling rock.
            /// </summary>
            private Vector2 offsetSprite;
            /// <summary>
            /// After impact the halves share one height and move apart sideways by splitX in
            /// opposite directions.
            /// </summary>
            private float splitHeight;
            private float splitVelocity;
            private float splitX;
            public NewSprite Sprite { get; private set; }
            private NewSprite split1;
            private NewSprite split2;

            public Rock(NightHag hag)
            {
                this.hag = hag;
                Sprite = new NewSprite(hag.SpriteGroup, "rock", 2);
                Sprite.SetOrigin(NewSprite.Origins.MiddleCenter);
                split1 = new NewSprite(hag.SpriteGroup, "rock_split1", 2);
                split1.SetOrigin(NewSprite.Origins.MiddleCenter);
                split2 = new NewSprite(hag.SpriteGroup, "rock_split2", 2);
                split2.SetOrigin(NewSprite.Origins.MiddleCenter);
            }

            /// <summary>
            /// Resets only the fields the fall and split depend on; frames and the jitter carry
            /// over, which affects nothing but the shake timing.
            /// </summary>
            public void Summon(CharacterNode node)
            {
                this.node = node;
                this.hit = false;
                active = true;
                height = 600;
                splitX = 0;
                hitPlayer = false;
            }

            public void Update()
            {
                if (!active)
                    return;
                // Falling from 600 at 8 per frame, height first drops below 64 on frame 68, at 56,
                // and a hit is tried each frame from then; with no hit the rock reaches 16 on
                // frame 73.
                if (!hit)
                {
                    height -= 8;
                    if (!hitPlayer && height < 64)
                    {
                        // With no character at the node the null-conditional yields null, which
                        // the next test treats the same as a miss.
                        CombatHitTypes? hitType = node.GetCharacterAtNode(true)?.Hit(hag.Move, hag.ApplyAbility(), CombatWeaponTypes.Blunt, hag, null, HitKnockbacks.None, 0f, 1f, true, true);
                        if (hitType != CombatHitTypes.Miss && hitType != null)
                            hitPlayer = true;
                    }
                    // Impact happens on the first hit or at ground level; the halves start from
                    // the rock's height at that moment, clamped to zero, with an upward speed of
                    // 4.
                    if (hitPlayer || height <= 16)
                    {
                        BaseGame.camera.Shake(6);
                        splitHeight = Math.Max(0, height);
                        splitVelocity = 4;
                        if (!hit)
                        {
                            hit = true;
                            Impact(!hitPlayer);
                        }
                    }
                }
                else
                {
                    // Split phase: speed drops by 0.1 per frame, so halves starting at 16 rise for
                    // 40 frames and land after about 83, each by then about 83 units to the side.
                    splitVelocity -= 0.1f;
                    splitHeight += splitVelocity;
                    splitX += 1;

                    if (splitHeight <= 0)
                    {
                        BaseGame.camera.Shake(4);
                        active = false;
                        SoundManager.PlayTracked("Combat_NightHag_RockCrash", this.Sprite.drawPosition);
                        // Two halves, ten rounds and three puff sizes give 60 smoke effects, each
                        // within -24 to 23 across and -20 to 19 down of its half, with random
                        // start delay, tint and frame length.
                        for (int i = 0; i < 2; i++)
                        {
                            for (int j = 0; j < 10; j++)
                            {
                                Vector2 offset = i == 0 ? split1.drawPosition : split2.drawPosition;
                                Effect.StartEffect("fireball_smoke_large", offset + new Vector2(-24 + BaseGame.randgenerator.Next(48), -20 + BaseGame.randgenerator.Next(40)), NewSprite.Origins.MiddleCenter, SpriteEffects.None, BaseGame.randgenerator.Next(10), DrawLayer.FLYING, true, false, Color.Lerp(Color.DarkGray, Color.White, (float)(BaseGame.randgenerator.Next(80) / 100.0f)), frameLength: 4 + BaseGame.randgenerator.Next(6));
                                Effect.StartEffect("fireball_smoke_med", offset + new Vector2(-24 + BaseGame.randgenerator.Next(48), -20 + BaseGame.randgenerator.Next(40)), NewSprite.Origins.MiddleCenter, SpriteEffects.None, BaseGame.randgenerator.Next(10), DrawLayer.FLYING, true, false, Color.Lerp(Color.DarkGray, Color.White, (float)(BaseGame.randgenerator.Next(80) / 100.0f)), frameLength: 4 + BaseGame.randgenerator.Next(6));
                                Effect.StartEffect("fireball_smoke_small", offset + new Vector2(-24 + BaseGame.randgenerator.Next(48), -20 + BaseGame.randgenerator.Next(40)), NewSprite.Origins.MiddleCenter, SpriteEffects.None, BaseGame.randgenerator.Next(10), DrawLayer.FLYING, true, false, Color.Lerp(Color.DarkGray, Color.White, (float)(BaseGame.randgenerator.Next(80) / 100.0f)), frameLength: 4 + BaseGame.randgenerator.Next(6));
                            }
                        }
                    }
                }

                // The frame count is never reset; only its remainder mod 3 matters, to time the
                // jitter.
                frames++;
                if (frames % 3 == 0)
                {
                    offsetSprite = new Vector2(-4 + BaseGame.randgenerator.Next(8), -4 + BaseGame.randgenerator.Next(8));
                }

                // The whole rock is drawn displaced by height/1.5 across and height upward, so at
                // 600 it sits 400 units to the side and slides in diagonally as it falls.
                Sprite.Update(this.node.BasePosition + new Vector2(height / 1.5f, -height) + offsetSprite);
                split1.Update(this.node.BasePosition + new Vector2(splitX, -splitHeight));
                split2.Update(this.node.BasePosition + new Vector2(-splitX, -splitHeight));
                // While still falling, three smoke puffs trail the rock every frame.
                if (!hit)
                {
                    Effect.StartEffect("fireball_smoke_large", Sprite.drawPosition + new Vector2(BaseGame.randgenerator.Next(48), -48 + BaseGame.randgenerator.Next(48)), NewSprite.Origins.MiddleCenter, SpriteEffects.None, 0, DrawLayer.FLYING, true, false, Color.Lerp(Color.DarkGray, Color.White, (float)(BaseGame.randgenerator.Next(80) / 100.0f)), frameLength: 4 + BaseGame.randgenerator.Next(6));
                    Effect.StartEffect("fireball_smoke_med", Sprite.drawPosition + new Vector2(BaseGame.randgenerator.Next(48), -48 + BaseGame.randgenerator.Next(48)), NewSprite.Origins.MiddleCenter, SpriteEffects.None, 0, DrawLayer.FLYING, true, false, Color.Lerp(Color.DarkGray, Color.White, (float)(BaseGame.randgenerator.Next(80) / 100.0f)), frameLength: 4 + BaseGame.randgenerator.Next(6));
                    Effect.StartEffect("fireball_smoke_small", Sprite.drawPosition + new Vector2(BaseGame.randgenerator.Next(48), -48 + BaseGame.randgenerator.Next(48)), NewSprite.Origins.MiddleCenter, SpriteEffects.None, 0, DrawLayer.FLYING, true, false, Color.Lerp(Color.DarkGray, Color.White, (float)(BaseGame.randgenerator.Next(80) / 100.0f)), frameLength: 4 + BaseGame.randgenerator.Next(6));
                }
            }

            /// <summary>
            /// The ground flag, true when no character was hit, chooses the ground explosion over
            /// the plain one.
            /// </summary>
            private void Impact(bool ground)
            {
                SoundManager.PlayTracked("Combat_Bomb_Explode", Sprite.drawPosition);
                SoundManager.PlayTracked("Combat_NightHag_RockCrash", Sprite.drawPosition, pan: -1);
                Effect.StartEffect(ground ? "bomb_ground_explosion" : "bomb_explosion", Sprite.drawPosition + new Vector2(-8, -32), NewSprite.Origins.MiddleCenter);
            }

            /// <summary>
            /// Before impact only the whole rock is drawn; after it only the two halves are drawn.
            /// </summary>
            public void Draw(BaseGame game)
            {
                if (!active)
                    return;
                if (hit)
                {
                    split1.Draw();
                    split2.Draw();
                }
                else
                    Sprite.Draw();
            }

            /// <summary>
            /// No partial drawing is done for the rock.
            /// </summary>
            public void DrawPartial(BaseGame game, int mistHeight)
            {
            }

            public int GetAddress()
            {
                return 0;
            }

            public int GetLayer()
            {
                return 1;
            }

            /// <summary>
            /// Reads node, which only Summon sets; the owner calls Summon right after creating the
            /// rock, so node is set by the first time this is read.
            /// </summary>
            public int GetMaxHeight()
            {
                return (int)node.BasePosition.Y;
            }

            /// <summary>
            /// The rock reports itself on screen unconditionally, leaving inactive frames to Draw's
            /// own check.
            /// </summary>
            public bool IsOnScreen()
            {
                return true;
            }

            public PaletteSwapInstance PaletteSwapInstance()
            {
                return null;
            }
        }
    }
}
