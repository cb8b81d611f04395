/*
 * A friendly combat pet whose sprite depends on the cat species and whose custom action is only a
 * run back home. GetAnimation picks animations from the sub-state, and Update adds the return run
 * and one hop after the base pet update, while keeping stamina at zero.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using MonoProtoFramework.NewSprites;
using System;

namespace TopDownEditor.Combat
{
    class Cat : Pet
    {
        public Cat(Combat combat, CharacterNode.Locations petNode, ScriptSim_Animal animal) : base(combat, petNode, 21)
        {
            // A species not listed here leaves SpriteGroup unset by this constructor.
            switch (animal.GetAnimalSpecies())
            {
                case AnimalSpecies.GreyCat: SpriteGroup = "Combat/Pets/CatGrey"; break;
                case AnimalSpecies.BlackCat: SpriteGroup = "Combat/Pets/Cat"; break;
                case AnimalSpecies.OrangeCat: SpriteGroup = "Combat/Pets/CatOrange"; break;
                case AnimalSpecies.WhiteCat: SpriteGroup = "Combat/Pets/CatWhite"; break;
            }

            config.FixedStaminaRecoveryTime = 30f;

            Sprite = new NewSprite(2);
            Sprite.SetOrigin(new Vector2(16, 26));

            SetAnimation(Animations.Idle);

            IsEnemy = false;
        }

        protected override string GetAnimation(Animations name)
        {
            // The requested name is ignored; only SubState decides, and the moving phases show the
            // jump frames while jumpHeight.Y is negative.
            if (SubState == SubStates.GoToTarget || SubState == SubStates.Return)
            {
                if (jumpHeight.Y < 0f)
                {
                    return "cat_jump";
                }

                return "cat_run";
            }
            else if (SubState == SubStates.Action)
            {
                return "dog_bark";
            }
            else
            {
                return "cat_idle";
            }
        }

        protected override void Update()
        {
            base.Update();

            // Stamina is zeroed after the base update on every frame, so any stamina the base
            // update recovers is discarded.
            Stamina = 0f;

            switch (State)
            {
                case States.Custom:

                    var home = Node.BasePosition;
                    var targetPos = Target != null ? Target.Position(this) : groundPosition;

                    switch (SubState)
                    {
                        // The cat never travels to a target: its first custom update drops the
                        // target and turns straight to Return.
                        case SubStates.GoToTarget:
                            Target = null;
                            Stamina = 0f;
                            SetSubState(SubStates.Return);
                            break;
                        case SubStates.Return:

                            // Speed grows by 0.5 per update up to 4, so from 0 it takes eight
                            // updates to reach full speed; when home is closer than one step, the
                            // cat snaps there rather than overshooting.
                            speed = Math.Min(4f, speed + 0.5f);
                            if (Vector2.Distance(groundPosition, home) < speed)
                            {
                                SetState(States.Idle);
                                groundPosition = home;
                            }
                            else
                            {
                                groundPosition += VectorMath.Move(VectorMath.AngleBetween(groundPosition, home), speed);
                            }

                            // The cat hops once within 150 units of home; jumpedHome keeps the hop
                            // from repeating.
                            if (jumpedHome == false && Vector2.Distance(groundPosition, home) < 150f)
                            {
                                jumpVelocity = new Vector2(0f, -6f);
                                jumpedHome = true;
                            }

                            break;
                    }

                    break;
            }
        }
    }
}
