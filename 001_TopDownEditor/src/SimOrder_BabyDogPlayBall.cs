/*
 * Orders for pet sims that follow the player and play with thrown items. The follow order trails
 * the player at an assigned offset, heads for dig markers or pickups near the player and barks at
 * them. It also listens to the player's ThrownObject event, so a thrown bone pushes the
 * grab-and-return order on top of it. That order fetches the bone and carries it back, removing
 * itself once the player is close. The dog ball order fetches a thrown ball back to the player,
 * while the cat ball order chases a thrown ball and keeps batting it about.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using MonoProtoFramework;

namespace TopDownEditor
{
    public class SimOrder_FollowPlayerAndFindDigSpots : SimOrder
    {
        /// <summary>
        /// Offset added to the player's centre to get this sim's follow position; Init replaces it
        /// with one the player assigns.
        /// </summary>
        Point followSpot = new Point(-50, -50);
        ScriptObject_LevelMarker marker = null;

        /// <summary>
        /// Makes the excited animation play once per found marker; it is reset whenever a new
        /// marker search runs.
        /// </summary>
        bool playedExcitedForCurrent = false;

        /// <summary>
        /// Cleanup, which also runs when another order is pushed on top, stops listening for
        /// throws; Update listens again when the order runs once more.
        /// </summary>
        bool listeningForThrows = false;

        public override void Init(ScriptSimBase sim, object inObject = null)
        {
            base.Init(sim, inObject);

            // get a random follow spot for player
            followSpot = GameStatePlayGame.player.AssignFollowSpot(sim);

            // events for throwing objects
            GameStatePlayGame.player.ThrownObject += new Action<ScriptableGameObject>(PlayerObjectThrown);
            listeningForThrows = true;
        }

        internal override void HandleLevelChange()
        {
            // null the cached marker so we don't attempt to get a marker from a level that isn't loaded
            marker = null;
        }

        private void PlayerObjectThrown(ScriptableGameObject objectThrown)
        {
            if(objectThrown != null)
            {
                // if the player throws a bone
                if(objectThrown.Name == "Bone")
                {
                    // Only an object named Bone starts the fetch, and the thrown object is passed
                    // along with the pushed order.
                    sim.BrainOrders.PushToTop<SimOrder_GrabItemAndReturnToPlayer>(objectThrown);
                }
            }
        }

        public override void Cleanup()
        {
            // Releases the follow spot so the player no longer holds it for this sim.
            GameStatePlayGame.player.RemoveFollowSpot(sim);
            // Removing a newly built delegate still detaches the earlier one, because delegates
            // with the same target and method compare equal.
            GameStatePlayGame.player.ThrownObject -= new Action<ScriptableGameObject>(PlayerObjectThrown);
            listeningForThrows = false;

            marker = null;
        }

        public override void Update()
        {
            // The flag keeps the handler from being attached again on every frame; it is only
            // added while no subscription from this order is recorded.
            if (!listeningForThrows)
            {
                GameStatePlayGame.player.ThrownObject += new Action<ScriptableGameObject>(PlayerObjectThrown);
                listeningForThrows = true;
            }

            // if we haven't yet established a marker position, this is the priority and we're willing to change course
            if(marker == null || marker.Active == false || sim.IsPlayerVisible(500f) == false)
            {
                // Walks to the follow spot while there is no marker, the marker is inactive, or
                // the player fails the 500 test. The dig point search, within 400 of the player,
                // reruns on each such frame.
                sim.Move((int)GameStatePlayGame.player.MovementComp.Centre.X + followSpot.X, (int)GameStatePlayGame.player.MovementComp.Centre.Y + followSpot.Y);

                // switch to dig mode
                marker = GameStatePlayGame.FindDigPointNearby(GameStatePlayGame.player.MovementComp.Centre, 400);
                playedExcitedForCurrent = false;
            }

            // check if follow spot has lost validity
            if(GameStatePlayGame.currentMap.DoesPositionHaveCollision(GameStatePlayGame.player.MovementComp.Centre.ToPoint() + followSpot, 0))
            {
                // When the player's centre plus the offset lands in collision, the old spot is
                // released before a new one is assigned.
                GameStatePlayGame.player.RemoveFollowSpot(sim);
                followSpot = GameStatePlayGame.player.AssignFollowSpot(sim);
            }

            // Speed boost by distance band: 3 when the 500 test fails, 1 when only the 350 test
            // fails, otherwise 0. For example, a dog 400 away passes 500, fails 350 and gets 1.
            if (sim.IsPlayerVisible(500f) == false)
            {
                // really far
                sim.moveComp.SpeedBoost = 3;
            }
            else if(sim.IsPlayerVisible(350f) == false)
            {
                // quite far
                sim.moveComp.SpeedBoost = 1;
            }
            else
            {
                sim.moveComp.SpeedBoost = 0;
            }

            // With a marker the dog barks and walks to a valid place beside it; without one it
            // looks for a pickup near the player instead.
            if(marker != null)
            {
                // bark at the player
                if(sim.talkComponent.HasNoDialogue() && sim.TemporaryOverrideAnimState == AnimationState.MAX)
                {
                    if(GameStatePlayGame.NPCSoundsEnabled == true)
                    {
                        SoundManager.PlaySound("Woof", -1f);
                    }
                    // The 5-second line also spaces out the barks, because a bark only fires while
                    // the talk component has no dialogue and the temporary animation is
                    // AnimationState.MAX.
                    sim.talkComponent.AddDialogue("WOOF WOOF!", 5.0f);

                    sim.PlayBarkAnim();
                }

                // Recomputed every frame, so the destination is whatever
                // FindValidPlaceNearLocation returns for the marker now.
                sim.Move(GameStatePlayGame.FindValidPlaceNearLocation(marker.Location));

                // if the sim has not moved then display the excited animation
                if(sim.moveComp.MovedThisFrame == false && playedExcitedForCurrent == false)
                {
                    // A sim that did not move this frame is treated as arrived. The excited pose
                    // faces left if the sim faces left, otherwise right.
                    if (BaseGame.GetDirectionFromVector(sim.moveComp.FacingDirection) == StickDirection.LEFT)
                    {
                        sim.TemporaryOverrideAnimState = AnimationState.LEFT_EXCITED;
                    }
                    else
                    {
                        sim.TemporaryOverrideAnimState = AnimationState.RIGHT_EXCITED;
                    }
                    playedExcitedForCurrent = true;
                }
            }
            else
            {
                // find a game object to bark at
                SimplePickupableObject possibleFindable = GameStatePlayGame.FindPickupableNearby(GameStatePlayGame.player.MovementComp.Centre, 400);
                // Pickups named Ball are ignored here.
                if(possibleFindable != null && (possibleFindable.Name != "Ball"))
                {
                    sim.Move(GameStatePlayGame.FindValidPlaceNearLocation(possibleFindable.Location));

                    // bark at the player
                    if(sim.talkComponent.HasNoDialogue())
                    {
                        // Unlike the marker bark, this one waits only for the dialogue to clear,
                        // not for the temporary animation.
                        sim.PlayBarkAnim();
                        sim.talkComponent.AddDialogue("BARK!", 5.0f);
                        if(GameStatePlayGame.NPCSoundsEnabled == true)
                        {
                            SoundManager.PlaySound("Bark", -1f);
                        }
                    }
                }
            }
        }

        public override string ToString()
        {
            if (marker == null)
            {
                return "Follow and find dig spots";
            }
            else
            {
                return "Found dig spot";
            }
        }
    }

    /// <summary>
    /// Fetches a thrown object: after a reaction delay it runs to the object, then carries it to a
    /// point beside the player and removes itself once the player is within 60.
    /// </summary>
    public class SimOrder_GrabItemAndReturnToPlayer: SimOrder
    {
        ScriptableGameObject objectToGrab = null;
        enum GrabItemState { INIT, GETTING_OBJECT, RETURNING_OBJECT}
        private GrabItemState state = GrabItemState.INIT;

        /// <summary>
        /// Set once the return target is computed; clearing it makes the next frame compute the
        /// target again from fresh positions.
        /// </summary>
        private bool setTarget = false;

        /// <summary>
        /// Updates to wait in GETTING_OBJECT before chasing, counted down by one per Update.
        /// </summary>
        int ReactionFrames = 20;

        Vector2 nearPlayer = Vector2.Zero;

        public SimOrder_GrabItemAndReturnToPlayer()
        {
        }

        public override void Init(ScriptSimBase sim, object inObject = null)
        {
            base.Init(sim, inObject);
            // An argument that is not a ScriptableGameObject gives null through the as cast, which
            // the INIT state checks.
            objectToGrab = inObject as ScriptableGameObject;
        }

        public override string ToString()
        {
            return "Grab and return item";
        }

        public override void Update()
        {
            switch (state)
            {
                case GrabItemState.INIT:
                    if (objectToGrab == null)
                    {
                        sim.BrainOrders.Remove<SimOrder_GrabItemAndReturnToPlayer>();
                    }
                    state = GrabItemState.GETTING_OBJECT;
                    break;
                case GrabItemState.GETTING_OBJECT:
                    // With 20 reaction frames, no Move is issued for the first 20 updates in this
                    // state.
                    if(ReactionFrames == 0)
                    {
                        // The target is the object's top-left corner plus 5 on each axis.
                        sim.Move(objectToGrab.Location.X + 5, objectToGrab.Location.Y + 5);

                        // if he reached it, then go('get') to the player
                        if (objectToGrab.Location.Intersects(sim.moveComp.Location))
                        {
                            // DOG_GOT_BONE is raised once, on the frame the rectangles first
                            // overlap, since the state leaves GETTING_OBJECT here.
                            state = GrabItemState.RETURNING_OBJECT;

                            // fire the object caught event
                            GameStatePlayGame.player.eventsController.Add(EventType.DOG_GOT_BONE, 0);
                        }
                    }
                    else
                    {
                        ReactionFrames -= 1;
                    }
                    break;
                case GrabItemState.RETURNING_OBJECT:
                    if (!setTarget)
                    {
                        // The target sits 20 units from the player's centre on the sim's side.
                        // With the sim at (0,0) and the player at (100,0), the direction is (1,0)
                        // and the target is (80,0).
                        Vector2 dirFromPlayer = GameStatePlayGame.player.MovementComp.Centre - sim.moveComp.Centre;
                        dirFromPlayer.Normalize();
                        nearPlayer = GameStatePlayGame.player.MovementComp.Centre - dirFromPlayer * 20;
                        setTarget = true;
                    }

                    sim.Move((int)nearPlayer.X, (int)nearPlayer.Y);

                    if(objectToGrab != null)
                    {
                        // Carrying means snapping the object to the sim's carry point every frame.
                        objectToGrab.UpdateLocation(sim.GetCarryObjectPoint());

                        // If the object is no longer among the map's dynamic objects, the fetch is
                        // cancelled.
                        if(GameStatePlayGame.currentMap.DynamicGameObjects.Contains(objectToGrab) == false)
                        {
                            setTarget = false;

                            // object was taken away from us - just cancel
                            sim.BrainOrders.Remove<SimOrder_GrabItemAndReturnToPlayer>();
                        }
                    }

                    // Once within 5 of the target, a player who has moved beyond 160 causes a new
                    // target to be computed on the next frame.
                    if (Vector2.Distance(sim.moveComp.Collision.Location.ToVector2(), nearPlayer) < 5)
                    {
                        if (sim.IsPlayerVisible(160f) == false)
                        {
                            setTarget = false;
                        }
                    }

                    // Coming within 60 of the player ends the order, and the object stays where
                    // the last carry update put it.
                    if (sim.IsPlayerVisible(60f) == true)
                    {
                        setTarget = false;

                        // drop the object
                        sim.BrainOrders.Remove<SimOrder_GrabItemAndReturnToPlayer>();
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// Plays fetch with a ball: it waits near the player, runs to a thrown ball, carries it back
    /// and waits again.
    /// </summary>
    public class SimOrder_DogPlayBall : SimOrder
    {
        ScriptableGameObject nearestBall = null;
        enum PlayBallState { AWAITING_THROW, GETTING_BALL, RETURNING_BALL}
        private PlayBallState state = PlayBallState.AWAITING_THROW;

        private bool setTarget = false;

        int ReactionFrames = 20;

        Vector2 nearPlayer = Vector2.Zero;
        
        public SimOrder_DogPlayBall()
        {
            // Listens from construction on; throws only count while the order is in
            // AWAITING_THROW.
            GameStatePlayGame.player.ThrownObject += new Action<ScriptableGameObject>(PlayerObjectThrown);
        }

        private void PlayerObjectThrown(ScriptableGameObject objectThrown)
        {
            if(objectThrown != null)
            {
                // A throw is taken only while awaiting, for an object named Ball, with the player
                // within 300 and the sim on screen. It resets the reaction delay and the target
                // for the new run.
                if (state == PlayBallState.AWAITING_THROW && objectThrown.Name == "Ball" && sim.IsPlayerVisible(300f) == true && sim.IsOnScreen() == true)
                {
                    nearestBall = objectThrown;
                    state = PlayBallState.GETTING_BALL;
                    ReactionFrames = 20;
                    setTarget = false;
                }
            }
        }


        public override string ToString()
        {
            return "PlayBall: State: " + state.ToString();
        }

        public override void Update()
        {
            switch(state)
            {
                case PlayBallState.AWAITING_THROW:
                    if(setTarget == false)
                    {
                        // The waiting spot is 50 units from the player's centre on the sim's side,
                        // using the same direction maths as the return target.
                        Vector2 dirFromPlayer = GameStatePlayGame.player.MovementComp.Centre - sim.moveComp.Centre;
                        dirFromPlayer.Normalize();
                        nearPlayer = GameStatePlayGame.player.MovementComp.Centre - dirFromPlayer * 50;
                        setTarget = true;
                    }

                    // Measured from moveComp.Position. The spot is recomputed only after arriving
                    // within 5, and only if the player is then beyond 160.
                    if(Vector2.Distance(sim.moveComp.Position, nearPlayer) < 5)
                    {
                        if(sim.IsPlayerVisible(160f) == false)
                        {
                            setTarget = false;
                        }
                    }

                    sim.Move((int)nearPlayer.X, (int)nearPlayer.Y);
                    // Turns to face the player only on frames without movement.
                    if(sim.moveComp.MovedThisFrame == false)
                    {
                        sim.moveComp.TurnToFaceObject(GameStatePlayGame.player.MovementComp.Centre);
                    }
                    break;
                case PlayBallState.GETTING_BALL:
                    if(ReactionFrames == 0)
                    {
                        sim.Move(nearestBall.Location.X + 5, nearestBall.Location.Y + 5);

                        // if he reached it, then go('get') to the player
                        if (nearestBall.Location.Contains(sim.moveComp.Location.Center))
                        {
                            // Arrival here needs the ball's rectangle to contain the sim's centre,
                            // which is stricter than the overlap test the cat uses.
                            state = PlayBallState.RETURNING_BALL;
                        }
                    }
                    else
                    {
                        ReactionFrames -= 1;
                    }
                    break;
                case PlayBallState.RETURNING_BALL:
                    if(setTarget == false)
                    {
                        Vector2 dirFromPlayer = GameStatePlayGame.player.MovementComp.Centre - sim.moveComp.Centre;
                        dirFromPlayer.Normalize();
                        nearPlayer = GameStatePlayGame.player.MovementComp.Centre - dirFromPlayer * 50;
                        setTarget = true;
                    }

                    sim.Move((int)nearPlayer.X, (int)nearPlayer.Y);

                    // carry the ball along
                    if(nearestBall != null)
                    {
                        nearestBall.UpdateLocation(sim.GetCarryObjectPoint());
                    }

                    // A looser 20-unit arrival test than the 5 used while waiting.
                    if (Vector2.Distance(sim.moveComp.Position, nearPlayer) < 20)
                    {
                        if (sim.IsPlayerVisible(160f) == false)
                        {
                            setTarget = false;
                        }
                    }

                    // Within 80 of the player the dog goes back to waiting and can accept a new
                    // throw; the ball stays where it was last carried.
                    if(sim.IsPlayerVisible(80f) == true)
                    {
                        setTarget = false;
                        state = PlayBallState.AWAITING_THROW;
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// Cat version of ball play: after a throw it chases the ball and bats it along its facing
    /// direction. No state leads back to AWAITING_THROW, so after one accepted throw it keeps
    /// alternating between chasing and hitting.
    /// </summary>
    public class SimOrder_CatPlayBall : SimOrder
    {
        ScriptableGameObject nearestBall = null;
        enum PlayBallState { AWAITING_THROW, GETTING_BALL, HITTING_BALL }
        private PlayBallState state = PlayBallState.AWAITING_THROW;

        private bool setTarget = false;

        int ReactionFrames = 20;

        Vector2 nearPlayer = Vector2.Zero;

        public SimOrder_CatPlayBall()
        {
            GameStatePlayGame.player.ThrownObject += new Action<ScriptableGameObject>(PlayerObjectThrown);
        }

        private void PlayerObjectThrown(ScriptableGameObject objectThrown)
        {
            if (objectThrown != null)
            {
                if (state == PlayBallState.AWAITING_THROW && objectThrown.Name == "Ball" && sim.IsPlayerVisible(300f) == true && sim.IsOnScreen() == true)
                {
                    nearestBall = objectThrown;
                    state = PlayBallState.GETTING_BALL;
                    ReactionFrames = 20;
                    setTarget = false;
                }
            }
        }

        public override string ToString()
        {
            return "PlayBall: State: " + state.ToString();
        }

        public override void Update()
        {
            switch (state)
            {
                case PlayBallState.AWAITING_THROW:

                    if (setTarget == false)
                    {
                        Vector2 dirFromPlayer = GameStatePlayGame.player.MovementComp.Centre - sim.moveComp.Centre;
                        dirFromPlayer.Normalize();
                        nearPlayer = GameStatePlayGame.player.MovementComp.Centre - dirFromPlayer * 50;
                        setTarget = true;
                    }

                    if (Vector2.Distance(sim.moveComp.Position, nearPlayer) < 5)
                    {
                        if (sim.IsPlayerVisible(160f) == false)
                        {
                            setTarget = false;
                        }
                    }

                    sim.Move((int)nearPlayer.X, (int)nearPlayer.Y);

                    if (sim.moveComp.MovedThisFrame == false)
                    {
                        sim.moveComp.TurnToFaceObject(GameStatePlayGame.player.MovementComp.Centre);
                    }
                    break;
                case PlayBallState.GETTING_BALL:
                    if (ReactionFrames == 0)
                    {
                        sim.Move(nearestBall.Location.X + 5, nearestBall.Location.Y + 5);

                        // if he reached it, then push it away
                        if (nearestBall.Location.Intersects(sim.moveComp.Location))
                        {
                            // Overlap of the two rectangles is enough to start a hit.
                            state = PlayBallState.HITTING_BALL;
                        }
                    }
                    else
                    {
                        ReactionFrames -= 1;
                    }
                    break;
                case PlayBallState.HITTING_BALL:
                    // push it away in the direction the cat is facing by a small amount
                    nearestBall.PushAround(sim.moveComp.FacingDirection, BaseGame.randgenerator.Next(5, 30), null);
                    state = PlayBallState.GETTING_BALL;
                    // Pause before the next chase: when Next(500) draws 1 the cat waits 400
                    // frames, otherwise Next(30) frames, so long pauses are rare.
                    ReactionFrames = BaseGame.randgenerator.Next(500) == 1 ? 400 : BaseGame.randgenerator.Next(30);
                    break;
            }
        }
    }
}
