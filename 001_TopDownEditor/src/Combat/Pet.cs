/*
 * Base for a player-side pet that sits on a pet node and hops toward a target once its Stamina
 * reaches 1. Update first reacts to the player's LeaveDirection (entering the room, or leaving
 * after a win, loss or item). In the Idle state it then snaps the ground position to the node and
 * calls Begin, which picks a target by TargetType. A simple vertical hop (jumpHeight advanced by
 * jumpVelocity under 0.3 gravity per update) is added to groundPosition to give Position. The
 * sprite flips when the ground position moves left.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MonoProtoFramework;

namespace TopDownEditor.Combat
{
    class Pet : Character
    {
        protected enum Targets { Monster, Player, ObstacleNode}
        protected Targets TargetType = Targets.Monster;
        /// <summary>
        /// Position on the ground without the hop; Update adds jumpHeight to it to get Position.
        /// </summary>
        protected Vector2 groundPosition;
        protected Vector2 jumpVelocity;
        /// <summary>
        /// Vertical hop offset, negative above the ground; Update zeroes the velocity whenever the
        /// offset is 0 or more.
        /// </summary>
        protected Vector2 jumpHeight;
        protected bool jumpedHome = false;

        /// <summary>
        /// When false, Update neither advances the hop nor clamps it to the node.
        /// </summary>
        protected bool JumpOntoNode = true;

        protected CharacterNode Target = null;

        protected float speed = 0;

        public Pet(Combat combat, CharacterNode.Locations petNode, int height) : base(Categories.Pet, CombatEntityType.Pet, combat, petNode, height)
        {
            IsEnemy = false;
        }

        public override void DoMove() { }

        protected override string GetAnimation(Animations name)
        {
            return "";
        }

        void Begin()
        {
            // Random start index 0 to 2 for the Monster scan; the loop wraps over all four
            // opponent nodes, so a start of 2 checks nodes 2, 3, 0, 1.
            int targetNode = BaseGame.randgenerator.Next(3);

            Target = null;

            switch (TargetType)
            {
                // Targeting the player enters the custom state right away at speed 4, with Target
                // left null.
                case Targets.Player:
                    SetState(States.Custom, SubStates.GoToTarget);
                    jumpVelocity = new Vector2(0, -4);
                    jumpedHome = false;
                    speed = 4;
                    break;
                case Targets.ObstacleNode:
                    // The first obstacle node holding an item not owned by the player becomes the
                    // target.
                    foreach(CharacterNode node in Combat.obstacleNodes)
                    {
                        if (node.Item != null && node.Item.Owner != Combat.Instance.Player)
                        {
                            Target = node;
                            break;
                        }
                    }
                    break;
                case Targets.Monster:
                    for (int i = 0; i < 4; i++)
                    {
                        int node = (targetNode + i) % 4;
                        if (Combat.opponentNodes[node].Location == CharacterNode.Locations.OpponentRight)
                        {
                            continue;
                        }
                        Character opp = Combat.opponentNodes[node]?.GetCharacterAtNode(true);
                        // Takes the first regular character with stamina strictly between 0.05 and
                        // 0.2 that this pet's own OverrideHit does not answer with Miss.
                        if (opp != null && opp.Category == Categories.Character && opp.Stamina > 0.05f && opp.Stamina < 0.2f
                            && OverrideHit(EmptyMove, EmptyResult, CombatWeaponTypes.None) != CombatHitTypes.Miss)
                        {
                            Target = Combat.opponentNodes[node];
                            break;
                        }
                    }
                    break;
            }

            // If no target is found the pet stays Idle, and Begin is reached again on a later Idle
            // update while Stamina stays at 1 or more.
            if (Target != null)
            {
                SetState(States.Custom, SubStates.GoToTarget);
                jumpVelocity = new Vector2(0, -4);
                jumpedHome = false;
                speed = 6;
            }
        }

        protected override void Update()
        {
            // Captured before this update's changes so the sprite can face left when the ground
            // position moves left.
            Vector2 lastGroundPosition = groundPosition;

            switch (Combat.Player.LeaveDirection)
            {
                case TopDownEditor.Combat.Player.LeaveDirections.Enter:
                    SetState(States.Custom, SubStates.Return);
                    // On room entry the pet stays at least 64 pixels left of the player, and takes
                    // the player's height once the player is left of x 128.
                    groundPosition.X = Math.Min(groundPosition.X, Combat.Player.Position.X - 64);
                    if (Combat.Player.Position.X < 128)
                    {
                        groundPosition.Y = Combat.Player.Position.Y;
                    }
                    speed = 6;

                    // Alternates by room which pet starts with positive stamina: in room 2 the top
                    // pet gets 0.25 and the bottom pet -0.25; in room 3 it is the reverse.
                    if ((Node.Location == CharacterNode.Locations.PetTop && Combat.CurrentRoomNumber % 2 == 0) 
                        || (Node.Location == CharacterNode.Locations.PetBottom && Combat.CurrentRoomNumber % 2 == 1))
                    {
                        Stamina = 0.25f;
                    }
                    else
                    {
                        Stamina = -0.25f;
                    }
                    break;
                case TopDownEditor.Combat.Player.LeaveDirections.Win:
                case TopDownEditor.Combat.Player.LeaveDirections.Lose:
                case TopDownEditor.Combat.Player.LeaveDirections.Item:
                    // A new hop starts only from Idle, so a pet already in the air keeps its
                    // current velocity.
                    if (State == States.Idle)
                    {
                        jumpVelocity = new Vector2(0, -4);
                    }
                    jumpedHome = false;
                    SetState(States.Custom, SubStates.GoToTarget);
                    speed = 6;
                    break;
            }

            Vector2 lastPosition = groundPosition;

            switch (State)
            {
                case States.Idle:
                    groundPosition = Node.BasePosition;
                    if (JumpOntoNode)
                    {
                        // Clamping jumpHeight to dist makes the pet land at Node.Position(this).Y
                        // rather than at the node's base.
                        float dist = Node.Position(this).Y - Node.BasePosition.Y;
                        if (jumpHeight.Y >= dist)
                        {
                            jumpHeight.Y = dist;
                            jumpVelocity.Y = 0;
                        }
                    }

                    speed = 0;
                    if (Stamina >= 1)
                    {
                        Begin();
                    }
                    break;
            }

            Sprite.SetAnimation(SpriteGroup, GetAnimation(Animations.Idle), LoopAnimation());
            Sprite.SpriteEffect = groundPosition.X < lastGroundPosition.X ? SpriteEffects.FlipHorizontally : SpriteEffects.None;

            if (JumpOntoNode)
            {
                // Starting at -4 and adding 0.3 per update, the hop peaks after 14 updates at
                // about 28.7 pixels up.
                jumpHeight += jumpVelocity;
                jumpVelocity.Y += 0.3f;
                if (jumpHeight.Y >= 0)
                {
                    jumpVelocity.Y = 0;
                }
            }
            Position = groundPosition + jumpHeight;
        }

        /// <summary>
        /// Lets subclasses choose whether the animation set in Update loops.
        /// </summary>
        protected virtual bool LoopAnimation()
        {
            return true;
        }

    }
}
