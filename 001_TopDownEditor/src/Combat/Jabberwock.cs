/*
 * Runs a large boss whose body, two legs, arm, wing, tail and long-necked head are separate
 * sprites, rebuilt every frame from a few shared angle and target values. Update picks head
 * targets and limb angles from the current state or attack. It then steps the body between node
 * offsets through LerpMove. It updates the front leg first, because that leg's end point sets
 * spriteOffset, and the shoulder, wing, tail and neck positions are built on spriteOffset. Head,
 * lightning, bile and tornado sprites go into a shared draw list, while the legs, arm, wing and
 * tail draw directly. Lightning, bile and tornados keep updating while the boss is disabled, so an
 * effect already launched plays out.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using MonoProtoFramework.NewSprites;
using System;
using System.Collections.Generic;
using System.Linq;
using TopDownEditor;

namespace TopDownEditor.Combat
{
    /// <summary>
    /// Update writes armAngle, legAngle, their speeds, headMode, headTarget and headHeightTarget
    /// according to state; the nested part classes read them each frame.
    /// </summary>
    class Jabberwock : Character
    {
        // Standard Jabberwock
        private const string SG = "Combat/Characters/Jabberwock";

        /// <summary>
        /// Chooses how Head.Update chases its target: Smooth goes through VectorMath.VelocityMove,
        /// and Fast closes 20% of the remaining gap per frame.
        /// </summary>
        public enum HeadModes
        {
            Smooth,
            Fast
        }

        // Other stuff.
        protected HeadModes headMode = HeadModes.Smooth;

        /// <summary>
        /// Arm and Leg rotations ease toward these target angles, closing the speed fraction of the
        /// gap each frame. For example, a speed of 0.1 on a 0.5 gap leaves 0.45 after one frame.
        /// </summary>
        protected float armAngle = 0f;
        protected float armSpeed;
        protected float legAngle = 0f;
        protected float legSpeed;

        // How far into a move we are. This is for head rotation.
        public float LerpMove;

        /// <summary>
        /// Front and back legs share one class; only the front leg's end point positions the body.
        /// </summary>
        Leg leg;
        Leg backLeg;
        Arm arm;
        Wing wing;
        Tail tail;
        Head head;

        /// <summary>
        /// Holds the live tornados of a Dark Tornado attack; each entry is removed once Finished.
        /// </summary>
        List<Tornado> tornados;
        LightningNode lightningNode;

        Bile bile;

        /// <summary>
        /// Ground-plane target and vertical offset for the head. A negative height raises the head,
        /// e.g. -64 at idle and -320 during Dark Clouds.
        /// </summary>
        Vector2 headTarget;
        float headHeightTarget;

        /// <summary>
        /// Anchor points for the upper-body parts. Each one includes spriteOffset, so it follows
        /// the front leg end point computed earlier in the same Update.
        /// </summary>
        public Vector2 ShoulderPosition => Position + NodeOffset + spriteOffset + new Vector2(-28, -44);
        public Vector2 WingPosition => ShoulderPosition + new Vector2(-26, -20);
        public Vector2 TailPosition => ShoulderPosition + new Vector2(70, 86);
        public Vector2 NeckPosition => ShoulderPosition + new Vector2(-65, -36);

        /// <summary>
        /// The lightning pad, aimed at the player-middle node, and the bile are only built when a
        /// combat is given. Later code reaches them through null-conditional access.
        /// </summary>
        public Jabberwock(Combat combat, CharacterNode.Locations location) : base(Categories.Character, CombatEntityType.Jabberwocky, combat, location, 31, "shadow_jabberwock_0")
        {
            config.DeathType = DeathTypes.None;
            config.Weight = Weights.Heavy;
            config.DeathSoundFrequency = 0.5f;
            config.DeathSoundFrameOffset += 30;

            SpriteGroup = SG;
            Sprite = new NewSprite(SpriteGroup, "body_0").SetOrigin(130, 90);
            Sprite_Hit = new NewSprite(SpriteGroup, "body_0").SetOrigin(130, 90);

            leg = new Leg(false);
            backLeg = new Leg(true);
            arm = new Arm();
            wing = new Wing();
            tail = new Tail(this);
            head = new Head();

            BigBoss = true;

            HitVocal = "Combat_Jabber_Hit";
            HitVocalDead = "Combat_Jabber_Death";

            HealthBar = new HealthBar(this, false, null, true);

            RemainAfterDefeat = true;

            if (combat is not null)
            {
                lightningNode = new LightningNode(combat.GetNode(CharacterNode.Locations.PlayerMiddle), this);
                bile = new Bile(this);
            }

            // Capacity three matches the three tornados that one attack spawns.
            tornados = new List<Tornado>(3);
        }

        /// <summary>
        /// A position counts as a hit only within 64 pixels of the head's ground position, and only
        /// while the head is lower than 80 pixels up. Idle height -64 passes; Belch at -160 and
        /// Dark Clouds at -320 fail. The head eases toward these heights, so it crosses the limit
        /// partway through.
        /// </summary>
        public override bool OverrideValidHitPosition(Vector2 position)
        {
            if (Vector2.Distance(position, head.Position) < 128 / 2 && head.height.Y > -80)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Only the four Jabberwock move types enter the custom state at its Pre step. Update then
        /// runs the attack once any node step has landed.
        /// </summary>
        public override void DoMove()
        {
            switch (Move.MoveType)
            {
                case CombatMoveType.JabberwockyBelch:
                case CombatMoveType.JabberwockyJabberjaw:
                case CombatMoveType.JabberwockyDarkTornado:
                case CombatMoveType.JabberwockyDarkClouds:
                    SetState(States.Custom, SubStates.Pre);
                    break;
            }
        }

        /// <summary>
        /// Returns "body" whatever name is asked for, so every animation request resolves to the
        /// same name.
        /// </summary>
        protected override string GetAnimation(Animations name)
        {
            return "body";
        }

        /// <summary>
        /// Keeps attack effects running while the character is disabled, so lightning blasts, bile
        /// and tornados in progress still play and hit.
        /// </summary>
        protected override void UpdateEvenWhenDisabled()
        {
            lightningNode?.Update();
            bile?.Update();

            // Walks backwards so that RemoveAt never shifts an unvisited tornado into the current
            // index.
            for (int i = tornados.Count - 1; i >= 0; i--)
            {
                tornados[i].Update();

                if (tornados[i].Finished)
                {
                    tornados.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Per-frame order: choose targets by state, advance LerpMove and NodeOffset, then update
        /// the front leg before anything that reads spriteOffset.
        /// </summary>
        protected override void Update()
        {
            switch (State)
            {
                case States.Parried:
                    // While parried, the head reaches low (height -64) toward a point 64 pixels
                    // right of the player's node.
                    headTarget = Combat.Player.Node.BasePosition + new Vector2(64, 0);
                    headHeightTarget = -64;
                    break;

                case States.Idle:
                    {
                        headMode = HeadModes.Smooth;
                        headTarget = Position + NodeOffset + new Vector2(-170, 0);
                        // Adds a slow wander of up to 16 pixels on each axis. The divisors 32 and
                        // 20 make X and Y drift at different rates.
                        headTarget += new Vector2((float)Math.Sin(StateCounter / 32f) * 16, (float)Math.Sin(StateCounter / 20f) * 16);
                        headHeightTarget = -64;
                        // Removes 10% of any head tilt each frame, undoing the tilts that Belch
                        // and Dark Clouds set.
                        head.Sprite.Rotation += (-head.Sprite.Rotation) * 0.1f;
                        armAngle = 0;
                        armSpeed = 0.1f;
                        legAngle = 0;
                        legSpeed = 0.1f;
                        // Restarts head_idle once the current head animation has ended, for
                        // example after a chomp.
                        if (head.Sprite.AnimationEnded())
                        {
                            head.Sprite.SetAnimation(SG, "head_idle");
                        }

                        int moveToNode = 0;

                        // New decisions are only made while standing still between node steps.
                        if (LerpMove == 0)
                        {
                            // If the player is stunned or feared and Stamina is above 0.6, the
                            // boss starts move A2 at once against the player's node. Otherwise it
                            // steps to line up with the player.
                            if ((Combat?.Player.StunnedOrFeared ?? false) && Stamina > 0.6f)
                            {
                                Move = CombatData.GetMoveData(CombatEntityType.Jabberwocky, CombatMoves.A2);
                                TargetNode = Combat.Player.Node;
                                DoMove();
                            }
                            else
                            {
                                // moveToNode becomes -1 for a top player, 1 for a bottom player
                                // and 0 otherwise.
                                if (Combat?.Player.Node.Location == CharacterNode.Locations.PlayerTop)
                                {
                                    moveToNode = -1;
                                }
                                if (Combat?.Player.Node.Location == CharacterNode.Locations.PlayerBottom)
                                {
                                    moveToNode = 1;
                                }

                                // Example: NodeOffset.Y at 0 with a top player gives 0 > -1, so
                                // LerpMove = -1 and the body steps up 42 pixels to -42. There -42
                                // > -1 fails and it stays. A middle player then gives -42 < 0, so
                                // LerpMove = 1 steps it back to 0.
                                if (moveToNode <= 0 && NodeOffset.Y > moveToNode)
                                {
                                    LerpMove = -1;
                                }
                                if (moveToNode >= 0 && NodeOffset.Y < moveToNode)
                                {
                                    LerpMove = 1;
                                }
                            }
                        }
                    }
                    break;

                case States.Custom:
                    // The attack update waits until LerpMove is back at 0, so an attack chosen
                    // mid-step only starts after the step lands.
                    if (LerpMove == 0)
                    {
                        switch (Move.MoveType)
                        {
                            case CombatMoveType.JabberwockyBelch:
                                UpdateBelch();
                                break;

                            case CombatMoveType.JabberwockyJabberjaw:
                                UpdateJabberjaw();
                                break;

                            case CombatMoveType.JabberwockyDarkTornado:
                                UpdateTornado();
                                break;

                            case CombatMoveType.JabberwockyDarkClouds:
                                UpdateDarkClouds();
                                break;
                        }
                    }
                    break;

                case States.Dead:
                    break;

                case States.Campfire:
                    break;

                case States.Revive:
                    break;
            }

            // The shadow follows the body's horizontal shift but stays on the ground line.
            ShadowOffset = new Vector2(spriteOffset.X, 0);

            // A step from LerpMove 1 takes 50 frames. Using 0.02001 instead of 0.02 makes the 50th
            // subtraction land near -0.0005, so the <= 0 test fires on that frame.
            if (LerpMove > 0)
            {
                LerpMove -= 0.02001f;

                // NodeOffset only moves while LerpMove is in (0.05, 0.33]. That is frames 34
                // through 47: 14 frames of 3 pixels, or 42 pixels per step. The first 33 frames
                // move nothing.
                if (LerpMove <= 0.33 && LerpMove > 0.05)
                {
                    NodeOffset += new Vector2(0, 3);
                }

                // Landing clamps LerpMove to 0, shakes the camera and plays one footstep.
                if (LerpMove <= 0)
                {
                    LerpMove = 0;
                    BaseGame.camera.Shake(4);
                    SoundManager.Play("Combat_Jabber_Footstep");
                }
            }
            // Mirror of the downward step: the same 50 frames and 42 pixels, going up.
            if (LerpMove < 0)
            {
                LerpMove += 0.02001f;

                if (LerpMove >= -0.33 && LerpMove < -0.05)
                {
                    NodeOffset += new Vector2(0, -3);
                }

                if (LerpMove >= 0)
                {
                    LerpMove = 0;
                    BaseGame.camera.Shake(4);
                    SoundManager.Play("Combat_Jabber_Footstep");
                }
            }

            // The legs only read Position, NodeOffset and LerpMove, so they can run before
            // spriteOffset is set.
            leg.Update(this);
            backLeg.Update(this);
            // Puts the body on the front leg's end point. If that point sits 10 pixels higher than
            // usual, the body, shoulder, wing, tail and neck all shift up 10.
            spriteOffset = leg.EndPosition - Position - NodeOffset;
            // The head runs after spriteOffset is set, so NeckPosition matches this frame's body.
            head.Update(this, headTarget, headHeightTarget);
            wing.Update(this);
            arm.Update(this);
            tail.Update();
        }

        /// <summary>
        /// Lunge bite. Pre holds the head near the target and opens the jaw; Action darts the head
        /// in and bites on frame 2 of the chomp animation.
        /// </summary>
        private void UpdateJabberjaw()
        {
            headHeightTarget = -64;

            switch (SubState)
            {
                case SubStates.Pre:
                    armAngle = 0.5f;
                    legAngle = 0.25f;
                    headMode = HeadModes.Smooth;
                    headTarget = TargetNode.BasePosition + new Vector2(260, 0);

                    // While the jaw is open, the arm rises a further 0.1 per animation frame.
                    // Turning looping off lets head_open end, which the switch below needs.
                    if (head.Sprite.Animation.Name == "head_open")
                    {
                        armAngle += (head.Sprite.Animation.CurrentFrame / 10f);
                        head.Sprite.Animation.Loop = false;
                    }

                    // Plays the wind-up sound on the first counted frame only.
                    if (StateCounter == 1)
                    {
                        SoundManager.Play("Combat_Jabber_PreLunge");
                    }

                    // The lunge needs both an ended head animation and at least 10 counter frames.
                    // An animation that ends early is replaced by head_idle, which is checked
                    // again when it ends.
                    if (head.Sprite.AnimationEnded())
                    {
                        if (StateCounter >= 10)
                        {
                            // Entering Action costs one stamina and restarts head_open for the
                            // lunge.
                            SetSubState(SubStates.Action, false);
                            head.Sprite.SetAnimation(SG, "head_open", true, false);
                            DepleteStamina(1);
                            SoundManager.Play("Combat_Jabber_Lunge");
                        }
                        else
                        {
                            head.Sprite.SetAnimation(SG, "head_idle");
                        }
                    }
                    break;

                case SubStates.Action:
                    // Moving quickly towards the player's center
                    armAngle = -0.5f;
                    armSpeed = 0.3f;
                    legAngle = -0.45f;
                    legSpeed = 0.3f;
                    headMode = HeadModes.Fast;

                    // Fast mode closes 20% of the gap per frame. A 300-pixel gap is 240 after one
                    // frame and under 80 after six.
                    headTarget = TargetNode.BasePosition + new Vector2(16, 0);

                    // The chomp starts once the head is within 80 pixels of the target.
                    if (Vector2.Distance(headTarget, head.Position) < 80)
                    {
                        head.Sprite.SetAnimation(SG, "head_chomp", false, false);

                        // The bite lands on chomp frame 2. A miss gives a light shake; any other
                        // result gives a heavier shake and clears stun on the character at the
                        // node.
                        if (head.Sprite.AnimationHitFrame(2))
                        {
                            SoundManager.Play("Combat_Jabber_Gnash");

                            if (TargetNode.Hit(Move, ApplyAbility(), CombatWeaponTypes.Slash, this, null, HitKnockbacks.Normal, 0f, 1f, true, true) == CombatHitTypes.Miss)
                            {
                                BaseGame.camera.Shake(2);
                            }
                            else
                            {
                                BaseGame.camera.Shake(6);
                                TargetNode.GetCharacterAtNode(true)?.RemoveStun();
                            }
                        }

                        // The attack returns to Idle when the chomp animation finishes.
                        if (head.Sprite.AnimationEnded("head_chomp"))
                        {
                            SetState(States.Idle);
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Dark Tornado: sways the arm and head, spawns one tornado per player node, then gives
        /// them staggered release times.
        /// </summary>
        private void UpdateTornado()
        {
            switch (SubState)
            {
                case SubStates.Pre:
                    // If tornados from the previous attack still exist at counter 40, the counter
                    // jumps back to 30. It keeps looping from 30 to 40 until
                    // UpdateEvenWhenDisabled has removed them all, so a new set never joins an old
                    // one.
                    if (StateCounter == 40 && tornados.Count > 0)
                    {
                        StateCounter = 30;
                    }

                    // One sine drives both the arm angle (0.25 to 0.75) and the head height (-88
                    // to -40), so they move in step.
                    armAngle = 0.5f + (float)Math.Sin(StateCounter / 5f) * 0.25f;
                    legAngle = 0.25f;
                    headMode = HeadModes.Fast;
                    headTarget = Combat.GetNode(CharacterNode.Locations.PlayerMiddle).BasePosition + new Vector2(190, 0);
                    headHeightTarget = -64 + (float)Math.Sin(StateCounter / 5f) * 24;

                    // Top, middle and bottom tornados spawn 10 frames apart. The id argument only
                    // shifts a parameter of the spawn sound.
                    if (StateCounter == 60)
                    {
                        tornados.Add(new Tornado(Combat.GetNode(CharacterNode.Locations.PlayerTop), this, 0));
                    }

                    if (StateCounter == 70)
                    {
                        tornados.Add(new Tornado(Combat.GetNode(CharacterNode.Locations.PlayerMiddle), this, 1));
                    }

                    if (StateCounter == 80)
                    {
                        tornados.Add(new Tornado(Combat.GetNode(CharacterNode.Locations.PlayerBottom), this, 2));

                        // After tornados.Shuffle(), entries 0, 1 and 2 get limits of 10, 40 and 70
                        // frames from now, so they leave one after another, 30 frames apart.
                        tornados.Shuffle();
                        tornados[0].SetTimeLimit(10);
                        tornados[1].SetTimeLimit(40);
                        tornados[2].SetTimeLimit(70);
                    }

                    // The attack ends at 140 and costs one stamina; the tornados carry on by
                    // themselves.
                    if (StateCounter >= 140)
                    {
                        SetState(States.Idle);
                        DepleteStamina(1);
                    }
                    break;
            }
        }

        /// <summary>
        /// Dark Clouds: raises the head high, tilts it and shakes the camera, then starts the
        /// four-blast lightning on the player-middle node.
        /// </summary>
        private void UpdateDarkClouds()
        {
            switch (SubState)
            {
                case SubStates.Pre:
                    armAngle = 0.8f + (float)Math.Sin(StateCounter / 5f) * 0.16f;
                    legAngle = -0.15f;
                    headMode = HeadModes.Smooth;
                    // This target leaves out NodeOffset, so the head hovers relative to Position
                    // rather than the stepped body.
                    headTarget = Position + new Vector2(-128 + (float)Math.Sin(StateCounter / 5f) * 16, 0);
                    head.Sprite.SetAnimation(SG, "head_open", false, false);
                    // Eases 5% per frame toward a tilt of 2π/5 (72 degrees).
                    head.Sprite.Rotation += (-head.Sprite.Rotation + MathHelper.TwoPi * (1f / 5f)) * 0.05f;
                    headHeightTarget = -320;

                    // Light camera shake on counter values 41 to 99.
                    if (StateCounter > 40 && StateCounter < 100)
                    {
                        BaseGame.camera.Shake(2);
                    }

                    if (StateCounter == 40)
                    {
                        SoundManager.Play("Combat_Jabber_DarkCloud");
                    }

                    // Lightning starts at 60; LightningNode then runs on its own timers.
                    if (StateCounter == 60)
                    {
                        lightningNode?.Activate();
                    }

                    // Ends at 160 and costs one stamina.
                    if (StateCounter >= 160)
                    {
                        SetState(States.Idle);
                        DepleteStamina(1);
                    }
                    break;
            }
        }

        /// <summary>
        /// Bile attack: tilt and open the head, spit a bile puddle at the target node at counter
        /// 10, then return to Idle at 45.
        /// </summary>
        private void UpdateBelch()
        {
            // Held at -160 throughout, so the head leaves the hittable range of
            // OverrideValidHitPosition once it climbs past -80.
            headHeightTarget = -160;

            switch (SubState)
            {
                case SubStates.Pre:
                    headMode = HeadModes.Smooth;
                    headTarget = TargetNode.BasePosition + new Vector2(64, 0);
                    legAngle = -0.35f;
                    armAngle = -0.5f;
                    armSpeed = 0.3f;

                    // Eases 7.5% per frame toward -72 degrees, the mirror of the Dark Clouds tilt.
                    head.Sprite.Rotation += (-head.Sprite.Rotation - (float)MathHelper.TwoPi * (1f / 5f)) * 0.075f;

                    if (StateCounter >= 15)
                    {
                        head.Sprite.SetAnimation(SG, "head_open", true, false);
                    }

                    // At 30 the attack costs one stamina and moves to Action.
                    if (StateCounter >= 30)
                    {
                        SoundManager.Play("Combat_Jabber_Bile");

                        SetSubState(SubStates.Action, false);
                        DepleteStamina(1);
                    }
                    break;

                case SubStates.Action:
                    // The bile spawns at 10, and its landing sound plays at 20.
                    if (StateCounter == 10)
                    {
                        bile.Activate(TargetNode);
                    }
                    if (StateCounter == 20)
                    {
                        SoundManager.Play("Combat_Jabber_BileLand");
                    }

                    headTarget = TargetNode.BasePosition + new Vector2(64, 0);

                    if (StateCounter >= 45)
                    {
                        SetState(States.Idle);
                    }
                    break;
            }
        }

        public override void Draw(BaseGame game)
        {
            // The back leg and tail draw before base.Draw, so they lie beneath what it draws.
            backLeg.Draw(flashCounter > 0);

            tail.Draw(flashCounter > 0);

            // Body added here
            base.Draw(game);
        }

        /// <summary>
        /// Draws the front leg, wing and arm in that order, each with the hit-flash flag.
        /// </summary>
        protected override void DrawChild()
        {
            leg.Draw(flashCounter > 0);

            wing.Draw(flashCounter > 0);

            arm.Draw(flashCounter > 0);
        }

        /// <summary>
        /// These sprites go into the shared list instead of drawing directly; lightning and bile
        /// are skipped when null.
        /// </summary>
        public override void AdditionalDrawObjects(List<IDraw> iDraws)
        {
            lightningNode?.AddSprites(iDraws);

            bile?.AddSprites(iDraws);

            head.AddSprites(iDraws, this);

            foreach (Tornado tornado in tornados)
            {
                tornado.AddSprites(iDraws);
            }
        }

        /// <summary>
        /// Four-sprite leg chained from the foot upward. Its EndPosition is where the body
        /// attaches.
        /// </summary>
        private class Leg
        {
            /// <summary>
            /// Frame count driving the idle sway sines.
            /// </summary>
            int frames = 0;

            public Vector2 EndPosition { get; private set; }

            private NewSprite top;
            private NewSprite middle;
            private NewSprite bottom;
            private NewSprite foot;

            bool back;

            public Leg(bool back)
            {
                this.back = back;

                top = new NewSprite(SG, "leg_top").SetOrigin(NewSprite.Origins.MiddleCenter);
                middle = new NewSprite(SG, "leg_middle").SetOrigin(NewSprite.Origins.MiddleCenter);
                bottom = new NewSprite(SG, "leg_bottom").SetOrigin(NewSprite.Origins.MiddleCenter);
                foot = new NewSprite(SG, "foot").SetOrigin(NewSprite.Origins.MiddleCenter);

                if (back)
                {
                    top.Color = Color.Gray;
                    middle.Color = Color.Gray;
                    bottom.Color = Color.Gray;
                    foot.Color = Color.Gray;
                }
            }

            public void Update(Jabberwock jabberwock)
            {
                frames++;

                // Starts from the body's stepped base, not its sprite offset, so the leg does not
                // chase its own result.
                Vector2 sourcePosition = jabberwock.Position + jabberwock.NodeOffset;

                // Lifts his leg up as he approaches the target node position
                float traveldistance = (float)Math.Sin((Math.Min(Math.Abs(jabberwock.LerpMove) * 3, 1) - 0.75f) * MathHelper.Pi);
                // Lift curve over L = LerpMove: s = min(3|L|, 1) and lift = 1 - |sin((s -
                // 0.75)π)|. At L = 0, or |L| >= 1/3, lift is about 0.29, which is 7 pixels. At |L|
                // = 0.25 it peaks at 1, which is 24 pixels.
                traveldistance = 1 - Math.Abs(traveldistance);

                sourcePosition.Y += (float)traveldistance * -24;

                // The back leg sits 24 left and 8 up; the front leg sits 16 down.
                if (back)
                {
                    sourcePosition += new Vector2(-24, -8);
                }
                else
                {
                    sourcePosition += new Vector2(0, 16);
                }

                // Extra bend during a step: -sin(2π|L|) clamped to [-2, 0.5]. It is -1 at |L| =
                // 0.25, 0.5 at |L| = 0.75, and 0 when standing.
                float shake = MathHelper.Clamp((float)Math.Sin(Math.Abs(jabberwock.LerpMove) * MathHelper.TwoPi) * -1, -2, 0.5f);

                // Each segment eases toward its parent's rotation plus a small sine sway and
                // legAngle, at legSpeed. Bottom updates first, so middle and top follow its new
                // value.
                bottom.Rotation += ((float)Math.Sin(frames * 0.1f) / 20f + jabberwock.legAngle + shake - bottom.Rotation) * jabberwock.legSpeed;
                middle.Rotation += (bottom.Rotation + (float)Math.Sin(frames * 0.1f + 5) / 40f - Math.Max(0, jabberwock.legAngle * 2) + Math.Max(-shake * 2, 0) - middle.Rotation) * jabberwock.legSpeed;
                top.Rotation += (middle.Rotation + (float)Math.Sin(frames * 0.1f + 10) / 50f + jabberwock.legAngle + Math.Min(shake, 0) - top.Rotation) * jabberwock.legSpeed;

                // Positions chain upward: foot at the source, then bottom 16 from it, middle 20
                // from bottom and top 30 from middle. Each offset is along a fixed angle plus the
                // parent's rotation.
                foot.Update(sourcePosition);
                bottom.Update(sourcePosition + VectorMath.Move(-(float)Math.PI / 2, 16));
                middle.Update(bottom.drawPosition + VectorMath.Move(-(float)Math.PI / 4 + bottom.Rotation, 20));
                top.Update(middle.drawPosition + VectorMath.Move((float)Math.PI + middle.Rotation, 30));
                // The end point lies 60 along top's angle; Jabberwock.Update turns it into
                // spriteOffset.
                EndPosition = top.drawPosition + VectorMath.Move(-(float)Math.PI / 4 - 0.15f + top.Rotation, 60);

                // Copies the body's dissolve so the leg fades along with it.
                top.Dissolve = jabberwock.Sprite.Dissolve;
                middle.Dissolve = jabberwock.Sprite.Dissolve;
                bottom.Dissolve = jabberwock.Sprite.Dissolve;
                foot.Dissolve = jabberwock.Sprite.Dissolve;
            }

            public void Draw(bool flashing)
            {
                bottom.SolidColor = flashing;
                middle.SolidColor = flashing;
                top.SolidColor = flashing;
                foot.SolidColor = flashing;

                bottom.Draw();
                middle.Draw();
                top.Draw();
                foot.Draw();
            }
        }

        /// <summary>
        /// Arm chain hung from ShoulderPosition, easing toward armAngle at armSpeed in the same way
        /// as Leg.
        /// </summary>
        private class Arm
        {
            int frames = 0;

            float targetClawRotation;
            Vector2 armOffset;

            NewSprite shoulder;
            NewSprite top;
            NewSprite bottom;
            NewSprite claw;

            public Arm()
            {
                top = new NewSprite(SG, "arm_top").SetOrigin(NewSprite.Origins.MiddleCenter);
                shoulder = new NewSprite(SG, "shoulder").SetOrigin(NewSprite.Origins.MiddleCenter);
                bottom = new NewSprite(SG, "arm_bottom").SetOrigin(NewSprite.Origins.MiddleCenter);
                claw = new NewSprite(SG, "claw").SetOrigin(NewSprite.Origins.MiddleCenter);
            }

            public void Update(Jabberwock jabberwock)
            {
                frames++;

                // Top eases toward armAngle plus a sway of up to 0.1, and bottom toward top plus
                // armAngle, so the lower arm bends twice as far. With armAngle 0.5, bottom settles
                // near 1.0.
                top.Rotation += ((float)Math.Sin(frames * 0.1f) / 10f + jabberwock.armAngle - top.Rotation) * jabberwock.armSpeed;
                bottom.Rotation += (top.Rotation + (float)Math.Sin(frames * 0.1f + 8) / 15f + jabberwock.armAngle - bottom.Rotation) * jabberwock.armSpeed;

                // The claw follows bottom with its own small sway.
                targetClawRotation = bottom.Rotation + (float)Math.Sin(frames * 0.1f + 16) / 20f;
                claw.Rotation += (targetClawRotation - claw.Rotation) * jabberwock.armSpeed;

                // Shifts the arm by armAngle × 16 on Y, closing 10% per frame. At armAngle 0.5 it
                // settles at 8.
                armOffset.Y += ((jabberwock.armAngle * 16) - armOffset.Y) * 0.1f;

                // Shoulder at ShoulderPosition, top 20 from it, bottom 46 from top, and claw 40
                // from bottom at a quarter turn past bottom's rotation.
                shoulder.Update(jabberwock.ShoulderPosition);
                top.Update(shoulder.drawPosition + VectorMath.Move(shoulder.Rotation, 20) + armOffset);
                bottom.Update(top.drawPosition + VectorMath.Move(top.Rotation, 46));
                claw.Update(bottom.drawPosition + VectorMath.Move(MathHelper.Pi * 0.5f + bottom.Rotation, 40));

                top.Dissolve = jabberwock.Sprite.Dissolve;
                shoulder.Dissolve = jabberwock.Sprite.Dissolve;
                bottom.Dissolve = jabberwock.Sprite.Dissolve;
                claw.Dissolve = jabberwock.Sprite.Dissolve;
            }

            public void Draw(bool flashing)
            {
                top.SolidColor = flashing;
                bottom.SolidColor = flashing;
                shoulder.SolidColor = flashing;
                claw.SolidColor = flashing;

                top.Draw();
                bottom.Draw();
                shoulder.Draw();
                claw.Draw();
            }
        }

        /// <summary>
        /// A single wing sprite swaying up to 0.1 either way around WingPosition. Its rotation is
        /// set directly, not eased.
        /// </summary>
        private class Wing
        {
            int frames = 0;

            public Vector2 EndPosition { get; private set; }

            NewSprite wing;

            public Wing()
            {
                wing = new NewSprite(SG, "wing").SetOrigin(NewSprite.Origins.MiddleCenter);
            }

            public void Update(Jabberwock jabberwock)
            {
                frames++;

                wing.Rotation = (float)Math.Sin(frames * 0.1f) / 10f;
                wing.Update(jabberwock.WingPosition);

                wing.Dissolve = jabberwock.Sprite.Dissolve;
            }

            public void Draw(bool flashing)
            {
                wing.SolidColor = flashing;

                wing.Draw();
            }
        }

        /// <summary>
        /// The tail is drawn through a wave effect. Its time input stops advancing once the boss is
        /// dead, which freezes the wave.
        /// </summary>
        private class Tail
        {
            int frames = 0;

            SpriteFrame tail;

            Jabberwock jabberwock;

            float time;

            public Tail(Jabberwock jabberwock)
            {
                this.jabberwock = jabberwock;

                tail = SpriteSheets.GetSpriteFrame("Combat_Monsters", "j_tail");
            }

            public void Update()
            {
                frames++;

                if (!jabberwock.Dead)
                {
                    time = frames / 20f;
                }
            }

            public void Draw(bool flash)
            {
                // Ending the batch flushes the sprites already queued, so the tail can get its own
                // Begin with the wave effect and camera transform. RestartSpriteBatch follows the
                // draw.
                Renderer.StaticSpriteBatch.End();

                Renderer.EffectWaveTail.Parameters["time"].SetValue(time);
                Renderer.StaticSpriteBatch.Begin(transformMatrix: BaseGame.camera._transform, sortMode: Microsoft.Xna.Framework.Graphics.SpriteSortMode.Deferred, samplerState: Microsoft.Xna.Framework.Graphics.SamplerState.PointClamp, effect: Renderer.EffectWaveTail);

                // Drawn at scale 2 around origin (12, 48); the color is white while flashing and
                // transparent otherwise.
                tail.Draw(jabberwock.TailPosition, Renderer.StaticSpriteBatch, flash ? Color.White : Color.Transparent, 0, new Vector2(12, 48), new Vector2(2));

                Renderer.RestartSpriteBatch(true);
            }
        }

        /// <summary>
        /// The head chases a ground target plus a separate height. Each frame, twenty neck sprites
        /// are laid along a Bezier curve from NeckPosition to the raised head. On death the head
        /// arcs to the player's side.
        /// </summary>
        private class Head
        {
            Vector2 velocity;
            Vector2 position;
            /// <summary>
            /// Only the Y of height is used, and negative raises the head. Position plus height is
            /// where the head is drawn; Position alone places the shadow and the hit test.
            /// </summary>
            public Vector2 height;
            public Vector2 heightVelocity;

            Vector2 neckControlPointOffset;
            Vector2 bodyControlPointOffset;

            SpriteIDraw sprite;
            SpriteIDraw sprite_hit;

            /// <summary>
            /// Bend added to the head-side control point, easing between 0 and -64.
            /// </summary>
            float neckControlPointHeightOffset;
            float neckAngle;
            float targetNeckAngle;
            List<Vector2> neck;
            List<SpriteIDraw> neckSprites;

            /// <summary>
            /// Death arc: the start and end points, vertical speed and Y, and lerpDeadHead, which
            /// is 0 until the arc starts and also drives X and spin.
            /// </summary>
            Vector2 fromDeadHeadPos;
            Vector2 toDeadHeadPos;

            float deadHeadVelocity;
            float deadHeadY;

            float lerpDeadHead;

            SpriteIDraw shadowSprite;

            public Vector2 Position => position;

            public NewSprite Sprite => sprite.sprite;

            public Head()
            {
                sprite = new SpriteIDraw(SG, "head_idle_0");
                sprite.sprite.SetOrigin(45, 55);
                sprite.layer = DrawLayer.PLAYER;

                sprite_hit = new SpriteIDraw(SG, "head_hit_0");
                sprite_hit.sprite.SetOrigin(45, 55);
                sprite_hit.layer = DrawLayer.PLAYER;

                Sprite.SetAnimation(SG, "head_idle");

                // Twenty neck sprites: indexes 0–5 use neck_a, 6–11 neck_b and 12–19 neck_c,
                // because 20 / 3 is 6 in integer division.
                neckSprites = new List<SpriteIDraw>(20);
                for (int i = 0; i < neckSprites.Capacity; i++)
                {
                    neckSprites.Add(new SpriteIDraw(SG, i < (neckSprites.Capacity / 3) ? "neck_a" : i < (neckSprites.Capacity / 3) * 2 ? "neck_b" : "neck_c"));
                    neckSprites.Last().sprite.SetOrigin(NewSprite.Origins.MiddleRight);
                    neckSprites.Last().layer = DrawLayer.PLAYER;
                }
                // Two hundred curve samples; Capacity serves as the sample count below.
                neck = new List<Vector2>(200);

                shadowSprite = new SpriteIDraw("Combat/Characters/Shadows", "shadow_jabberwock_head_0");
                shadowSprite.sprite.SetOrigin(NewSprite.Origins.MiddleCenter);
            }

            public void Update(Jabberwock jabberwock, Vector2 headTarget, float heightTarget)
            {
                switch (jabberwock.headMode)
                {
                    case HeadModes.Smooth:
                        position = VectorMath.VelocityMove(position, headTarget, ref velocity, 0.1f, 1, float.MaxValue, 0);
                        height = VectorMath.VelocityMove(height, new Vector2(0, heightTarget), ref heightVelocity, 0.1f, 1, float.MaxValue, 0);
                        break;

                    // Closes 20% of the gap per frame, for both ground position and height.
                    case HeadModes.Fast:
                        position += (headTarget - position) * 0.2f;
                        height += ((new Vector2(0, heightTarget) - height)) * 0.2f;
                        break;
                }

                // Sometimes the head snaps to a position that's far away from the character.
                if (Vector2.Distance(position, jabberwock.Position) > 500)
                {
                    // Pulls the head back to 495 pixels along the same direction. A head 600
                    // pixels to the right ends 495 to the right.
                    Vector2 correction = position - jabberwock.Position;
                    correction.Normalize();
                    correction *= 495;
                    position = jabberwock.Position + correction;
                }

                // Create a curved neck with a draw function.
                targetNeckAngle = 202;
                // A third of the head-to-neck angle, converted to degrees, is added to 202 and
                // used directly without easing.
                targetNeckAngle += MathHelper.ToDegrees(VectorMath.AngleBetween(position, jabberwock.NeckPosition) / 3f);
                neckAngle = targetNeckAngle;
                // The head-side control point sits distance / 1.25 to the right of the head, e.g.
                // 160 for a 200-pixel neck.
                neckControlPointOffset = new Vector2(Vector2.Distance(position, jabberwock.NeckPosition) / 1.25f, 0);
                // The body-side control point lies along neckAngle, with length 0.75 × distance
                // divided by max(1, -heightOffset / 10). That gives 150 for 200 pixels at offset 0
                // and about 23 at -64. It reads last frame's offset, which is updated just below.
                bodyControlPointOffset = VectorMath.Move(MathHelper.ToRadians(neckAngle), Vector2.Distance(position, jabberwock.NeckPosition) * 0.75f / Math.Max(1, -neckControlPointHeightOffset / 10f));

                // The offset deepens by 1 per frame to -64 while the custom move's type is A1;
                // otherwise it recovers by 2 per frame to 0. new Vector2(offset) applies it to
                // both X and Y.
                if (jabberwock.State == States.Custom && jabberwock.Move.CharacterMoveType == CombatMoves.A1)
                {
                    neckControlPointHeightOffset = Math.Max(neckControlPointHeightOffset - 1, -64);
                }
                else
                {
                    neckControlPointHeightOffset = Math.Min(neckControlPointHeightOffset + 2, 0);
                }

                // Samples t = i / 200 for i from 0 to 199, so the last sample is t = 0.995. It
                // also sums the segment lengths into the curve's total length.
                neck.Clear();
                Vector2 previousVector = jabberwock.NeckPosition;
                float totalDistance = 0;
                for (int i = 0; i < neck.Capacity; i++)
                {
                    Vector2 bezierPoint = VectorMath.GetPointOnBezierSpline((float)i / (float)neck.Capacity, jabberwock.NeckPosition, jabberwock.NeckPosition + bodyControlPointOffset, position + height + neckControlPointOffset + new Vector2(neckControlPointHeightOffset), position + height);

                    neck.Add(bezierPoint);

                    totalDistance += Vector2.Distance(previousVector, bezierPoint);
                    previousVector = bezierPoint;
                }

                float distance = 0;
                // Each of the 20 neck sprites covers one twentieth of the curve length.
                float partLength = totalDistance / neckSprites.Capacity;

                int currentSegment = 0;
                Vector2 previousPoint = neck[0];

                previousVector = neck[0];

                // Walks the samples adding up length. When the run reaches partLength, or at the
                // final sample, it places one sprite from the last placed point to the current
                // one; the leftover length carries over.
                for (int i = 1; i < neck.Count; i++)
                {
                    Vector2 bezierPoint = neck[i];

                    distance += Vector2.Distance(previousVector, bezierPoint);

                    if (distance >= partLength || i == neck.Count - 1)
                    {
                        distance -= partLength;

                        neckSprites[currentSegment].sprite.Update(previousPoint);

                        neckSprites[currentSegment].sprite.Rotation = VectorMath.AngleBetween(bezierPoint, previousPoint);
                        // Each segment's height is 5 lower than the one before, starting 5 below
                        // the head sprite's height.
                        neckSprites[currentSegment].height = sprite.height - 5 - currentSegment * 5;

                        // The X scale stretches the sprite to 1.75 times the span length, measured
                        // in frame widths; the Y scale stays at 2.
                        neckSprites[currentSegment].sprite.SetScale(new Vector2(Vector2.Distance(bezierPoint, previousPoint) / neckSprites[currentSegment].sprite.SpriteFrame.Frame.Width * 1.75f, 2));

                        // The dissolve value grows along the neck, reaching 1.95 times the body's
                        // at segment 19.
                        neckSprites[currentSegment].sprite.Dissolve = jabberwock.Sprite.Dissolve * (1 + currentSegment / (float)neckSprites.Count);

                        previousPoint = bezierPoint;
                        currentSegment++;
                    }

                    previousVector = bezierPoint;
                }

                // When dead, the head flies in an arc to rest beside the player-middle node.
                if (jabberwock.Dead)
                {
                    // lerpDeadHead is 0 only on the first dead frame, since it grows by 0.015 each
                    // frame after. So the arc is set up once, from where the head was last drawn.
                    if (lerpDeadHead == 0)
                    {
                        deadHeadVelocity = -16;
                        fromDeadHeadPos = position + height;
                        deadHeadY = fromDeadHeadPos.Y;
                        toDeadHeadPos = jabberwock.Combat.GetNode(CharacterNode.Locations.PlayerMiddle).BasePosition + new Vector2(96, -32);
                    }
                    // Gravity of 0.2 against a starting speed of -16 makes the head climb about
                    // 632 pixels over 80 frames before it falls.
                    deadHeadVelocity += 0.2f;
                    deadHeadY += deadHeadVelocity;
                    // The head lands once it is moving down past the target Y. The animation-name
                    // check makes the shake, head_dead and splat sound run only once.
                    if (deadHeadY > toDeadHeadPos.Y && deadHeadVelocity > 0)
                    {
                        deadHeadVelocity = 0;
                        deadHeadY = toDeadHeadPos.Y;

                        if (sprite.sprite.Animation.Name != "head_dead")
                        {
                            BaseGame.camera.Shake(4);
                            sprite.sprite.SetAnimation(SG, "head_dead", false, false);
                            SoundManager.PlaySound("Combat_Jabber_HeadSplat");
                        }
                        sprite.sprite.Rotation = 0;
                    }
                    else
                    {
                        // While airborne the head spins in proportion to lerpDeadHead; landing
                        // sets rotation to 0.
                        sprite.sprite.Rotation = lerpDeadHead * -15;
                    }
                    // X reaches the target after about 67 frames (1 / 0.015), while Y follows the
                    // fall.
                    lerpDeadHead += 0.015f;
                    sprite.sprite.Update(new Vector2(MathHelper.Lerp(fromDeadHeadPos.X, toDeadHeadPos.X, Math.Min(1, lerpDeadHead)), deadHeadY));
                }
                else
                {
                    // Resetting this to 0 while alive re-arms the death arc for any later death.
                    lerpDeadHead = 0;
                    sprite.sprite.Update(position + height);
                    sprite.height = (int)(-height.Y);
                }

                // The hit sprite keeps tracking the head's live position even during the death
                // arc.
                sprite_hit.sprite.Update(position + height);
                sprite_hit.height = (int)(-height.Y);

                shadowSprite.sprite.Update(position);
                // The shadow gets darker as the head gets lower: 0.5 at height 0, 0.25 at -250, 0
                // at -500.
                shadowSprite.sprite.Color = Color.Black * (0.5f * (1 - ((height.Y) / -500)));
            }

            /// <summary>
            /// The shadow is always added, then either the hit head or the normal head depending on
            /// DrawSpriteHit, then every neck sprite.
            /// </summary>
            public void AddSprites(List<IDraw> sprites, Jabberwock jabberwock)
            {
                sprite.sprite.SolidColor = jabberwock.flashCounter > 0;
                sprite_hit.sprite.SolidColor = jabberwock.flashCounter > 0;

                sprites.Add(shadowSprite);

                if (jabberwock.DrawSpriteHit)
                {
                    sprites.Add(sprite_hit);
                }
                else
                {
                    sprites.Add(sprite);
                }

                foreach (SpriteIDraw sprite in neckSprites)
                {
                    sprite.sprite.SolidColor = jabberwock.flashCounter > 0;
                    sprites.Add(sprite);
                }
            }
        }

        /// <summary>
        /// Four lightning blasts on one node. Activate starts a 5-frame wait; each blast plays a
        /// pad spark whose frame 9 releases a 5-frame bolt, with 120-frame waits between blasts.
        /// </summary>
        private class LightningNode
        {
            private SpriteIDraw padSprite;
            private SpriteIDraw lightningSprite;
            private CharacterNode node;
            private CombatMoveData move;
            private Jabberwock jabberwock;

            /// <summary>
            /// lightningFrames counts down a visible bolt, blasts counts those still to fire, and
            /// wait counts frames until the next pad spark.
            /// </summary>
            int lightningFrames;
            int blasts;
            int wait;

            public LightningNode(CharacterNode node, Jabberwock jabberwock)
            {
                this.node = node;

                padSprite = new SpriteIDraw(SG, "pad_glow_0");
                padSprite.sprite.SetOrigin(NewSprite.Origins.MiddleCenter);
                padSprite.Visible = false;

                lightningSprite = new SpriteIDraw("Combat/UI/Effigy", "lightning_a")
                {
                    layer = DrawLayer.PLAYER
                };
                lightningSprite.sprite.SetOrigin(NewSprite.Origins.BottomCenter);
                lightningSprite.Visible = false;
                lightningSprite.additive = true;

                this.jabberwock = jabberwock;

                // While blasts is 0, wait never counts down, so nothing fires until Activate.
                wait = 30;

                move = CombatData.GetMoveData(CombatEntityType.Jabberwocky, CombatMoves.S);
            }

            public void Activate()
            {
                blasts = 4;
                wait = 5;
            }

            public void Update()
            {
                padSprite.sprite.Update(node.BasePosition + new Vector2(0, -10));

                // The pad hides itself once its spark animation has ended.
                if (padSprite.sprite.AnimationEnded())
                {
                    padSprite.Visible = false;
                }

                // Counts wait down while blasts remain and no bolt is showing. Reaching 0 starts
                // pad_spark, and the next frame takes the else branch.
                if (wait > 0 && lightningFrames == 0)
                {
                    if (blasts > 0)
                    {
                        wait--;
                        if (wait == 0)
                        {
                            padSprite.sprite.SetAnimation(SG, "pad_spark", false);
                            padSprite.Visible = true;
                        }
                    }
                    lightningSprite.Visible = false;
                }
                else
                {
                    // A bolt lasts 5 frames. At 4 the camera shakes with a ground explosion; at 4
                    // and 3 the screen flashes unless flashing is reduced; at 2 the node is hit.
                    // Setting wait to 120 spaces the next spark.
                    if (lightningFrames > 0)
                    {
                        lightningFrames--;

                        wait = 120;

                        if (lightningFrames == 4)
                        {
                            BaseGame.camera.Shake(4);
                            Effect.StartEffect("bomb_ground_explosion", node.BasePosition, NewSprite.Origins.BottomCenter);
                        }

                        if (lightningFrames >= 3 && !ConfigSetup.Accessibility_ReduceFlashing)
                        {
                            Renderer.LightningFlash = 1;
                        }

                        if (lightningFrames == 2)
                        {
                            CombatAbilityResults results = CombatStatsManager.ApplyAbility(move, jabberwock, node);
                            node.Hit(move, results, CombatWeaponTypes.Magic, null, null);
                        }

                        lightningSprite.Visible = true;
                    }
                    // Frame 9 of pad_spark fires a bolt. The decrement above runs first, so the
                    // countdown begins on the next frame.
                    if (padSprite.sprite.AnimationHitFrame(9))
                    {
                        lightningFrames = 5;

                        // Next(5) gives 0 to 4, and 4 falls to the default case, so each of the
                        // five bolt sprites gets an equal share.
                        int random = BaseGame.randgenerator.Next(5);
                        lightningSprite.sprite.SetSprite("Combat/UI/Effigy", random switch
                        {
                            3 => "lightning_d",
                            2 => "lightning_c",
                            1 => "lightning_b",
                            0 => "lightning_a",
                            _ => "lightning_e",
                        });
                        lightningSprite.sprite.SetPosition(node.BasePosition);

                        // The third argument varies randomly from -1 to -0.01.
                        SoundManager.Play("ThunderInstant", 1, -1 + BaseGame.randgenerator.Next(100) / 100f);

                        blasts--;                        
                    }
                }
            }

            public void AddSprites(List<IDraw> sprites)
            {
                sprites.Add(padSprite);
                sprites.Add(lightningSprite);
            }
        }

        /// <summary>
        /// Waits beside its node, backs off 48 pixels, then speeds leftward across the player side.
        /// Top and bottom tornados turn back after passing their node unless they have hit.
        /// </summary>
        private class Tornado
        {
            enum States
            {
                Wait,
                Prep,
                Go,
                Return
            }

            States state;

            SpriteIDraw sprite;

            Vector2 waitOffset;
            Vector2 prepOffset;
            Vector2 prepOffsetVelocity;

            int frames;

            /// <summary>
            /// Frame at which Wait ends. int.MaxValue keeps the tornado in Wait until SetTimeLimit
            /// is called.
            /// </summary>
            int timeLimit;

            public bool Finished { get; private set; }

            Vector2 goOffset;
            Vector2 goVelocity;

            Vector2 position;
            Vector2 startPosition;
            CharacterNode node;

            /// <summary>
            /// hitTravellingLeft marks a tornado that has hit the player.
            /// </summary>
            bool hitTravellingLeft;
            bool hitTravellingRight;

            CombatMoveData move;
            Jabberwock jabberwock;

            /// <summary>
            /// Frames left before another player hit can count.
            /// </summary>
            int timeout;

            public Tornado(CharacterNode node, Jabberwock jabberwock, int id)
            {
                sprite = new SpriteIDraw(SG, "tornado_spin_0");
                sprite.sprite.SetOrigin(35, 62);
                sprite.layer = DrawLayer.PLAYER;
                sprite.sprite.SetAnimation(SG, "tornado_spin");

                this.node = node;
                this.jabberwock = jabberwock;
                // Starts 150 pixels right of its node.
                startPosition = node.BasePosition + new Vector2(150, 0);

                timeLimit = int.MaxValue;

                SoundManager.Play("Combat_Jabber_Tornado_Spawn", 1, -0.5f + id / 10f);

                move = CombatData.GetMoveData(CombatEntityType.Jabberwocky, CombatMoves.N);
            }

            /// <summary>
            /// The limit counts from this tornado's own frame count. With frames at 20, a limit of
            /// 10 gives 30, and Wait ends once frames exceeds 30.
            /// </summary>
            public void SetTimeLimit(int limit)
            {
                timeLimit = frames + limit;
            }

            public void Update()
            {
                // Replays the loop sound every 10 frames at the tornado's position.
                if (frames % 10 == 0)
                {
                    SoundManager.PlayTracked("Combat_Jabber_Tornado_Loop", position, 1, BaseGame.randgenerator.Next(10) / 50f);
                }

                switch (state)
                {
                    case States.Wait:
                        // Sways up to 24 pixels either way; the last sway value stays after Wait
                        // ends.
                        waitOffset = new Vector2((float)Math.Sin(frames / 5f) * 24, 0);
                        if (frames > timeLimit)
                        {
                            state = States.Prep;
                        }
                        break;

                    case States.Prep:
                        // Eases toward 48 pixels right and moves on once within 2 pixels.
                        prepOffset = VectorMath.VelocityMove(prepOffset, new Vector2(48, 0), ref prepOffsetVelocity, 0.1f, 1, float.MaxValue, 0);
                        if (Vector2.Distance(prepOffset, new Vector2(48, 0)) < 2)
                        {
                            state = States.Go;
                        }
                        break;

                    case States.Go:
                        // Speeds leftward by 0.15 per frame. Ignoring sway, it starts about 198
                        // right of its node and reaches the +32 line after roughly 47 frames
                        // (0.075 n² ≈ 166).
                        goVelocity.X -= 0.15f;

                        // Middle tornados keep going. Top and bottom ones reverse once within 32
                        // pixels right of their node, unless they have hit.
                        if (node.Location != CharacterNode.Locations.PlayerMiddle)
                        {
                            if (position.X < node.BasePosition.X + 32 && !hitTravellingLeft)
                            {
                                state = States.Return;
                            }
                        }
                        break;

                    case States.Return:
                        // Adding 0.2 per frame cancels the leftward speed, after which the tornado
                        // heads right until it leaves the screen.
                        goVelocity.X += 0.2f;
                        break;
                }

                // Position is rebuilt from offsets: startPosition plus sway, backoff and
                // accumulated travel.
                goOffset += goVelocity;

                Vector2 lastPosition = position;

                position = startPosition + waitOffset + prepOffset + goOffset;

                Vector2 oldposition = lastPosition - position;

                sprite.sprite.Update(position);

                frames++;

                // A 45-frame timeout after a hit blocks repeat hits. Otherwise, any non-miss hit
                // within 32 pixels of the player starts it.
                if (timeout > 0)
                {
                    timeout--;
                }
                else
                {
                    if (Vector2.Distance(position, jabberwock.Combat.Player.Position) < 32)
                    {
                        CombatAbilityResults results = CombatStatsManager.ApplyAbility(move, jabberwock, node);
                        if (jabberwock.Combat.Player.Hit(move, results, CombatWeaponTypes.LightSlash, null, null) != CombatHitTypes.Miss)
                        {
                            BaseGame.camera.Shake(4);

                            hitTravellingLeft = true;

                            timeout = 45;
                        }
                    }
                }

                // Finished once 64 pixels past either camera edge; Jabberwock then drops it.
                if (position.X < BaseGame.CameraWindowRect.X - 64)
                {
                    Finished = true;
                }

                if (position.X > BaseGame.CameraWindowRect.Right + 64)
                {
                    Finished = true;
                }
            }

            public void AddSprites(List<IDraw> sprites)
            {
                sprites.Add(sprite);
            }
        }

        /// <summary>
        /// Pooled bile puddle: 128 particles fly from the head to a node, with one main hit while
        /// they spawn. After that, a 2-damage hit repeats while someone stands there, until frame
        /// 300.
        /// </summary>
        private class Bile
        {
            private List<Particle> particles;

            private CharacterNode node;
            private CombatMoveData move;
            private Jabberwock jabberwock;

            int frames;

            int particleCount;

            /// <summary>
            /// mainHit stops the spawn-time hit once one has landed; hitTimeout paces the puddle
            /// hits.
            /// </summary>
            bool mainHit;
            int hitTimeout;

            public Bile(Jabberwock jabberwock)
            {
                this.jabberwock = jabberwock;

                particles = new List<Particle>(128);
                for (int i = 0; i < particles.Capacity; i++)
                {
                    particles.Add(new Particle());
                }

                move = CombatData.GetMoveData(CombatEntityType.Jabberwocky, CombatMoves.A1);
            }

            /// <summary>
            /// Resets the counters; particles are reused from the pool rather than recreated.
            /// </summary>
            public void Activate(CharacterNode node)
            {
                this.node = node;
                frames = 0;
                mainHit = false;
                hitTimeout = 0;
                particleCount = 0;
            }

            /// <summary>
            /// Clearing node makes Update remove one particle per frame.
            /// </summary>
            public void Deactivate()
            {
                node = null;
                frames = 0;
            }

            public void Update()
            {
                if (node is not null)
                {
                    // Spawns until particleCount reaches frames × 3, capped by the pool. The count
                    // is 126 after 42 frames and all 128 on frame 43.
                    while (particleCount < frames * 3)
                    {
                        if (particleCount < particles.Count)
                        {
                            particles[particleCount].Spawn(jabberwock.head, node);
                            particleCount++;

                            // After frame 15, each spawn tries the main hit until one lands, so a
                            // miss is retried with the next particle.
                            if (!mainHit && frames > 15)
                            {
                                CombatHitTypes hitResult = node.Hit(move, CombatStatsManager.ApplyAbility(move, jabberwock, node), CombatWeaponTypes.Fire, null, null);
                                if (hitResult != CombatHitTypes.Miss)
                                {
                                    mainHit = true;
                                }
                            }
                        }
                        else
                        {
                            break;
                        }
                    }

                    // Spawns go from 126 to 128 in one frame, so this starts once the pool is
                    // fully spawned.
                    if (particleCount >= particles.Count - 1)
                    {
                        Character character = jabberwock.Combat.GetCharacter(node.Location);

                        if (character is not null)
                        {
                            hitTimeout++;

                            // At 20 and 25, each particle bounces with a one-in-two chance.
                            if (hitTimeout == 20 || hitTimeout == 25)
                            {
                                for (int i = 0; i < particles.Count; i++)
                                {
                                    if (BaseGame.randgenerator.Next(2) == 0)
                                    {
                                        particles[i].Bounce();
                                    }
                                }
                            }

                            // At 30 a fixed 2-damage hit fires. If it lands, the timer resets to
                            // -30, so hits repeat every 60 frames while someone stays; an empty
                            // node resets the timer to 0.
                            if (hitTimeout >= 30)
                            {
                                CombatHitTypes hitResult = node.Hit(move, new CombatAbilityResults() { Damage = 2 }, CombatWeaponTypes.LightSlash, null, null);
                                if (hitResult != CombatHitTypes.Miss)
                                {
                                    hitTimeout = -30;
                                }
                            }
                        }
                        else
                        {
                            hitTimeout = 0;
                        }
                    }
                    // The puddle lasts 300 frames from Activate.
                    if (frames > 300)
                    {
                        Deactivate();
                    }
                }
                else
                {
                    // Removes one particle per frame from the end, so clearing takes about 128
                    // frames.
                    if (particleCount > 0)
                    {
                        particleCount--;
                        particles[particleCount].Despawn();
                    }
                }

                // frames keeps advancing while inactive; Activate resets it.
                frames++;
                foreach (Particle particle in particles)
                {
                    particle.Update();
                }
            }

            public void AddSprites(List<IDraw> sprites)
            {
                foreach (Particle particle in particles)
                {
                    sprites.Add(particle.sprite);
                }
            }

            /// <summary>
            /// One bile blob that moves along a straight lerp from the head's drawn point to a spot
            /// near the node, then bounces in place.
            /// </summary>
            class Particle
            {
                public SpriteIDraw sprite;

                Vector2 start;
                Vector2 end;
                float lerp;

                float height;

                float bounceVelocity;
                float bounceY;

                bool bounced;

                public Particle()
                {
                    sprite = new SpriteIDraw(SG, "sick_particle_00");
                    sprite.sprite.SetOrigin(NewSprite.Origins.MiddleCenter);
                    sprite.sprite.SetAnimation(SG, "sick_particle", false, false, int.MaxValue);
                    sprite.Visible = false;
                    sprite.layer = DrawLayer.PLAYER;
                }

                public void Spawn(Head head, CharacterNode node)
                {
                    sprite.Visible = true;
                    start = head.Position + head.height;
                    // Lands at a random offset of up to 55 pixels from the node base.
                    end = node.BasePosition + VectorMath.Move(BaseGame.randgenerator.Next(360), BaseGame.randgenerator.Next(56));

                    height = head.height.Y;

                    // One in four particles starts at a random point of the animation; the rest
                    // start at a frame from 11 to 18.
                    if (BaseGame.randgenerator.Next(4) == 0)
                    {
                        sprite.sprite.Animation.SetFrameLerp(BaseGame.randgenerator.Next(100) / 100f, sprite.sprite);
                    }
                    else
                    {
                        sprite.sprite.Animation.SetFrame(11 + BaseGame.randgenerator.Next(8), sprite.sprite);
                    }
                    lerp = 0;
                    bounceVelocity = 0;
                    bounceY = 0;
                    bounced = false;
                }

                public void Despawn()
                {
                    sprite.Visible = false;
                }

                public void Update()
                {
                    if (sprite.Visible)
                    {
                        // The flight takes 20 frames at 0.05 per frame.
                        lerp = Math.Min(1, lerp + 0.05f);
                        
                        sprite.sprite.Update(Vector2.Lerp(start, end, lerp) + new Vector2(0, bounceY));

                        if (!bounced)
                        {
                            // While flying, height is the distance above the landing Y, so it
                            // falls to 0 on landing.
                            sprite.height = -(int)(sprite.sprite.drawPosition.Y - end.Y + bounceY);
                        }
                        else
                        {
                            // bounceY rises while the velocity is negative and is clamped back to
                            // 0. A kick of -1 peaks near -3.85 after 7 frames.
                            bounceY = Math.Min(bounceY + bounceVelocity, 0);
                            bounceVelocity += 0.15f;
                        }

                        // Landing gives a first bounce of -1 to -1.33.
                        if (lerp >= 1 && !bounced)
                        {
                            bounceVelocity = (-1f) - BaseGame.randgenerator.Next(100) / 300f;
                            bounced = true;
                        }
                    }
                }

                /// <summary>
                /// Only landed particles move from this: flight ignores bounceVelocity, and landing
                /// overwrites it.
                /// </summary>
                public void Bounce()
                {
                    bounceVelocity = (-1f) - BaseGame.randgenerator.Next(100) / 300f;
                    bounceY = 0;
                }
            }
        }
    }
}
