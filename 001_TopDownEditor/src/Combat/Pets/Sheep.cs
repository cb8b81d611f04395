/*
 * A farm animal that fights as a pet. The constructor maps its species to one of three behaviours
 * (ewe, ram or pig), plus a palette and a sprite set. Its custom state runs GoToTarget, Action and
 * Return in that order: it walks to the target, spends its stamina on a type-specific effect, then
 * runs back to its node with a hop and goes Idle. Ewes keep the target asleep while stamina lasts
 * and then lower its stamina recharge. Rams kick once for 10 and lower toughness on a hit. Pigs
 * hit for 5 and empty the target's stamina.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MonoProtoFramework;
using MonoProtoFramework.NewSprites;
using System;
using static TopDownEditor.Combat.Character;

namespace TopDownEditor.Combat.Pets
{
    class Sheep : Pet
    {
        private enum Types
        {
            Ewe,
            Ram,
            Pig,
        }

        /// <summary>
        /// Any species not listed below leaves this at its default value, Ewe, with no palette
        /// swap.
        /// </summary>
        private Types type;

        public Sheep(Combat combat, CharacterNode.Locations petNode, ScriptSim_Animal animal) : base(combat, petNode, 21) 
        {
            Sprite = new NewSprite(2);

            switch (animal.GetAnimalSpecies())
            {
                case AnimalSpecies.BluePig:
                    type = Types.Pig;
                    // Pig colours come from the CombatPig palette, with different Set arguments
                    // for each pig. BrownPig sets none and keeps the sprite's own colours.
                    Sprite.PaletteSwap = new PaletteSwapInstance("CombatPig").Set(0, 1);
                    break;
                case AnimalSpecies.WhitePig:
                    type = Types.Pig;
                    Sprite.PaletteSwap = new PaletteSwapInstance("CombatPig").Set(0, 3);
                    break;
                case AnimalSpecies.PinkPig:
                    type = Types.Pig;
                    Sprite.PaletteSwap = new PaletteSwapInstance("CombatPig").Set(0, 2);
                    break;
                case AnimalSpecies.BrownPig:
                    type = Types.Pig;
                    break;
                case AnimalSpecies.Ewe:
                    type = Types.Ewe;
                    // Ewes and rams reuse the palette of the animal's own world sprite.
                    Sprite.PaletteSwap = animal.AnimComp.PaletteSwap;
                    break;
                case AnimalSpecies.Ram:
                    type = Types.Ram;
                    Sprite.PaletteSwap = animal.AnimComp.PaletteSwap;
                    break;
            }

            switch (type)
            {
                case Types.Pig:
                    SpriteGroup = "Combat/Pets/Pig";
                    break;
                case Types.Ewe:
                    SpriteGroup = "Combat/Pets/Ewe";
                    break;
                case Types.Ram:
                    SpriteGroup = "Combat/Pets/Ram";
                    break;
            }

            switch (type)
            {
                case Types.Pig:
                    Sprite.SetOrigin(new Vector2(24f, 34f));
                    break;
                default:
                    Sprite.SetOrigin(new Vector2(19f, 35f));
                    break;
            }

            config.FixedStaminaRecoveryTime = 30f;
            SetAnimation(Animations.Idle);
            IsEnemy = false;
        }

        protected override string GetAnimation(Animations name)
        {
            if (SubState == SubStates.GoToTarget || SubState == SubStates.Return)
            {
                // A negative jumpHeight.Y means the pet is in the air, so travel shows the jump
                // animation then and the run animation otherwise.
                if (jumpHeight.Y < 0)
                {
                    return "jump";
                }

                return "run";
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
            // Facing is reset every frame after base.Update; only the Return branch flips it.
            Sprite.SpriteEffect = SpriteEffects.None;

            switch (State)
            {
                case States.Custom:
                    Vector2 b = Node.BasePosition;
                    Vector2 t = Target == null ? groundPosition : Target.Position(this);

                    switch (SubState)
                    {
                        case SubStates.GoToTarget:
                            // While the player is leaving, the pet follows the player's position
                            // instead and never enters Action.
                            if (Combat.Player.LeaveDirection != TopDownEditor.Combat.Player.LeaveDirections.None)
                            {
                                t = Combat.Player.Position;
                            }

                            groundPosition += VectorMath.Move(VectorMath.AngleBetween(groundPosition, t), speed);
                            // Arrival counts once the pet is within one step of the target,
                            // because movement goes in fixed steps of speed and may never land on
                            // the point exactly.
                            if (Combat.Player.LeaveDirection == TopDownEditor.Combat.Player.LeaveDirections.None && Vector2.Distance(groundPosition, t) < speed)
                            {
                                SetSubState(SubStates.Action);
                            }
                            break;

                        case SubStates.Action:
                            // Speed is zeroed here so that Return accelerates from rest, at 0.5
                            // per frame up to 4, which is reached after 8 frames.
                            speed = 0f;

                            if (Stamina > 0)
                            {
                                // An empty node, or a character at 0 HP or below, ends the action
                                // by dropping stamina to 0, which sends the pet into Return on the
                                // next Update.
                                if (Target.GetCharacterAtNode() == null || Target.GetCharacterAtNode()?.HP <= 0)
                                {
                                    Stamina = 0;
                                    break;
                                }

                                switch (type)
                                {
                                    case Types.Ewe:
                                        // Drains 1 / (SECOND_SPEED * 5) per frame, so one full
                                        // unit of stamina lasts five seconds. Sleep(300) is
                                        // renewed on the target every frame in the meantime.
                                        DepleteStamina(1f / (SECOND_SPEED * 5f));
                                        Target.GetCharacterAtNode()?.Sleep(300);

                                        // When the drain runs out, the target gets a permanent
                                        // StaminaRechargeRate buff of -3.
                                        if (Stamina <= 0)
                                        {
                                            if (Target.GetCharacterAtNode() != null)
                                            {
                                                CombatBuffManager.AddBuffToCharacter(new CombatBuffStatsPermanent(Target.GetCharacterAtNode(), new CombatStats { StaminaRechargeRate = -(int)(1f * 3) }, CombatBuffType.SheepEweEnemyDebuff));
                                            }
                                        }

                                        break;
                                    case Types.Ram:
                                        // Ram and Pig both use the Hob A1 move data for their hit.
                                        CombatMoveData move = CombatData.GetMoveData(CombatEntityType.Hob, CombatMoves.A1);
                                        CombatAbilityResults r = new CombatAbilityResults { Damage = 10 };

                                        // The -3 Toughness debuff is applied only if the kick does
                                        // not miss.
                                        if (Target.Hit(move, r, CombatWeaponTypes.Blunt) != CombatHitTypes.Miss)
                                        {
                                            if (Target.GetCharacterAtNode() != null)
                                            {
                                                CombatBuffManager.AddBuffToCharacter(new CombatBuffStatsPermanent(Target.GetCharacterAtNode(), new CombatStats { Toughness = -3 }, CombatBuffType.SheepRamEnemyDebuff));
                                            }
                                        }

                                        Stamina = 0f; // one kick! 
                                        break;
                                    case Types.Pig:
                                        move = CombatData.GetMoveData(CombatEntityType.Hob, CombatMoves.A1);

                                        r = new CombatAbilityResults { Damage = 5 };

                                        Target.Hit(move, r, CombatWeaponTypes.Blunt);

                                        if (Target.GetCharacterAtNode() != null)
                                        {
                                            // The pig empties the target character's stamina
                                            // whether or not the hit connected.
                                            Target.GetCharacterAtNode().Stamina = 0;
                                        }

                                        Stamina = 0f; // no repeat moves! 
                                        break;
                                }
                            }
                            else
                            {
                                SetSubState(SubStates.Return);
                            }

                            break;

                        case SubStates.Return:
                            speed = Math.Min(4f, speed + 0.5f);
                            // If home is to the left of the pet, the sprite is flipped
                            // horizontally for the run back.
                            if (b.X < groundPosition.X)
                            {
                                Sprite.SpriteEffect = SpriteEffects.FlipHorizontally;
                            }

                            // Within one step of home, the pet goes Idle and snaps exactly onto
                            // the base position.
                            if (Vector2.Distance(groundPosition, b) < speed)
                            {
                                SetState(States.Idle);
                                groundPosition = b;
                            }
                            else
                            {
                                groundPosition += VectorMath.Move(VectorMath.AngleBetween(groundPosition, b), speed);
                            }

                            // Within 150 units of home, the pet hops once with an upward velocity
                            // of 6; jumpedHome stops the hop from repeating on later frames.
                            if (!jumpedHome && Vector2.Distance(groundPosition, b) < 150)
                            {
                                jumpVelocity = new Vector2(0, -6f);
                                jumpedHome = true; 
                            }

                            break;
                    }
                    break;
            }
        }
    }
}
