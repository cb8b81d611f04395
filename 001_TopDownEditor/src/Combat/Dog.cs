/*
 * Drives a friendly pet dog (or pug) in combat. The constructor picks sprites and stamina
 * settings, and GetAnimation maps the current sub-state to an animation name. Update runs a
 * per-frame custom routine in which the dog moves toward its target, or toward the player if the
 * player is leaving. It then barks to frighten the character at the target node while stamina
 * lasts, and finally accelerates back to its home node, hopping once near the end. The speed field
 * is shared between these sub-states: barking zeroes it and the return ramps it back up.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MonoProtoFramework;
using MonoProtoFramework.NewSprites;
using TopDownEditor.Combat.Items;

namespace TopDownEditor.Combat
{
    class Dog : Pet
    {
        public Dog(Combat combat, CharacterNode.Locations petNode, ScriptSim_Animal animal)
            : base(combat, petNode, 0x15)
        {
            // Pugs use their own sprite group and a smaller sprite origin (16,24 against 24,36),
            // so the species is remembered here for the origin choice below.
            bool isPug = false;
            AnimalSpecies species = animal.GetAnimalSpecies();
            if (species == AnimalSpecies.Pug)
            {
                SpriteGroup = "Combat/Pets/Pug";
                isPug = true;
            } else
                SpriteGroup = "Combat/Pets/Dog";

            this.config.FixedStaminaRecoveryTime = 30f;

            this.Sprite = new NewSprite(2f);
            
            if (isPug)
                base.Sprite.SetOrigin(new Vector2(16f, 24f));
            else
                base.Sprite.SetOrigin(new Vector2(24f, 36f));
            
            base.SetAnimation(Character.Animations.Idle, false, false);
            this.IsEnemy = false;
        }

        /// <summary>
        /// The requested animation name is ignored and the choice rests only on the sub-state.
        /// While moving, the dog shows jump frames when airborne (negative jumpHeight.Y) and walk
        /// frames otherwise. Action shows barking, and every other sub-state falls back to idle.
        /// </summary>
        protected override string GetAnimation(Character.Animations name)
        {
            if (base.SubState == Character.SubStates.GoToTarget || base.SubState == Character.SubStates.Return)
            {
                if (base.jumpHeight.Y < 0f)
                    return "dog_jump";
                else
                    return "dog_walk";
            }
            else
            {
                if (base.SubState == Character.SubStates.Action)
                    return "dog_bark";

                return "dog_idle";
            }
        }

        protected override void Update()
        {
            base.Update();

            // The flip is cleared every frame and only re-applied by the Return branch, so the
            // sprite is mirrored just while its home lies to the left.
            base.Sprite.SpriteEffect = SpriteEffects.None;
            switch (base.State)
            {
                case Character.States.Custom:

                    // RUN TO TARGET
                    Vector2 pos = this.Node.BasePosition;
                    // With no target, the destination falls back to the dog's current ground
                    // position.
                    Vector2 target = this.Target == null ? this.groundPosition : this.Target.Position(this, false);
                    switch (base.SubState)
                    {
                        case Character.SubStates.Post:
                            break;

                        case Character.SubStates.GoToTarget:
                            // While the player is leaving combat, the dog follows the player's
                            // position instead. The arrival check below also requires no leave
                            // direction, so it never starts barking then.
                            if (this.Combat.Player.LeaveDirection != TopDownEditor.Combat.Player.LeaveDirections.None)
                                target = this.Combat.Player.Position;

                            this.groundPosition += VectorMath.Move(VectorMath.AngleBetween(this.groundPosition, target), (float)this.speed);
                            
                            // Arrival counts when the remaining distance is under one step; for
                            // example, speed 4 stops within 4 units instead of stepping past the
                            // target.
                            if (this.Combat.Player.LeaveDirection == TopDownEditor.Combat.Player.LeaveDirections.None && Vector2.Distance(this.groundPosition, target) < this.speed)
                                base.SetSubState(Character.SubStates.Action, false);
                            break;

                        case Character.SubStates.Action:

                            // BARKING (DISTRACTING TARGET)
                            this.speed = 0f;
                            // Each frame of barking spends 0.0033333334 stamina and applies
                            // Fear(0x14) to the character at the target node, if there is one.
                            if (this.Stamina > 0f)
                            {
                                DepleteStamina(0.0033333334f);
                                var node = this.Target == null ? null : this.Target.GetCharacterAtNode(true);
                                if (node != null)
                                    node.Fear(0x14);
                                // Barking continues only while that character exists and has HP
                                // above zero. Otherwise stamina is forced to zero so the next
                                // frame takes the Return branch.
                                if (this.Target != null && this.Target.GetCharacterAtNode(true) != null && this.Target.GetCharacterAtNode(true).HP > 0)
                                    break;
                                this.Stamina = 0f;
                                break;
                            }
                            base.SetSubState(Character.SubStates.Return, false);
                            break;

                        case Character.SubStates.Return:

                            // RETURN TO OWNER
                            if (pos.X < this.groundPosition.X)
                                base.Sprite.SpriteEffect = SpriteEffects.FlipHorizontally;
                            
                            // Because Action set speed to 0, the return speeds up by 0.5 per
                            // frame: 0.5, 1.0 and so on, reaching the cap of 6 on the twelfth
                            // frame.
                            this.speed = Math.Min(6f, this.speed + 0.5f);
                            // Within one step of home, the dog snaps exactly onto the node
                            // position and goes back to Idle rather than overshooting.
                            if (Vector2.Distance(this.groundPosition, pos) < (float)(this.speed))
                            {
                                base.SetState(Character.States.Idle, Character.SubStates.None);
                                this.groundPosition = pos;
                            }
                            else
                                this.groundPosition += VectorMath.Move(VectorMath.AngleBetween(this.groundPosition, pos), (float)this.speed);

                            // JUMP WHEN CLOSE TO HOME
                            if (!this.jumpedHome && Vector2.Distance(this.groundPosition, pos) < 150f)
                            {
                                // The jumpedHome flag limits this to a single hop, started with a
                                // jump velocity of -6 once the dog is within 150 units of home.
                                this.jumpVelocity = new Vector2(0f, -6f);
                                this.jumpedHome = true;
                            }
                            break;
                    }
                    break;
            }
        }
    }
}
