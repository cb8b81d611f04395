/*
 * A condition that builds one rectangle for the player and one for the tree's sim, each chosen by
 * its own Mode, and succeeds when they overlap. Each mode picks either the movement component's
 * location rectangle or its collision rectangle, used whole or shrunk to a one-pixel rectangle at
 * its center.
 */
using Microsoft.Xna.Framework;
using TopDownEditor.Editor;

namespace TopDownEditor.AI
{
    /// <summary>
    /// Check if a player is intersecting a sim.
    /// </summary>

    [BehaviourCategory(BehaviourCategoryType.Condition)]
    [EditorTooltip("MISSING.")]
    public class IsSimIntersectingPlayer : Behaviour, IConditional
    {
        public BehaviourData Data;

        public IsSimIntersectingPlayer(BehaviourTree tree, BehaviourData data) : base(tree, BehaviourType.IsSimIntersectingPlayer, data)
        {
            Data = data;
        }

        public override BehaviourStatus Run()
        {
            // Both rectangles start empty, and every named Mode in the switches below replaces
            // them before the overlap test.
            Rectangle playerCollision = new Rectangle();
            Rectangle simCollision = new Rectangle();

            switch (Data.PlayerMode)
            {
                case BehaviourData.Mode.Location:
                    playerCollision = GameStatePlayGame.player.MovementComp.Location;
                    break;
                case BehaviourData.Mode.Collision:
                    playerCollision = GameStatePlayGame.player.MovementComp.ActualCollision;
                    break;
                case BehaviourData.Mode.LocationCenter:
                    // A center mode builds a 1x1 rectangle whose top-left corner is the center
                    // point, which turns the test into a point-in-rectangle check.
                    playerCollision = new Rectangle(GameStatePlayGame.player.MovementComp.Location.Center, new Point(1));
                    break;
                case BehaviourData.Mode.CollisionCenter:
                    playerCollision = new Rectangle(GameStatePlayGame.player.MovementComp.ActualCollision.Center, new Point(1));
                    break;
            }

            switch (Data.SimMode)
            {
                case BehaviourData.Mode.Location:
                    simCollision = Tree.Sim.moveComp.Location;
                    break;
                case BehaviourData.Mode.Collision:
                    simCollision = Tree.Sim.moveComp.ActualCollision;
                    break;
                case BehaviourData.Mode.LocationCenter:
                    simCollision = new Rectangle(Tree.Sim.moveComp.Location.Center, new Point(1));
                    break;
                case BehaviourData.Mode.CollisionCenter:
                    simCollision = new Rectangle(Tree.Sim.moveComp.ActualCollision.Center, new Point(1));
                    break;
            }

            // Uses XNA Rectangle.Intersects, where edges that only touch do not count. For
            // example, suppose the player's Collision spans x 10 to 30 and the sim's
            // CollisionCenter is at x 20, with the y ranges also overlapping. The 1x1 rectangle at
            // 20 lies inside the player's rectangle, so the check succeeds.
            if (!playerCollision.Intersects(simCollision))
                return BehaviourStatus.Failure;

            return BehaviourStatus.Success;
        }

        public class BehaviourData : BaseBehaviourData
        {
            /// <summary>
            /// Location is the first member, so it is the value of both modes in data that never
            /// sets them.
            /// </summary>
            public enum Mode
            {
                Location,
                LocationCenter,
                Collision,
                CollisionCenter,
            }

            [EditorTooltip("What to check for the player.")]
            public Mode PlayerMode;
            [EditorTooltip("What to check for the sim.")]
            public Mode SimMode;

            public BehaviourData() : base(BehaviourType.IsSimIntersectingPlayer)
            {
            }
        }
    }
}
