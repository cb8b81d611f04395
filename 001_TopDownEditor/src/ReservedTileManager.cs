/*
 * Lets sims claim single navigable tiles, stored per level so that each tile on a level has at
 * most one holder. A reservation picks a random free navigable tile inside a rectangle, or inside
 * one of the level regions whose names contain given text. When a point is supplied, the regions
 * nearest that point are tried first. Lookups and releases search across every level.
 * TryGetSimReservedTile and UnreserveSim act on the first tile they find for a sim.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using TopDownEditor;

namespace TopDownEditor
{
    public class ReservedTileManager
    {
        /// <summary>
        /// The outer key is a level ID, the inner key a tile coordinate and the value the sim
        /// holding that tile.
        /// </summary>
        public Dictionary<int, Dictionary<Point, ScriptSimBase>> ReservedTiles = new Dictionary<int, Dictionary<Point, ScriptSimBase>>();

        public bool TryGetSimReservedTile(ScriptSimBase sim, out Point tile)
        {
            tile = new Point();
            foreach (var pair in ReservedTiles)
            {
                foreach (var tilePair in pair.Value)
                {
                    if (tilePair.Value == sim)
                    {
                        tile = tilePair.Key;
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Tries to find a region that contains a name, with a spot available in its bounds
        /// </summary>
        /// <param name="sim"></param>
        /// <param name="nameContains"></param>
        /// <param name="tile"></param>
        /// <returns></returns>
        public bool TryReserveInLevelRegions(ScriptSimBase sim, string nameContains, out Point tile, Point? closestTo = null)
        {
            tile = new Point();
            // The region list is given back to GlobalObjectPool on both return paths.
            List<LevelRegion> regions = LevelRegionManager.GetRegionsByLevelName(sim.CurrentLevel, nameContains);

            if (regions.Count == 0)
            {
                GlobalObjectPool.Return(regions);
                return false;
            }

            // Shuffling puts the regions in random order. When closestTo is given, the sort then
            // orders them by distance from that point to each region's center. List.Sort is not
            // stable, so regions at equal distances need not keep their shuffled order.
            regions.Shuffle();

            bool reservedSomewhere = false;

            if(closestTo != null)
            {
                regions.Sort((x, y) => Vector2.Distance(closestTo.Value.ToVector2(), x.Bounds.Center.ToVector2()).CompareTo(
                    Vector2.Distance(closestTo.Value.ToVector2(), y.Bounds.Center.ToVector2())));
            }

            foreach (LevelRegion region in regions)
            {
                // The first region with any free navigable tile wins. If none has one, tile is
                // left at (0,0) by the last failed attempt.
                if (TryReserveInLevelRegion(sim, region, out tile))
                {
                    reservedSomewhere = true;
                    break;
                }
            }

            GlobalObjectPool.Return(regions);

            return reservedSomewhere;
        }

        public bool TryReserveInLevelRegion(ScriptSimBase sim, LevelRegion region, out Point tile)
        {
            if (TryReserveInRect(sim, region.LevelID, region.Bounds, out tile))
            {
                return true;
            }

            return false;
        }

        public bool TryReserveInRect(ScriptSimBase sim, int levelID, Rectangle rect, out Point tile)
        {
            tile = new Point();

            // Creates the level's dictionary the first time that level is used.
            if (!ReservedTiles.TryGetValue(levelID, out Dictionary<Point, ScriptSimBase> reservedTiles))
            {
                reservedTiles = new Dictionary<Point, ScriptSimBase>();
                ReservedTiles.Add(levelID, reservedTiles);
            }

            // Both corner tiles are included in the scan, from the rect's top-left to its
            // Right/Bottom corner.
            Point start = TopDownMap.ToTilePoint(new Point(rect.Left, rect.Top));
            Point end = TopDownMap.ToTilePoint(new Point(rect.Right, rect.Bottom));

            List<Point> availableTiles = GlobalObjectPool<List<Point>>.Rent();
            // The list is cleared because a pooled list may still hold points from an earlier use.
            availableTiles.Clear();

            for (int x = start.X; x <= end.X; x++)
            {
                for (int y = start.Y; y <= end.Y; y++)
                {
                    Point point = new Point(x, y);
                    if (TopDownMap.IsValidNavPosition(point) && !reservedTiles.ContainsKey(point) && !availableTiles.Contains(point))
                        availableTiles.Add(point);
                }
            }

            bool madeReservation = false;
            if (availableTiles.Count > 0)
            {
                madeReservation = true;
                tile = availableTiles.GetRandomItem();
                // The chosen tile is recorded as held by this sim.
                reservedTiles.Add(tile, sim);
            }

            GlobalObjectPool.Return(availableTiles);

            return madeReservation;
        }

        public void UnreserveTile(Point tile)
        {
            foreach (var pair in ReservedTiles)
            {
                // Stops at the first level that held this tile, so the same coordinate reserved on
                // another level is left in place.
                if (pair.Value.Remove(tile))
                    break;
            }
        }

        public void UnreserveSim(ScriptSimBase sim)
        {
            foreach (var pair in ReservedTiles)
            {
                Point? pointToRemove = null;
                foreach (var tilePair in pair.Value)
                {
                    if (tilePair.Value == sim)
                    {
                        pointToRemove = tilePair.Key;
                        // Releases only the sim's first tile, on the first level where it holds
                        // one.
                        break;
                    }
                }

                if (pointToRemove.HasValue)
                {
                    pair.Value.Remove(pointToRemove.Value);
                    break;
                }
            }
        }
    }
}
