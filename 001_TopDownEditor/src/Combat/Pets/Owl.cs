/*
 * Drives a pet that flies to an obstacle node, dives down to deactivate the item there, climbs
 * back up and flies home. In the Custom state Update steps through GoToTarget, Action and Return,
 * and the cleared flag splits Action into a dive half and a climb half that GetAnimation also
 * reads. Altitude is kept in jumpHeight.Y, where -64 is cruising height and 0 is the ground.
 */
using MonoProtoFramework;
using MonoProtoFramework.NewSprites;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TopDownEditor.Combat;

namespace TopDownEditor.Combat.Pets
{
    internal class Owl : Pet
    {
        /// <summary>
        /// Shared by every owl; the recovery time is read from these only when an owl is built, so
        /// later changes affect new owls only.
        /// </summary>
        public static float BaseRecoveryTime = 30.0f;
        public static float RecoveryTimeModifier = 0.0f;

        Vector2 velocity;
        float drop;
        bool cleared;

        public Owl(Combat combat, CharacterNode.Locations petNode, ScriptSim_Animal animal) : base(combat, petNode, 21)
        {
            TargetType = Targets.ObstacleNode;
            JumpOntoNode = false;

            config.AlwaysReachedTarget = true;
            // The modifier is a fraction taken off the base: 0.25 gives 30 - 7.5 = 22.5.
            float recovery = BaseRecoveryTime - BaseRecoveryTime * RecoveryTimeModifier;

            SpriteGroup = "Combat/Pets/Owl";
            config.FixedStaminaRecoveryTime = recovery;

            Sprite = new NewSprite(2);
            Sprite.SetOrigin(new Vector2(19f, 36f));
            SetAnimation(Animations.Idle);

            IsEnemy = false;
        }

        protected override string GetAnimation(Animations name)
        {
            if (SubState == SubStates.Action)
            {
                return (cleared) ? "climb" : "dive";
            }

            return "fly";
        }

        protected override bool LoopAnimation()
        {
            // The dive and climb clips play once each instead of looping.
            if (SubState == SubStates.Action)
            {
                return false;
            }
            return true;
        }


        protected override void Update()
        {
            base.Update();
            Sprite.SpriteEffect = SpriteEffects.None;

            Vector2 bump_start;
            switch (State)
            {
                case States.Idle:
                    // Holds the owl at cruising height while idle, which is where the dive in
                    // Action starts from.
                    jumpHeight.Y = -64.0f;
                    break;

                case States.Custom:
                    switch (SubState)
                    {
                        case SubStates.GoToTarget:
                            cleared = false;
                            // Without a target the owl waits in place, still in GoToTarget.
                            if (Target == null)
                            {
                                break;
                            }
                            // Aims 50 units right of the obstacle.
                            Vector2 target = Target.BasePosition + new Vector2(50.0f, 0f);
                            groundPosition = VectorMath.VelocityMove(groundPosition, target, ref velocity, 0.1f, 1.0f, float.MaxValue);

                            if (Vector2.Distance(groundPosition, target) < 2)
                            {
                                SetSubState(SubStates.Action);
                            }
                            break;
                        case SubStates.Action:
                            if (!cleared)
                            {
                                // At 4 units a frame the dive from -64 reaches the ground in 16
                                // frames, and the climb back takes as many.
                                jumpHeight.Y += 4;
                                if (jumpHeight.Y >= 0)
                                {
                                    // The item is deactivated at the bottom of the dive; a node
                                    // with no item just leaves the owl to climb back.
                                    Target.Item?.Deactivate();
                                    cleared = true;
                                }
                            }
                            else
                            {
                                jumpHeight.Y -= 4;
                                if (jumpHeight.Y <= -64f)
                                {
                                    SetSubState(SubStates.Return);
                                }
                            }
                            break;
                        case SubStates.Return:
                            bump_start = Node.BasePosition;
                            groundPosition = VectorMath.VelocityMove(groundPosition, bump_start, ref velocity, 0.1f, 1.0f, float.MaxValue);
                            if (Vector2.Distance(groundPosition, bump_start) < 1)
                            {
                                SetState(States.Idle);
                            }
                            break;
                    }
                    break;
            }
        }
    }
}
