/*
 * Drives a helper pet that, once its combat state turns Custom, runs up beside the player, heals
 * them and goes back to its node. Update moves through the sub-states GoToTarget, Action and
 * Return in that order, each ending by switching to the next, and Return ends by setting the Idle
 * state. GetAnimation picks the clip name from the same sub-state, and the velocity field carries
 * motion between frames in both move phases.
 */
using MonoProtoFramework;
using MonoProtoFramework.NewSprites;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TopDownEditor.Combat;

namespace TopDownEditor.Combat.Pets
{
    internal class Bumpa : Pet
    {
        Vector2 velocity;

        /// <summary>
        /// Targets the player, stays off the node and gets a fixed stamina recovery time of 30.
        /// </summary>
        public Bumpa(Combat combat, CharacterNode.Locations petNode, ScriptSim_Animal animal) : base(combat, petNode, 21)
        {
            TargetType = Targets.Player;
            JumpOntoNode = false;
            SpriteGroup = "Combat/Pets/Bumpa";
            config.FixedStaminaRecoveryTime = 30.0f;

            Sprite = new NewSprite(2);
            Sprite.SetOrigin(new Vector2(19f, 36f));
            SetAnimation(Animations.Idle);

            IsEnemy = false;
        }

        protected override string GetAnimation(Animations name)
        {
            if (SubState == SubStates.GoToTarget || SubState == SubStates.Return)
            {
                // A negative jumpHeight.Y marks the pet as off the ground, so it shows the jump
                // clip while airborne and run once landed.
                return (jumpHeight.Y < 0) ? "jump" : "run";
            }

            if (SubState == SubStates.Action)
            {
                return "run";
            }

            return "idle";
        }

        protected override void Update()
        {
            base.Update();
            // Clears any sprite effect every frame, so the pet is drawn unmirrored whatever the
            // base update set.
            Sprite.SpriteEffect = SpriteEffects.None;

            Vector2 bump_start;
            switch (State)
            {
                case States.Custom:
                    switch (SubState)
                    {
                        case SubStates.GoToTarget:
                            // Movement waits for the jump clip: until it has ended and been
                            // swapped for run, the pet stays where it is.
                            if (Sprite.Animation.Name != "run")
                            {
                                Sprite.SetAnimation(SpriteGroup, "jump");
                                if (Sprite.AnimationEnded())
                                {
                                    Sprite.SetAnimation("run");
                                }
                            }
                            else
                            {
                                // Aims 32 units left of the player and switches to Action once
                                // within 2 units.
                                Vector2 target = Combat.Player.Position + new Vector2(-32.0f, 0.0f);
                                groundPosition = VectorMath.VelocityMove(groundPosition, target, ref velocity, 0.1f, 1.0f, float.MaxValue);
                                if (Vector2.Distance(groundPosition, target) < 2)
                                {
                                    SetSubState(SubStates.Action);
                                }
                            }
                            break;
                        case SubStates.Action:
                            // Heals once, on frame 15 of Action, by 5 plus a random bonus from
                            // Next(6); from frame 30 it heads home.
                            if (StateCounter == 15) Combat.Player.Heal(5 + BaseGame.randgenerator.Next(6));
                            if (StateCounter >= 30)
                            {
                                SetSubState(SubStates.Return);
                            }
                            break;
                        case SubStates.Return:
                            bump_start = Node.BasePosition;
                            groundPosition = VectorMath.VelocityMove(groundPosition, bump_start, ref velocity, 0.1f, 1.0f, float.MaxValue);
                            // Within 1 unit of its node the land clip is set each frame, and the
                            // pet goes idle only when that clip has finished.
                            if (Vector2.Distance(groundPosition, bump_start) < 1)
                            {
                                Sprite.SetAnimation(SpriteGroup, "land");
                                if (Sprite.AnimationEnded("land"))
                                {
                                    SetState(States.Idle);
                                }
                            }
                            break;
                    }
                    break;
            }
        }

    }
}
