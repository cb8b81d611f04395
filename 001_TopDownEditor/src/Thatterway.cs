/*
 * Guides the player toward their current task with a trail of gold sparkle particles. Begin picks
 * the active task, or the story task if there is none, and works out the destination: an exact
 * point when the task is on the current map, or the exit that links to the task's map. Update runs
 * once per frame and drives a three-state machine: spiral above the player, fly along a tile
 * route, then scatter around the exit. While a trail is running, Update spawns a particle at the
 * current position every one or two frames, and UpdateSprites ages and fades the particles. Reset
 * stops the run but keeps the particles, so the trail fades out instead of vanishing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using TopDownEditor.NewUI.Overlays;

namespace TopDownEditor
{
    class Thatterway
    {
        /// <summary>
        /// Spiral rises around the player until it faces the target, Fly steers from waypoint to
        /// waypoint along the route, and End scatters particles around the level exit.
        /// </summary>
        enum States
        {
            Spiral,
            Fly,
            End
        }

        private States state;
        
        /// <summary>
        /// target is the final destination used for routing and for the heading check;
        /// currentTarget is the jittered waypoint being steered toward while flying.
        /// </summary>
        private Vector2 target;
        private Vector2 position;
        private Vector2 velocity;
        private Vector2 currentTarget;

        /// <summary>
        /// Only set when the task is on another map; while it is null, the End state resets at
        /// once.
        /// </summary>
        private ScriptObject_LevelExit exit;

        private float randomAngle;
        /// <summary>
        /// vertical measures spiral progress and grows by 0.08 per frame; height is the particle
        /// draw height and the amount the spiral is lifted above its anchor.
        /// </summary>
        private float height;
        private float vertical;
        private float currentAngle, rotateDirection;

        /// <summary>
        /// Radius of the random jitter applied to each particle; it grows during Fly and goes back
        /// to 0 on Reset.
        /// </summary>
        private int escapeOffsetRandomiser = 0;
        private int endFrames = 0;

        private bool active;
        /// <summary>
        /// Stack of route points; SetNextTarget pops them, and an empty stack means the last
        /// waypoint is the current one.
        /// </summary>
        private Stack<Point> route;

        private List<SpriteIDraw> sprites;

        private PlayerEntity player => GameStatePlayGame.player;
        private PlayerTaskManager ptm => player.ptm;

        public Thatterway()
        {
            sprites = new List<SpriteIDraw>(128);
        }

        /// <summary>
        /// Resets the thatterway path
        /// </summary>
        private void Reset()
        {
            // The sprites list is deliberately left alone so the existing particles keep fading
            // after a reset.
            active = false;
            state = States.Spiral;
            exit = null;
            height = 32;
            vertical = 0;
            endFrames = 0;

            escapeOffsetRandomiser = 0;
            // rotateDirection is +1 or -1 and mirrors the spiral; randomAngle is a whole number of
            // degrees from 0 to 359, converted to radians.
            rotateDirection = BaseGame.randgenerator.Next(2) == 0 ? 1 : -1;
            randomAngle = MathHelper.ToRadians(BaseGame.randgenerator.Next(360));
        }

        /// <summary>
        /// Initiate the thatterway path
        /// </summary>
        public void Begin()
        {
            Reset();

            GameTask task = null;

            // A task is only picked if it is not completed; the active task is checked before the
            // story task.
            if (ptm.activeTask != null && !ptm.activeTask.IsCompleted)
            {
                task = ptm.activeTask;
            }
            else if (ptm.storyTask != null && !ptm.storyTask.IsCompleted)
            {
                task = ptm.storyTask;
            }

            if(task != null)
            {
                MainOverlay.PinnedTasks.FlashTask(task);

                // The player's centre is the start point that TryGetThatterwayRoute snaps to a
                // tile.
                position = player.MovementComp.Location.Center.ToVector2();

                // A map ID of -1 means the task has no region, so only a banner is shown and the
                // trail stays inactive.
                if (task.GetMapID() == -1)
                {
                    ScreenBannerManager.SetupTextToDisplay(
                        BannerType.ConciseNeutral, 
                        TextManager.Get("ThatterwayNoRegionTitle"), 
                        TextManager.Get("ThatterwayNoRegionDesc"), 3.0, -1, -1, true);
                    return;
                }
                else
                {
                    if (GameStatePlayGame.GetCurrentMapID() == task.GetMapID())
                    {
                        // A zero vector counts as "no exact target", so in either case the player
                        // just gets the in-region banner.
                        if(task.ShouldOnlyLeadToRegion() || task.GetExactThatterwayTarget() == Vector2.Zero)
                        {
                            ScreenBannerManager.SetupTextToDisplay(
                                BannerType.ConciseNeutral,
                                TextManager.Get("ThatterwayInRegionTitle"),
                                TextManager.Get("ThatterwayInRegionDesc"), 3.0, -1, -1, true);
                            return;
                        }
                        target = task.GetExactThatterwayTarget();
                        active = true;

                        //if there is no valid pathway then reset otherwise it gets stuck in the flying state
                        if(!TryGetThatterwayRoute(out route))
                        {
                            Reset();
                            ScreenBannerManager.SetupTextToDisplay(
                                BannerType.ConciseNeutral,
                                TextManager.Get("ThatterwayInRegionTitle"),
                                TextManager.Get("ThatterwayInRegionDesc"), 3.0, -1, -1, true);
                            return;
                        }
                    }
                    else
                    {
                        // On another map the target is the linking exit; the route itself is
                        // worked out only when the spiral ends.
                        exit = GameStatePlayGame.Overview.GetLinkToLevel(GameStatePlayGame.GetCurrentMapID(), task.GetMapID());
                        active = true;

                        task.RequiresSpecificRoute();

                        if (exit != null)
                        {
                            target = exit.Location.Center.ToVector2();
                        }
                        else
                        {
                            ScreenBannerManager.SetupTextToDisplay(BannerType.ConciseError, "Invalid level", "Task trying to point to level " + task.GetMapID(), 3.0, -1, -1, true);
                        }
                    }
                }
            }
            else
            {
                ScreenBannerManager.SetupTextToDisplay(
                    BannerType.ConciseNeutral,
                    TextManager.Get("ThatterwayNoActiveTaskTitle"),
                    TextManager.Get("ThatterwayNoActiveTaskDesc"), 3.0, -1, -1, true);
            }
        }

        /// <summary>
        /// Given the map the player is currently in, get the route for that map from the start position to the end
        /// </summary>
        /// <param name="route">The out returned stack of points representing the path</param>
        /// <returns>If there is a path or not</returns>
        public bool TryGetThatterwayRoute(out Stack<Point> route)
        {
            // route is null on every false return.
            route = null;

            Point startTile;

            //For the starting position, use the player
            if (!TopDownMap.TryGetNearestValidTile(TopDownMap.ToTilePoint(position.ToPoint()), out startTile)) return false;

            Point endTile;

            // Both ends are snapped to the nearest valid tile, and the route is only attempted if
            // both snaps succeed.
            if (!TopDownMap.TryGetNearestValidTile(TopDownMap.ToTilePoint(target.ToPoint()), out endTile)) return false;
            
            route = AStar.CalculateRouteAStar(startTile, endTile, true);
            
            if (route == null) return false;

            return true;
        }

        /// <summary>
        /// Moves the thatterway path
        /// </summary>
        public void Update()
        {
            // Even when inactive, the particles left behind still animate and fade.
            if (!active)
            {
                UpdateSprites();
                return;
            }

            // prevPos is used to work out the spiral's velocity and heading at the moment it hands
            // over to Fly.
            Vector2 prevPos = position;

            //get starting angle
            float targetAngle = VectorMath.AngleBetween(position, target);
            // A particle is spawned every targetFrames frames; End lowers this to 1 once the burst
            // is wide.
            int targetFrames = 2;

            switch(state)
            {
                case States.Spiral:
                    //spiral up and set position above player
                    vertical += 0.08f;

                    // vertical is capped at 1.5π, so the sine rises to 1 after about 20 frames and
                    // settles at -1 after about 59. height therefore goes 80, then up to 112, then
                    // down to 48.
                    float verticalDifferenceFromBase = (float)Math.Sin(Math.Min((float)Math.PI * 1.5f, vertical)) * 32;
                    height = 48 + 32 + verticalDifferenceFromBase;
                    
                    // The angle advances 3 radians per unit of vertical, and the radius
                    // smooth-steps from 0 to 48 as vertical goes from 0 to 5.
                    Vector2 spiral = VectorMath.Move((randomAngle + vertical*3) * rotateDirection, MathHelper.SmoothStep(0, 48, vertical / 5));
                    // Halving Y squashes the circle into an ellipse.
                    spiral *= new Vector2(1, 0.5f);
                    position = new Vector2(player.MovementComp.Location.Center.X - 16, player.MovementComp.Location.Center.Y + 48);
                    position += spiral;

                    position.Y -= height;

                    // Once the climb has bottomed out, the spiral keeps circling until its heading
                    // is within 0.5 radians of the direction to the target, using the raw
                    // difference between the two angles.
                    if (verticalDifferenceFromBase <= -31.9f)
                    {
                        // The velocity is carried over so the flight starts smoothly from the
                        // spiral's motion.
                        velocity = position - prevPos;
                        currentAngle = VectorMath.AngleBetween(prevPos, position);

                        if (Math.Abs(targetAngle - currentAngle) < 0.5)
                        {
                            // The route is recomputed from the spiral's current position, not from
                            // where the player stood when Begin ran.
                            if (!TryGetThatterwayRoute(out route))
                            {
                                Reset();
                                break;
                            }
                            SetNextTarget();
                            state = States.Fly;
                        }
                    }
                    break;

                case States.Fly:
                    // The desired velocity has length 5 and points at the waypoint; each frame the
                    // real velocity eases 4% of the way toward it, which makes the flight curve.
                    Vector2 normalise = currentTarget - position;
                    normalise.Normalize();
                    normalise *= 5;
                    
                    velocity += (normalise - velocity) * 0.04f;

                    position += velocity;

                    //If the distance between the path and its final target is less than 16, end the pathway. Otherwise target a new position when close to the current one
                    if(route != null && route.Count == 0)
                    {
                        // For a target on the same map exit is null, so entering End here simply
                        // resets on the next frame.
                        if (Vector2.Distance(currentTarget, position) < 16)
                        {
                            state = States.End;
                        }
                    }
                    else if(Vector2.Distance(currentTarget, position) < 128)
                    {
                        SetNextTarget();
                    }

                    if (BaseGame.UpdateFrames % 4 == 0)
                    {
                        // Once every 4 frames the jitter grows by 1, up to a cap of 6.
                        escapeOffsetRandomiser = Math.Min(escapeOffsetRandomiser + 1, 6);
                    }

                    break;

                case States.End:

                    //If you can't find a valid exit, reset it and move on
                    if (exit == null)
                    {
                        Reset();
                        break;
                    }

                    // spread grows by 2 per frame up to 156, which is reached on frame 78; after
                    // frame 32 it passes 64, and particles then spawn every frame.
                    float spread = Math.Min(156, endFrames * 2);
                    float angle = 0;

                    targetFrames = spread > 64 ? 1 : 2;
                
                    // The angle points the burst away from the exit; LEFT ends the run, and any
                    // direction not listed keeps an angle of 0.
                    switch(exit.Direction)
                    {
                        case StickDirection.UP:
                            angle = (float)Math.PI / 2;
                            break;
                        case StickDirection.RIGHT:
                            angle = (float)((Math.PI / 2)*3);
                            break;
                        case StickDirection.DOWN:
                            angle = (float)Math.PI;
                            break;
                        case StickDirection.LEFT:
                            Reset();
                            return;
                    }

                    // The burst centre moves 1 pixel per frame along the angle, stopping at 16
                    // pixels.
                    Vector2 offset = VectorMath.Move(angle, Math.Min(16, (float)endFrames));

                    // Half the time (random values 0 and 1 out of 4) the angle turns by ±45° and
                    // spread is divided by 1.75, for example 156 becomes about 89.
                    switch(BaseGame.randgenerator.Next(4))
                    {
                        case 0:
                            angle += (float)Math.PI / 4;
                            spread /= 1.75f;
                            break;
                        case 1:
                            angle -= (float)Math.PI / 4;
                            spread /= 1.75f;
                            break;
                    }

                    // Each frame the position jumps to a random distance in [0, spread) from the
                    // offset exit centre.
                    position = exit.Location.Center.ToVector2() + offset + 
                               VectorMath.Move(angle, BaseGame.randgenerator.Next((int)spread));

                    // The check comes before the increment, so the burst lasts 481 frames.
                    if (endFrames == 480)
                    {
                        Reset();
                    }

                    endFrames += 1;
                    break;
            }

            if (BaseGame.UpdateFrames % targetFrames == 0)
            {
                // Each particle takes the current height and is drawn on the player layer.
                SpriteIDraw particle = new SpriteIDraw("Particles", "sparkle_gold_0", 2f)
                {
                    layer = DrawLayer.PLAYER,
                    height = (int)height
                };

                // A random offset of 10 to 19 makes neighbouring particles fall out of step with
                // each other.
                particle.sprite.SetAnimation("Particles", "sparkle_gold", specifiedOffset: 10 + BaseGame.randgenerator.Next(10));

                // The jitter on each axis lies in [-e, e) for e = escapeOffsetRandomiser; with e =
                // 0 it is always 0.
                particle.sprite.Update(position + new Vector2(-escapeOffsetRandomiser + BaseGame.randgenerator.Next(escapeOffsetRandomiser * 2), 
                    -escapeOffsetRandomiser + BaseGame.randgenerator.Next(escapeOffsetRandomiser * 2)));

                // New particles are appended, so the list runs from oldest to newest, which
                // UpdateSprites relies on.
                sprites.Add(particle);
            }

            UpdateSprites();
        }

        /// <summary>
        /// Removes faded sprites and fades out the finished ones
        /// </summary>
        private void UpdateSprites()
        {
            // Only fully transparent sprites at the front are removed; a transparent sprite behind
            // a visible one waits until the ones ahead of it are gone.
            while(sprites.Count > 0)
            {
                if (sprites[0].sprite.Color.A == 0)
                {
                    sprites.Remove(sprites[0]);
                }
                else break;
            }

            foreach(SpriteIDraw sp in sprites)
            {
                sp.sprite.Update(sp.sprite.drawPosition);

                if(sp.sprite.AnimationEnded())
                {
                    // After its animation ends, a sprite loses 8 from each channel every frame, so
                    // a fully opaque sprite reaches alpha 0 after 32 frames.
                    sp.sprite.Color = new Color(sp.sprite.Color.R - 8,
                        sp.sprite.Color.G - 8, sp.sprite.Color.B - 8, sp.sprite.Color.A - 8);
                }
            }
        }

        /// <summary>
        /// Calculates the target position and pops the next route position
        /// </summary>
        private void SetNextTarget()
        {
            // With no route there is nothing to follow, so the run stops.
            if (route == null)
            {
                Reset();
                return;
            }

            currentTarget = route.Pop().ToVector2();

            // The popped point is shifted by -32 on each axis and then gets 0 to 63 added, giving
            // jitter in [-32, 31].
            currentTarget += new Vector2(-32, -32);
            currentTarget += new Vector2(BaseGame.randgenerator.Next(64), 
                BaseGame.randgenerator.Next(64));

            // The last waypoint is replaced by the exact exit centre so the End burst lines up
            // with it.
            if (route.Count == 0 && exit != null) currentTarget = exit.Location.Center.ToVector2();
        }

        /// <summary>
        /// Adds the sprites to the given list
        /// </summary>
        /// <param name="list">List of draw objects that are going to be drawn</param>
        public void AddDrawObjects(List<IDraw> list)
        {
            list.AddRange(sprites);
        }
    }
}
