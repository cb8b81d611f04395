/*
 * Runs a light melee enemy whose moves are a single knife strike, a six-hit knife flurry, a thrown
 * bomb and a charge that ends in its own explosion. DoMove only picks the entry state for the
 * chosen move. Update then advances that move each tick by State and SubState, using StateCounter
 * and sprite frame checks to time sounds, hits and effects. The knife strike keeps its impact
 * effect in effectSlash so the Parried branch can stop it, and flurryCount carries the flurry's
 * progress between Update calls.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MonoProtoFramework;
using MonoProtoFramework.NewSprites;
using TopDownEditor.Combat.Items;

namespace TopDownEditor.Combat
{
    class Hob : Character
    {
        /// <summary>
        /// Passes 31 and the shadow sprite name to the base unchanged. The config lines below
        /// adjust the base defaults, and DeathSoundFrameOffset adds 30 to whatever value the base
        /// set rather than replacing it.
        /// </summary>
        public Hob(Combat combat, CharacterNode.Locations location) : base(Categories.Character, CombatEntityType.Hob, combat, location, 31, "shadow_hob_0")
        {
            this.config.DeathType = DeathTypes.BounceBack;
            this.config.Weight = Weights.Light;
            this.config.DeathSoundFrequency = 0.5f;
            this.config.DeathSoundFrameOffset += 30;

            this.SpriteGroup = "Combat/Characters/Hob";
            this.Sprite = new NewSprite(2).SetOrigin(new Vector2(32f, 59f));
            // The hit sprite copies the main sprite's origin, so swapping between the two keeps
            // the character drawn at the same anchor point.
            this.Sprite_Hit = new NewSprite(this.SpriteGroup, "hob_hit_0", 2).SetOrigin(this.Sprite.Origin);

            this.HitVocal = "Combat_Hob_Hit";
            this.HitVocalDead = "Combat_Hob_Death";

            this.HealthBar = new HealthBar(this, false);
        }


        /// <summary>
        /// Only the first state of each move is set here; the per-tick work happens in Update.
        /// Knife strike and flurry share the same melee start and are told apart later, in the
        /// Action substate, and move types not listed leave the state unchanged.
        /// </summary>
        public override void DoMove()
        {
            switch (this.Move.MoveType)
            {
                case CombatMoveType.HobKnifeStrike:
                case CombatMoveType.HobFlurry:
                    this.Melee("Combat_Knife_Raise", true); break;
                case CombatMoveType.HobBombNode: this.SelectItem(Item.CombatItems.Bomb); break;
                case CombatMoveType.HobGloryCharge: this.SetState(States.Custom, SubStates.Pre); break;

            }


        }

        /// <summary>
        /// Idle, and any animation name not listed, falls through to hob_idle.
        /// </summary>
        protected override string GetAnimation(Animations name)
        {
            switch (name)
            {
                case Animations.PreMelee: return "hob_attack_prep";
                case Animations.Melee: return "hob_attack";
                case Animations.Dead: return "hob_dead";
                case Animations.Hit: return "hob_hit";
                case Animations.Parried: return "hob_parried";
                case Animations.ThrowItem: return "hob_throw_bomb";
                default: return "hob_idle";
            }
        }

        protected override void Update()
        {
            switch (this.State)
            {
                case States.Idle: this.SetAnimation(Animations.Idle); break;
                // Stops the slash effect started by UpdateKnifeStrike and drops the reference, so
                // a later parry does not stop the same effect again.
                case States.Parried:
                    this.effectSlash?.Stop();
                    this.effectSlash = null;
                    break;
                case States.Melee:
                    switch (this.SubState)
                    {
                        case SubStates.Pre:
                            if (this.StateCounter == 1) SoundManager.PlaySound("Combat_Hob_Strike", 1f);
                            break;
                        case SubStates.GoToTarget:
                            if (this.StateCounter == 0) Effect.StartEffect("player_forward", this.Position + new Vector2(0f, -56f), NewSprite.Origins.MiddleCenter, SpriteEffects.FlipHorizontally);
                            break;
                        case SubStates.Action:
                            if (this.StateCounter == 0) SoundManager.PlaySound("Combat_Knife_Swing", 1f);

                            switch (this.Move.MoveType)
                            {
                                case CombatMoveType.HobKnifeStrike:
                                    this.UpdateKnifeStrike();
                                    break;
                                case CombatMoveType.HobFlurry:
                                    this.UpdateFlurry();
                                    break;
                            }
                            break;
                    }
                    // UpdateMelee runs after the substate handling on every melee tick, whatever
                    // the substate is.
                    this.UpdateMelee();
                    break;
                case States.Item:
                    this.config.HeldItemOffset = new Vector2(0f, -52f);
                    switch (this.SubState)
                    {
                        case SubStates.Pre:
                            this.Sprite.SetAnimation(this.SpriteGroup, "hob_idle_bomb");
                            this.HeldItem.SetDefaultAnimation();
                            this.HeldItem.Visible = false;
                            // The bomb stays hidden in the hand for at least 60 ticks, and the
                            // throw keeps waiting while AnyoneElseActive reports another active
                            // combatant.
                            if (this.StateCounter >= 60 && !this.AnyoneElseActive()) this.SetState(States.Item, SubStates.Action);
                            break;
                        case SubStates.Action:
                            this.SetAnimation(Animations.ThrowItem, false);
                            // The bomb becomes visible and is thrown on frame 3 of the throw
                            // animation, and Vector2(32f) sets both components to 32. The state
                            // returns to Idle only once the non-looping animation ends.
                            if (this.Sprite.AnimationHitFrame(3))
                            {
                                this.HeldItem.Visible = true;
                                this.Throw(new Vector2(32f));
                            }
                            if (this.Sprite.AnimationEnded()) this.SetState(States.Idle);
                            break;
                    }
                    break;
                case States.Custom:
                    switch (this.Move.MoveType)
                    {
                        case CombatMoveType.HobGloryCharge: this.UpdateGloryCharge(); break;
                    }
                    break;
            }

        }

        /// <summary>
        /// Runs the HobGloryCharge move in three substates: light the bomb, charge to the target
        /// node, then explode.
        /// </summary>
        void UpdateGloryCharge()
        {
            switch (this.SubState)
            {
                case SubStates.Pre:
                    if (this.StateCounter == 1) SoundManager.PlaySound("Combat_Bomb_Light", 1f);
                    this.Sprite.SetAnimation(this.SpriteGroup, "hob_idle_bomb");
                    // The StateCounter > 0 guard means the frame check is ignored on the first
                    // tick of Pre. The charge starts once the last frame of the bomb animation is
                    // reached.
                    if (this.StateCounter > 0 && this.Sprite.AnimationHitFrame(this.Sprite.Animation.TotalFrames - 1)) this.SetSubState(SubStates.GoToTarget);
                    break;
                case SubStates.GoToTarget:
                    // SetGoToNode is called on every tick of the charge, and the substate changes
                    // only once ReachedTarget is true.
                    this.SetGoToNode(this.TargetNode, 0.1f, 3f, GoToModes.Charge);
                    this.Sprite.SetAnimation(this.SpriteGroup, "hob_glorycharge");
                    if (this.ReachedTarget) this.SetSubState(SubStates.Action);
                    break;
                case SubStates.Action:
                    BaseGame.camera.Shake(6f);
                    SoundManager.PlaySound("Combat_Bomb_Explode", 1f);
                    // The explosion hits the hob itself and then the character standing at the
                    // target node, with ApplyAbility called separately for each hit. The
                    // null-conditional skips the second hit when the node is empty, and HP is then
                    // forced to 0 and DeadAction runs, so the hob always dies from its own charge.
                    this.Hit(this.Move, this.ApplyAbility(), CombatWeaponTypes.None);
                    this.TargetNode.GetCharacterAtNode(true)?.Hit(this.Move, this.ApplyAbility(), CombatWeaponTypes.None, this);
                    this.SetState(States.Idle);
                    this.HP = 0;
                    this.DeadAction();
                    Effect.StartEffect("bomb_explosion", this.Position + new Vector2(0f, -24f), NewSprite.Origins.MiddleCenter, SpriteEffects.None);
                    break;
            }
        }

        Effect effectSlash;
        /// <summary>
        /// Deals the single strike on frame 1 of the melee animation. A miss plays no sound, shake
        /// or effect, and a critical shakes the camera at 4 instead of 2.
        /// </summary>
        void UpdateKnifeStrike()
        {
            if (this.Sprite.AnimationHitFrame(1))
            {
                CombatHitTypes ht = this.TargetNode.Hit(this.Move, this.ApplyAbility(), CombatWeaponTypes.Slash, this);

                if (ht != CombatHitTypes.Miss)
                {
                    SoundManager.PlaySound("Combat_Knife_Hit", 1f);
                    BaseGame.camera.Shake((ht == CombatHitTypes.Critical) ? 4f : 2f);
                    this.effectSlash = Effect.StartEffect("hob_hit", this.Position + new Vector2(-80f, -19f), NewSprite.Origins.MiddleCenter, SpriteEffects.None);
                }
            }
        }

        /// <summary>
        /// Counts flurry ticks after the switch to hob_flurry. It is reset to 0 both when the
        /// flurry starts and when it ends.
        /// </summary>
        int flurryCount = 0;
        /// <summary>
        /// Waits until StateCounter reaches config.MeleeDelayAtTarget, then lets the normal attack
        /// animation run to frame 2 before switching to the hob_flurry animation.
        /// </summary>
        void UpdateFlurry()
        {
            if (this.StateCounter < this.config.MeleeDelayAtTarget) return;

            if (this.Sprite.Animation.Name == this.GetAnimation(Animations.Melee))
            {
                if (this.Sprite.AnimationHitFrame(2))
                {
                    this.Sprite.SetAnimation(this.SpriteGroup, "hob_flurry");
                    this.flurryCount = 0;
                }
            }
            else
            {
                // The swing sound plays at counts 3, 9, 15 and so on, with the third argument
                // between 0.5 and 0.58, because Next(5) yields 0 to 4 and each step adds 0.02.
                if (this.flurryCount % 6 == 3) SoundManager.PlaySound("Combat_Knife_Swing", 1f, 0.5f + (BaseGame.randgenerator.Next(5) / 50f));
                // Hits land at counts 0, 10, 20, 30, 40 and 50, six in all. The last argument
                // grows with the count: 0, then 10/35 ≈ 0.29, up to 50/35 ≈ 1.43 on the sixth hit.
                if (this.flurryCount % 10 == 0)
                {
                    CombatHitTypes ht = this.TargetNode.Hit(this.Move, this.ApplyAbility(), CombatWeaponTypes.LightSlash, this, null, HitKnockbacks.Normal, (float)this.flurryCount / 35f);
                    if (ht != CombatHitTypes.Miss)
                    {
                        SoundManager.PlaySound("Combat_Knife_Hit", 1f);
                        if (ht == CombatHitTypes.Critical) BaseGame.camera.Shake(2f);
                    }
                }

                this.flurryCount++;

                // At 60 ticks the flurry ends: the idle animation is set and the current state
                // moves to its Post substate.
                if (this.flurryCount >= 60)
                {
                    this.SetAnimation(Animations.Idle, false);
                    this.SetState(this.State, SubStates.Post);
                    this.flurryCount = 0;
                }
            }
        }
    }
}
