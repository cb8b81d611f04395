/*
 * Runs one enemy type, in a normal or elite variant, through per-frame combat logic. DoMove sends
 * every move into the Custom state at the Pre substate, and Update then checks Move.MoveType each
 * frame to run the summon, soul shatter, clone scream or guardian sequence, all timed by the base
 * class's StateCounter and SubState. While idle, the sprite's alpha pulses and a looping tracked
 * ambient sound starts after a delay that depends on the node location. The clone scream creates
 * six nested Head objects on first use. Each head circles the banshee's node and then flies at the
 * target, hitting at most once per summon; Update advances the heads and AdditionalDrawObjects
 * hands them to the draw list.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MonoProtoFramework;
using MonoProtoFramework.NewSprites;
using System;
using System.Collections.Generic;
using System.Linq;
using TopDownEditor.Combat.Items;
using static MonoProtoFramework.NewSprites.NewSprite;

namespace TopDownEditor.Combat
{
    class Banshee : Character
    {
        /// <summary>
        /// Looping ambient sound. It stays null until the location-based start frame in Idle, is
        /// never replaced once set, and is only stopped when the banshee is dead.
        /// </summary>
        SoundManager.TrackedSound ambient;
        /// <summary>
        /// Phase of the sine alpha pulse, advanced 0.05 per frame in Update; seeded randomly in the
        /// constructor so separate instances pulse out of step.
        /// </summary>
        float animateFade;
        /// <summary>
        /// Skull projectiles for the clone scream; null until the first Action frame of that move,
        /// then kept and re-summoned on later casts.
        /// </summary>
        List<Head> heads;
        /// <summary>
        /// Limits soul shatter damage to one successful hit per cast; cleared on every Pre frame of
        /// that move.
        /// </summary>
        bool soulShatterHit;
        bool elite;

        /// <summary>
        /// The elite flag picks the entity type here and, below, the sprite group, the health bar
        /// variant and which items the moves spawn.
        /// </summary>
        public Banshee(Combat combat, CharacterNode.Locations location, bool elite = false) : base(Categories.Character, elite ? CombatEntityType.EliteBanshee : CombatEntityType.Banshee, combat, location, 70, null)
        {
            this.elite = elite;
            config.DeathType = DeathTypes.BounceBack;
            config.Weight = Weights.Medium;
            config.DeathSoundFrequency = 0;
            config.DeathSoundFrameOffset += 30;

            config.MoveSpeedMultiplier = 1.0f;
            config.PlayerNodeOffset = new Vector2(32, 0);
            config.MeleeDelayAtTarget = 5;

            // Next(1000) yields 0..999, so the starting phase lies between 0 and about 2 radians.
            animateFade = BaseGame.randgenerator.Next(1000) / 500.0f;

            SpriteGroup = elite ? "Combat/Characters/EliteBanshee" : "Combat/Characters/Banshee";
            // Created with no sprite group; its animations are assigned later through SetAnimation
            // or Sprite.SetAnimation. The hit sprite copies this origin so both line up.
            Sprite = new NewSprite(2f).SetOrigin(new Vector2(74, 120));
            Sprite_Hit = new NewSprite(SpriteGroup, "banshee_get_hit_0", 2f).SetOrigin(Sprite.Origin);

            HitVocal = "Combat_Banshee_Hit";
            HitVocalDead = "Combat_Banshee_Death";
            
            HealthBar = new HealthBar(this, false, null, elite);
        }


        /// <summary>
        /// Every move type takes the same path; which sequence plays is decided later in Update by
        /// Move.MoveType.
        /// </summary>
        public override void DoMove()
        {
            CombatMoveType type = Move.MoveType;
            switch (type)
            {
                default: SetState(States.Custom, SubStates.Pre); break;
            }
        }

        /// <summary>
        /// Adds nothing until the clone scream has created the heads; after that all six are drawn
        /// every frame, launched or not.
        /// </summary>
        public override void AdditionalDrawObjects(List<IDraw> iDraws)
        {
            if (heads != null)
                iDraws.AddRange(heads);
        }

        /// <summary>
        /// Dead, Hit and Parried share the get-hit strip; every other animation falls back to idle.
        /// </summary>
        protected override string GetAnimation(Animations name)
        {
            switch (name)
            {
                case Animations.Dead: return "banshee_get_hit";
                case Animations.Hit: return "banshee_get_hit";
                case Animations.Parried: return "banshee_get_hit";
                default:
                    return "banshee_idle";
            }
        }

        protected override void Update()
        {

            animateFade += 0.05f;
            // The alpha factor swings between 0.625 and 0.775; at 0.05 radians per frame one full
            // pulse takes about 126 frames (2π / 0.05).
            Sprite.Color = Color.White * (0.7f + (float)Math.Sin(animateFade) * 0.075f);
            Sprite_Hit.Color = Sprite.Color;

            // Gives a small wave between 0 and 0.01 that repeats about every 94 frames (π × 30).
            // The soul shatter code runs later in this same Update and overwrites it.
            BansheeWave = Math.Abs((float)Math.Sin(StateCounter / 30f) * 0.01f);

            if (ambient != null)
            {
                // The sound moves 10% of the remaining gap toward the banshee each frame, and the
                // volume climbs 0.01 per frame, so it goes from 0 to full in 100 frames.
                ambient.Position = ambient.Position + ((Position - ambient.Position) * .1f);
                ambient.Volume = Math.Min(1, ambient.Volume + 0.01f);
            }
          
            switch (State)
            {
                case States.Dead:
                    // Only stops the instance if it is not already stopped.
                    if (ambient != null && ambient.Instance.State != Microsoft.Xna.Framework.Audio.SoundState.Stopped)
                        ambient.Instance.Stop();
                    break;

                case States.Idle:
                   
                    if (ambient == null)
                    {
                        // The start frame depends on the node: 10 frames into Idle for top, 50 for
                        // left, 90 for right and 140 for any other location. This spreads out the
                        // start of the loop when several banshees are present.
                        switch (Node.Location)
                        {
                            case CharacterNode.Locations.OpponentTop:
                                if (StateCounter == 10)
                                    ambient = SoundManager.PlayTracked("Combat_Banshee_Ambient", Position, 1, 0, true);
                                break;
                            case CharacterNode.Locations.OpponentLeft:
                                if (StateCounter == 50)
                                    ambient = SoundManager.PlayTracked("Combat_Banshee_Ambient", Position, 1, 0, true);
                                break;
                            case CharacterNode.Locations.OpponentRight:
                                if (StateCounter == 90)
                                    ambient = SoundManager.PlayTracked("Combat_Banshee_Ambient", Position, 1, 0, true);
                                break;
                            default:
                                if (StateCounter == 140)
                                    ambient = SoundManager.PlayTracked("Combat_Banshee_Ambient", Position, 1, 0, true);
                                break;
                        }
                        // Volume starts at 0 right after the sound begins, so the ramp above fades
                        // it in rather than starting at full.
                        if (ambient != null)
                            ambient.Volume = 0;
                    }

                    SetAnimation(Animations.Idle, true);
                    break;

                case States.Custom:
                    switch (Move.MoveType)
                    {
                        // Animation frame 1 plays the cue and frame 6 spawns the normal or elite
                        // Circle of Terror item at the target and spends one stamina; the end of
                        // the animation returns to Idle.
                        case CombatMoveType.BansheeCircleOfTerror:
                            Sprite.SetAnimation(SpriteGroup, "banshee_summon_skulls", false);
                            if (Sprite.AnimationHitFrame(1))
                                SoundManager.PlayTracked("Combat_Banshee_Node", Position);
                            if (Sprite.AnimationHitFrame(6))
                            {
                                Item.Get(this, Move, TargetNode, elite ? Item.CombatItems.EliteCircleOfTerror : Item.CombatItems.CircleOfTerror);
                                DepleteStamina(1);
                            }
                            if (Sprite.AnimationEnded())
                                SetState(States.Idle);
                            break;
                        case CombatMoveType.BansheeSoulShatterScream:
                            UpdateSoulShatterScream();
                            break;
                        case CombatMoveType.BansheeIScreamClones:
                            UpdateIScreamClones();
                            break;
                        case CombatMoveType.BansheeGuardianSpirit:
                            UpdateGuardian();
                            break;
                    }
                    break;
                    
                case States.Block: break;
                case States.Item: break;
                case States.Melee: break;
                case States.Ranged: break;
                case States.Hit: break;
                case States.Parry: break;
                case States.Parried: break;

            }

            // Heads are updated in every state, so launched skulls finish their flight after the
            // banshee has gone back to Idle.
            if (heads != null)
            {
                foreach (Head head in heads)
                    head.Update();
            }
           
        }

        /// <summary>
        /// Same timing as Circle of Terror, but spawns the orb item and moves it to the banshee's
        /// own position instead of leaving it where Item.Get placed it.
        /// </summary>
        void UpdateGuardian()
        {
            Sprite.SetAnimation(SpriteGroup, "banshee_summon_skulls", false);
            if (Sprite.AnimationHitFrame(1))
                SoundManager.PlayTracked("Combat_Banshee_Orb", Position);
            if (Sprite.AnimationHitFrame(6))
            {
                Item item = Item.Get(this, Move, TargetNode, elite ? Item.CombatItems.EliteBansheeOrb : Item.CombatItems.BansheeOrb);
                item.Position = Position;
                DepleteStamina(1);
            }
            if (Sprite.AnimationEnded())
                SetState(States.Idle);
        }

        /// <summary>
        /// Pre waits until AnyoneElseActive reports false. Action starts the scream animation at
        /// frame 60 and switches to the looping scream once it ends, spends stamina at frame 10 and
        /// returns to Idle at frame 180.
        /// </summary>
        private void UpdateIScreamClones()
        {
            switch (SubState)
            {
                case SubStates.Pre:
                    if (AnyoneElseActive())
                        break;

                    SetSubState(SubStates.Action);
                    break;
                    
                case SubStates.Action:
                    if (StateCounter == 60)
                        Sprite.SetAnimation(SpriteGroup, "banshee_into_scream", false);

                    if (Sprite.AnimationEnded("banshee_into_scream"))
                        Sprite.SetAnimation(SpriteGroup, "banshee_screaming_idle", true);

                    if (heads == null)
                    {
                        // The list's capacity of 6 also serves as the head count; the loop fills
                        // it exactly.
                        heads = new List<Head>(6);
                        for (int i = 0; i < heads.Capacity; i++)
                            heads.Add(new Head(this));
                    }

                    if (StateCounter == 10)
                        DepleteStamina(1);

                    // idx = StateCounter / 15, so frames 0, 15, …, 75 summon heads 0 to 5 with
                    // pitch idx/6 (0, 0.17, …, 0.83). From frame 90 on, idx is 6 or more and
                    // nothing is summoned.
                    if (StateCounter % 15 == 0)
                    {
                        int idx = StateCounter / 15;
                        if (idx < heads.Capacity)
                            heads[idx].Summon(TargetNode, idx / (float)heads.Capacity);
                    }

                    if (StateCounter == 180)
                        SetState(States.Idle);

                    break;
            }
        }

        /// <summary>
        /// The banshee fades out during Pre, then reappears at the target in Action, screams and
        /// deals damage and fear, and finally drifts back to its own node in Post.
        /// </summary>
        void UpdateSoulShatterScream ()
        {
            switch (SubState)
            {
                case SubStates.Pre:
                    if (StateCounter == 1)
                        SoundManager.Play("Combat_Banshee_Disappear");
                    
                    // Clamping caps the wave at 120/600 = 0.2. The colour factor 1 - count/30
                    // reaches zero at frame 30 and is multiplied by the current alpha so the idle
                    // pulse carries through.
                    int count = MathHelper.Clamp(StateCounter, 0, 120);
                    BansheeWave = (count / 60f / 10f);
                    Sprite.Color = Color.White * (1 - count / 30f) * (Sprite.Color.A/255f);
                    
                    // Moves on only after at least 120 frames and once no other combatant is
                    // active; until then the Pre frames keep repeating.
                    if (StateCounter >= 120 && !AnyoneElseActive())
                    {
                        DepleteStamina(1);
                        SetSubState(SubStates.Action);
                    }
                    soulShatterHit = false;
                    break;
                    
                case SubStates.Action:
                    // The wave shrinks from 0.2 to 0 over the first 20 frames while the colour
                    // factor StateCounter/30 fades the banshee back in over 30 frames.
                    BansheeWave = Math.Max(0, 0.2f - (StateCounter/10.0f/10.0f));
                    Sprite.Color = Color.White * (StateCounter / 30f) * (Sprite.Color.A / 255f);

                    if (StateCounter == 1)
                        SoundManager.Play("Combat_Banshee_Scream");


                    // Each frame the banshee is snapped to the target node's position for this
                    // character.
                    Position = TargetNode.Position(this);
                    SetGoToNode(TargetNode, .5f);

                    if (StateCounter == 0)
                        Sprite.SetAnimation(SpriteGroup, "banshee_into_scream", false);

                    // Nothing below runs while the counter is negative.
                    if (StateCounter < 0)
                        break;

                    
                    if (Sprite.AnimationEnded("banshee_into_scream"))
                        Sprite.SetAnimation(SpriteGroup, "banshee_screaming_idle", true);

                    // At frame 150 the move passes to Post.
                    if (StateCounter == 150)
                        SetSubState(SubStates.Post);

                    // No damage or fear before frame 31; from then on they apply every frame.
                    if (StateCounter <= 30)
                        break;

                    // Apply strong damage...
                    if (!soulShatterHit && (TargetNode.GetCharacterAtNode()?.Hit(Move, ApplyAbility(), CombatWeaponTypes.Magic, this) ?? CombatHitTypes.Miss) != CombatHitTypes.Miss)
                        soulShatterHit = true;

                    // Apply fear...
                    TargetNode.GetCharacterAtNode()?.Fear(120);
                    BaseGame.camera.Shake(2);
                    break;

                case SubStates.Post:
                    // Returns toward the banshee's own node in idle animation and hands control
                    // back to Idle after 60 frames.
                    SetAnimation(Animations.Idle, true);
                    SetGoToNode(Node, .5f);

                    if (StateCounter == 60)
                        SetState(States.Idle);
                    break;
            }
        }

        public override void Draw(BaseGame game)
        {
            base.Draw(game);
        }
        /// <summary>
        /// A single skull projectile. After Summon it circles the banshee's node for 80 frames,
        /// then flies toward lower X while easing its Y toward the target, and stamps a fading
        /// trail behind it.
        /// </summary>
        class Head : IDraw
        {
            public NewSprite Sprite { get; private set; }
            public NewSprite TrailSprite { get; private set; }

            enum States
            {
                Idle,
                PrepLaunch,
                Launched,
                LaunchedContinue,
                Destroyed
            };
            States state;

            Banshee banshee;
            Vector2 idleVelocity;

            Vector2 position;
            /// <summary>
            /// Recent positions, with the animation frame in Z. Each Update adds one entry and
            /// drops the oldest once the count reaches 20, so at most 19 are kept.
            /// </summary>
            List<Vector3> positions;
            CharacterNode node;
            SoundManager.TrackedSound sound;
            SoundManager.TrackedSound sound2;
            int frames;
            float yVelocity;
            float speed;

            public Head (Banshee banshee)
            {
                this.banshee = banshee;
                Sprite = new NewSprite(banshee.SpriteGroup, "banshee_skulls_attack_0", 2f).SetOrigin(new Vector2(41,73));
                TrailSprite = new NewSprite(banshee.SpriteGroup, "banshee_skulls_attack_0", 2f).SetOrigin(new Vector2(41, 73));
                positions = new List<Vector3>(20);
            }

            /// <summary>
            /// Resets all flight state so a head can be reused on a later cast. The pitch only
            /// affects the appear sound.
            /// </summary>
            public void Summon(CharacterNode node, float pitch)
            {
                this.node = node;
                Sprite.SetAnimation(banshee.SpriteGroup, "banshee_skulls_idle", true, true);
                speed = 0;
                Sprite.Rotation = 0;
                position = banshee.Node.BasePosition + new Vector2(-64, 0);
                frames = 0;
                state = States.Idle;
                idleVelocity = Vector2.Zero;
                positions.Clear();
                sound = SoundManager.PlayTracked("Combat_Banshee_Head_Appear", position, 1, pitch);
            }

            public void Launch()
            {
               
            }

            public void Update()
            {
                // A head that has never been summoned neither moves nor records a trail.
                if (node == null) return;

                frames++;
                
                switch (state)
                {
                    case States.Idle:
                    case States.PrepLaunch:
                        // The angle starts at π/2 and gains 2π every 80 frames, scaled by 96
                        // horizontally and 64 vertically around the banshee's node base.
                        position = banshee.Node.BasePosition + VectorMath.Move((MathHelper.PiOver2 + (frames / 80f * MathHelper.TwoPi)), 1) * new Vector2(96,64);
                        
                        // Because frames is incremented first, the head launches at frame 80,
                        // after one full circle. Heads summoned 15 frames apart therefore launch
                        // 15 frames apart.
                        if (frames % 80 == 0)
                        {
                            state = States.Launched;
                            yVelocity = 0;
                            Sprite.SetAnimation(banshee.SpriteGroup, "banshee_skulls_attack", true, true);
                            speed = 2;
                            // The vertical velocity is reset before the first easing step toward
                            // the target node's Y.
                            position.Y = VectorMath.VelocityMove(position.Y, node.BasePosition.Y, ref yVelocity, 0.1f);
                            sound = SoundManager.PlayTracked("Combat_Banshee_Head_Fly", position);
                            sound2 = SoundManager.PlayTracked("Combat_Banshee_Head", position);
                        }
                        break;

                    case States.Launched:
                    case States.LaunchedContinue:
                        // Speed starts at 2 and gains 0.5 per frame, so X drops by 2.5, then 3,
                        // then 3.5 and so on.
                        speed += 0.5f;
                        position.Y = VectorMath.VelocityMove(position.Y, node.BasePosition.Y, ref yVelocity, 0.1f);
                        position.X -= speed;

                        // A hit can only land while still Launched and inside the 32-pixel band
                        // just below the node's X, and only if the character is within 96 pixels.
                        // A non-Miss result switches to LaunchedContinue, so the skull flies on
                        // without hitting again; a miss leaves it free to try on later frames in
                        // the band.
                        if (state == States.Launched && (position.X < node.BasePosition.X && position.X > node.BasePosition.X - 32))
                        {
                            Character charAtNode = node.GetCharacterAtNode();
                            if (charAtNode != null && Vector2.Distance(position, charAtNode.Position) < 96)
                            {
                                if (charAtNode.Hit(banshee.Move, banshee.ApplyAbility(), CombatWeaponTypes.Blunt, banshee, null, HitKnockbacks.Normal, 0, 1, true) != CombatHitTypes.Miss)
                                {
                                    state = States.LaunchedContinue;
                                    BaseGame.camera.Shake(2);
                                }
                            }
                        }
                        // The sounds follow the head only while X is positive; past that they stay
                        // where they were last placed.
                        if (position.X > 0)
                        {
                            sound.Position = position;
                            sound2.Position = position;
                        }
                        break;
                }
                    
                Sprite.Update();

                positions.Add(new Vector3(position.X, position.Y, Sprite.Animation.CurrentFrame));
                if (positions.Count >= positions.Capacity)
                    positions.RemoveAt(0);
            }

            public void Draw(BaseGame game)
            {
                // Skips destroyed heads and any head that has reached X of -600 or less.
                if (state == States.Destroyed || position.X <= -600)
                    return;

                Color color = Sprite.Color;
                // Trail needs more than 10 recorded points. It walks from the oldest point to the
                // newest in 2-pixel steps and draws one faint copy per step.
                if (positions.Count > 10)
                {
                    Vector2 pos = new Vector2(positions[0].X, positions[0].Y);
                    float distance = Vector2.Distance(pos, position);
                    Vector2 head = pos;

                    for (int i = 1; i < positions.Count; i++)
                    {
                        pos = new Vector2(positions[i].X, positions[i].Y);
                        while (Vector2.Distance(head, pos) >= 2)
                        {
                            head += VectorMath.Move(VectorMath.AngleBetween(head, pos), 2);
                            // Alpha is based on how far the step is from the current position,
                            // relative to the oldest point's distance, and is then squared. A step
                            // halfway along gets (1 - 0.5)² = 0.25, times 0.15 below ≈ 0.04 of the
                            // sprite colour.
                            float alpha = MathHelper.Clamp(1 - (Vector2.Distance(head, position) / distance), 0, 1);
                            alpha *= alpha;

                            // The trail uses the same 64-pixel upward offset as the main sprite so
                            // both line up.
                            TrailSprite.SetPosition(head + new Vector2(0, -64));
                            TrailSprite.Color = color * .15f * alpha;
                            TrailSprite.Draw();
                        }
                    }
                }
      
                Sprite.Color = color;
                Sprite.SetPosition(position + new Vector2(0, -64));
                Sprite.Draw();
            }
            /// <summary>
            /// The remaining IDraw members return fixed values (address 0, layer 1, always on
            /// screen, no palette swap, no partial drawing); only GetMaxHeight changes, following
            /// the head's Y.
            /// </summary>
            public void DrawPartial(BaseGame game, int mistHeight) { }
            public int GetAddress() { return 0; }
            public int GetLayer() { return 1; }
            public int GetMaxHeight() { return (int)position.Y; }
            public bool IsOnScreen() { return true; }
            public PaletteSwapInstance PaletteSwapInstance() { return null; }

        }
    }
}
