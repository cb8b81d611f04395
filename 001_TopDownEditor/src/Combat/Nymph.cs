/*
 * Runs a flying enemy whose moves are a two-hit sting through the base melee path and three custom
 * moves. The flame slash throws an item, the sticky blob places an item on the target's obstacle
 * node, and the hivemind sends other idle Nymphs into melee. DoMove maps each move to a state, and
 * Update dispatches on State and, in Custom, on the move type. A looping idle sound starts in
 * Idle, is shaped every frame by how far the Nymph moved, and stops on death. The flip field sets
 * facing, which the end of Update applies to both sprites.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using MonoProtoFramework;
using MonoProtoFramework.NewSprites;
using System;
using TopDownEditor.Combat.Items;
using static TopDownEditor.Combat.Character;

namespace TopDownEditor.Combat
{
    class Nymph : Character
    {
        /// <summary>
        /// When false, the sprite is mirrored horizontally. The sticky blob sets it to true while
        /// acting and returning, and Idle resets it.
        /// </summary>
        bool flip;
        /// <summary>
        /// This holds the position from the previous UpdateEvenWhenDisabled call and is used to
        /// measure movement per call.
        /// </summary>
        Vector2 previousPosition;

        public Nymph(Combat combat, CharacterNode.Locations location) : base(Categories.Character, CombatEntityType.Nymph, combat, location, 48, "shadow_nymph_0")
        {
            // Config
            config.DeathType = DeathTypes.None;
            config.Weight = Weights.Light;
            config.MeleeDelayAtBase = 30;
            config.DeathSoundFrequency = -0.3f;
            config.GroundType = GroundTypes.Flying;

            // Animations
            SpriteGroup = "Combat/Characters/Nymph";
            Sprite = new NewSprite(2).SetOrigin(new Vector2(40, 76));
            Sprite_Hit = new NewSprite(SpriteGroup, "nymph_hit_0", 2).SetOrigin(Sprite.Origin);

            // Sounds
            HitVocal = "Combat_Nymph_Hit";
            HitVocalDead = "Combat_Nymph_Death";


            this.HealthBar = new HealthBar(this, false);
        }

        /// <summary>
        /// Every custom move starts at Pre with Stamina set to 0; the sting uses base Melee with no
        /// sound name.
        /// </summary>
        public override void DoMove()
        {
            switch (Move.MoveType)
            {
                case CombatMoveType.NymphSting:
                    Melee(null, true);
                    break;
                case CombatMoveType.NymphFlameSlash:
                    SetState(States.Custom, SubStates.Pre);
                    Stamina = 0;
                    break;
                case CombatMoveType.NymphStickyBlob:
                    SetState(States.Custom, SubStates.Pre);
                    Stamina = 0;
                    break;
                case CombatMoveType.NymphHivemind:
                    SetState(States.Custom, SubStates.Pre);
                    Stamina = 0;
                    break;
            }
        }

        /// <summary>
        /// Created once in Idle and kept until the Dead state stops it and sets it back to null.
        /// </summary>
        SoundEffectInstance idleLoop;
        protected override string GetAnimation(Animations name)
        {
            switch (name)
            {
                case Animations.PreMelee:
                    return "nymph_sting_prep";
                case Animations.Melee:
                    return "nymph_sting";
                case Animations.Dead:
                    return "nymph_dead";
                case Animations.Hit:
                    return "nymph_hit";
                case Animations.Parried:
                    return "nymph_hit";
                case Animations.ThrowItem:
                    return "hob_throw_bomb";
            }
            return "nymph_idle";
        }

        
        protected override void UpdateEvenWhenDisabled()
        {
            if (idleLoop != null)
            {
                // While hit-frozen, stunned or feared, the loop is muted rather than stopped, so
                // it carries on afterwards.
                if (this.HitFrozen || StunnedOrFeared)
                {
                    idleLoop.Volume = 0;
                } else
                {
                    // Volume is 0.25 plus the distance moved divided by 16, with the added part
                    // capped at 0.75; pitch uses the same ratio capped at 1. Moving 8 px gives
                    // volume 0.75 and pitch 0.5; standing still gives 0.25 and 0.
                    idleLoop.Volume = 0.25f + MathHelper.Clamp(Vector2.Distance(previousPosition, Position) / 16f, 0, 0.75f);
                    idleLoop.Pitch = MathHelper.Clamp(Vector2.Distance(previousPosition, Position) / 16f, 0, 1f);
                }
            }

            // This is stored after the volume math, so the next call measures exactly one call's
            // worth of movement.
            previousPosition = Position;
        }

        /// <summary>
        /// Holds the slash effect from the latest sting hit, so a parry can stop it.
        /// </summary>
        Effect effectSlash;

        protected override void Update()
        {
            switch (State)
            {
                case States.Idle:
                    SetAnimation(Animations.Idle, true, false);
                    // The Nymph bobs ±4 px with a period of about 63 frames (2π/0.1).
                    spriteOffset.Y = (float)Math.Sin(StateCounter * 0.1f) * 4;
                    flip = false;
                    // The start frame is the node location's enum value times 10, so Nymphs at
                    // different nodes start their loops on different frames.
                    if (idleLoop == null && StateCounter == ((int)Node.Location) * 10)
                    {
                        idleLoop = SoundManager.PlayLoopingSound("Combat_Nymph_Idle");
                    }
                    break;

                case States.Parried:
                    effectSlash?.Stop();
                    effectSlash = null;
                    break;

                case States.Melee:
                    switch (SubState)
                    {
                        case SubStates.GoToTarget:
                            if (StateCounter == 0)
                            {
                                Effect.StartEffect("player_forward", Position + new Vector2(0, -56), NewSprite.Origins.MiddleCenter, SpriteEffects.FlipHorizontally, 0, DrawLayer.FLYING, true);
                            }
                            break;

                        case SubStates.Action:
                            if (StateCounter == 0)
                            {
                                SoundManager.PlaySound("Combat_Nymph_Sting1");
                            }
                            // The sting hits twice: on the first Action frame and again on
                            // animation frame 4. The Sting2 sound on frame 3 leads the second hit.
                            if (Sprite.AnimationHitFrame(3))
                            {
                                SoundManager.PlaySound("Combat_Nymph_Sting2");
                            }
                            if (StateCounter == 0 || Sprite.AnimationHitFrame(4))
                            {
                                CombatHitTypes result = TargetNode.Hit(Move, ApplyAbility(), CombatWeaponTypes.LightSlash, this);
                                if (result != CombatHitTypes.Miss)
                                {
                                    // Clean hits (None) shake the camera at 4, any other non-miss
                                    // result at 2.
                                    BaseGame.camera.Shake(result == CombatHitTypes.None ? 4 : 2f);
                                    effectSlash = Effect.StartEffect("hob_hit", Position + new Vector2(-80, -19), NewSprite.Origins.MiddleCenter, SpriteEffects.None, 0, DrawLayer.FLYING, true);
                                }
                            }
                            break;
                    }
                    UpdateMelee();

                    break;

                case States.Item:
                    config.HeldItemOffset = new Vector2(0, -52);
                    switch (SubState)
                    {
                        case SubStates.Pre:
                            Sprite.SetAnimation(SpriteGroup, "hob_idle_bomb", true);
                            HeldItem.SetDefaultAnimation();
                            HeldItem.Visible = false;
                            // The throw waits at least 60 frames, and also until AnyoneElseActive
                            // returns false.
                            if (StateCounter >= 60 && !AnyoneElseActive())
                            {
                                SetState(States.Item, SubStates.Action);
                            }
                            break;

                        case SubStates.Action:
                            this.SetAnimation(Animations.ThrowItem, false);
                            // The item only becomes visible on frame 3, the same frame it is
                            // thrown.
                            if (Sprite.AnimationHitFrame(3))
                            {
                                HeldItem.Visible = true;
                                Throw(new Vector2(32));
                            }
                            if (Sprite.AnimationEnded())
                            {
                                SetState(States.Idle);
                            }
                            break;
                    }

                    break;

                case States.Custom:

                    switch (Move.MoveType)
                    {
                        case CombatMoveType.NymphHivemind: UpdateHiveMind(); break;
                        case CombatMoveType.NymphFlameSlash: UpdateFlameslash(); break;
                        case CombatMoveType.NymphStickyBlob: UpdateStickyBlob(); break;
                    }

                    break;

                case States.Dead:
                    if (idleLoop != null)
                    {
                        idleLoop.Stop();
                        idleLoop = null;
                    }
                    // The twitch plays twice every 180 frames: at counters 120 and 140, then 300
                    // and 320, and so on.
                    if (StateCounter % 180 == 120 || StateCounter % 180 == 140)
                    {
                        Sprite.SetAnimation(SpriteGroup, "nymph_dead_twitch", false, true);
                    }
                    break;
            }

            // Facing is applied after every state, so whatever a branch set for flip takes effect
            // this frame; the hit sprite copies the same effect.
            Sprite.SpriteEffect = !flip ? SpriteEffects.FlipHorizontally : SpriteEffects.None;
            Sprite_Hit.SpriteEffect = Sprite.SpriteEffect;
        }

        /// <summary>
        /// Pre returns on each frame while another combatant is active, so the call waits its turn.
        /// When the Action animation ends, the outline is cleared and this Nymph goes to Idle. Then
        /// each living, idle Nymph among the opponents, except one at OpponentRight, is sent into
        /// melee with a move from the AI manager, aimed at the node opposite its own.
        /// </summary>
        private void UpdateHiveMind()
        {
            switch (SubState)
            {
                case SubStates.Pre:
                    if (AnyoneElseActive())
                    {
                        return;
                    }
                    else
                    {
                        SetSubState(SubStates.Action, false);
                    }
                    break;
                case SubStates.Action:

                    if (StateCounter == 15)
                    {
                        SoundManager.PlaySound("Combat_Nymph_HiveMind");
                    }

                    Sprite.SetAnimation(SpriteGroup, "nymph_hivemind", false);

                    if (Sprite.AnimationEnded())
                    {
                        Sprite.ClearOutline();
                        SetState(States.Idle);

                        foreach (Character c in Combat.opponents)
                        {
                            if (c.EntityType == CombatEntityType.Nymph && !c.Dead && c.State == States.Idle && c.Node.Location != CharacterNode.Locations.OpponentRight)
                            {
                                c.Melee(null, false, false, true, true);
                                c.SetMove(Combat.CombatAIManager.GetMove(c, null, 1));
                                c.TargetNode = Combat.Instance.GetNodeOpposite(c.Node);
                            }
                        }

                        break;
                    }
                    break;
            }
        }
      

        void UpdateStickyBlob()
        {
            switch (SubState)
            {
                case SubStates.Pre: 
                    SetSubState(SubStates.GoToTarget, false);
                    break;

                case SubStates.GoToTarget:

                    // SetGoToNode is called again on every frame until the obstacle node is
                    // reached, at 8 times the move speed multiplier.
                    SetGoToNode(TargetNode.GetObstacleNode(), 0.5f, 8 * config.MoveSpeedMultiplier);
                    
                    if (ReachedNode(TargetNode.GetObstacleNode()))
                    {
                        SetSubState(SubStates.Action, false);
                    }
                    break;

                case SubStates.Action:

                    // Facing is switched for the blob and stays switched through the return trip.
                    this.flip = true;

                    Sprite.SetAnimation(SpriteGroup, "nymph_blob", false);
                    if (StateCounter == 10) SoundManager.PlaySound("Combat_Nymph_StickyBlob");
                    if (Sprite.AnimationEnded())
                    {
                        // The blob is created only when the animation ends, on the target's
                        // obstacle node rather than the target node itself.
                        Item blob = Item.Get(this, Move, TargetNode.GetObstacleNode(), Item.CombatItems.StickyBlob, null);
                        SoundManager.PlaySound("Combat_StickyBlob");
                        blob.LandOnNode();

                        SetSubState(SubStates.Return, false);
                    }
                    break;

                case SubStates.Return:
                    this.flip = true;
                    SetAnimation(Animations.Idle, false, false);
                    // The Nymph waits 20 frames before heading home; flip is reset and Idle is set
                    // only on arrival.
                    if (StateCounter == 20)
                    {
                        SetGoToNode(this.Node, 0.5f, 8 * config.MoveSpeedMultiplier);
                    }
                    if (ReachedNode(this.Node))
                    {
                        flip = false;
                        SetState(States.Idle);
                    }
                    break;
            }
        }

        /// <summary>
        /// Runs by animation frame alone, with no sub-states. The sound plays on frame 2; the shake
        /// and the FlameSlash item spawned at the target come on frame 3. The Nymph returns to Idle
        /// after 90 frames whether or not the animation has finished.
        /// </summary>
        void UpdateFlameslash()
        {
            Sprite.SetAnimation(SpriteGroup, "nymph_flamestrike", false);
            if (Sprite.AnimationHitFrame(2)) SoundManager.PlaySound("Combat_Nymph_Flameslash");
            if (Sprite.AnimationHitFrame(3)) BaseGame.camera.Shake(4);
            if (Sprite.AnimationHitFrame(3)) SpawnAndThrow(Item.CombatItems.FlameSlash, TargetNode, new Vector2(0));

            if (StateCounter >= 90) SetState(States.Idle);
        }
    }
}
