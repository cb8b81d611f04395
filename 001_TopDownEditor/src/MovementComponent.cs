/*
 * Moves one entity around the tile map: a float Position drives the int Location, a Centre, and a
 * smaller Collision footprint set on Location's bottom edge. The player's frames go through
 * PlayerMoveUpdate or DodgeUpdate, which turn gamepad, keyboard and mouse input into a step. Sims
 * call ProcessMoveTowardsDestination, which follows a tile route from AStar one marker at a time.
 * Most paths end in ProcessMove, which slides the step along sloped tiles, clips it against object
 * and tile rectangles when a player owns the component, sets the facing, and applies it through
 * ChangePositionWithBoundary and SetPosition. Update measures CalculatedVelocity since its
 * previous call and clears MovedThisFrame and TravellingDirection, so those report only moves made
 * after it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework;

namespace TopDownEditor
{
    public partial class MovementComponent
    {
        /// <summary>
        /// Whole-entity rectangle in world pixels; X and Y are Position truncated to int, and Width
        /// and Height size the Centre and set where the footprint's bottom edge lies.
        /// </summary>
        public Rectangle Location;
        /// <summary>
        /// Float top-left that every move changes first; Location, Centre and Collision are derived
        /// from it.
        /// </summary>
        public Vector2 Position;
        /// <summary>
        /// Position plus half of Location's size, so it keeps Position's fraction; recomputed by
        /// CalculateCentre.
        /// </summary>
        public Vector2 Centre;
        /// <summary>
        /// Footprint used for blocking and route following: centred on Centre.X with its bottom
        /// flush with Location's bottom; its place is derived by CalulateCollision, its size comes
        /// from the constructor or ChangeSize.
        /// </summary>
        public Rectangle Collision;
        /// <summary>
        /// When set, ProcessMoveTowardsDestination heads straight for the destination with no route
        /// and no ProcessMove, kept only inside the map, and GetActualMoveSpeed drops the ground
        /// factor.
        /// </summary>
        public bool IgnoreGroundCollision;
        /// <summary>
        /// Passed on to the route search as its last argument; it plays no other part here.
        /// </summary>
        public bool IgnoreThrowCollision;
        /// <summary>
        /// Per-frame dodge step set by TryDodge; ProcessMove writes its clipped value back here, so
        /// a dodge that gets blocked stays reduced for the rest of that dodge.
        /// </summary>
        private Vector2 dodgeDirection;

        /// <summary>
        /// Added to Location's centre for the camera target and taken off the window centre when
        /// aiming with the mouse, so both use the same shift.
        /// </summary>
        public Point CameraOffset = Point.Zero;

        /// <summary>
        /// While true, a pushed right stick sets the facing, and movement no longer turns the
        /// entity; see UpdateFacing and ProcessMove.
        /// </summary>
        private bool RightThumbstickAim = true;
        /// <summary>
        /// Player step length in pixels per frame, walking and sprinting; sims use
        /// GetActualMoveSpeed instead.
        /// </summary>
        private int MovementSpeed = 2;
        private int SprintSpeed = 4;

        /// <summary>
        /// Unit direction of the last step ProcessMove took while updating facing; Update resets it
        /// to zero, so zero means no such step since then.
        /// </summary>
        public Vector2 TravellingDirection = new Vector2(1, 0);
        /// <summary>
        /// Kept as a unit vector; TryDodge reads it for a dodge with no stick input.
        /// </summary>
        public Vector2 FacingDirection = new Vector2(1,0);
        /// <summary>
        /// Game time in seconds when the current dodge began; -1 until the first dodge.
        /// </summary>
        private double dodgeStart = -1d;
        private double DODGE_DURATION = 0.5d;
        /// <summary>
        /// Multiplier turning a unit facing or stick reading into the per-frame dodge step, e.g.
        /// facing (1,0) gives a 4 pixel step.
        /// </summary>
        private float dodgeFactorPerFrame = 4;
        /// <summary>
        /// Base sim speed; SpeedBoost is added before the ground factor, e.g. 1 plus 0.5 on ground
        /// with factor 0.5 gives 0.75 pixels per step.
        /// </summary>
        public float NormalSpeed = 1;
        /// <summary>
        /// Third index into layerDepthCollision for rectangle blocking and for the
        /// walkable-neighbour test.
        /// </summary>
        public int playerLayerDepth;
        /// <summary>
        /// Third index into layerDepthCollision for the slope lookups in AdjustForPartialCollision.
        /// </summary>
        public int playerLayer;
        /// <summary>
        /// Set by SetPosition unless told otherwise, cleared by Update and ClearMovedThisFrame;
        /// IsStuck reads it.
        /// </summary>
        public bool MovedThisFrame { get; private set; }
        public float SpeedBoost;
        /// <summary>
        /// The owning player, or null; only with it set does ProcessMove clip against rectangles,
        /// SetPosition move the camera and UpdateFacing aim, and DodgeUpdate and dodging in
        /// PlayerMoveUpdate call into it.
        /// </summary>
        private PlayerEntity parent;
        /// <summary>
        /// Copy of the route taken when it is computed with DrawDebug on, so DrawNavRoute can still
        /// draw points already popped.
        /// </summary>
        List<Point> routeAsListForDebug = new List<Point>();

        /// <summary>
        /// The sim this component moves, null for the player and for objects.
        /// </summary>
        internal ScriptSimBase simParent;
        /// <summary>
        /// Counts as stuck in IsStuck whatever the route holds.
        /// </summary>
        public bool FailedRoute;
        /// <summary>
        /// While set, IsStuck does not treat a lack of movement as stuck; ClearRoute resets it.
        /// </summary>
        public bool WaitingOnRoute;
        public bool MoveFailedBannerShown;
        /// <summary>
        /// Ground collision was switched off only until walkable tiles are around again.
        /// </summary>
        public bool TempIgnoreGroundCollision;
        /// <summary>
        /// Holds the entity where it stands: it takes no steps towards its destination.
        /// </summary>
        public bool IsMovementPaused;
        /// <summary>
        /// Moves at the base speed whatever the ground.
        /// </summary>
        public bool IgnoreSpeedAdjustment;
        /// <summary>
        /// A speed used instead of the normal one while set and above 0.
        /// </summary>
        public float? FixedMoveSpeed;
        /// <summary>
        /// How far the position moved over the last frame.
        /// </summary>
        public Vector2 CalculatedVelocity;
        /// <summary>
        /// Position as of the previous Update, for CalculatedVelocity; SetPosition with
        /// resetVelocity moves it too.
        /// </summary>
        private Vector2 lastPosition;
        /// <summary>
        /// The shadow's place and size relative to Location.
        /// </summary>
        public Rectangle Shadow = new Rectangle(12, 5, 40, 64);

        /// <summary>
        /// The collision footprint in the world.
        /// </summary>
        public Rectangle ActualCollision
        {
            // Returns a copy, since Rectangle is a struct.
            get { return Collision; }
        }

        /// <summary>
        /// The collision footprint relative to Location's top left.
        /// </summary>
        public Rectangle RelativeCollision
        {
            // E.g. Location at (100,200) and Collision at (112,248) sized 40x16 give
            // (12,48,40,16).
            get { return new Rectangle(Collision.X - Location.X, Collision.Y - Location.Y, Collision.Width, Collision.Height); }
        }

        /// <summary>
        /// The middle of the footprint, from its top left.
        /// </summary>
        public Point CollisionCenter
        {
            // Integer halves, e.g. a 41x15 footprint gives (20,7).
            get { return new Point(Collision.Width / 2, Collision.Height / 2); }
        }

        /// <summary>
        /// True only while a route exists with at least one tile left to step to.
        /// </summary>
        public bool HasRouteToDestination
        {
            get { return currentRouteToDestination != null && currentRouteToDestination.Count > 0; }
        }

        internal void ClearMovedThisFrame()
        {
            MovedThisFrame = false;
        }

        /// <summary>
        /// Forgets the route, so the next move works one out again.
        /// </summary>
        internal void ClearRoute()
        {
            currentRouteToDestination = null;
            // No tile worked out from a non-negative pixel target is (-1,-1), so the next
            // ProcessMoveTowardsDestination searches again.
            currentDestination = new Point(-1, -1);
            WaitingOnRoute = false;
        }

        /// <summary>
        /// A sim whose route failed or who has not moved with a route to follow.
        /// </summary>
        internal bool IsStuck()
        {
            // Stuck also means a route with tiles left, no move since the last Update or
            // ClearMovedThisFrame, and not waiting; a sim pressed against a wall keeps its route
            // while ProcessMove returns before SetPosition, so MovedThisFrame stays false.
            return FailedRoute || (HasRouteToDestination && !MovedThisFrame && !WaitingOnRoute);
        }

        /// <summary>
        /// Exposes the ground-adjusted speed, the same one route following uses per step.
        /// </summary>
        internal float GetNPCActualMoveSpeed()
        {
            return GetActualMoveSpeed();
        }

        internal void SetFacing(Vector2 direction)
        {
            // A zero direction has no unit vector, so the old facing is kept.
            if (direction != Vector2.Zero)
            {
                FacingDirection = direction;
                FacingDirection.Normalize();
            }
        }

        /// <summary>
        /// Sends the sim so that its footprint's middle ends on the point.
        /// </summary>
        internal void SetCenteredDestination(Point centre)
        {
            // Destination is compared with the footprint's top-left in
            // ProcessMoveTowardsDestination, so half the footprint is taken off: a 40x16 footprint
            // sent to (200,100) aims for (180,92). Does nothing without a sim.
            if (simParent != null)
                simParent.Destination = centre - CollisionCenter;
        }

        /// <summary>
        /// The point the camera centres on: Location's centre shifted by CameraOffset.
        /// </summary>
        internal Point GetCameraTargetPosition()
        {
            return new Point(Location.Center.X + CameraOffset.X, Location.Center.Y + CameraOffset.Y);
        }

        internal void UpdateCameraPosition()
        {
            Point target = GetCameraTargetPosition();
            BaseGame.camera.SetNewMidPoint(target.X, target.Y);
        }

        /// <summary>
        /// Places the entity without it counting as a move this frame.
        /// </summary>
        internal void PositionSetWithoutMoving(float x, float y, bool ignorecamera)
        {
            // SetPosition marks a move, so the flag is cleared afterwards.
            SetPosition(x, y, ignorecamera);
            MovedThisFrame = false;
        }

        /// <summary>
        /// Moves a sim by the change, stopping at collision like the player.
        /// </summary>
        internal void ProcessMoveSim(ref float xChange, ref float yChange)
        {
            // On return the two values hold the step actually taken after slope sliding and map
            // bounds; a sim has no parent, so no rectangle clipping applies.
            ProcessMove(ref xChange, ref yChange);
        }

        /// <summary>
        /// Counts object and tile blockers overlapping the rectangle, by the same rules ProcessMove
        /// uses.
        /// </summary>
        internal int CountAllCollisionRectanglesInMovementPath(Rectangle movement)
        {
            return GetAllCollisionRectanglesInMovementPath(movement).Count;
        }

        private Point GetCollisionTile()
        {
            // Integer division by the tile size, e.g. a footprint centre of (70,40) with 32 pixel
            // tiles gives tile (2,1).
            return new Point(Collision.Center.X / GameStatePlayGame.currentMap.actualTileSize, Collision.Center.Y / GameStatePlayGame.currentMap.actualTileSize);
        }

        /// <summary>
        /// The walkable tiles around the one under the footprint's middle.
        /// </summary>
        internal List<Point> GetValidSurroundingTiles()
        {
            List<Point> tiles = new List<Point>();
            Point centre = GetCollisionTile();
            // Visits the eight neighbours row by row from the top left, skipping the centre;
            // IsValidNavPosition takes the row before the column.
            for (int y = -1; y <= 1; y++)
                for (int x = -1; x <= 1; x++)
                    if ((x != 0 || y != 0) && TopDownMap.IsValidNavPosition(centre.Y + y, centre.X + x, playerLayerDepth))
                        tiles.Add(new Point(centre.X + x, centre.Y + y));
            // Empty when no neighbour is walkable on playerLayerDepth.
            return tiles;
        }

        /// <summary>
        /// The walkable neighbouring tiles nearer the destination tile than the current one,
        /// nearest first.
        /// </summary>
        internal List<SteeringResult> GetSteeringTowardsPoint(Point destinationTile)
        {
            // Distances are squared and in tiles; squares keep the same order as distances and
            // need no root.
            Point current = GetCollisionTile();
            float currentDistance = Vector2.DistanceSquared(current.ToVector2(), destinationTile.ToVector2());
            List<SteeringResult> results = new List<SteeringResult>();
            // Only strictly nearer tiles pass: current (5,5) and destination (8,5) give 9, so
            // (6,5) at 4 and (6,4) at 5 pass while (5,4) at 10 does not. On the destination tile
            // nothing is nearer and the list is empty.
            foreach (Point tile in GetValidSurroundingTiles())
                if (Vector2.DistanceSquared(tile.ToVector2(), destinationTile.ToVector2()) < currentDistance)
                    results.Add(new SteeringResult { Tile = tile });
            // Nearest first; tiles at equal distance, like (6,4) and (6,6) above, may come in
            // either order.
            results.Sort((a, b) => Vector2.DistanceSquared(a.Tile.ToVector2(), destinationTile.ToVector2()).CompareTo(Vector2.DistanceSquared(b.Tile.ToVector2(), destinationTile.ToVector2())));
            return results;
        }

        /// <summary>
        /// Starts a conversation between this component's sim, which leads it, and the partner.
        /// </summary>
        internal void SetupConversation(ScriptSimBase partner, List<NPCConversationSubject> subjects)
        {
            // Both orders share the same subjects list; only the lead's flag is true.
            SimOrder_Conversation lead = new SimOrder_Conversation(simParent, true, subjects);
            SimOrder_Conversation follow = new SimOrder_Conversation(partner, false, subjects);
            // Each order points at the other and at the other's sim, so either side can reach its
            // partner.
            lead.Partner = follow;
            lead.PartnerSim = partner;
            follow.Partner = lead;
            follow.PartnerSim = simParent;
            // Pushed onto the top of each sim's orders, ahead of what they were doing; simParent
            // must be set, or reading its BrainOrders throws.
            simParent.BrainOrders.PushTopOrder(lead);
            partner.BrainOrders.PushTopOrder(follow);
        }

        public MovementComponent(float x, float y, int width, int height, int collisionWidth, int collisionHeight, PlayerEntity inParent = null)
        {
            // Null makes this a sim or object component.
            parent = inParent;

            // Rectangles take truncated ints while Position keeps the floats.
            Location = new Rectangle((int)x, (int)y, width, height);
            // Collision starts at (x,y) only until CalculateCentre moves it under Location.
            Collision = new Rectangle((int)x, (int)y, collisionWidth, collisionHeight);
            Position = new Vector2(x, y);
            Centre = new Vector2();
            MovedThisFrame = false;

            CalculateCentre();
        }

        /// <summary>
        /// Update the centre point of this movement component based on the 
        /// current position and size of location
        /// </summary>
        private void CalculateCentre()
        {
            // Uses float Position with Location's size, e.g. Position (10.5,20) and a 64x64
            // Location give Centre (42.5,52).
            Centre.X = Position.X + Location.Width / 2f;
            Centre.Y = Position.Y + Location.Height / 2f;
            // The footprint follows straight away, so it matches the new centre.
            CalulateCollision();
        }

        private void CalulateCollision()
        {
            // Half width is integer division: Centre.X 42.5 and width 40 give X (int)22.5 = 22.
            Collision.X = (int)(Centre.X - Collision.Width/2);
            // Bottom-aligned with the int Location, e.g. Location.Y 20, height 64 and footprint
            // height 16 give Y 68.
            Collision.Y = (Location.Y + Location.Height) - Collision.Height;
        }

        public void Update()
        {
            // Read before lastPosition is replaced, so it is the movement since the previous
            // Update.
            CalculatedVelocity = Position - lastPosition;
            lastPosition = Position;
            // Both flags start clear and are set again only by moves after this call.
            MovedThisFrame = false;
            TravellingDirection = Vector2.Zero;
            // Rebuilds Centre and the footprint, which also picks up a size changed through
            // ChangeSize.
            CalculateCentre();
        }

        public void UpdateFacing()
        {
            // Only the player aims.
            if (parent == null)
            {
                return;
            }

            if (RightThumbstickAim)
            {
                // Beyond the dead zone on either axis the stick sets facing; Y is negated because
                // stick up is positive while screen Y grows downward.
                if (Math.Abs(BaseGame.currentGamePadState.ThumbSticks.Right.X) > PlayerEntity.RIGHT_THUMBSTICK_SPRINT_SENSITIVITY ||
                Math.Abs(BaseGame.currentGamePadState.ThumbSticks.Right.Y) > PlayerEntity.RIGHT_THUMBSTICK_SPRINT_SENSITIVITY)
                {
                    FacingDirection.X = BaseGame.currentGamePadState.ThumbSticks.Right.X;
                    FacingDirection.Y = -BaseGame.currentGamePadState.ThumbSticks.Right.Y;
                    FacingDirection.Normalize();
                }
            }

            // Mouse aim runs last and wins whenever the last input was not a controller or
            // MouseOverride is set.
            if (!BaseGame.LastUsedController || GameStatePlayGame.MouseOverride)
            {
                // Aims from the window centre minus CameraOffset, undoing the offset added to the
                // camera target.
                FacingDirection = BaseGame.mouseInput.GetMouseDirectionRelativeToPosition(BaseGame.GameWindowRect.Center - CameraOffset);
                FacingDirection.Normalize();
            }
        }

        /// <summary>
        /// Same reference point as UpdateFacing's mouse aim, but not normalized.
        /// </summary>
        public Vector2 GetMouseDirectionRelativeToPlayer()
        {
            return BaseGame.mouseInput.GetMouseDirectionRelativeToPosition(BaseGame.GameWindowRect.Center - CameraOffset);
        }

        /// <summary>
        /// Takes one step per call towards a pixel target for the footprint's top-left, so it is
        /// called again each frame with the same destination.
        /// </summary>
        internal void ProcessMoveTowardsDestination(Point destination)
        {
            if (IsMovementPaused)
            {
                return;
            }
            // Exact match on the footprint's top-left ends the walk; GetChangeToDestination never
            // overshoots on an axis, so the footprint can land exactly.
            if (Collision.X == destination.X && Collision.Y == destination.Y)
            {
                return;
            }

            // Negative targets are refused with a red banner and no move.
            if (destination.X < 0 || destination.Y < 0)
            {
                BaseGame.AddBanner("Things have gone wrong, trying to move to an offscreen position " + destination, Color.Red);
                return;
            }

           
            // Must start at zero because GetChangeToDestination adds to it.
            Vector2 Change = new Vector2();

            if (!IgnoreGroundCollision)
            {
                #region Get Nav Route
                // Destination tile, e.g. (100,70) with 32 pixel tiles is (3,2).
                Point currentMapLocation = new Point(destination.X / GameStatePlayGame.currentMap.actualTileSize, destination.Y / GameStatePlayGame.currentMap.actualTileSize);
                // A route is only searched when the destination moves into another tile, so moves
                // of the target inside one tile keep the current route.
                if (currentMapLocation != currentDestination)
                {
                   // The route search reads the map from this static, so it is set before each
                   // search.
                   AStar.MapToNav = GameStatePlayGame.currentMap;
                    // From the tile under the footprint's top-left to the destination tile.
                    currentRouteToDestination =
                        AStar.CalculateRouteAStar(
                        new Point(Collision.X / GameStatePlayGame.currentMap.actualTileSize, Collision.Y / GameStatePlayGame.currentMap.actualTileSize),
                        new Point(destination.X / GameStatePlayGame.currentMap.actualTileSize, destination.Y / GameStatePlayGame.currentMap.actualTileSize),
                        IgnoreThrowCollision);

                    if (GameStatePlayGame.DrawDebug)
                    {
                        if (currentRouteToDestination != null)
                        {
                            routeAsListForDebug.Clear();
                            // Copied before the first pop, in pop order, so the debug list keeps
                            // the whole route.
                            routeAsListForDebug.AddRange(currentRouteToDestination.ToArray());
                        }
                    }
                #endregion

                    // Stored even when no route was found, so a failed search is not repeated each
                    // call while the target stays in the same tile; ClearRoute or ClearDestination
                    // make it search again.
                    currentDestination = currentMapLocation;

                    #region Set First Point
                    if (currentRouteToDestination != null)
                    {
                        // Drops the route's first tile before following it.
                        currentRouteToDestination.Pop();
                    }
                    #endregion
                }

                // No route means no step at all this call.
                if (currentRouteToDestination == null)
                {
                    return;
                }

                #region Check if we need to update to a new point

                // The marker is one pixel inside the top-left of the route's next tile, or (-1,-1)
                // when the route is empty.
                Point next = GetNextMarker();

                // Arriving exactly on the marker moves on to the next tile in the same call, at
                // most one tile per call.
                if (Collision.X == next.X && Collision.Y == next.Y)
                {
                    currentRouteToDestination.Pop();
                    next = GetNextMarker();
                }

                #endregion
             
                // With the route used up, the last stretch heads for the exact pixel destination.
                if (next.X != -1 && next.Y != -1)
                {
                    GetChangeToDestination(next, ref Change);
                }
                else
                {
                    GetChangeToDestination(destination, ref Change);
                }
            }

            else
            {
                GetChangeToDestination(destination, ref Change);
            }

            if (!IgnoreGroundCollision)
            {
                // ProcessMove may shrink the step; both parts zero means fully blocked.
                ProcessMove(ref Change.X, ref Change.Y);
                if (Change.X == 0 && Change.Y == 0)
                {
                    // Falls back towards one pixel inside the top-left of the tile under the
                    // footprint's top-left: Collision at (70,45) with 32 pixel tiles heads for
                    // (65,33). Change is zero here, as GetChangeToDestination needs.
                    Point newDest = new Point(((Collision.X /GameStatePlayGame.currentMap.actualTileSize) * (GameStatePlayGame.currentMap.actualTileSize)) + 1 , ((Collision.Y / GameStatePlayGame.currentMap.actualTileSize) * (GameStatePlayGame.currentMap.actualTileSize))+1 );
                    GetChangeToDestination(newDest, ref Change);
                    ProcessMove(ref Change.X, ref Change.Y);
                }
            }
            else
            {
                // This branch skips ProcessMove, so it sets the facing itself; a zero step keeps
                // the old facing.
                if (Change.X != 0 || Change.Y != 0)
                {
                    FacingDirection = Change;
                    FacingDirection.Normalize();
                }

                // Only the map edges can stop it.
                ChangePositionWithBoundary(ref Change.X, ref Change.Y);
            }
       }

        /// <summary>
        /// Sizes change now, but Centre and the footprint's place wait for the next
        /// CalculateCentre, through Update or the float SetPosition.
        /// </summary>
        internal void ChangeSize(int locwidth, int locheight, int collisionWidth, int collisionHeight)
        {
            Location.Width = locwidth;
            Location.Height = locheight;

            Collision.Width = collisionWidth;
            Collision.Height = collisionHeight;
        }

        private Point GetNextMarker()
        {
            // Callers check that the route is not null first; an empty stack gives (-1,-1).
            if (currentRouteToDestination.Count == 0)
            {
                return new Point(-1, -1);
            }
            // Peek, not Pop: the tile stays until the footprint reaches its marker.
            Point current = currentRouteToDestination.Peek();
            int offset = 1;
            // Tile (3,2) with 32 pixel tiles gives (97,65).
            return new Point((current.X * GameStatePlayGame.currentMap.actualTileSize) + offset, (current.Y * GameStatePlayGame.currentMap.actualTileSize) + offset);
        }

        private void GetChangeToDestination(Point destination, ref Vector2 Change)
        {
            // Change is added to, not replaced, so callers pass a zero vector.
            float actualMoveSpeed = GetActualMoveSpeed();
            
            if (Collision.X > destination.X)
            {
                // Each axis moves by the speed or the remaining gap, whichever is smaller, so it
                // never passes the target on that axis.
                Change.X -= Math.Min(actualMoveSpeed, Collision.X - destination.X);
            }
            else if (Collision.X < destination.X)
            {
                Change.X += Math.Min(actualMoveSpeed, destination.X - Collision.X);
            }

            if (Collision.Y > destination.Y)
            {
                Change.Y -= Math.Min(actualMoveSpeed, Collision.Y - destination.Y);
            }
            else if (Collision.Y < destination.Y)
            {
                Change.Y += Math.Min(actualMoveSpeed, destination.Y - Collision.Y);
            }

            // A diagonal longer than the speed is scaled back to it: speed 2 from (10,10) to
            // (20,11) gives (2,1), length about 2.24, scaled to about (1.79,0.89).
            if (Change.Length() > actualMoveSpeed)
            {
                Change.Normalize();
                Change = Change * actualMoveSpeed;
            }
        }

        private float GetActualMoveSpeed()
        {
            // A null FixedMoveSpeed compares as false, so null, zero and negative values all fall
            // through.
            if (FixedMoveSpeed > 0)
                return FixedMoveSpeed.Value;
            // The ground factor for Location applies unless ground collision or speed adjustment
            // is ignored.
            return ((NormalSpeed + SpeedBoost) * (IgnoreGroundCollision || IgnoreSpeedAdjustment ? 1 : GameStatePlayGame.GetSpeedFactorForLocation(Location)));

        }

        /// <summary>
        /// One frame of a dodge started by PlayerMoveUpdate: it ends the dodge after
        /// DODGE_DURATION, otherwise it steps by dodgeDirection.
        /// </summary>
        public void DodgeUpdate()
        {
            // With dodgeStart at 10.0, the dodge steps until game time passes 10.5, then hands the
            // player back to its earlier mode.
            if (BaseGame.gametime.TotalGameTime.TotalSeconds > dodgeStart + DODGE_DURATION)
            {
                parent.ReturnToPreviousMode();
                return;
            }

            if (GameStatePlayGame.selectedSim != null)
            {
                System.Diagnostics.Trace.WriteLine("Dodge move");
            }
            // Truncated toward zero each frame, e.g. a stick value of 0.6 times 4 gives 2.4, kept
            // as 2.
            dodgeDirection.X = (int)dodgeDirection.X;
            dodgeDirection.Y = (int)dodgeDirection.Y;
            // isDodge keeps the facing fixed during the dodge; the clipped step comes back into
            // dodgeDirection.
            ProcessMove(ref dodgeDirection.X, ref dodgeDirection.Y, true);
        }

        public bool IsSprinting()
        {
            bool HoldingSprintButton = BaseGame.IsKeyDown(Keys.LeftShift) || BaseGame.IsKeyDown(Keys.RightShift);
            // USING_RIGHT_SHOULDER is static, so the choice of sprint button holds for every
            // instance.
            if (USING_RIGHT_SHOULDER)
            {
                if (BaseGame.currentGamePadState.IsButtonDown(Buttons.RightShoulder))
                {
                    HoldingSprintButton = true;
                }
            }
            return HoldingSprintButton;
        }

        public void PlayerMoveUpdate()
        {
            // The step is rebuilt from input every frame.
            playerChange.X = 0;
            playerChange.Y = 0;
            bool HoldingSprintButton = IsSprinting();
            // The stick only sets direction here; its size matters only past
            // THUMBSTICK_SPRINT_SENSITIVITY with USING_RIGHT_SHOULDER off, which turns on sprint.
            if (BaseGame.currentGamePadState.ThumbSticks.Left.X < 0)
            {
                if (!USING_RIGHT_SHOULDER)
                {
                    if (BaseGame.currentGamePadState.ThumbSticks.Left.X < -PlayerEntity.THUMBSTICK_SPRINT_SENSITIVITY)
                    {
                        // Sprint set from one axis also makes the later key presses count as
                        // sprint.
                        HoldingSprintButton = true;
                        playerChange.X -= SprintSpeed;
                    }
                    else
                    {
                        playerChange.X -= MovementSpeed;
                    }
                }
                else
                {
                    playerChange.X -= MovementSpeed;
                }
            }
            else if (BaseGame.currentGamePadState.ThumbSticks.Left.X > 0)
            {
                if (!USING_RIGHT_SHOULDER)
                {
                    if (BaseGame.currentGamePadState.ThumbSticks.Left.X > PlayerEntity.THUMBSTICK_SPRINT_SENSITIVITY)
                    {
                        HoldingSprintButton = true;
                        playerChange.X += SprintSpeed;
                    }
                    else
                    {
                        playerChange.X += MovementSpeed;
                    }
                }
                else
                {
                    playerChange.X += MovementSpeed;
                }
            }

            // Stick Y is up-positive, so pushing up gives a negative screen step.
            if (BaseGame.currentGamePadState.ThumbSticks.Left.Y > 0)
            {
                if (!USING_RIGHT_SHOULDER)
                {
                    if (BaseGame.currentGamePadState.ThumbSticks.Left.Y > PlayerEntity.THUMBSTICK_SPRINT_SENSITIVITY)
                    {
                        HoldingSprintButton = true;
                        playerChange.Y -= SprintSpeed;
                    }
                    else
                    {
                        playerChange.Y -= MovementSpeed;
                    }
                }
                else
                {
                    playerChange.Y -= MovementSpeed;
                }
            }
            else if (BaseGame.currentGamePadState.ThumbSticks.Left.Y < 0)
            {
                if (!USING_RIGHT_SHOULDER )
                {
                    if (BaseGame.currentGamePadState.ThumbSticks.Left.Y < -PlayerEntity.THUMBSTICK_SPRINT_SENSITIVITY)
                    {
                        HoldingSprintButton = true;
                        playerChange.Y += SprintSpeed;
                    }
                    else
                    {
                        playerChange.Y += MovementSpeed;
                    }
                }
                else
                {
                    playerChange.Y += MovementSpeed;
                }
            }

            // Keys add on top of the stick; opposite keys cancel, e.g. W and S together give 0.
            if (BaseGame.IsKeyDown(Keys.Up) || BaseGame.IsKeyDown(Keys.W))
            {
                playerChange.Y -= HoldingSprintButton ? SprintSpeed : MovementSpeed;
            }

            if (BaseGame.IsKeyDown(Keys.Down) || BaseGame.IsKeyDown(Keys.S))
            {
                playerChange.Y += HoldingSprintButton ? SprintSpeed : MovementSpeed;
            }

            if (BaseGame.IsKeyDown(Keys.Left) || BaseGame.IsKeyDown(Keys.A))
            {
                
                playerChange.X -= HoldingSprintButton ? SprintSpeed : MovementSpeed;
            }

            if (BaseGame.IsKeyDown(Keys.Right) || BaseGame.IsKeyDown(Keys.D))
            {
                playerChange.X += HoldingSprintButton ? SprintSpeed : MovementSpeed;
            }

            // The A button, E or a right click starts a dodge when the parent allows it.
            if (BaseGame.WasButtonPressed(Buttons.A) ||
                BaseGame.WasKeyPressed(Keys.E) ||
                BaseGame.mouseInput.mouseRightClickedOnScreen)
            {
                if (parent.CanDodge())
                {
                    if (TryDodge())
                    {
                        parent.SetTempPlayerMode(PlayerMode.InDodge);
                        // GetDodgePercent and DodgeUpdate measure from this time.
                        dodgeStart = BaseGame.gametime.TotalGameTime.TotalSeconds;
                        // The walking step is dropped for the frame the dodge starts.
                        playerChange.X = 0;
                        playerChange.Y = 0;
                    }
                }
            }

            // Only the direction of the summed input is kept: W and D give (2,-2), normalized to
            // about (0.71,-0.71) and scaled to walking speed 2 as (1.41,-1.41).
            if (playerChange.X != 0 || playerChange.Y != 0)
            {

                playerChange.Normalize();
                // Sprint may come from the shift keys, the shoulder button or a pushed stick.
                if (HoldingSprintButton)
                {
                    playerChange *= SprintSpeed;
                }
                else
                {
                    playerChange *= MovementSpeed;
                }

                // Copied before ProcessMove, which shrinks the step when blocked, so the player
                // still faces the way the input points.
                Vector2 facing = playerChange;

                ProcessMove(ref playerChange.X, ref playerChange.Y);

                // Only with the right stick fully at rest; this overwrites any facing ProcessMove
                // set from the clipped step.
                if (BaseGame.currentGamePadState.ThumbSticks.Right == Vector2.Zero)
                {
                    FacingDirection.X = facing.X;
                    FacingDirection.Y = facing.Y;
                    FacingDirection.Normalize();
                }
            }
        }

        internal void ClearDestination()
        {
            // Point.Zero forces a new route search on the next move unless the destination lies in
            // tile (0,0); the old route stays until then.
            currentDestination = Point.Zero;
        }

        internal void TurnToFaceObject(Vector2 centre)
        {
            // Facing from Centre towards the given point.
            FacingDirection = centre - Centre;
            FacingDirection.Normalize();
        }

        /// <summary>
        /// The step passed in comes back as the step actually taken: slid along slopes, clipped
        /// against blockers for the player, and zeroed at the low map edges.
        /// </summary>
        private void ProcessMove(ref float playerXchange, ref float playerYchange, bool isDodge = false)
        {
            // Slope sliding runs first, so the rectangle checks see the redirected step.
            AdjustForPartialCollision(ref playerXchange, ref playerYchange);
            // A zero step leaves position, MovedThisFrame and facing untouched.
            if (playerXchange == 0 && playerYchange == 0)
            {
                return;
            }

            // Rectangle blocking applies to the player only.
            if (parent != null)
            {
                // The swept area from the footprint to where it would end, with remainder added:
                // footprint (100,50,40,16), remainder 0 and a step of (-2,0) give (98,50,42,16).
                Rectangle movementRectangle = new Rectangle(
                    (int)(Collision.X + remainder.X + playerXchange),
                    (int)(Collision.Y + remainder.Y + playerYchange),
                    Collision.Width + (int)Math.Abs(playerXchange + remainder.X),
                    Collision.Height + (int)Math.Abs(playerYchange + remainder.Y));

                // For a positive step the sweep starts at the current edge, so a step of (+2,0)
                // gives (100,50,42,16).
                if (playerXchange > 0)
                {
                    movementRectangle.X = (int)(Collision.X + remainder.X);
                }
                if (playerYchange > 0)
                {
                    movementRectangle.Y = (int)(Collision.Y + remainder.Y);
                }

                List<Rectangle> otherCollisions = GetAllCollisionRectanglesInMovementPath(movementRectangle);
                CollisionCount = otherCollisions.Count;
                // Where the footprint would be with the full step.
                Rectangle finalPosition = new Rectangle(
                    (int)(Collision.X + playerXchange + remainder.X),
                    (int)(Collision.Y + playerYchange + remainder.Y),
                    Collision.Width,
                    Collision.Height);

                if (otherCollisions.Count > 0)
                {
                    // -1 means no limit on an axis; the limits hold blocker edges in pixels, not
                    // step sizes.
                    Point limitedPlayerChange = new Point(-1);
                    // Edge from blockers met only at the end position, used when no blocker beside
                    // the footprint limits X.
                    int yLimit = -1;

                    for (int z = 0; z < otherCollisions.Count; z++)
                    {
                        // Moving only vertically, blockers with no horizontal overlap or lying
                        // behind the movement cannot stop it.
                        if (playerXchange == 0 && playerYchange != 0)
                        {
                            if (Collision.Left >= otherCollisions[z].Right)
                            {
                                continue;
                            }

                            if (Collision.Right <= otherCollisions[z].Left)
                            {
                                continue;
                            }

                            if (playerYchange > 0)
                            {
                                if (Collision.Top >= otherCollisions[z].Bottom)
                                {
                                    continue;
                                }
                            }

                            if (playerYchange < 0)
                            {
                                if (Collision.Bottom <= otherCollisions[z].Top)
                                {
                                    continue;
                                }
                            }
                        }

                        // The same filtering for purely horizontal steps.
                        if (playerYchange == 0 && playerXchange != 0)
                        {

                            if (Collision.Top >= otherCollisions[z].Bottom)
                            {
                                continue;
                            }

                            if (Collision.Bottom <= otherCollisions[z].Top)
                            {
                                continue;
                            }

                            if (playerXchange > 0)
                            {
                                if (Collision.Left >= otherCollisions[z].Right)
                                {
                                    continue;
                                }
                            }

                            if (playerXchange < 0)
                            {
                                if (Collision.Right <= otherCollisions[z].Left)
                                {
                                    continue;
                                }
                            }
                        }

                        // A blocker beside the footprint with vertical overlap limits X; the
                        // nearest edge wins, the smallest Left when moving right, the largest
                        // Right when moving left.
                        if ((playerXchange != 0) && (Collision.Right <= otherCollisions[z].Left || Collision.Left >= otherCollisions[z].Right) &&
                            (Collision.Top < otherCollisions[z].Bottom && Collision.Bottom > otherCollisions[z].Top ||
                            (Collision.Bottom > otherCollisions[z].Top && Collision.Top < otherCollisions[z].Bottom)))
                        {
                            if (playerXchange > 0)
                            {
                                // Only if the leading edge after the step would pass the blocker's
                                // near edge.
                                if (Collision.Right + playerXchange + remainder.X > otherCollisions[z].Left)
                                {
                                    if (otherCollisions[z].Left < limitedPlayerChange.X || limitedPlayerChange.X == -1)
                                    {
                                        limitedPlayerChange.X = otherCollisions[z].Left;
                                    }
                                }
                            }
                            if (playerXchange < 0)
                            {
                                if (Collision.Left + playerXchange + remainder.X < otherCollisions[z].Right)
                                {
                                    if (otherCollisions[z].Right > limitedPlayerChange.X || limitedPlayerChange.X == -1)
                                    {
                                        limitedPlayerChange.X = otherCollisions[z].Right;
                                    }
                                }
                            }

                        }
                        // The same for blockers above or below with horizontal overlap, limiting Y
                        // to the nearest Top or Bottom.
                        if ((playerYchange != 0) && (Collision.Top >= otherCollisions[z].Bottom || Collision.Bottom <= otherCollisions[z].Top) &&
                            (Collision.Right > otherCollisions[z].Left && Collision.Left < otherCollisions[z].Right ||
                            Collision.Left < otherCollisions[z].Right && Collision.Right > otherCollisions[z].Left))
                        {
                            if (playerYchange > 0)
                            {
                                if (Collision.Bottom + playerYchange + remainder.Y > otherCollisions[z].Top)
                                {
                                    if (otherCollisions[z].Top < limitedPlayerChange.Y || limitedPlayerChange.Y == -1)
                                    {
                                        limitedPlayerChange.Y = otherCollisions[z].Top;
                                    }
                                }
                            }
                            if (playerYchange < 0)
                            {
                                if (Collision.Top + playerYchange + remainder.Y < otherCollisions[z].Bottom)
                                {
                                    if (otherCollisions[z].Bottom > limitedPlayerChange.Y || limitedPlayerChange.Y == -1)
                                    {
                                        limitedPlayerChange.Y = otherCollisions[z].Bottom;
                                    }
                                }
                            }
                        }

                        // Catches blockers met only at the end position, such as one diagonally
                        // ahead that neither test above caught.
                        if (otherCollisions[z].Intersects(finalPosition))
                        {
                            // A blocker already overlapping vertically is skipped here; only ones
                            // wholly above or below the footprint set this limit.
                            if (otherCollisions[z].Top < Collision.Bottom)
                            {
                                if (otherCollisions[z].Bottom > Collision.Top)
                                {
                                    continue;
                                }
                            }
                            // Moving down keeps the smallest Top, moving up the largest Bottom.
                            if (playerYchange > 0)
                            {
                                if (otherCollisions[z].Top < yLimit || yLimit == -1)
                                {
                                    yLimit = otherCollisions[z].Top;
                                }
                            }
                            else if (playerYchange < 0)
                            {
                                if (otherCollisions[z].Bottom > yLimit || yLimit == -1)
                                {
                                    yLimit = otherCollisions[z].Bottom;
                                }
                            }
                        }
                    }
                    // A corner hit stops only the vertical part, and only when X is not limited,
                    // so the entity slides past the corner horizontally; it replaces any Y limit
                    // found above.
                    if (yLimit != -1 && limitedPlayerChange.X == -1)
                    {
                        limitedPlayerChange.Y = yLimit;
                    }
                    if (limitedPlayerChange.X != -1)
                    {
                        if (playerXchange > 0)
                        {
                            // Turns the edge into a step that ends flush: right edge 140,
                            // remainder 0.5 and blocker Left 141 give 141 - 140 - 0.5 = 0.5
                            // instead of a step of 2.
                            playerXchange = limitedPlayerChange.X - Collision.Right - remainder.X;
                        }
                        else if (playerXchange < 0)
                        {
                            // When moving left, this gives a negative step that ends flush with
                            // the blocker.
                            playerXchange = limitedPlayerChange.X - Collision.Left - remainder.X;
                        }
                    }
                    if (limitedPlayerChange.Y != -1)
                    {
                        if (playerYchange > 0)
                        {
                            // Same for Y, e.g. bottom 66, remainder 0 and blocker Top 67 give a
                            // step of 1.
                            playerYchange = limitedPlayerChange.Y - Collision.Bottom - remainder.Y;
                        }

                        else if (playerYchange < 0)
                        {
                            playerYchange = limitedPlayerChange.Y - Collision.Top - remainder.Y;
                        }
                    }

                    finalPosition = new Rectangle(
                        (int)(Collision.X + playerXchange + remainder.X),
                        (int)(Collision.Y + playerYchange + remainder.Y),
                        Collision.Width,
                        Collision.Height);

                    if (otherCollisions.Count == 1)
                    {
                        if (otherCollisions[0].Intersects(finalPosition) && playerXchange != 0 && playerYchange != 0)
                        {
                            Console.WriteLine("Noooooo");
                        }
                    }

                    if (Math.Abs(playerXchange) > 5 || Math.Abs(playerYchange) > 5)
                    {
                        Console.WriteLine("HUUHHHHHH????");

                    }

                }
            }

            // A fully blocked step ends here, without moving or turning.
            if (playerXchange == 0 && playerYchange == 0)
            {
                return;
            }

            // Dodges never change facing.
            if (!isDodge)
            {
                // Reads as not aiming with the right stick, or the stick inside the dead zone on
                // both axes, since && binds before ||.
                if (!RightThumbstickAim ||
                    Math.Abs(BaseGame.currentGamePadState.ThumbSticks.Right.X) < PlayerEntity.RIGHT_THUMBSTICK_SPRINT_SENSITIVITY &&
                    Math.Abs(BaseGame.currentGamePadState.ThumbSticks.Right.Y) < PlayerEntity.RIGHT_THUMBSTICK_SPRINT_SENSITIVITY)
                {
                    if (playerXchange != 0 || playerYchange != 0)
                    {
                        // Facing and TravellingDirection follow the step actually taken, after
                        // clipping.
                        FacingDirection.X = playerXchange;
                        FacingDirection.Y = playerYchange;
                        FacingDirection.Normalize();
                        TravellingDirection = FacingDirection;
                        if (GameStatePlayGame.DisableAI)
                        {
                            System.Diagnostics.Trace.WriteLine(FacingDirection);
                        }
                    }
                }
            }

            // Applies the step within map bounds; this is where ProcessMove moves the entity.
            ChangePositionWithBoundary(ref playerXchange, ref playerYchange);
        }

        /// <summary>
        /// Collects each blocker overlapping the rectangle, objects first and then map tiles on
        /// playerLayerDepth.
        /// </summary>
        private List<Rectangle> GetAllCollisionRectanglesInMovementPath(Rectangle movement)
        {
            List<Rectangle> answer = new List<Rectangle>();

            // Objects block on any layer; ones without a collision component are passed over.
            foreach (ScriptableGameObject obj in GameStatePlayGame.currentMap.GameObjects)
            {
                if (obj.collisionComp != null)
                {
                    if (obj.collisionComp.collision.Intersects(movement))
                    {
                        answer.Add(obj.collisionComp.collision);
                    }
                }
            }

            // Tile range the rectangle covers; only the far end is clamped to the map size.
            int topleftrow = movement.X / GameStatePlayGame.currentMap.actualTileSize;
            int topleftcol = movement.Y / GameStatePlayGame.currentMap.actualTileSize;

            int bottomrightrow = Math.Min(movement.Right / GameStatePlayGame.currentMap.actualTileSize, GameStatePlayGame.currentMap.MapWidth - 1);
            int bottomrightcol = Math.Min(movement.Bottom / GameStatePlayGame.currentMap.actualTileSize, GameStatePlayGame.currentMap.MapHeight - 1);
            for (int x = topleftrow; x <= bottomrightrow; x++)
            {
                for (int y = topleftcol; y <= bottomrightcol; y++)
                {
                    // Codes above BASIC_COLLISION_TILE_COUNT block with a shaped rectangle from
                    // AutoCollisionList, doubled and placed within the tile: area (4,0,8,16) at
                    // tile (3,1) with 32 pixel tiles gives (104,32,16,32).
                    if (GameStatePlayGame.currentMap.layerDepthCollision[y, x, playerLayerDepth] > AutoCollisionList.BASIC_COLLISION_TILE_COUNT)
                    {
                        Rectangle collisionArea = AutoCollisionList.GetCollisionRectangle(GameStatePlayGame.currentMap.layerDepthCollision[y, x, playerLayerDepth]);
                        Rectangle mapCollision = new Rectangle(x * GameStatePlayGame.currentMap.actualTileSize + collisionArea.X * 2, y * GameStatePlayGame.currentMap.actualTileSize + collisionArea.Y * 2, collisionArea.Width * 2, collisionArea.Height * 2);

                        // A tile in range can hold a smaller shape, so only shapes that really
                        // overlap the rectangle are kept.
                        if (mapCollision.Intersects(movement))
                        {
                            answer.Add(mapCollision);
                        }
                    }
                    else if (GameStatePlayGame.currentMap.layerDepthCollision[y, x, playerLayerDepth] == 0 ||
                             GameStatePlayGame.currentMap.layerDepthCollision[y, x, playerLayerDepth] == 5)
                    {
                        // Codes 0 and 5 block the whole tile; any other code adds nothing here.
                        Rectangle mapCollision = new Rectangle(x * GameStatePlayGame.currentMap.actualTileSize, y * GameStatePlayGame.currentMap.actualTileSize, GameStatePlayGame.currentMap.actualTileSize, GameStatePlayGame.currentMap.actualTileSize);

                        if (mapCollision.Intersects(movement))
                        {
                            answer.Add(mapCollision);
                        }
                    }
                }
            }
            return answer;

        }

        /// <summary>
        /// Keeps Location inside the map's pixel size, e.g. a 64 wide Location on a map 20 tiles of
        /// 32 pixels wide has Position.X at most 576.
        /// </summary>
        private void ChangePositionWithBoundary(ref float playerXchange, ref float playerYchange)
        {
            Position.X += playerXchange;
            Position.Y += playerYchange;

            // Clamping at the low edges also zeroes the change handed back to the caller.
            if (Position.X < 0)
            {
                Position.X = 0;
                playerXchange = 0;
            }
            else if (Position.X + Location.Width > GameStatePlayGame.currentMap.MapWidth * GameStatePlayGame.currentMap.actualTileSize)
            {
                Position.X = (GameStatePlayGame.currentMap.MapWidth * GameStatePlayGame.currentMap.actualTileSize) - Location.Width;
            }

            if (Position.Y < 0)
            {
                Position.Y = 0;
                playerYchange = 0;
            }
            else if (Position.Y + Location.Height > GameStatePlayGame.currentMap.MapHeight * GameStatePlayGame.currentMap.actualTileSize)
            {
                Position.Y = (GameStatePlayGame.currentMap.MapHeight * GameStatePlayGame.currentMap.actualTileSize) - Location.Height;
            }

            // Re-applies the clamped Position, which rebuilds Location, remainder, Centre and the
            // footprint and moves a player's camera.
            SetPosition(Position.X, Position.Y);
        }

        /// <summary>
        /// When the leading edge enters or touches a sloped tile, the step loses its part along
        /// that tile's normal, so the entity slides along the slope.
        /// </summary>
        private void AdjustForPartialCollision(ref float playerXchange, ref float playerYchange)
        {
            Vector2 collisionNormal = Vector2.Zero;

            // Moving right: the column of the right edge after the step, checked at the top and
            // bottom rows the footprint would span.
            if (playerXchange > 0)
            {
                int rightCollisionTile = (int)((Collision.X + Collision.Width + playerXchange) / GameStatePlayGame.currentMap.actualTileSize);
                int topRightCollisionTile = (int)((Collision.Y + playerYchange) / GameStatePlayGame.currentMap.actualTileSize);
                int bottomRightCollisionTile = (int)((Collision.Y + Collision.Height + playerYchange) / GameStatePlayGame.currentMap.actualTileSize);

                if (collisionNormal == Vector2.Zero)
                {
                    collisionNormal = GetCollisionNormalForTile(topRightCollisionTile, rightCollisionTile, playerLayer);
                }

                if (collisionNormal == Vector2.Zero)
                {
                    collisionNormal = GetCollisionNormalForTile(bottomRightCollisionTile, rightCollisionTile, playerLayer);
                }

                // If the step crosses into a new column, the column the right edge is in now is
                // checked as well.
                int currentTileX = (Collision.X + Collision.Width) / GameStatePlayGame.currentMap.actualTileSize;

                if (currentTileX != rightCollisionTile)
                {
                    if (collisionNormal == Vector2.Zero)
                    {
                        collisionNormal = GetCollisionNormalForTile(topRightCollisionTile, currentTileX, playerLayer);
                    }

                    if (collisionNormal == Vector2.Zero)
                    {
                        collisionNormal = GetCollisionNormalForTile(bottomRightCollisionTile, currentTileX, playerLayer);
                    }
                }
            }
            else if (playerXchange < 0)
            {
                // Moving left mirrors this with the left edge.
                int leftCollisionTile = (int)((Collision.X + playerXchange) / GameStatePlayGame.currentMap.actualTileSize);
                int topLeftCollisionTile = (int)((Collision.Y + playerYchange) / GameStatePlayGame.currentMap.actualTileSize);
                int bottomLeftCollisionTile = (int)((Collision.Y + Collision.Height + playerYchange) / GameStatePlayGame.currentMap.actualTileSize);

                if (collisionNormal == Vector2.Zero)
                {
                    collisionNormal = GetCollisionNormalForTile(topLeftCollisionTile, leftCollisionTile, playerLayer);
                }

                if (collisionNormal == Vector2.Zero)
                {
                    collisionNormal = GetCollisionNormalForTile(bottomLeftCollisionTile, leftCollisionTile, playerLayer);
                }

                int currentTileX = Collision.X / GameStatePlayGame.currentMap.actualTileSize;

                if (currentTileX != leftCollisionTile)
                {
                    if (collisionNormal == Vector2.Zero)
                    {
                        collisionNormal = GetCollisionNormalForTile(topLeftCollisionTile, currentTileX, playerLayer);
                    }

                    if (collisionNormal == Vector2.Zero)
                    {
                        collisionNormal = GetCollisionNormalForTile(bottomLeftCollisionTile, currentTileX, playerLayer);
                    }
                }
            }
            else if (playerYchange != 0)
            {
                // Purely vertical: both the left and the right column at the leading row after the
                // step.
                int leftCollisionTile = (int)((Collision.X + playerXchange) / GameStatePlayGame.currentMap.actualTileSize);
                int rightCollisionTile = (int)((Collision.X + Collision.Width + playerXchange) / GameStatePlayGame.currentMap.actualTileSize);
                int currentPlayerY = Collision.Y / GameStatePlayGame.currentMap.actualTileSize;
                int playerYCollisionTile;

                if (playerYchange < 0)
                {
                    playerYCollisionTile = (int)((Collision.Y + playerYchange) / GameStatePlayGame.currentMap.actualTileSize);
                }
                else
                {
                    playerYCollisionTile = (int)((Collision.Y + Collision.Height + playerYchange) / GameStatePlayGame.currentMap.actualTileSize);
                    // Moving down, the leading row comes from the bottom edge, both now and after
                    // the step.
                    currentPlayerY = (Collision.Y + Collision.Height) / GameStatePlayGame.currentMap.actualTileSize;
                }


                // The first slope found wins; later checks run only while the normal is still
                // zero.
                if (collisionNormal == Vector2.Zero)
                {
                    collisionNormal = GetCollisionNormalForTile(playerYCollisionTile, leftCollisionTile, playerLayer);
                }

                if (collisionNormal == Vector2.Zero)
                {
                    collisionNormal = GetCollisionNormalForTile(playerYCollisionTile, rightCollisionTile, playerLayer);
                }

                // As with X, the current row is checked too when the step crosses rows.
                if (currentPlayerY != playerYCollisionTile)
                {
                    if (collisionNormal == Vector2.Zero)
                    {
                        collisionNormal = GetCollisionNormalForTile(currentPlayerY, leftCollisionTile, playerLayer);
                    }

                    if (collisionNormal == Vector2.Zero)
                    {
                        collisionNormal = GetCollisionNormalForTile(currentPlayerY, rightCollisionTile, playerLayer);
                    }
                }
            }

            // Removes the step's part along the normal: (0.5,0.5) normalizes to about (0.71,0.71),
            // a step of (2,0) has a dot of about 1.41 and a projection of (1,1), leaving (1,-1).
            if (collisionNormal != Vector2.Zero)
            {
                collisionNormal.Normalize();

                Vector2 projectedPower = collisionNormal * Vector2.Dot(new Vector2(playerXchange, playerYchange), collisionNormal);
                Vector2 correctedPower = new Vector2(playerXchange, playerYchange) - projectedPower;

                playerXchange = correctedPower.X;
                playerYchange = correctedPower.Y;
            }
        }

        /// <summary>
        /// Maps a tile's collision code to a slope normal, zero for any other code.
        /// </summary>
        private Vector2 GetCollisionNormalForTile(int yTile, int xTile, int playerLayerDepth)
        {
            // Beyond the map's far edges there is no slope.
            if (yTile >= GameStatePlayGame.currentMap.MapHeight || xTile >= GameStatePlayGame.currentMap.MapWidth)
            {
                return Vector2.Zero;
            }

            // Codes 1 to 4 give the four diagonal vectors; the caller normalizes their length.
            if (GameStatePlayGame.currentMap.layerDepthCollision[yTile,xTile,playerLayerDepth] == 1)
            {
                return new Vector2(0.5f, 0.5f);
            }
            else if (GameStatePlayGame.currentMap.layerDepthCollision[yTile, xTile, playerLayerDepth] == 3)
            {
                return new Vector2(0.5f, -0.5f);
            }
            else if (GameStatePlayGame.currentMap.layerDepthCollision[yTile, xTile, playerLayerDepth] == 2)
            {
                return new Vector2(-0.5f, 0.5f);
            }
            else if (GameStatePlayGame.currentMap.layerDepthCollision[yTile, xTile, playerLayerDepth] == 4)
            {
                return new Vector2(-0.5f, -0.5f);
            }

            return Vector2.Zero;
        }

        /// <summary>
        /// Fraction of the dodge elapsed, e.g. 0.25 seconds in gives 0.5.
        /// </summary>
        internal float GetDodgePercent()
        {
            return (float)((BaseGame.gametime.TotalGameTime.TotalSeconds - dodgeStart)/DODGE_DURATION);
        }
        internal void DrawCollision(BaseGame game)
        {
            // The footprint in translucent red, labelled at Centre.
            game.DrawColoredRectangle(Collision, Color.Red*0.4f);
            game.DrawString(depth + "C", new Vector2(Centre.X, Centre.Y), Color.White);

        }

        public void DrawNavRoute(BaseGame game)
        {
            // Draws only while a route has tiles left, using the copy taken when the route was
            // computed.
            if (currentRouteToDestination != null && currentRouteToDestination.Count > 0)
            {
                game.DrawColoredRectangle(Location, Color.White);
               for (int z = 0; z < routeAsListForDebug.Count; z++)
               {
                       // Red marks the first point of the copy, green the last and green-yellow
                       // the rest; each covers a whole tile.
                       game.DrawColoredRectangle(new Rectangle(routeAsListForDebug[z].X * GameStatePlayGame.currentMap.actualTileSize, routeAsListForDebug[z].Y * GameStatePlayGame.currentMap.actualTileSize, GameStatePlayGame.currentMap.actualTileSize, GameStatePlayGame.currentMap.actualTileSize), z == 0 ? Color.Red : (z == routeAsListForDebug.Count - 1 ? Color.Green : Color.GreenYellow));
               }
            }
        }

        bool TryDodge()
        {
            // No new dodge while one is running.
            if (parent.IsPlayerMode(PlayerMode.InDodge))
            {
                return false;
            }

            // With the stick at rest the dodge goes the way the entity faces, e.g. facing (0,1)
            // gives a step of (0,4).
            if (BaseGame.currentGamePadState.ThumbSticks.Left.X == 0 &&
                BaseGame.currentGamePadState.ThumbSticks.Left.Y == 0)
            {
                dodgeDirection.X = FacingDirection.X * dodgeFactorPerFrame;
                dodgeDirection.Y = FacingDirection.Y * dodgeFactorPerFrame;
            }
            else
            {
                // Otherwise along the stick with Y negated for screen space, e.g. stick (0.5,0.5)
                // gives (2,-2) before DodgeUpdate truncates it.
                dodgeDirection.X = BaseGame.currentGamePadState.ThumbSticks.Left.X * dodgeFactorPerFrame;
                dodgeDirection.Y = BaseGame.currentGamePadState.ThumbSticks.Left.Y * -dodgeFactorPerFrame;
            }

            // True whenever no dodge is already running.
            return true;
        }

        internal bool Intersects(Rectangle locToCheck)
        {
            // Tests the whole Location, not the footprint.
            return Location.Intersects(locToCheck);
        }

        internal bool CollisionIntersects(Rectangle locToCheck)
        {
            // Tests only the footprint.
            return Collision.Intersects(locToCheck);
        }

        /// <summary>
        /// Keeps the float position, and keeps the fraction lost to the int Location in remainder.
        /// ProcessMove adds it back so slow movement still builds up over frames.
        /// resetVelocity makes a teleport count as no velocity; movedThisFrame false places it
        /// without it counting as a move this frame.
        /// </summary>
        internal void SetPosition(float x, float y, bool ignorecamera = false, bool resetVelocity = false, bool movedThisFrame = true)
        {
            this.Position.X = x;
            this.Position.Y = y;
            // (int) truncates, e.g. x 10.75 gives Location.X 10 and remainder 0.75.
            Location.X = (int)Position.X;
            Location.Y = (int)Position.Y;

            remainder.X = Position.X - Location.X;
            remainder.Y = Position.Y - Location.Y;

            // Centre and the footprint follow the new Position.
            CalculateCentre();
            
            // Only the player moves the camera, and not when ignorecamera is set.
            if (parent != null && !ignorecamera)
            {
                BaseGame.camera.SetNewMidPoint(Location.Center.X + CameraOffset.X, Location.Center.Y + CameraOffset.Y);
            }
            if (resetVelocity)
            {
                // With lastPosition equal to Position, the next Update reports zero velocity.
                lastPosition = Position;
            }
            MovedThisFrame = movedThisFrame;
        }

        internal void SetPosition(Point position, bool ignorecamera = false)
        {
            // Whole pixels, so remainder ends up zero.
            SetPosition(position.X, position.Y, ignorecamera);
        }

        internal void SetPosition(Rectangle playerPosition)
        {
            // Replaces Location's size as well as its place.
            Location = playerPosition;
            Position.X = playerPosition.X;
            Position.Y = playerPosition.Y;

            // Whole-pixel placement, so no fraction carries into the next move.
            remainder.X = 0;
            remainder.Y = 0;

            // This overload always moves a player's camera and does not call CalculateCentre, so
            // Centre and the footprint keep their places until the next Update or float
            // SetPosition.
            if (parent != null)
            {
                BaseGame.camera.SetNewMidPoint(Location.Center.X + CameraOffset.X, Location.Center.Y + CameraOffset.Y);
            }

            MovedThisFrame = true;
        }


        /// <summary>
        /// Tile of the destination the current route was computed for; ClearRoute sets (-1,-1) and
        /// ClearDestination (0,0) to force a new search.
        /// </summary>
        internal Point currentDestination;

        /// <summary>
        /// Route tiles with the next one on top; null when no route was found or after ClearRoute.
        /// </summary>
        internal Stack<Point> currentRouteToDestination;

        /// <summary>
        /// Static: true puts sprint on the right shoulder, false makes a left stick pushed past
        /// THUMBSTICK_SPRINT_SENSITIVITY sprint.
        /// </summary>
        public static bool USING_RIGHT_SHOULDER = true;

        private bool inverseSidewaysMove;

        /// <summary>
        /// Player step reused each frame by PlayerMoveUpdate.
        /// </summary>
        Vector2 playerChange;
        private int CollisionCount;

        Vector2 depth;
        /// <summary>
        /// Fraction of Position lost to the int Location, set by SetPosition and added back in
        /// ProcessMove's sweep and limits.
        /// </summary>
        Vector2 remainder;

    }
}
