/*
 * Holds one grid tile for the A* search in AStar: its location, its cost from the start and a
 * Manhattan estimate to the goal. The two neighbour generators walk the eight tiles around a node
 * on layer 0 of AStar.MapToNav. Each open tile is yielded either as the instance already in the
 * caller's open set or as a new node, so cost updates land on the stored node. Equality and
 * hashing go by location only, which lets a probe node find its stored twin in the dictionaries.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Microsoft.Xna.Framework;

namespace TopDownEditor
{
        [DebuggerDisplay("Pos:{location}")]
        public class Node
        {
            /// <summary>
            /// X is the column and Y the row; the map's collision array is indexed [Y, X, layer].
            /// </summary>
            public Point location;
            /// <summary>
            /// Cost from the start as set by AStar: 10 per straight step and 14 per diagonal. A
            /// fresh node holds zero until the caller sets it.
            /// </summary>
            public int FromStartToHere;
            /// <summary>
            /// Tile count |dx|+|dy| to the goal; from (2,3) to (5,1) that is 3+2=5.
            /// </summary>
            public int ManDistance;

            /// <summary>
            /// The cost so far plus the estimate to the goal.
            /// </summary>
            public int TotalDistance
            {
                // Example: a node reached by two straight steps and one diagonal (cost 34) that
                // lies 5 tiles from the goal gives 39.
                get { return FromStartToHere + ManDistance; }
            }

            /// <summary>
            /// Numbers nodes in the order they are made, to tell apart nodes of equal cost.
            /// </summary>
            public readonly int lookupUniqueID = nextLookupUniqueID++;
            /// <summary>
            /// Shared by all nodes. Every constructor call, including the probe nodes made in
            /// ExistingOrNew, takes the next number.
            /// </summary>
            private static int nextLookupUniqueID;


            /// <summary>
            /// Incomplete Node with no distance to goal (usefull for storing starting point)
            /// </summary>
            /// <param name="start"></param>
            public Node(Point start)
            {
                // ManDistance stays 0 here. ExistingOrNew fills it in only when the node turns out
                // to be new.
                this.location = start;
            }

            /// <summary>
            /// Make New Node
            /// </summary>
            /// <param name="start"></param>
            /// <param name="goal"></param>
            public Node(Point start, Point goal)
            {
                // AStar builds its start node this way, so its estimate is ready before the first
                // pick.
                this.location = start;
                this.ManDistance = AStar.ManhattanDistance(start, goal);
            }


        /// <summary>
        /// Works like GetNeighbours, but a tile with collision value 5 counts as open, as well as
        /// -1. The method is an iterator, so each tile is checked and looked up only when the
        /// caller asks for the next item; by then it also sees nodes the caller added to the open
        /// set for earlier neighbours.
        /// </summary>
        internal IEnumerable<Node> GetNeighboursIgnoringThrow(Dictionary<Node, Node> existingNodes, Point goal)
        {
            bool left = false;
            bool up = false;
            bool right = false;
            bool down = false;

            // Only layer 0 of the collision array is read.
            int layerDepth = 0;


            /*
             
                                    UP
              
                            up-left | up | up-right
                            left    | none | right
                            down-left | down | down-right  
             
             */


            // Check if i have space to move to the 4 standard directions 
            if (location.X - 1 >= 0)
            {
                // Rows come first in the array, so [Y, X-1] is the tile to the left.
                if (AStar.MapToNav.layerDepthCollision[location.Y, location.X - 1, layerDepth] == -1 || AStar.MapToNav.layerDepthCollision[location.Y, location.X - 1, layerDepth] == 5)
                {
                    left = true;
                    yield return ExistingOrNew(location.X - 1, location.Y, existingNodes, goal);
                }
            }

            if (location.Y - 1 >= 0)
            {
                if (AStar.MapToNav.layerDepthCollision[location.Y - 1, location.X, layerDepth] == -1 || AStar.MapToNav.layerDepthCollision[location.Y - 1, location.X, layerDepth] == 5)
                {
                    up = true;
                    yield return ExistingOrNew(location.X, location.Y - 1, existingNodes, goal);
                }
            }

            // The upper bounds use MapWidth and MapHeight, matching the 0 checks on the low side,
            // so no index leaves the map.
            if (location.X + 1 < AStar.MapToNav.MapWidth)
            {
                if (AStar.MapToNav.layerDepthCollision[location.Y, location.X + 1, layerDepth] == -1 || AStar.MapToNav.layerDepthCollision[location.Y, location.X + 1, layerDepth] == 5)
                {
                    right = true;
                    yield return ExistingOrNew(location.X + 1, location.Y, existingNodes, goal);
                }
            }

            if (location.Y + 1 < AStar.MapToNav.MapHeight)
            {
                if (AStar.MapToNav.layerDepthCollision[location.Y + 1, location.X, layerDepth] == -1 || AStar.MapToNav.layerDepthCollision[location.Y + 1, location.X, layerDepth] == 5)
                {
                    down = true;
                    yield return ExistingOrNew(location.X, location.Y + 1, existingNodes, goal);
                }
            }

            //////// CORNERS            

            // You dont want to be able to pass through cornes but need to check for them
            if (left && up)
            {
                // A diagonal is yielded only when both straight tiles beside it were open, so a
                // path cannot squeeze between two walls that meet at a corner. At (0,0), left and
                // up are false, so the up-left tile is never read and the index stays in range.
                if (AStar.MapToNav.layerDepthCollision[location.Y - 1, location.X - 1, layerDepth] == -1 || AStar.MapToNav.layerDepthCollision[location.Y - 1, location.X - 1, layerDepth] == 5)
                {
                    yield return ExistingOrNew(location.X - 1, location.Y - 1, existingNodes, goal);
                }
            }

            if (right && up)
            {
                if (AStar.MapToNav.layerDepthCollision[location.Y - 1, location.X + 1, layerDepth] == -1 || AStar.MapToNav.layerDepthCollision[location.Y - 1, location.X + 1, layerDepth] == 5)
                {
                    yield return ExistingOrNew(location.X + 1, location.Y - 1, existingNodes, goal);
                }
            }

            if (left && down)
            {
                if (AStar.MapToNav.layerDepthCollision[location.Y + 1, location.X - 1, layerDepth] == -1 || AStar.MapToNav.layerDepthCollision[location.Y + 1, location.X - 1, layerDepth] == 5)
                {
                    yield return ExistingOrNew(location.X - 1, location.Y + 1, existingNodes, goal);
                }
            }

            if (right && down)
            {
                if (AStar.MapToNav.layerDepthCollision[location.Y + 1, location.X + 1, layerDepth] == -1 || AStar.MapToNav.layerDepthCollision[location.Y + 1, location.X + 1, layerDepth] == 5)
                {
                    yield return ExistingOrNew(location.X + 1, location.Y + 1, existingNodes, goal);
                }
            }
        }

        /// <summary>
        /// Open only where the collision value is -1. The order and the corner rule match
        /// GetNeighboursIgnoringThrow: left, up, right, down, then up-left, up-right, down-left,
        /// down-right.
        /// </summary>
        internal IEnumerable<Node> GetNeighbours(Dictionary<Node, Node> existingNodes, Point goal)
        {
            bool left = false;
            bool up = false;
            bool right = false;
            bool down = false;

            int layerDepth = 0;


            /*
             
                                    UP
              
                            up-left | up | up-right
                            left    | none | right
                            down-left | down | down-right  
             
             */


            // Check if i have space to move to the 4 standard directions 
            if (location.X - 1 >= 0)
            {
                if (AStar.MapToNav.layerDepthCollision[location.Y, location.X - 1, layerDepth] == -1)
                {
                    left = true;
                    yield return ExistingOrNew(location.X - 1, location.Y, existingNodes, goal);
                }
            }

            if (location.Y - 1 >= 0)
            {
                if (AStar.MapToNav.layerDepthCollision[location.Y - 1, location.X, layerDepth] == -1)
                {
                    up = true;
                    yield return ExistingOrNew(location.X, location.Y - 1, existingNodes, goal);
                }
            }

            if (location.X + 1 < AStar.MapToNav.MapWidth)
            {
                if (AStar.MapToNav.layerDepthCollision[location.Y, location.X + 1, layerDepth] == -1)
                {
                    right = true;
                    yield return ExistingOrNew(location.X + 1, location.Y, existingNodes, goal);
                }
            }

            if (location.Y + 1 < AStar.MapToNav.MapHeight)
            {
                if (AStar.MapToNav.layerDepthCollision[location.Y + 1, location.X, layerDepth] == -1)
                {
                    down = true;
                    yield return ExistingOrNew(location.X, location.Y + 1, existingNodes, goal);
                }
            }

            //////// CORNERS            

            // You dont want to be able to pass through cornes but need to check for them
            if (left && up)
            {
                // Example: at (3,3) with (2,3) a wall, left is false, so (2,2) and (2,4) are never
                // yielded even when they are open.
                if (AStar.MapToNav.layerDepthCollision[location.Y - 1, location.X - 1, layerDepth] == -1)
                {
                    yield return ExistingOrNew(location.X - 1, location.Y - 1, existingNodes, goal);
                }
            }

            if (right && up)
            {
                if (AStar.MapToNav.layerDepthCollision[location.Y - 1, location.X + 1, layerDepth] == -1)
                {
                    yield return ExistingOrNew(location.X + 1, location.Y - 1, existingNodes, goal);
                }
            }

            if (left && down)
            {
                if (AStar.MapToNav.layerDepthCollision[location.Y + 1, location.X - 1, layerDepth] == -1)
                {
                    yield return ExistingOrNew(location.X - 1, location.Y + 1, existingNodes, goal);
                }
            }

            if (right && down)
            {
                if (AStar.MapToNav.layerDepthCollision[location.Y + 1, location.X + 1, layerDepth] == -1)
                {
                    yield return ExistingOrNew(location.X + 1, location.Y + 1, existingNodes, goal);
                }
            }
        }

        /// <summary>
        /// Builds a probe node to look up the location. When the open set already holds it, the
        /// stored instance comes back with its cost, so the caller's comparison and its update of
        /// FromStartToHere use the stored values. A new node gets its estimate here and a cost of
        /// 0, which the caller overwrites.
        /// </summary>
        private Node ExistingOrNew(int x, int y, Dictionary<Node, Node> existingNodes, Point goal)
        {
            Node result = new Node(new Point(x, y));
            if (existingNodes.ContainsKey(result))
            {
                return existingNodes[result];
            }
            result.ManDistance = AStar.ManhattanDistance(result.location, goal);

            return result;
        }

        /// <summary>
        /// Equality is by location only, so two nodes on the same tile are equal whatever their
        /// costs or IDs.
        /// </summary>
        public override bool Equals(object obj)
        {
            return this.Equals(obj as Node);
        }

        /// <summary>
        /// A null or non-Node argument gives false. The == null check compares references, since
        /// Node defines no operator of its own.
        /// </summary>
        public bool Equals(Node obj)
        {
            if (obj == null)
            {
                return false;
            }
            if (this.location.X == obj.location.X && this.location.Y == obj.location.Y)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Agrees with Equals by using only the location. Collections built with
        /// NodeEqualityComparer use that comparer's hash instead, which agrees on equality.
        /// </summary>
        public override int GetHashCode()
        {
            return location.GetHashCode();
        }
    }
}
