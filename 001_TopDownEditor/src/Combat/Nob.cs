/*
 * Runs a melee enemy with an elite variant, plus a thrown axe that is a nested drawable with its
 * own flight states. DoMove turns a move into a state: big chops go through the base melee path,
 * while boomeraxe, rally and bellow run in the Custom state handled by Update. For the boomeraxe,
 * UpdateBoomeraxe launches the axe on a throw frame and UpdateEvenWhenDisabled advances it every
 * frame. When the axe flies back past the Nob, it sets the Nob's sub-state to Post, which returns
 * the Nob to Idle after 30 frames. In flight, the axe also rewrites the Nob's TargetNode to choose
 * its return lane.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MonoProtoFramework;
using MonoProtoFramework.NewSprites;
using System;
using System.Collections.Generic;
using System.Linq;
using TopDownEditor;
using TopDownEditor.Combat;

namespace TopDownEditor.Combat
{
    class Nob : Character
    {
        private Boomeraxe boomeraxe;
        private bool elite;

        /// <summary>
        /// The elite flag picks the entity type, the sprite group and several config values. Elite
        /// Nobs strike 4 frames after reaching the target instead of 12, wait 20 frames of cooldown
        /// instead of 15, and move at 1.25 speed rather than 0.75. The axe is built after
        /// SpriteGroup and Sprite are set, because its constructor reads both.
        /// </summary>
        public Nob(Combat combat, CharacterNode.Locations location, bool elite = false) : base(Categories.Character, elite ? CombatEntityType.NobElite : CombatEntityType.Nob, combat, location, 37, "shadow_nob_0")
        {
            this.elite = elite;

            // Config
            config.DeathType = DeathTypes.BounceBack;
            config.Weight = Weights.Medium;
            config.MeleeDelayAtBase = 10;
            config.MeleeDelayAtTarget = elite ? 4 : 12;
            config.MeleeCooldown = elite ? 20 : 15;
            config.MoveSpeedMultiplier = elite ? 1.25f : 0.75f;
            config.DeathSoundFrameOffset += 10;

            // Animations
            SpriteGroup = elite ? "Combat/Characters/NobElite" : "Combat/Characters/Nob";
            // This origin is shared by the hit sprite and the axe sprite, so all three line up.
            Sprite = new NewSprite(2).SetOrigin(new Vector2(58, 86));
            Sprite_Hit = new NewSprite(SpriteGroup, "nob_hit_0", 2).SetOrigin(Sprite.Origin);
            Sprite.SetOrigin(Sprite.Origin);

            // Sounds
            HitVocal = "Combat_Nob_Hit";
            HitVocalDead = "Combat_Nob_Death";

            // Boomeraxe
            boomeraxe = new Boomeraxe(this);

            this.HealthBar = new HealthBar(this, false);
        }
        /// <summary>
        /// The axe is added on every call; its own Draw skips it between throws.
        /// </summary>
        public override void AdditionalDrawObjects(List<IDraw> iDraws)
        {
            iDraws.Add(boomeraxe);
        }

        /// <summary>
        /// Only the custom moves set Stamina to 0 here; the chop cases leave it alone. NobBombNode
        /// starts nothing, so the current state is kept.
        /// </summary>
        public override void DoMove()
        {
            switch (Move.MoveType)
            {
                case CombatMoveType.NobBigChopper:
                case CombatMoveType.GreaterNobBigChop:
                    Melee("Combat_Axe_Raise", true);
                    SoundManager.PlaySound("Combat_Nob_Grunt");
                    break;
                case CombatMoveType.NobBoomeraxe:
                case CombatMoveType.GreaterNobBoomeraxe:
                    SetState(States.Custom, SubStates.Pre);
                    SoundManager.PlaySound("Combat_Nob_Grunt");
                    Stamina = 0;
                    break;
                case CombatMoveType.GreaterNobBerzerkBellow:
                    SetState(States.Custom, SubStates.None);
                    Stamina = 0;
                    break;
                case CombatMoveType.NobRally:
                case CombatMoveType.GreaterNobRallyingRoar:
                    SetState(States.Custom, SubStates.None);
                    Stamina = 0;
                    break;
                case CombatMoveType.NobBombNode:
                    break;
            }
        }

        /// <summary>
        /// Any animation without a case, including Idle, falls back to nob_idle; Parried reuses the
        /// hit animation.
        /// </summary>
        protected override string GetAnimation(Animations name)
        {
            switch (name)
            {
                case Animations.PreMelee:
                    return "nob_attack_prep";
                case Animations.Melee:
                    return "nob_attack";
                case Animations.Dead:
                    return "nob_dead";
                case Animations.Hit:
                    return "nob_hit";
                case Animations.Parried:
                    return "nob_hit";
            }
            return "nob_idle";
        }


        /// <summary>
        /// The axe is advanced from this hook rather than from Update's state switch, so its flight
        /// does not depend on which State the Nob is in.
        /// </summary>
        protected override void UpdateEvenWhenDisabled()
        {
            boomeraxe.Update();
        }

        protected override void Update()
        {
            switch (State)
            {
                case States.Idle:
                    // Entering Idle first plays the throw-idle animation. The break on frame 0
                    // skips the end check for that frame, and the toss sound plays at counter 10.
                    // Once that animation ends, the regular idle animation takes over.
                    if (StateCounter == 0)
                    {
                        Sprite.SetAnimation(SpriteGroup, "nob_idle_throw");
                        break;
                    } else if (StateCounter == 10)
                    {
                        SoundManager.PlaySound("Combat_Nob_AxeToss");
                    }
                    if (Sprite.AnimationEnded()) SetAnimation(Animations.Idle, true, false);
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
                            // The swing sounds lead the strike by 8 frames: with the regular delay
                            // of 12, they play at counter 4 and the hit lands at counter 12.
                            if (StateCounter == config.MeleeDelayAtTarget - 8)
                            {
                                SoundManager.PlaySound("Combat_Axe_Swing");
                                SoundManager.PlaySound("Combat_Nob_Strike");
                            }
                            if (StateCounter == config.MeleeDelayAtTarget)
                            {
                                // Any result other than Miss plays the hit sound, and the camera
                                // shakes on the strike frame whether or not the strike connected.
                                CombatHitTypes hit = TargetNode.Hit(Move, ApplyAbility(), CombatWeaponTypes.Slash, this);
                                if (hit != CombatHitTypes.Miss)
                                {
                                    SoundManager.PlaySound("Combat_Axe_Hit");
                                } else
                                {
                                    SoundManager.PlaySound("Combat_Axe_Miss");
                                }
                                BaseGame.camera.Shake(4f);
                            }
                            break;
                    }
                    UpdateMelee();

                    break;

                case States.Custom:

                    switch (Move.MoveType)
                    {
                        case CombatMoveType.NobBoomeraxe:
                        case CombatMoveType.GreaterNobBoomeraxe:
                            UpdateBoomeraxe();
                            break;

                        case CombatMoveType.NobRally:
                        case CombatMoveType.GreaterNobRallyingRoar:
                        case CombatMoveType.GreaterNobBerzerkBellow:
                            if (StateCounter == 1)
                            {
                                // The roar plays once, at counter 1; the bellow plays it at -0.5
                                // pitch, so it sounds lower than the rally.
                                SoundManager.PlayTracked("Combat_Nob_Roar", Position, 1f, Move.MoveType == CombatMoveType.GreaterNobBerzerkBellow ? -0.5f : 0f);
                            }
                            Sprite.SetAnimation(SpriteGroup, Move.MoveType == CombatMoveType.GreaterNobBerzerkBellow ? "nob_taunt" : "nob_rally");
                            // The bellow freezes the game for 5 frames when its animation reaches
                            // frame 2, then shakes the camera on every frame from frame 2 on. The
                            // rally shakes only once, at frame 1.
                            if (Move.MoveType == CombatMoveType.GreaterNobBerzerkBellow)
                            {
                                if (Sprite.Animation.HitFrame(2))
                                {
                                    BaseGame.HitStop(5);
                                }
                                if (Sprite.Animation.CurrentFrame >= 2)
                                {
                                    BaseGame.camera.Shake(2f);
                                }
                            } else
                            {
                                if (Sprite.Animation.HitFrame(1))
                                {
                                    BaseGame.camera.Shake(2f);
                                }
                            }
                            // The move's effect lands only when the animation ends: its ability is
                            // applied to each node in targetNodes, then the Nob goes back to Idle.
                            if (Sprite.AnimationEnded())
                            {
                                foreach (CharacterNode node in targetNodes)
                                {
                                    ApplyAbility(Move, node);
                                }
                                SetState(States.Idle);
                            }
                            break;
                    }
                    break;
            }
        }

        /// <summary>
        /// Pre holds the prep animation for 45 frames before the throw. Action has no exit of its
        /// own; it waits until the axe calls SetSubState(Post) on its return. Post holds the prep
        /// pose for 30 frames, then goes to Idle.
        /// </summary>
        private void UpdateBoomeraxe()
        {
            switch (SubState)
            {
                case SubStates.Pre:
                    Sprite.SetAnimation(SpriteGroup, "nob_boomeraxe_prep");
                    if (StateCounter == 1)
                    {
                        SoundManager.PlaySound("Combat_Axe_Raise", 1f, 0.25f);
                    }
                    if (StateCounter == 45)
                    {
                        SoundManager.PlaySound("Combat_Nob_Strike");
                        SetSubState(SubStates.Action, false);
                        Sprite.SetAnimation(SpriteGroup, "nob_boomeraxe");
                    }
                    break;

                case SubStates.Action:
                    if (Sprite.AnimationEnded())
                    {
                        Sprite.SetAnimation(SpriteGroup, "nob_boomeraxe_idle", true);
                    }
                    // Checking the animation name stops the throw from firing again on frame 2 of
                    // the looping idle animation set just above. The axe starts 32 px to the left
                    // of the Nob.
                    if (Sprite.Animation.Name == "nob_boomeraxe" && Sprite.AnimationHitFrame(2)) // Throw boomeraxe
                    {
                        boomeraxe.Start(Position + new Vector2(-32, 0), Move);
                    }
                    break;

                case SubStates.Post:
                    if (StateCounter == 1)
                    {
                        SoundManager.PlaySound("Combat_Axe_Raise", 1f, 0.5f);
                    }
                    Sprite.SetAnimation(SpriteGroup, "nob_boomeraxe_prep");
                    if (StateCounter >= 30) SetState(States.Idle);
                    break;
            }
        }

        /// <summary>
        /// This thrown axe flies left to the target, loops back along a chosen lane and returns to
        /// the Nob, hitting up to three times on each leg. hitOut and hitReturn count how many hit
        /// checkpoints each leg has passed. A single instance is reused for every throw.
        /// </summary>
        private class Boomeraxe : IDraw
        {
            Vector2 position;
            Vector2 velocity;
            NewSprite sprite;
            AxeStates state = AxeStates.None;
            CombatMoveData move;
            Nob owner;
            int hitOut;
            int hitReturn;

            enum AxeStates
            {
                None,
                Out, // Just started, with no hits on anyone
                Turn, // Turning around
                Return, // Flying back, maybe hitting some people
                Parried // Parried, flies back into nob
            }

            public Boomeraxe(Nob owner)
            {
                this.owner = owner;
                sprite = new NewSprite(2);
                sprite.SetAnimation(owner.SpriteGroup, "nob_axe_spinning", true);
                sprite.SetOrigin(owner.Sprite.Origin);
            }

            /// <summary>
            /// Resets the animation, the hit counters and the velocity left over from the previous
            /// throw. It starts 20 px higher than the given point, moving left at 8 px per frame.
            /// </summary>
            public void Start(Vector2 position, CombatMoveData move)
            {
                this.move = move;
                sprite.SetAnimation(owner.SpriteGroup, "nob_axe_spinning", true);
                sprite.SetOrigin(owner.Sprite.Origin);
                state = AxeStates.Out;
                this.position = position + new Vector2(0, -20);
                velocity = new Vector2(-8, 0);
                hitOut = 0;
                hitReturn = 0;
                SoundManager.PlaySound("Combat_Axe_Swing", 1f, -0.5f);
            }





            public void Update()
            {
                bool eliteNob = owner.elite;
                switch (state)
                {
                    case AxeStates.Out:
                        // Just coming out; flying out to the far node
                        velocity = new Vector2(eliteNob ? -12 : -8, velocity.Y);
                        // X speed is forced every frame (12 for elite, 8 otherwise), while Y eases
                        // toward 32 px above the target node's base, faster for the elite (0.2
                        // versus 0.1).
                        position.Y = VectorMath.VelocityMove(position.Y, owner.TargetNode.BasePosition.Y - 32, ref velocity.Y, eliteNob ? 0.2f : 0.1f);

                        
                        // There are three hit checkpoints, at target X +48, +24 and +0; with the
                        // target at X=300, the axe checks at X<348, <324 and <300. Each crossing
                        // uses up a checkpoint whether or not anyone is there, and only a
                        // character that has reached the node can be hit.
                        if (hitOut < 3 && position.X < owner.TargetNode.BasePosition.X + 48 - (hitOut * 24))
                        {
                            hitOut++;
                            if (owner.TargetNode.GetCharacterAtNode(true)?.ReachedNode(owner.TargetNode) ?? false)
                            {
                                CombatHitTypes hit = owner.TargetNode.GetCharacterAtNode(true).Hit(move, owner.ApplyAbility(move, owner.TargetNode), CombatWeaponTypes.Blunt);
                                // A clean hit (None) gets the heavy shake and the hit sound. Any
                                // other result gets a hitstop and a light shake, and a Parry sends
                                // the axe back right and upward in the Parried state.
                                if (hit == CombatHitTypes.None)
                                {
                                    BaseGame.camera.Shake(4f);
                                    SoundManager.PlaySound("Combat_Sword_Hit");
                                } else
                                {
                                    BaseGame.HitStop(5);
                                    BaseGame.camera.Shake(2f);
                                    if (hit == CombatHitTypes.Parry)
                                    {
                                        velocity = new Vector2(16, -4);
                                        state = AxeStates.Parried;
                                    }
                                }
                            }
                        }
                        else if (position.X < owner.TargetNode.BasePosition.X - (eliteNob ? 0 : 64)) // Stop and turn around
                        {
                            // The turn begins once no checkpoint is pending and the axe is past
                            // the target's X (64 px further for the regular Nob). The return lane
                            // is set by rewriting the Nob's TargetNode. From top or bottom, the
                            // axe returns through the middle. Otherwise it follows the player's
                            // node if that is top or bottom, or picks one of the two at random.
                            state = AxeStates.Turn;
                            switch(owner.TargetNode.Location)
                            {
                                case CharacterNode.Locations.PlayerTop:
                                case CharacterNode.Locations.PlayerBottom:
                                    owner.TargetNode = owner.Combat.GetNode(CharacterNode.Locations.PlayerMiddle); 
                                    break;

                                default:
                                    if (owner.Combat.Player.Node.Location == CharacterNode.Locations.PlayerTop)
                                    {
                                        owner.TargetNode = owner.Combat.GetNode(CharacterNode.Locations.PlayerTop);
                                    }
                                    else if (owner.Combat.Player.Node.Location == CharacterNode.Locations.PlayerBottom)
                                    {
                                        owner.TargetNode = owner.Combat.GetNode(CharacterNode.Locations.PlayerBottom);
                                    }
                                    else
                                    {
                                        owner.TargetNode = owner.Combat.GetNode(BaseGame.randgenerator.Next(2) == 0 ?
                                            CharacterNode.Locations.PlayerBottom : CharacterNode.Locations.PlayerTop);
                                    }
                                    break;
                            }

                        }
                        break;

                    case AxeStates.Turn:
                        // Loops around, turning back towards owner
                        velocity.X = MathHelper.Min(velocity.X + (eliteNob ? 0.6f : 0.35f), eliteNob ? 32 : 16);
                        position.Y = VectorMath.VelocityMove(position.Y, owner.TargetNode.BasePosition.Y - 32, ref velocity.Y, eliteNob ? 0.1f : 0.066f, float.MaxValue, 1f);

                        // The return leg starts only while the Nob has HP above zero, and only
                        // once the axe passes the new lane's X.
                        if (owner.HP > 0 && position.X > owner.TargetNode.BasePosition.X)
                        {
                            state = AxeStates.Return;
                        }
                        break;

                    case AxeStates.Return:
                    case AxeStates.Parried:
                        // Returning to places
                        velocity.X = MathHelper.Min(velocity.X + (eliteNob ? 0.6f : 0.35f), 16);
                        float height = state == AxeStates.Parried ? 0.25f : 0.25f;
                        position.Y = VectorMath.VelocityMove(position.Y, owner.Node.BasePosition.Y - 32, ref velocity.Y, 0.06f);
                        position.Y += velocity.Y;

                        // Only a normal return hits anyone. Its checkpoints are at lane X +0, +24
                        // and +48 and use opposite knockback; a parried axe hits no one until it
                        // reaches the Nob.
                        if (state == AxeStates.Return && hitReturn < 3 && position.X > owner.TargetNode.BasePosition.X + 0 + (hitReturn * 24))
                        {
                            hitReturn++;
                            if (owner.TargetNode.GetCharacterAtNode(true)?.ReachedNode(owner.TargetNode) ?? false)
                            {
                                owner.TargetNode.GetCharacterAtNode(true).Hit(owner.Move, owner.ApplyAbility(), CombatWeaponTypes.Slash, null, null, HitKnockbacks.Opposite);

                                BaseGame.camera.Shake(4f);
                                SoundManager.PlaySound("Combat_Sword_Hit");
                            }
                        }

                        // Reaching the Nob's X ends the flight. A parried axe hits the Nob itself
                        // with a blunt hit. Setting Post is what releases UpdateBoomeraxe from its
                        // Action wait.
                        if (position.X > owner.Position.X)
                        {
                            if (state == AxeStates.Parried)
                            {
                                owner.Hit(move, owner.ApplyAbility(move, owner.Node), CombatWeaponTypes.Blunt);

                                BaseGame.camera.Shake(4f);
                                SoundManager.PlaySound("Combat_Sword_Hit");
                            }

                            state = AxeStates.None;
                            owner.SetSubState(SubStates.Post, false);
                        }
                        break;
                }

                // This movement is shared by every flying state. The swing sound repeats every 10
                // update frames, at pitch 0.25 on multiples of 20 and 0.5 otherwise.
                if (state != AxeStates.None)
                {
                    position.X += velocity.X;
                    sprite.Update(position);

                    if (BaseGame.UpdateFrames % 10 == 0)
                    {
                        SoundManager.PlaySound("Combat_Axe_Swing", 1f, BaseGame.UpdateFrames % 20 == 0 ? 0.25f : 0.5f);
                    }
                }
            }

            public virtual void Draw(BaseGame game)
            {
                // The axe is hidden between throws and once the Nob is DeadAndGone.
                if (state == AxeStates.None || owner.DeadAndGone) return;

                sprite.Draw();
            }

            public PaletteSwapInstance PaletteSwapInstance()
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

            public bool IsOnScreen()
            {
                return true;
            }

            // Unneeded
            public void DrawPartial(BaseGame game, int mistHeight) { }
        }
    }
}
