/*
 * Moves a sim in a random walk, always on navigable ground. Each target is a random offset from
 * the last, retried until navigable, then snapped to a tile centre. A new target is drawn when the
 * sim reaches the old one or stalls on the way. Separately, Init picks one of the fixed level
 * routes, and GetLevelForOrder steps along it whenever the loaded map is not the current target
 * level. nextWanderLoc is the state shared by Update, ChooseNewWanderPoint, AdjustToLevelLoad and
 * the debug drawing.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MonoProtoFramework;
using System;
using System.Collections.Generic;
using TopDownEditor.NewUI.Screens;

namespace TopDownEditor
{
	public class SimOrder_Explore : SimOrder
	{
		public Point wanderanchor;

		private Point nextWanderLoc;

		/// <summary>
		/// Half-width of the square a new wander target is drawn from; Init raises it to 200 for
		/// NPC sims.
		/// </summary>
		public int Distance = 15;

		public int BreakTime = 0;

		private int CurrentLevelToExplore;

		/// <summary>
		/// Starts at -1 so the first advance lands on the route's first level.
		/// </summary>
		private int stepThroughLevels = -1;

		private int route;

		internal static List<List<LevelLookup>> LevelRoutes = new List<List<LevelLookup>>()
		{
            new List<LevelLookup>() { LevelLookup.Dreamers_Nook,
                LevelLookup.Willowdown_Farm,
                LevelLookup.North_Gate,
                LevelLookup.Candlewych_Village,
                LevelLookup.Cuckoo_Wood,  },

			new List<LevelLookup>() { LevelLookup.Druidas_Cross,
				LevelLookup.Testy_Acres,
				LevelLookup.Crumblechalk_Mine,
				LevelLookup.Testy_Acres,
				LevelLookup.Druidas_Cross,
				LevelLookup.Candlewych_Village,
				LevelLookup.Festival_Green,
                  },

			new List<LevelLookup>() { LevelLookup.Druidas_Cross,
				LevelLookup.Candlewych_Village,
				LevelLookup.Candlewych_West,
				LevelLookup.Candlewych_Cottage,
				LevelLookup.Candlewych_West,
				LevelLookup.Cowpat_Farm
            },


		};

		public SimOrder_Explore() : base()
		{

		}
		public override void Init(ScriptSimBase sim, object inObject)
		{
			base.Init(sim, inObject);
			// A non-zero target, such as one set through SetStartPoint, is kept; otherwise the
			// walk starts from the sim's own centre.
			if (nextWanderLoc == Point.Zero)
				nextWanderLoc = sim.moveComp.Location.Center;
			if (sim is ScriptSim_NPC)
				Distance = 200;

			route = BaseGame.randgenerator.Next(LevelRoutes.Count);
		}

		public override SimActivity GetActivity()
		{
			return SimActivity.EXPLORE;
		}

        internal override int GetLevelForOrder()
        {
			// Each call made while the loaded map differs advances one step. Example: on route 0
			// with a different map loaded, the step goes from -1 to 0 and the target becomes
			// Dreamers_Nook. Past the route's end the step keeps growing, but the last level stays
			// the target.
			if (CurrentLevelToExplore != GameStatePlayGame.GetCurrentMapID())
			{
				stepThroughLevels++;
				if (LevelRoutes[route].Count > stepThroughLevels)
				{
					CurrentLevelToExplore = (int)LevelRoutes[route][stepThroughLevels];
				}
			}

			return CurrentLevelToExplore;
        }

		internal override void FamilyOrderCompleteAwards()
        {
			FamilyOrders_Orders.OrderEffects[FamilyOrders_Orders.Orders.KidsExplore].RewardCompletion(sim, false);
		}

		public override string ToString()
        {
			return "Explore";
        }

		internal override void DrawDebug(BaseGame game)
		{
			game.DrawColoredRectangle(new Rectangle(nextWanderLoc, new Point(4, 4)), Color.Plum);
			game.DrawLine(Color.White, sim.moveComp.Centre, nextWanderLoc.ToVector2());
		}

		internal override void AdjustToLevelLoad()
		{
			// A target left over from the previous map may not be navigable here, so it falls back
			// to where the sim now stands.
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
					// && binds before ||, so a new target is drawn when the sim has a route but
					// did not move this frame, or when routing failed.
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

			// Random.Next excludes its upper bound, so with Distance 15 each offset lies in
			// -15..14.
			Point newWanderLoc = new Point(nextWanderLoc.X + BaseGame.randgenerator.Next(-Distance, Distance),
							nextWanderLoc.Y + BaseGame.randgenerator.Next(-Distance, Distance));
			int trys = 10;
			// After ten rerolls without a navigable point the method returns with the target
			// unchanged, and a later Update calls it again.
			while (!GameStatePlayGame.currentMap.IsNavigable(newWanderLoc))
			{
				newWanderLoc.X = nextWanderLoc.X + BaseGame.randgenerator.Next(-Distance, Distance);
				newWanderLoc.Y = nextWanderLoc.Y + BaseGame.randgenerator.Next(-Distance, Distance);
				trys--;
				if (trys == 0)
					return;
			}

			// Converting to a tile and back, then taking the tile rectangle's centre, puts the
			// target in the middle of its tile.
			Point tilePoint = TopDownMap.ToTilePoint(newWanderLoc);
			Rectangle newloc = new Rectangle(TopDownMap.ToWorldPoint(tilePoint, false),
				new Point(TopDownMap.ACTUAL_TILE_SIZE));

			Point dir = newloc.Center;

			nextWanderLoc = dir;
		}
	}
}
