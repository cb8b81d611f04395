/*
 * Keeps a spatial index of the sims on the current map for overlap and area queries. All state is
 * static: CurrentLevel holds those sims in a list and in a SpatialHash, and UpdateSim swaps in an
 * empty level whenever the map ID changes, dropping the old map's sims. UpdateSim registers a sim
 * the first time it sees it and moves it afterwards, ignoring sims on other maps. Queries keep
 * only live, active sims in one shared set that the next query clears, so callers must copy it
 * before querying again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;

namespace TopDownEditor
{
    public class SpatialWorld
    {
        /// <summary>
        /// Ten tiles, the same factor SpatialWorldLevel uses for its hash cell size.
        /// </summary>
        public const int CELL_SIZE_TILES = 10;

        public static HashSet<ScriptSimBase> SharedIntersectingSet = new HashSet<ScriptSimBase>();

        public static SpatialWorldLevel CurrentLevel;

        public static void Clear()
        {
            CurrentLevel = new SpatialWorldLevel(GameStatePlayGame.GetCurrentMapID());
        }

        public static void UpdateSim(ScriptSimBase sim)
        {
            int currentLevel = GameStatePlayGame.GetCurrentMapID();
            // This check runs even for a null sim, so a null call still resets the level after a
            // map change.
            if(CurrentLevel == null || CurrentLevel.LevelID != currentLevel)
            {
                Clear();
            }

            if(sim == null)
            {
                return;
            }
            if(sim.CurrentLevel != GameStatePlayGame.GetCurrentMapID())
            {
                return;
            }

            // First sight creates the entity that RemoveSim and GetIntersectingSims require; later
            // calls move the sim within the hash.
            if(!CurrentLevel.LevelSims.Contains(sim))
            {
                CurrentLevel.AddSim(sim);

                sim.SpatialWorldEntity = new SpatialWorldEntity(sim);
            }
            else
            {
                CurrentLevel.UpdateSim(sim);
            }
        }

        public static void RemoveSim(ScriptSimBase sim)
        {
            if(sim == null)
            {
                return;
            }

            if(sim.SpatialWorldEntity == null)
            {
                return;
            }

            // SpatialWorldEntity is left set, so a later UpdateSim adds the sim again with a fresh
            // entity.
            CurrentLevel.RemoveSim(sim);
        }

        public static HashSet<ScriptSimBase> GetIntersectingSims(ScriptSimBase sim)
        {
            if(sim == null)
            {
                return null;
            }

            if(sim.SpatialWorldEntity == null)
            {
                return null;
            }

            HashSet<ScriptSimBase> Intersects = CurrentLevel.SpatialHash.IntersectsObject(sim);

            // The same set instance is returned by all three queries.
            SharedIntersectingSet.Clear();

            foreach(ScriptSimBase retrievedSim in Intersects)
            {
                if(!retrievedSim.Dead && retrievedSim.Active)
                {
                    SharedIntersectingSet.Add(retrievedSim);
                }
            }

            return SharedIntersectingSet;
        }

        public static HashSet<ScriptSimBase> GetSimsInBounds(Rectangle bounds, ScriptSimBase exclude = null)
        {
            SharedIntersectingSet.Clear();

            HashSet<ScriptSimBase> Intersects = CurrentLevel.SpatialHash.IntersectsRect(bounds, exclude);

            SharedIntersectingSet.Clear();

            foreach(ScriptSimBase retrievedSim in Intersects)
            {
                if(!retrievedSim.Dead && retrievedSim.Active)
                {
                    SharedIntersectingSet.Add(retrievedSim);
                }
            }

            return SharedIntersectingSet;
        }

        public static HashSet<ScriptSimBase> GetSimsInCircle(Point center, int radius, ScriptSimBase exclude = null)
        {
            SharedIntersectingSet.Clear();

            HashSet<ScriptSimBase> Intersects = CurrentLevel.SpatialHash.IntersectsCircle(center, radius, exclude);

            SharedIntersectingSet.Clear();

            foreach(ScriptSimBase retrievedSim in Intersects)
            {
                if(!retrievedSim.Dead && retrievedSim.Active)
                {
                    SharedIntersectingSet.Add(retrievedSim);
                }
            }

            return SharedIntersectingSet;
        }

        public static List<ScriptSimBase> GetSimsInLevel()
        {
            // Returns the live list, dead and inactive sims included.
            return CurrentLevel.LevelSims;
        }
    }

    public class SpatialWorldEntity
    {
        public int LevelID;
        public ScriptSimBase Sim;

        public SpatialWorldEntity(ScriptSimBase sim)
        {
            Sim = sim;
            LevelID = sim.CurrentLevel;
        }

    }

    public class SpatialWorldLevel
    {
        public int LevelID;
        public List<ScriptSimBase> LevelSims = new List<ScriptSimBase>();

        /// <summary>
        /// Cells are ten tiles wide and ten tall.
        /// </summary>
        public SpatialHash<ScriptSimBase> SpatialHash = new SpatialHash<ScriptSimBase>(TopDownMap.ACTUAL_TILE_SIZE * 10, TopDownMap.ACTUAL_TILE_SIZE * 10);

        public SpatialWorldLevel(int levelID)
        {
            LevelID = levelID;
        }

        public void AddSim(ScriptSimBase sim)
        {
            // The list guard avoids duplicate entries; the hash add runs either way.
            if(!LevelSims.Contains(sim))
            {
                LevelSims.Add(sim);
            }

            SpatialHash.AddObject(sim);
        }

        public bool Contains(ScriptSimBase sim)
        {
            // True only when the sim is in both the list and the hash.
            return LevelSims.Contains(sim) && SpatialHash.Contains(sim);
        }

        public void RemoveSim(ScriptSimBase sim)
        {
            LevelSims.Remove(sim);
            SpatialHash.RemoveObject(sim);
        }

        public void UpdateSim(ScriptSimBase sim)
        {
            SpatialHash.UpdateObject(sim);
        }
    }

    /// <summary>
    /// One grid cell of a spatial hash and the objects listed in it.
    /// </summary>
    public class SpatialHashCell<T>
        where T : class, ISpatialHashObject
    {
        public Point Position;

        public List<T> CellObjects { get; set; } = new List<T>();

        public SpatialHashCell(Point position)
        {
            Position = position;
        }
    }
}
