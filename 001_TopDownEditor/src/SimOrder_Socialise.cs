/*
 * Moves a sim in a random walk on one fixed level. Each new target is a random offset of up to 200
 * from the last, retried until navigable, then snapped to a tile centre. A fresh target is drawn
 * once the sim arrives or stalls on the way. nextWanderLoc is the state shared by Update,
 * ChooseNewWanderPoint, AdjustToLevelLoad and the debug drawing. Init also stores a random index
 * into LevelRoutes in route.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MonoProtoFramework;
using System;
using System.Collections.Generic;
using TopDownEditor.NewUI.Screens;
namespace TopDownEditor
{
    public class SimOrder_Socialise : SimOrder
    {
        private Point nextWanderLoc;

        /// <summary>
        /// Init overwrites this with 200 for every sim.
        /// </summary>
        public int Distance = 15;

        public int BreakTime = 0;

        private int CurrentLevelToExplore;

        private int stepThroughLevels = -1;

        private int route;

        /// <summary>
        /// Each inner list is an ordered route, and a level may appear in it more than once.
        /// </summary>
        internal static List<List<LevelLookup>> LevelRoutes = new List<List<LevelLookup>>()
        {
            new List<LevelLookup>() { 
                LevelLookup.North_Gate,
                LevelLookup.Cuckoo_Wood,
                LevelLookup.Cowpat_Farm,
                LevelLookup.Candlewych_Cottage,
                LevelLookup.Candlewych_West,
                LevelLookup.Candlewych_Village,
                LevelLookup.Festival_Green },

            new List<LevelLookup>() { 
                LevelLookup.Druidas_Cross,
                LevelLookup.Testy_Acres,
                LevelLookup.Druidas_Cross,
                LevelLookup.Candlewych_Village,
                LevelLookup.Festival_Green,
                LevelLookup.Burial_Grounds,
                LevelLookup.Candlewych_West },

            new List<LevelLookup>() {
                LevelLookup.Druidas_Cross,
                LevelLookup.Candlewych_Village,
                LevelLookup.Candlewych_West,
                LevelLookup.Candlewych_Cottage,
                LevelLookup.Candlewych_West,
                LevelLookup.Cowpat_Farm
            },
        };

        public SimOrder_Socialise() : base()
        {

        }
        public override void Init(ScriptSimBase sim, object inObject)
        {
            base.Init(sim, inObject);
            // A non-zero target from SetStartPoint survives Init; otherwise the walk starts at the
            // sim's centre.
            if (nextWanderLoc == Point.Zero)
                nextWanderLoc = sim.moveComp.Location.Center;

            Distance = 200;

            route = BaseGame.randgenerator.Next(LevelRoutes.Count);
        }

        public override SimActivity GetActivity()
        {
            return SimActivity.SOCIALISE;
        }

        internal override int GetLevelForOrder()
        {
            // The order always names the same level, whichever route was picked.
            return 34;
        }

        internal override void FamilyOrderCompleteAwards()
        {
            FamilyOrders_Orders.OrderEffects[FamilyOrders_Orders.Orders.KidsSocialise].RewardCompletion(sim, false);
        }

        public override string ToString()
        {
            return "Socialise";
        }

        internal override void DrawDebug(BaseGame game)
        {
            game.DrawColoredRectangle(new Rectangle(nextWanderLoc, new Point(4, 4)), Color.Plum);
            game.DrawLine(Color.White, sim.moveComp.Centre, nextWanderLoc.ToVector2());
        }

        internal override void AdjustToLevelLoad()
        {
            // A target from the previous map may not be navigable here, so it resets to the sim's
            // current position.
            if (!TopDownMap.IsValidNavPosition(nextWanderLoc.X, nextWanderLoc.Y))
                nextWanderLoc = sim.moveComp.Location.Center;
        }

        public void SetStartPoint(Point startpoint)
        {
            nextWanderLoc = startpoint;
        }

        public void SetBreakTime(int pauseTime)
        {
            BreakTime = pauseTime;
        }

        public override void Update()
        {
            if (GameStatePlayGame.levelTransitioning)
                return;

            if (!sim.moveComp.Location.Contains(nextWanderLoc))
            {
                if (sim.Destination == nextWanderLoc)
                {
                    // && binds before ||, so a new target is drawn if the sim has a route yet did
                    // not move this frame, or if routing failed.
                    if (sim.moveComp.HasRouteToDestination && !sim.moveComp.MovedThisFrame || sim.moveComp.FailedRoute)
                    {
                        ChooseNewWanderPoint();
                        return;
                    }
                }

                sim.Move(nextWanderLoc.X, nextWanderLoc.Y, SimMovementPathingType.Steering);
            }
            else
            {
                ChooseNewWanderPoint();
            }
        }

        private void ChooseNewWanderPoint()
        {

            if (GameStatePlayGame.levelTransitioning)
                return;


            // Next excludes its upper bound, so with Distance 200 each offset falls in -200..199.
            Point newWanderLoc = new Point(nextWanderLoc.X + BaseGame.randgenerator.Next(-Distance, Distance),
                            nextWanderLoc.Y + BaseGame.randgenerator.Next(-Distance, Distance));
            int trys = 10;
            // After ten rerolls without a navigable point the target is left unchanged, and a
            // later call tries again.
            while (!GameStatePlayGame.currentMap.IsNavigable(newWanderLoc))
            {
                newWanderLoc.X = nextWanderLoc.X + BaseGame.randgenerator.Next(-Distance, Distance);
                newWanderLoc.Y = nextWanderLoc.Y + BaseGame.randgenerator.Next(-Distance, Distance);
                trys--;
                if (trys == 0)
                    return;
            }

            // The round trip through tile coordinates puts the target at the centre of its tile.
            Point tilePoint = TopDownMap.ToTilePoint(newWanderLoc);
            Rectangle newloc = new Rectangle(TopDownMap.ToWorldPoint(tilePoint, false),
                new Point(TopDownMap.ACTUAL_TILE_SIZE));

            Point dir = newloc.Center;

            nextWanderLoc = dir;
        }
    }
}
