/*
 * Runs a sim between two states: an order state that updates its brain orders and a movement state
 * that walks it toward Sim.Destination. MoveToPoint enters movement; reaching the destination or
 * StopMovement returns to the order state. While moving, the top order still gets
 * UpdateWhileMoving, and a full brain update runs when ForceUpdate is set or the sim is stuck with
 * no route and none pending. Each movement update picks waypoints by pathing type: steering one
 * tile at a time, a queued A* request, or straight to the destination, with steering falling back
 * to pathfinding when it stalls.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using MonoProtoFramework.Entity;

namespace TopDownEditor
{
    public class SimStateBase : SimpleStateBase
    {
        public ScriptSimBase Sim { get; set; }
        public SimStateBase(ScriptSimBase sim, string name) : base (name)
        {
            Sim = sim;
        }
    }

    public class SimStateMachine : SimpleStateMachine
    {
        public ScriptSimBase Sim { get; set; }

        public SimStateMovement MovementState { get; set; }
        public SimStateSimOrder SimOrderState { get; set; }

        public SimStateMachine(ScriptSimBase sim) : base(true)
        {
            Sim = sim;

            MovementState = new SimStateMovement(sim);
            SimOrderState = new SimStateSimOrder(sim);

            RegisterState(MovementState);
            RegisterState(SimOrderState);
            // A new machine starts in the order state, so orders run before any movement is asked
            // for.
            SetState(SimOrderState);
        }

        public override void Update(GameTime gameTime)
        {
            // When not moving, the movement component is updated after the base update; while
            // moving, the movement state updates it itself.
            bool notMoving = false;
            // The state is read before the base update because that update can change it: a sim
            // that arrives this frame is not updated twice, and one whose order starts it moving
            // this frame still gets its component update below.
            if (CurrentState is SimStateMovement)
            {
                SimOrderState?.UpdateWhileMoving();
            }
            else
                notMoving = true;

            base.Update(gameTime);

            if (notMoving)
            {
                Sim.moveComp.Update();
            }

            MovementState?.HandleMoveParticles();
        }

        public void MoveToPoint(Point point, SimMovementPathingType pathingType = SimMovementPathingType.Pathfinding)
        {
            // Clears the failure flags so a failure from an earlier route does not cut short the
            // new one in CheckIfNeedNewRoute.
            Sim.moveComp.FailedRoute = false;
            Sim.moveComp.MoveFailedBannerShown = false;
            MovementState.PathingType = pathingType;
            MovementState.EndDestination = point;
            Sim._destination = point;

            SetState(MovementState);
        }

        public void StopMovement()
        {
            // Gives the movement component one last update before handing control back to the
            // order state.
            Sim.moveComp.Update();
            SetState(SimOrderState);
        }
    }

    public class SimStateMovement : SimStateBase
    {
        public SimMovementPathingType PathingType { get; set; }
        public SimStateSimOrder SimStateSimOrder { get; set; }

        public Point EndDestination { get; set; }

        public int SteeringMovementRepetitions = 0;
        public HashSet<Point> SteeringMovementList = new HashSet<Point>();

        public SimStateMovement(ScriptSimBase sim) : base(sim, "Movement")
        {
        }

        public override void Begin()
        {
        }

        public override void Update(GameTime gameTime)
        {
            if (!Sim.CanAIMove())
                return;


            // A sim where no surrounding tile is valid gets ground collision turned off, its route
            // dropped and pathfinding selected; TempIgnoreGroundCollision marks that this code did
            // it, so only that case is undone here once valid tiles reappear.
            if (!Sim.moveComp.IgnoreGroundCollision && Sim.moveComp.GetValidSurroundingTiles().Count == 0)
            {
                Sim.moveComp.TempIgnoreGroundCollision = true;
                Sim.moveComp.IgnoreGroundCollision = true;
                Sim.moveComp.currentRouteToDestination = null;
                PathingType = SimMovementPathingType.Pathfinding;
            }
            else if (Sim.moveComp.TempIgnoreGroundCollision && Sim.moveComp.GetValidSurroundingTiles().Count > 0)
            {
                Sim.moveComp.TempIgnoreGroundCollision = false;
                Sim.moveComp.IgnoreGroundCollision = false;
                Sim.moveComp.currentRouteToDestination = null;
                PathingType = SimMovementPathingType.Pathfinding;
            }

            Sim.moveComp.Update();

            CheckIfNeedNewRoute();

            Sim.moveComp.ProcessMoveTowardsDestination(Sim.Destination);

            // Arrival hands control back to the order state, though the rest of this update still
            // runs.
            if (Sim.HasReachedDestination())
            {
                Parent.SetState<SimStateSimOrder>();
            }

            // Clearing the moved flag for a sim the player targets also stops the Sleeping reset
            // below.
            if (GameStatePlayGame.player.TargetedSim == Sim && Sim.StopByPlayerTarget)
                Sim.moveComp.ClearMovedThisFrame();


            if (Sim.moveComp.MovedThisFrame)
                Sim.Sleeping = false;
        }

        public override void End()
        {
        }

        public void CheckIfNeedNewRoute()
        {
            // While an A* request is pending no route work is done; the wait ends once AStar no
            // longer holds a request under the sim's UniqueID.
            if (Sim.moveComp.WaitingOnRoute)
            {
                if (!AStar.SimRequestLookup.ContainsKey(Sim.UniqueID)) // Not request for it anymore?
                    Sim.moveComp.WaitingOnRoute = false;
                return;
            }

            if (Sim.moveComp.IgnoreGroundCollision)
                return;

            // Pixel destination to tile by integer division, e.g. (130, 70) with a tile size of 32
            // gives tile (4, 2).
            Point currentDestinationTile = new Point((Sim.Destination.X / GameStatePlayGame.currentMap.actualTileSize),
                (Sim.Destination.Y / GameStatePlayGame.currentMap.actualTileSize));

            if (PathingType == SimMovementPathingType.Steering)
            {
                // A new destination tile restarts steering: route emptied, visited waypoints and
                // repeat count cleared.
                if (currentDestinationTile != Sim.moveComp.currentDestination)
                {
                    Sim.moveComp.currentDestination = currentDestinationTile;
                    Sim.moveComp.currentRouteToDestination?.Clear();
                    SteeringMovementList.Clear();
                    SteeringMovementRepetitions = 0;
                }

                if (!Sim.HasReachedDestination() &&
                    (Sim.moveComp.currentRouteToDestination == null || Sim.moveComp.currentRouteToDestination.Count == 0))
                {
                    List<MovementComponent.SteeringResult> results = Sim.moveComp.GetSteeringTowardsPoint(Sim.moveComp.currentDestination);

                    if (results.Count > 0)
                    {
                        if (Sim.moveComp.currentRouteToDestination == null)
                        {
                            Sim.moveComp.currentRouteToDestination = new Stack<Point>();
                        }

                        // The waypoint is the steering tile's centre in world space less the sim's
                        // CollisionCenter.
                        Point result = TopDownMap.ToWorldPoint(results[0].Tile, false) + new Point(TopDownMap.ACTUAL_TILE_SIZE / 2) - Sim.moveComp.CollisionCenter;

                        // Each waypoint already seen counts as a repeat; steering A, B, A, B
                        // reaches two repeats on the fourth pick and switches to pathfinding
                        // before pushing it. An empty steering result switches at once.
                        if (!SteeringMovementList.Add(result)) // If already existing
                            SteeringMovementRepetitions++;

                        if ((SteeringMovementRepetitions >= 2))
                        {
                            PathingType = SimMovementPathingType.Pathfinding;
                            return;
                        }

                        Sim.moveComp.currentRouteToDestination.Push(result);

                        Sim.moveComp.WaitingOnRoute = false;
                    }
                    else
                    {
                        PathingType = SimMovementPathingType.Pathfinding;
                        return;
                    }
                }

            }

            else if (PathingType == SimMovementPathingType.Pathfinding)
            {
                if (Sim.moveComp.WaitingOnRoute)
                    return;

                // An NPC whose destination tile is not a valid nav position gets no route;
                // ForceUpdate makes UpdateWhileMoving rerun its orders.
                if (Sim is ScriptSim_NPC && !TopDownMap.IsValidNavPosition(currentDestinationTile.Y, currentDestinationTile.X, 0, false))
                {
                    Sim.ForceUpdate = true;
                    return;
                }

                if (currentDestinationTile != Sim.moveComp.currentDestination ||
                    (!Sim.HasReachedDestination() && !Sim.moveComp.HasRouteToDestination))
                {
                    // After a failed route no new request is made; the flag is cleared and
                    // ForceUpdate lets the orders react, so a later call may queue again.
                    if (Sim.moveComp.FailedRoute)
                    {
                        Sim.ForceUpdate = true;
                        Sim.moveComp.FailedRoute = false;
                        return;
                    }

                    Sim.moveComp.currentDestination = currentDestinationTile;

                    AStar.MapToNav = GameStatePlayGame.currentMap;
                    // The start tile comes from the collision rectangle's X and Y, the end tile
                    // from the destination; WaitingOnRoute stays set until AStar drops the
                    // request.
                    Point start = new Point(Sim.moveComp.ActualCollision.X / GameStatePlayGame.currentMap.actualTileSize,
                        Sim.moveComp.ActualCollision.Y / GameStatePlayGame.currentMap.actualTileSize);
                    Point end = new Point(Sim.Destination.X / GameStatePlayGame.currentMap.actualTileSize,
                        Sim.Destination.Y / GameStatePlayGame.currentMap.actualTileSize);
                    AStar.AddRouteToQueue(start, end, Sim.moveComp.IgnoreThrowCollision, Sim.moveComp);
                    Sim.moveComp.WaitingOnRoute = true;
                    Sim.moveComp.FailedRoute = false;
                }
            }

            else if (PathingType == SimMovementPathingType.Direct)
            {
                // Direct pathing rebuilds a one-waypoint route to the destination itself on every
                // call.
                if (Sim.moveComp.currentRouteToDestination == null)
                {
                    Sim.moveComp.currentRouteToDestination = new Stack<Point>();
                }

                Sim.moveComp.currentRouteToDestination.Clear();
                Sim.moveComp.currentRouteToDestination.Push(Sim.Destination);
                Sim.moveComp.WaitingOnRoute = false;
            }
        }

        public void HandleMoveParticles()
        {

        }
    }


    public class SimStateSimOrder : SimStateBase
    {

        public SimOrder CurrentOrder { get; set; }

        public SimStateSimOrder(ScriptSimBase sim) : base(sim, "SimOrder")
        {
        }

        public override void Begin()
        {
        }
        public void UpdateWhileMoving()
        {
            CurrentOrder = Sim.BrainOrders.GetTop();
            CurrentOrder?.UpdateWhileMoving();

            // A full order update runs only on request, or when the sim has neither reached its
            // destination, nor a route, nor a pending request.
            if (Sim.ForceUpdate || (!Sim.HasReachedDestination() && !Sim.moveComp.HasRouteToDestination && !Sim.moveComp.WaitingOnRoute))
            {
                Sim.BrainOrders.Update();
                Sim.ForceUpdate = false;
            }
        }

        public override void Update(GameTime gameTime)
        {
            // In the order state the brain orders update each frame, gated by CanAIUpdate.
            if (Sim.CanAIUpdate())
            {
                Sim.BrainOrders.Update();
            }
        }

        public override void End()
        {
        }
    }
}
