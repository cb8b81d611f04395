/*
 * Helper methods for sim AI. They check whether a sim is following or being ridden, pick random
 * offsets and navigable random points, read the frame's delta time and test a sim's sleep window.
 * They also search for pickupable objects near a sim, filter the active sims in the current level
 * and find a home's position. The pickupable searches take a list from AI.BehaviourTreeUtility and
 * filter it in place. The Try variants then pick one random entry and give that list back to
 * GlobalObjectPool. GetActiveSimsOnCurrentLevel also rents its result list from the pool.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using System;
using System.Collections.Generic;
using static TopDownEditor.GameStatePlayGame;
using TopDownEditor;

namespace TopDownEditor
{
    public static class AIUtility
    {
        /// <summary>
        /// Returns true when the sim's personality has been told to follow, or when the player is
        /// riding this sim. A sim with no personality can still pass through the riding check.
        /// </summary>
        public static bool IsRiddenOrFollowing(ScriptSimBase sim)
        {
            if (sim.Personality != null && sim.Personality.ToldToFollow)
                return true;

            if ((GameStatePlayGame.player.RidingThis == sim))
                return true;

            return false;
        }

        /// <summary>
        /// The upper bound of Next is exclusive, so passing amount+1 makes both ends reachable:
        /// amount 3 gives each coordinate in -3..3.
        /// </summary>
        public static Point GetRandomOffset(int amount)
        {
            return new Point(BaseGame.randgenerator.Next(-amount, amount + 1), BaseGame.randgenerator.Next(-amount, amount + 1));
        }

        public static bool TryGetRandomValidPoint(Point source, int range, out Point result)
        {
            // Unlike GetRandomOffset, the upper bound here stays exclusive, so range 4 gives
            // offsets -4..3 on each axis. With range 0, Next(0,0) returns 0 and result is source
            // itself.
            Point offset = new Point(BaseGame.randgenerator.Next(-range, range), BaseGame.randgenerator.Next(-range, range));
            result = source + offset;

            // The random point's tile is navigable, so the point is returned unchanged, in world
            // coordinates.
            if (TopDownMap.IsValidNavPosition(TopDownMap.ToTilePoint(result)))
            {
                return true;
            }

            // Otherwise the search falls back to the valid tile nearest the random point. Result
            // becomes that tile converted back to a world point, plus a jitter of up to a quarter
            // tile.
            if (TopDownMap.TryGetNearestValidTile(result, out Point newResult))
            {
                result = TopDownMap.ToWorldPoint(newResult, true) + GetRandomOffsetFromTileCenter();
                return true;
            }

            // When false is returned, result still holds the unvalidated random point.
            return false;
        }

        public static Point GetRandomOffsetFromTileCenter()
        {
            // The jitter is inclusive on both ends and uses integer division, so a tile size of 64
            // gives -16..16 on each axis.
            return GetRandomOffset(TopDownMap.ACTUAL_TILE_SIZE / 4);
        }

        public static float GetDeltaS()
        {
            // Returns 0 before any GameTime has been recorded, so time-scaled updates do nothing
            // instead of dereferencing null.
            if (GameStatePlayGame.GameTime == null)
                return 0;
            return (float)GameStatePlayGame.GameTime.ElapsedGameTime.TotalSeconds;
        }

        /// <summary>
        /// Are we in-between sleep and rise time
        /// </summary>
        /// <param name="sim"></param>
        /// <returns></returns>
        public static bool IsSimSleepTime(ScriptSimBase sim)
        {
            // The window wraps past midnight: with SleepTime 22 and RiseTime 6, times 23 and 3
            // both count as sleep time, while 12 does not.
            if (TimeOfDay >= sim.SleepTime || TimeOfDay < sim.RiseTime)
                return true;

            return false;
        }

        public static List<PickupableObject> GetPickupableObjectsWithinDistance(ScriptSimBase sim, ItemLookup lookup, float range, bool checkReserved = false)
        {
            //first get all on current map (exclude the localisation check)
            List<PickupableObject> objs = AI.BehaviourTreeUtility.GetPickupableObjectsOnCurrentMap(lookup);

            // The loop walks backwards so that RemoveAt does not shift entries that are still to
            // be visited.
            for (int i = objs.Count - 1; i >= 0; i--)
            {
                PickupableObject obj = objs[i];

                float distance = Vector2.Distance(obj.Location.Center.ToVector2(), sim.moveComp.Location.Center.ToVector2());
                // An object is dropped if it is reserved (checked only when checkReserved is set),
                // if its center is farther than range from the sim's center, or if its center is
                // not a navigable position.
                if ((checkReserved && obj.ReservedBySim != null) || distance > range || !TopDownMap.IsValidNavPosFromWorldPos(obj.Location.Center))
                    objs.RemoveAt(i);
            }

            return objs;
        }

        /// <summary>
        /// Returns true if success
        /// </summary>
        /// <param name="sim"></param>
        /// <param name="lookup"></param>
        /// <param name="range"></param>
        /// <param name="obj"></param>
        /// <param name="checkReserved"></param>
        /// <returns></returns>
        public static bool TryGetPickupableObjectWithinDistance(ScriptSimBase sim, ItemLookup lookup, float range, out PickupableObject obj, bool checkReserved = false)
        {
            // The filtered list is used only to pick one entry. It goes back to GlobalObjectPool
            // on both paths, and the random pick is read before that return.
            List<PickupableObject> objs = GetPickupableObjectsWithinDistance(sim, lookup, range, checkReserved);

            obj = null;

            if(objs.Count == 0)
            {
                GlobalObjectPool.Return(objs);
                return false;
            }

            //now we have found something, pull out a random instance
            obj = objs.GetRandomItem();

            //push back to the pool
            GlobalObjectPool.Return(objs);
            return true;
        }

        /// <summary>
        /// Filters the same way as the ItemLookup overload, but selects objects by
        /// PreferredTypeCheck. When checkCanEat is set, it also removes objects no one can eat
        /// before any distance is measured.
        /// </summary>
        public static List<PickupableObject> GetPickupableObjectsWithinDistance(ScriptSimBase sim, PreferredTypeCheck preferredTypeCheck, float range, bool checkReserved = false, bool checkCanEat = false)
        {
            //first get all on current map (exclude the localisation check)
            List<PickupableObject> objs = AI.BehaviourTreeUtility.GetPickupableObjectsOnCurrentMap(preferredTypeCheck);

            for (int i = objs.Count - 1; i >= 0; i--)
            {
                PickupableObject obj = objs[i];

                //skip if there's no one that can eat it
                if (checkCanEat && !obj.CanSomeoneEat)
                {
                    objs.RemoveAt(i);
                    continue;
                }

                float distance = Vector2.Distance(obj.Location.Center.ToVector2(), sim.moveComp.Location.Center.ToVector2());
                if ((checkReserved && obj.ReservedBySim != null) || distance > range || !TopDownMap.IsValidNavPosFromWorldPos(obj.Location.Center))
                    objs.RemoveAt(i);
            }

            return objs;
        }

        /// <summary>
        /// Returns true if success
        /// </summary>
        /// <param name="sim"></param>
        /// <param name="preferredTypeCheck"></param>
        /// <param name="range"></param>
        /// <param name="obj"></param>
        /// <param name="checkReserved"></param>
        /// <param name="checkCanEat"></param>
        /// <returns></returns>
        public static bool TryGetPickupableObjectWithinDistance(ScriptSimBase sim, PreferredTypeCheck preferredTypeCheck, float range, out PickupableObject obj, bool checkReserved = false, bool checkCanEat = false)
        {
            // Passes checkCanEat through, so the random pick comes only from edible objects when
            // that is requested.
            List<PickupableObject> objs = GetPickupableObjectsWithinDistance(sim, preferredTypeCheck, range, checkReserved, checkCanEat);

            obj = null;

            if (objs.Count == 0)
            {
                GlobalObjectPool.Return(objs);
                return false;
            }

            //now we have found something, pull out a random instance
            obj = objs.GetRandomItem();

            //push back to the pool
            GlobalObjectPool.Return(objs);
            return true;
        }

        public static List<T> GetActiveSimsOnCurrentLevel<T>(Func<T, bool> condition = null, ScriptSimBase exclude = null) where T : ScriptSimBase
        {
            // The caller receives a list rented from GlobalObjectPool<List<T>>.
            List<T> response = GlobalObjectPool<List<T>>.Rent();

            // Filters in order: the sim must be active, must not be the excluded sim, must be of
            // type T and must pass condition. A null condition accepts every active sim of type T.
            foreach(ScriptSimBase sim in SpatialWorld.GetSimsInLevel())
            {
                if (sim.Active)
                {
                    if(sim != exclude)
                    {
                        if (sim is T t)
                        {
                            if(condition == null || condition(t))
                            {
                                response.Add(t);
                            }
                        }
                    }
                }
            }

            return response;
        }

        public static bool TryGetHomePosition(int homeID, out Point position)
        {
            position = new Point();
            // A MonumentStone is preferred, and a Postbox is looked up only when the home has
            // none. On failure, position stays at (0,0).
            InteractableObject obj = GameStatePlayGame.FindInteractableOfTypeForHomeID(InteractType.MonumentStone, homeID);

            if(obj == null)
            {
                obj = GameStatePlayGame.FindInteractableOfTypeForHomeID(InteractType.Postbox, homeID);
            }

            if (obj == null)
            {
                return false;
            }

            position = obj.Location.Center;
            return true;
        }
    }
}
