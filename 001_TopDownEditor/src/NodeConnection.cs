/*
 * Finds the shortest chain of levels between two map levels, counting each level exit as one step.
 * A Dijkstra-style pass fills a NodeConnection record per level with its hop count and the level
 * it was reached from. The route is then read backwards from the end level. Hidden levels, mine
 * exits and scripted exits are filtered out while links are followed.
 */
using MonoProtoFramework;
using System.Collections.Generic;
using System.Diagnostics;
namespace TopDownEditor
{
    [DebuggerDisplay("Connection=({connectingLevelID}):{Distance}:{Calculated}")]
    public class NodeConnection
    {
        /// <summary>
        /// Hops from the start level. 0 means not reached yet, and it is also the value the start
        /// level keeps.
        /// </summary>
        public double Distance;
        public bool Calculated;
        /// <summary>
        /// The level this one was reached from on the best route found so far; -1 means none.
        /// </summary>
        public int connectingLevelID = -1;

        /// <summary>
        /// Returns the levels to walk through in order, leaving out startLevelID and ending with
        /// endLevelID. For A to B to C, a route from A to C gives [B, C]. If the end can't be
        /// reached, the list holds only endLevelID; if start equals end, it is empty. startLevelID
        /// must be a key of MapLookup.
        /// </summary>
        public static List<int> CalculateMapNodeRoute(OverviewMapSelector overview, int startLevelID, int endLevelID, bool includeHidden, bool excludeMines)
        {
            //setup Calculations
            Dictionary<int, NodeConnection> all_paths = new Dictionary<int, NodeConnection>();
            for (int i = 0; i < overview.allMaps.Count; i++)
            {
                if (includeHidden || !overview.allMaps[i].HiddenMap)
                {
                    all_paths.Add(overview.allMaps[i].UniqueID, new NodeConnection());
                }
            }

            int currentlvlid = startLevelID;
            double currentdist = 0;
            //Cycle through levels
            for (int x = 0; x < all_paths.Count; x++)
            {
                //Check all connections from this level
                foreach (ScriptObject_LevelExit link in overview.MapLookup[currentlvlid].LevelLinks)
                {
                    if (all_paths.ContainsKey(link.DestinationID))
                    {
                        // When excludeMines is set, UNLOCKABLE exits and exits not marked
                        // ValidNPCExit are both skipped.
                        if (!excludeMines || link.exitType != LevelExitType.UNLOCKABLE)
                        {
                            if (!excludeMines || link.ValidNPCExit)
                            {
                                // Skipping links back to the start keeps its Distance at 0, so it
                                // is never picked as the next level.
                                if (link.DestinationID != startLevelID)
                                {
                                    if (IsValidRoute(link))
                                    {
                                        if (all_paths[link.DestinationID].Distance == 0 || 1 + currentdist < all_paths[link.DestinationID].Distance)
                                        {
                                            all_paths[link.DestinationID].connectingLevelID = currentlvlid;
                                            all_paths[link.DestinationID].Distance = 1 + currentdist;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                // The start level is missing from all_paths when it is hidden and includeHidden is
                // false.
                if (all_paths.ContainsKey(currentlvlid))
                {
                    all_paths[currentlvlid].Calculated = true;
                }
                //Find closest to start not claculated
                double smallestdist = -1;
                foreach (KeyValuePair<int, NodeConnection> p in all_paths)
                {
                    if (!p.Value.Calculated)
                    {
                        if (p.Value.Distance != 0)
                        {
                            // Picks the unprocessed, reached level with the smallest distance;
                            // because of <=, a later tie wins. If none is left, currentlvlid stays
                            // put and its links are re-checked with no change.
                            if (smallestdist == -1 || p.Value.Distance <= smallestdist)
                            {
                                currentlvlid = p.Key;
                                smallestdist = p.Value.Distance;
                                currentdist = smallestdist;
                            }
                        }
                    }
                }
            }

            //Generate route
            int currentid = endLevelID;
            List<int> Route = new List<int>();

            while (currentid != startLevelID)
            {
                Route.Insert(0, currentid);
                if (all_paths.ContainsKey(currentid) && all_paths[currentid].connectingLevelID != -1)
                {
                    int originalid = currentid;
                    currentid = all_paths[currentid].connectingLevelID;
                    // Removing each visited entry makes a loop in connectingLevelID end in the
                    // fallback branch instead of repeating.
                    all_paths.Remove(originalid);
                }
                else
                {
                    Route.Clear();
                    Route.Add(endLevelID);
                    return Route;
                }
            }
            return Route;
        }

        /// <summary>
        /// Non-SCRIPTED exits always pass. A SCRIPTED exit passes only toward level 19, and then
        /// only in the editor or once the save shows the player entered sandbox.
        /// </summary>
        private static bool IsValidRoute(ScriptObject_LevelExit link)
        {
            if(link.exitType != LevelExitType.SCRIPTED)
            {
                return true;
            }
            //The editor needs to be able to get to sandbox
            if (link.DestinationID == 19 && GameStateGameModeEditor.IsInEditor)
            {
                return true;
            }

            return link.DestinationID == 19 && GameStatePlayGame.saveData.PlayerData.EnteredSandbox;
        }
    }
}
