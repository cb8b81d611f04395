/*
 * Keeps the global list of animals and the spawn points for the current map. NewMap scatters spawn
 * points, then Respawn fills free points that are outside the camera with one kind of animal each,
 * chosen by priority from the surroundings. UpdateAllCritters is called each frame to update every
 * animal and drop the ones flagged for removal. The static helpers sample the map for collision,
 * water, land and interior masks around a position.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using MonoProtoFramework;

namespace TopDownEditor.Critters
{
	class CritterManager
	{
		/// <summary>
		/// Spawr point polygon IDs are not the same as the polygon ID. To make sure they don't clash, they are this
		/// high.
		/// </summary>
		private const int SPAWN_POLYGON_ID = 10000000;
		private const int PointRadius = 150;

		private static Dictionary<int, Vector2> SpawnPoints = new Dictionary<int, Vector2>(256);

		public static List<Critter> Critters = new List<Critter>(64);

		/// <summary>
		/// When we load a new area, assign spawn points.
		/// </summary>
		public static void NewMap()
		{
			// Clearing the animals before the spawn points means no old spawn id stays in use.
			Critters.Clear();
			SpawnPoints.Clear();

			// Add in a lot of spawn points.
			for(int x = 0; x < GameStatePlayGame.currentMap.PixelWidth; x += PointRadius * 2)
			{
				// The grid covers the map's full width and height.
				for(int y = 0; y < GameStatePlayGame.currentMap.PixelHeight; y += PointRadius * 2)
				{
					// Grid cells are 300 pixels apart and each is kept with a 1 in 4 chance if it
					// lies inside CloudBoundary. A 3000 by 1500 map gives 50 cells and about 12
					// points.
					if(BaseGame.randgenerator.Next(4) == 0)
					{
						Vector2 v = new Vector2(x, y);
						if(GameStatePlayGame.currentMap.CloudBoundary.PointInside(v, false))
						{
							// Keys are the insertion count, so ids run in sequence from 0.
							SpawnPoints.Add(SpawnPoints.Count, v);
						}
					}
				}
			}

			Respawn();
		}

		public static void Respawn()
		{
			// No animals spawn in the fae region.
			if(GameStatePlayGame.IsInFaeRegion())
			{
				return;
			}

			// Get the area just around the screen.
			Rectangle cameraArea = BaseGame.CameraWindowRect;
			// Grows the view by 182 pixels on each side; points inside it are skipped, so animals
			// appear out of sight.
			cameraArea.Inflate(PointRadius + 32, PointRadius + 32);
			int spawnCircleRadius = PointRadius - 32;
			foreach(KeyValuePair<int, Vector2> entry in SpawnPoints)
			{
				// Check that nothing is on the spawn points nearby.
				if(!cameraArea.Contains(entry.Value) && !SpawnPointInUse(entry.Key))
				{
					// Randomly pick a spot near the spawn point.
					Vector2 position = entry.Value;
					// Random offset from -118 to 117 on each axis.
					position += new Vector2(
						-spawnCircleRadius + BaseGame.randgenerator.Next(spawnCircleRadius * 2),
						-spawnCircleRadius + BaseGame.randgenerator.Next(spawnCircleRadius * 2));

					// Check for anything that might have an impact on creatures.
					ScriptableGameObject nearby = null;
					float nearestDistance = float.MaxValue;
					foreach(ScriptableGameObject go in GameStatePlayGame.currentMap.GameObjects)
					{
						float d = Vector2.Distance(go.Location.Center.ToVector2(), position);
						// Finds the nearest hide place within 220 pixels; squirrels and hedgehogs
						// need one.
						if(go.critterHidePlaceComp != null && d < 220 && d < nearestDistance)
						{
							nearby = go;
							nearestDistance= d;
						}
					}
					// Priority order: snail, then squirrel, hedgehog, bird, duck and mole. Only
					// one kind is spawned per point per call.
					Vector2 between = Vector2.Zero;
					if(nearby != null)
					{
						between = nearby.Location.Center.ToVector2() - position;
					}

					// Create things based on what is nearby.
					if(Snail.ActiveAtHourStatic(GameStatePlayGame.TimeOfDay, GameStatePlayGame.CURRENT_SEASON)
						&& OnNav(position)
						&& BaseGame.randgenerator.Next(2) == 0
						&& !CollisionNearby(position, 32)
						&& !WaterNearby(position, 32)
						&& !MaskNearby(position, 32, Editor_InteriorMasks.MaskTypes.Interior))
					{
						Snail.Create(Critters, position, entry.Key);
					}
					else
					{
						// Squirrels need a 1 in 4 roll and a mostly horizontal line to the hide
						// place. If any check fails, this falls through to the later kinds.
						if(nearby != null && Squirrel.ActiveAtHourStatic(GameStatePlayGame.TimeOfDay, GameStatePlayGame.CURRENT_SEASON)
							&& BaseGame.randgenerator.Next(4) == 0 && Math.Abs(between.X) > Math.Abs(between.Y))
						{
							// Squirrel is nearby - spawn it if there's nothing in the way.
							if(!CollisionBetween(position, nearby.Location.Center.ToVector2())
								&& !MaskNearby(position, 32, Editor_InteriorMasks.MaskTypes.Interior))
							{
								Critters.Add(new Squirrel(position, nearby, entry.Key));
								continue;
							}
						}
						if(nearby != null && Hedgehog.ActiveAtHourStatic(GameStatePlayGame.TimeOfDay, GameStatePlayGame.CURRENT_SEASON))
						{
							// Hedgehog is nearby - spawn it if there's nothing in the way.
							if(!CollisionBetween(position, nearby.Location.Center.ToVector2())
								&& BaseGame.randgenerator.Next(2) == 0
								&& !MaskNearby(position, 32, Editor_InteriorMasks.MaskTypes.Interior)
								&& !CollisionNearby(position, 100))
							{
								Critters.Add(new Hedgehog(position, nearby, entry.Key));
								continue;
							}
						}
						// Birds need navigable ground, a 1 in 2 roll, no collision or water within
						// 100 pixels, and no interior mask within 800.
						if(Bird.ActiveAtHourStatic(GameStatePlayGame.TimeOfDay, GameStatePlayGame.CURRENT_SEASON)
							&& OnNav(position)
							&& BaseGame.randgenerator.Next(2) == 0
							&& !CollisionNearby(position, 100)
							&& !WaterNearby(position, 100)
							&& !MaskNearby(position, 800, Editor_InteriorMasks.MaskTypes.Interior))
						{
							Bird.CreateSome(Critters, position, entry.Key);
						}
						else if(Duck.ActiveAtHourStatic(GameStatePlayGame.TimeOfDay, GameStatePlayGame.CURRENT_SEASON)
							&& !OnNav(position)
							&& !LandNearby(position, 64))
						{
							// Ducks need an off-nav spot with no land sampled within 64 pixels.
							Duck.CreateSome(Critters, position, entry.Key);
						}
						else if(Mole.ValidPosition(position))
						{
							Critters.Add(new Mole(position, entry.Key));
						}
					}
				}
			}

			// Occasionally add deer to their areas when those are off-screen.
			for(int i = 0; i < GameStatePlayGame.currentMap.InteriorMasks.Count; i++)
			{
				// One id per interior mask; a deer spawns only in a type-128 mask whose bounds are
				// off camera, with a 1 in 25 chance per call.
				int spawnPointId = SPAWN_POLYGON_ID + i;
				if(!SpawnPointInUse(spawnPointId))
				{
					Polygon polygon = GameStatePlayGame.currentMap.InteriorMasks[i];
					if(!BaseGame.CameraWindowRect.Intersects(polygon.Bounds)
						&& polygon.Type == 128
						&& Deer.ActiveAtHourStatic(GameStatePlayGame.TimeOfDay, GameStatePlayGame.CURRENT_SEASON)
						&& BaseGame.randgenerator.Next(25) == 0)
					{
						Critters.Add(new Deer(polygon, spawnPointId));
					}
				}
			}
		}

		/// <summary>
		/// Linear scan; a point stays taken while any animal spawned from it is still alive.
		/// </summary>
		private static bool SpawnPointInUse(int id)
		{
			foreach(Critter critter in Critters)
			{
				if(critter.SpawnPointId == id)
				{
					return true;
				}
			}
			return false;
		}

		public static bool CollisionNearby(Vector2 position, int radius)
		{
			// Tests a square of side 2 × radius centred on the position.
			GameStatePlayGame.currentMap.GetAllCollisionRectanglesInMovementPath(new Rectangle(
				(int)position.X - radius, (int)position.Y - radius, radius * 2, radius * 2), CollisionRectListTemp);
			return CollisionRectListTemp.Count > 0;
		}

		private static bool CollisionToSides(Vector2 position, int radius)
		{
			// Tests a thin horizontal strip: a radius of 100 gives a 200 by 20 rectangle.
			GameStatePlayGame.currentMap.GetAllCollisionRectanglesInMovementPath(new Rectangle(
				(int)position.X - radius, (int)(position.Y - radius * 0.1f), radius * 2, (int)(radius * 0.2f)), CollisionRectListTemp);
			return CollisionRectListTemp.Count > 0;
		}

		private static bool CollisionBetween(Vector2 position, Vector2 target, int radius = 4, int howCloseToTarget = 64)
		{
			// Walks toward the target in 4-pixel steps, testing an 8 by 8 box each time, and stops
			// 64 pixels short. A start already within 64 pixels returns false.
			while(Vector2.Distance(position, target) > howCloseToTarget)
			{
				position += VectorMath.Move(VectorMath.AngleBetween(position, target), Math.Min(Vector2.Distance(position, target), 4f));
				GameStatePlayGame.currentMap.GetAllCollisionRectanglesInMovementPath(new Rectangle(
					(int)position.X - radius, (int)position.Y - radius, radius * 2, radius * 2), CollisionRectListTemp);
				if(CollisionRectListTemp.Count > 0)
				{
					return true;
				}
			}
			return false;
		}

		public static bool OnNav(Vector2 position)
		{
			return GameStatePlayGame.currentMap.IsNavigable(position.ToPoint());
		}

		/// <summary>
		/// Shared result buffer for the collision queries, read straight after each fill.
		/// </summary>
		private static List<Rectangle> CollisionRectListTemp = new List<Rectangle>();

		public static bool WaterNearby(Vector2 position, int radius)
		{
			// Samples rings at 16, 32 and so on below radius, 12 angles each. A radius of 32 tests
			// one ring and 100 tests 6 rings, 72 points.
			for(int i = 16; i < radius; i += 16)
			{
				for(int angle = 0; angle < 360; angle += 30)
				{
					if(GameStatePlayGame.currentMap.IsInWater(position.ToPoint()
						+ VectorMath.Move(MathHelper.ToRadians(angle), i).ToPoint()))
					{
						return true;
					}
				}
			}
			return false;
		}

		public static bool LandNearby(Vector2 position, int radius)
		{
			for(int i = 16; i < radius; i += 16)
			{
				for(int angle = 0; angle < 360; angle += 30)
				{
					if(!GameStatePlayGame.currentMap.IsInWater(position.ToPoint()
						+ VectorMath.Move(MathHelper.ToRadians(angle), i).ToPoint()))
					{
						return true;
					}
				}
			}
			return false;
		}

		public static bool MaskNearby(Vector2 position, int radius, Editor_InteriorMasks.MaskTypes maskType)
		{
			// Rings every 32 pixels from 16, 8 angles each: a radius of 800 gives 25 rings and 200
			// samples, and 32 gives one ring.
			for(int i = 16; i < radius; i += 32)
			{
				for(int angle = 0; angle < 360; angle += 45)
				{
					if(GameStatePlayGame.IsInInteriorMask(position + VectorMath.Move(MathHelper.ToRadians(angle), i),
						maskType, Editor_InteriorMasks.MaskFilter.All))
					{
						return true;
					}
				}
			}
			return false;
		}

		public static void UpdateAllCritters()
		{
			// Runs backward so RemoveAt does not shift entries that have not been visited yet.
			for(int i = Critters.Count - 1; i >= 0; i--)
			{
				Critters[i].UpdateBase();
				if(Critters[i].Remove)
				{
					Critters.RemoveAt(i);
				}
			}
		}
	}
}
