/*
 * Runs a heavy combat character with four moves: one melee swing through the shared melee states,
 * and three custom routines stepped once per frame. The constructor fills the inherited config,
 * sprites and vocals, and for the elite variant applies a palette swap to both sprites. DoMove
 * sends the chosen move into either the Melee state or the Custom state at the Pre sub-state.
 * Update then branches on State and, for Custom, on Move.MoveType. Frame counters and animation
 * frame checks inside Update time the sounds, camera shakes, hits and item spawns.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MonoProtoFramework;
using MonoProtoFramework.NewSprites;
using TopDownEditor.Combat.Items;

namespace TopDownEditor.Combat
{
    internal class Ogyr : Character
    {
        /// <summary>
        /// The elite flag picks the entity type passed to the base, and also decides the palette
        /// swap and health bar variant below.
        /// </summary>
        public Ogyr(Combat combat, CharacterNode.Locations location, bool elite = false) :
            base(Categories.Character, elite ? CombatEntityType.EliteOgyr : CombatEntityType.Ogyr, combat, location, 56,
                "shadow_barghest_0")
        {
            config.DeathType = DeathTypes.BounceBack;
            config.Weight = Weights.Heavy;
            config.DeathSoundFrequency = 0;
            // Adds to the inherited value rather than replacing it, so the offset stays relative
            // to whatever the base set.
            config.DeathSoundFrameOffset += 30;
            config.MeleeDelayAtBase = 0;
            config.MoveSpeedMultiplier = 1f;
            config.MeleeDelayAtTarget = 5;
            config.PlayerNodeOffset = new Vector2(96, 0);
            SpriteGroup = "Combat/Characters/Ogyr";

            // The hit sprite copies this origin, so both sprites anchor at the same point when one
            // replaces the other.
            Sprite = new NewSprite(2f).SetOrigin(new Vector2(129, 250));
            Sprite_Hit = new NewSprite(SpriteGroup, "ogyr_get_hit_0", 2f).SetOrigin(Sprite.Origin);
            HitVocal = "Combat_Ogyr_Hit";
            HitVocalDead = "Combat_Ogyr_Hit";

            if (elite)
            {
                Sprite.PaletteSwap = new PaletteSwapInstance("EliteOgyr");
                Sprite.PaletteSwap.Set(0, 1);
                // The hit sprite gets the same palette swap as the idle sprite, so the elite
                // variant keeps its look when hit.
                Sprite_Hit.PaletteSwap = Sprite.PaletteSwap;
            }

            HealthBar = new HealthBar(this, false, null, elite);
        }

        public override void DoMove()
        {
            // Bat Man uses the inherited melee path. The other three moves enter Custom at Pre,
            // and Update picks their routine from Move.MoveType. Any other move type does nothing
            // here.
            switch (Move.MoveType)
            {
                case CombatMoveType.OgyrBatMan:
                    Melee(null);
                    break;
                case CombatMoveType.OgyrSendInTheHounds:
                case CombatMoveType.OgyrStonewall:
                case CombatMoveType.OgyrBatARock:
                    SetState(States.Custom, SubStates.Pre);
                    break;
            }
        }

        protected override string GetAnimation(Animations name)
        {
            switch (name)
            {
                // Run reuses the pre-melee animation, and Dead and Parried reuse the get-hit
                // animation. Any animation not listed falls back to idle.
                case Animations.PreMelee:
                    return "ogyr_melee_pre";
                case Animations.Run:
                    return "ogyr_melee_pre";
                case Animations.Melee:
                    return "ogyr_melee";
                case Animations.Dead:
                    return "ogyr_get_hit";
                case Animations.Hit:
                    return "ogyr_get_hit";
                case Animations.Parried:
                    return "ogyr_get_hit";
                default:
                    return "ogyr_idle";
            }
        }

        /// <summary>
        /// Limits the swing to one landed hit. It is cleared in the Pre sub-state and set once the
        /// target's Hit returns anything but Miss.
        /// </summary>
        private bool meleeHit;

        protected override void Update()
        {
            switch (State)
            {
                case States.Idle:
                    SetAnimation(Animations.Idle, true, false);
                    break;
                case States.Melee:
                    switch (SubState)
                    {
                        case SubStates.Pre:
                            meleeHit = false;
                            break;
                        case SubStates.GoToTarget:
                            SetAnimation(Animations.Run, false, false);
                            // The forward effect spawns only on the frame where StateCounter is 0.
                            if (StateCounter == 0)
                                Effect.StartEffect("player_forward", Position + new Vector2(0, -56),
                                    NewSprite.Origins.BottomCenter, SpriteEffects.FlipHorizontally, 0,
                                    DrawLayer.FLYING);
                            break;
                        case SubStates.Action:
                            // Sounds and shake follow the frame count: overhead at 0, smash at 5,
                            // shake at 10.
                            if (StateCounter == 0)
                                Play("Combat_Ogyr_Overhead");
                            if (StateCounter == 5)
                                Play("Combat_Ogyr_Smash");
                            if (StateCounter == 10)
                                BaseGame.camera.Shake(4);

                            // The hit is tried on any frame past 5 where the animation is on frame
                            // 0. A Miss leaves meleeHit false, so a later frame 0 tries again. The
                            // extra shake follows only a full Hit, not other non-miss results.
                            if (!meleeHit && StateCounter > 5) 
                                if (Sprite.Animation.CurrentFrame == 0)
                                {
                                    CombatHitTypes hit = TargetNode.Hit(Move, ApplyAbility(), CombatWeaponTypes.Blunt,
                                        this);
                                    if (hit != CombatHitTypes.Miss)
                                    {
                                        meleeHit = true;
                                        if (hit == CombatHitTypes.Hit)
                                            BaseGame.camera.Shake(4);
                                    }
                                }

                            break;
                    }

                    // Runs on every Melee frame after the sub-state handling, whatever the
                    // sub-state.
                    UpdateMelee();
                    break;
                case States.Custom:
                    switch (Move.MoveType)
                    {
                        case CombatMoveType.OgyrSendInTheHounds:
                            UpdateSendInTheHounds();
                            break;
                        case CombatMoveType.OgyrStonewall:
                            UpdateStonewall();
                            break;
                        case CombatMoveType.OgyrBatARock:
                            UpdateBatARock();
                            break;
                    }

                    break;
            }

            void UpdateSendInTheHounds()
            {
                switch (SubState)
                {
                    case SubStates.Pre:
                        Sprite.SetAnimation(SpriteGroup, "ogyr_hounds_whistle");
                        // Stamina is spent once, on the frame the whistle animation ends and the
                        // move switches to Action.
                        if (Sprite.AnimationEnded()) 
                        {
                            SetSubState(SubStates.Action);
                            DepleteStamina(1);
                        }
                        
                        break;

                    case SubStates.Action:
                        // True only on frames where the previous loop just ended and the loop was
                        // restarted with a new whistle.
                        bool played = false;
                        if (Sprite.AnimationEnded())
                        {
                            Sprite.SetAnimation(SpriteGroup, "ogyr_hounds_whistle_loop", false, true);
                            // Next(100) gives 0 to 99, and dividing by 500 then subtracting 0.1
                            // gives a third argument between -0.1 and 0.098, so each whistle
                            // sounds slightly different.
                            Play("Combat_Ogyr_Whistle", 1, -0.1f + BaseGame.randgenerator.Next(100) / 500f);
                            played = true;
                        }

                        // Checked on every Action frame, so any Barghest that returns to Idle is
                        // sent into melee again. Each one gets a move from the AI manager and is
                        // aimed at the player's node.
                        foreach (Character opponent in Combat.opponents)
                            if (opponent is Barghest && opponent.State == States.Idle)
                            {
                                opponent.Melee(null, false, false, true, true);
                                opponent.SetMove(Combat.CombatAIManager.GetMove(opponent, null, 1, false));
                                opponent.TargetNode = Combat.Player.Node;
                            }

                        // The routine ends only on a frame where a whistle loop finishes after at
                        // least 300 frames, or at once when hit-frozen.
                        if ((played && StateCounter >= 300) || HitFrozen) 
                            SetState(States.Idle);

                        break;
                }
            }

            void UpdateStonewall()
            {
                Sprite.SetAnimation(SpriteGroup, "ogyr_kick_up_blocker");
                
                // On animation frame 5 the stamp and rise sounds play, stamina is spent, the
                // camera shakes and the Stonewall item is created against the target node.
                if (Sprite.AnimationHitFrame(5))
                {
                    Play("Combat_Ogyr_Stamp", 1, 0f);
                    Play("Combat_Ogyr_Rise");
                    DepleteStamina(1f);
                    BaseGame.camera.Shake(2);
                    Item.Get(this, Move, TargetNode, Item.CombatItems.OgyrStonewall);
                }

                if (Sprite.AnimationEnded()) 
                    SetState(States.Idle);
            }

            void UpdateBatARock()
            {
                switch (SubState)
                {
                    case SubStates.Pre:
                        // Stays in Pre, checking each frame, until AnyoneElseActive returns false.
                        // Only then does the kick start.
                        if (AnyoneElseActive()) 
                            break;
                        SetSubState(SubStates.Action);
                        break;
                    
                    case SubStates.Action:
                        Sprite.SetAnimation(SpriteGroup, "ogyr_kick_up_stone");
                        if (Sprite.AnimationHitFrame(3)) 
                            Play("Combat_Ogyr_Stamp", 1f, 0f);
                        if (Sprite.AnimationHitFrame(5)) 
                            BaseGame.camera.Shake(2);
                        if (Sprite.AnimationEnded())
                        {
                            // Stamina is spent only after the kick-up animation finishes. The
                            // swing then plays in Post.
                            DepleteStamina(1f);
                            SetSubState(SubStates.Post);
                            Play("Combat_Ogyr_Swing");
                        }
                        break;
                    
                    case SubStates.Post:
                        Sprite.SetAnimation(SpriteGroup, "ogyr_baseball_swing");
                        if (Sprite.AnimationHitFrame(3))
                        {
                            BaseGame.camera.Shake(2);
                            // The rock is placed 112 units to the left of the Ogyr before
                            // BaseThrow launches it.
                            Item item = Item.Get(this, Move, TargetNode, Item.CombatItems.OgyrRock);
                            item.Position = Position + new Vector2(-112, 0);
                            item.BaseThrow();
                            Play("Combat_Ogyr_Bat");
                        }

                        if (Sprite.AnimationEnded()) 
                            SetState(States.Idle);
                        break;
                }
            }
        }
    }
}
