using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using MonoProtoFramework;

namespace TopDownEditor
{
    /// <summary>
    /// A* on MapToNav. MapToNav must be set before any route is asked for. Collision is indexed [Y,
    /// X, layer].
    /// </summary>
    class AStar
    {
        // Note: Drawn from https://en.wikipedia.org/wiki/A*_search_algorithm#Description
        public static TopDownMap MapToNav;
        /// <summary>
        /// Returns the cells from start to goal, start on top of the stack. Returns null when the
        /// goal is blocked or cannot be reached. Value 5 counts as passable only when
        /// ignoreThrowCollision is set.
        /// </summary>
        public static Stack<Point> CalculateRouteAStar(Point start, Point goal, bool ignoreThrowCollision = false)
        {
            // If goal is in a wall
            int layerDepth = 0;
            // The goal bounds are not checked, so a goal outside the map throws.
            if (MapToNav.layerDepthCollision[goal.Y, goal.X, layerDepth] != -1)
            {
                if (!ignoreThrowCollision || MapToNav.layerDepthCollision[goal.Y, goal.X, layerDepth] != 5)
                    return null;
            }

            // Set of already evaluated nodes - a HashSet, so we don't evaluate the same square multiple times
            // Note: it needs to be initialized with the equality comparer, otherwise it calls RefernceEquals and will never contain already evaluated nodes (wtf...)
            HashSet<Node> alreadyEvaluatedNodes = new HashSet<Node>(new NodeEqualityComparer());

            // Set of unevaluated nodes - a dictionary. Why a dictionary? Because we need to be able to do fast lookups when traversing square neighbours. A HashSet only allows gets (unless I am missing something)
            Dictionary<Node, Node> openSet = new Dictionary<Node, Node>(new NodeEqualityComparer());

            // Initialize the start node
            Node source = new Node(start, goal);
            openSet.Add(source, source);

            // Dictionary of each square and where we got it from in the most optimal route we found at the moment. We use a HashSet since it allows us to do fast lookups
            Dictionary<Node, Node> cameFrom = new Dictionary<Node, Node>(new NodeEqualityComparer());

            // add to open list
            while (openSet.Count > 0)
            {
                Node current = GetBestNode(openSet, alreadyEvaluatedNodes, goal);

                // Reached is tested when the node is picked, not when it is found, so the first
                // route taken has already beaten the others in the open set.
                if (current.location == goal)
                    return reconstruct_path(cameFrom, current);


                openSet.Remove(current);
                alreadyEvaluatedNodes.Add(current);

                if (ignoreThrowCollision)
                {
                    foreach (Node neighbour in current.GetNeighboursIgnoringThrow(openSet, goal))
                    {
                        if (alreadyEvaluatedNodes.Contains(neighbour))
                            continue;

                        // A straight step costs 10 and a diagonal 14, roughly 10 times the square
                        // root of 2.
                        int distanceCoastToNeighbour = (((current.location.X - neighbour.location.X) == 0)
                                                            || ((current.location.Y - neighbour.location.Y) == 0))
                            ? 10 : 14;
                        int fromStartToNeighbour = current.FromStartToHere + distanceCoastToNeighbour;

                        if (!openSet.ContainsKey(neighbour))
                        {
                            openSet.Add(neighbour, neighbour);
                        }
                        else if (fromStartToNeighbour >= neighbour.FromStartToHere)
                        {
                            // Only a strictly cheaper route replaces the recorded parent and cost.
                            continue;
                        }

                        if (!cameFrom.ContainsKey(neighbour))
                            cameFrom.Add(neighbour, current);
                        else
                            cameFrom[neighbour] = current;

                        neighbour.FromStartToHere = fromStartToNeighbour;

                    }
                }
                else
                {
                    foreach (Node neighbour in current.GetNeighbours(openSet, goal))
                    {
                        if (alreadyEvaluatedNodes.Contains(neighbour))
                            continue;

                        int distanceCoastToNeighbour = (((current.location.X - neighbour.location.X) == 0)
                                                            || ((current.location.Y - neighbour.location.Y) == 0))
                            ? 10 : 14;
                        int fromStartToNeighbour = current.FromStartToHere + distanceCoastToNeighbour;

                        if (!openSet.ContainsKey(neighbour))
                        {
                            openSet.Add(neighbour, neighbour);
                        }
                        else if (fromStartToNeighbour >= neighbour.FromStartToHere)
                        {
                            continue;
                        }

                        if (!cameFrom.ContainsKey(neighbour))
                            cameFrom.Add(neighbour, current);
                        else
                            cameFrom[neighbour] = current;

                        neighbour.FromStartToHere = fromStartToNeighbour;

                    }
                }
            }
            return null;
        }

        #region Route queue
        /// <summary>
        /// A route asked for and not worked out yet.
        /// </summary>
        public class RouteRequest
        {
            public Point Start;
            public Point Goal;
            public bool IgnoreThrowCollision;
            public MovementComponent MoveComp;
        }

        /// <summary>
        /// How many queued routes Update works out each frame.
        /// </summary>
        private const int ROUTES_PER_UPDATE = 4;
        private static Queue<RouteRequest> routeQueue = new Queue<RouteRequest>();

        /// <summary>
        /// The waiting requests, by the UniqueID of the sim that asked.
        /// </summary>
        public static Dictionary<int, RouteRequest> SimRequestLookup = new Dictionary<int, RouteRequest>();

        private static int GetRequestKey(MovementComponent moveComp)
        {
            return moveComp.simParent != null ? moveComp.simParent.UniqueID : moveComp.GetHashCode();
        }

        /// <summary>
        /// Queues a route for the movement component; a newer request from the same sim replaces
        /// the older one.
        /// </summary>
        public static void AddRouteToQueue(Point start, Point goal, bool ignoreThrowCollision, MovementComponent moveComp)
        {
            RouteRequest request = new RouteRequest() { Start = start, Goal = goal, IgnoreThrowCollision = ignoreThrowCollision, MoveComp = moveComp };
            SimRequestLookup[GetRequestKey(moveComp)] = request;
            routeQueue.Enqueue(request);
        }

        /// <summary>
        /// Works out the next few queued routes on MapToNav and hands each to its movement
        /// component, start tile taken off; a route that cannot be found marks it failed.
        /// </summary>
        public static void Update()
        {
            for (int i = 0; i < ROUTES_PER_UPDATE && routeQueue.Count > 0; i++)
            {
                RouteRequest request = routeQueue.Dequeue();
                int key = GetRequestKey(request.MoveComp);
                // Replaced by a newer request from the same sim
                if (!SimRequestLookup.TryGetValue(key, out RouteRequest current) || current != request)
                {
                    continue;
                }
                SimRequestLookup.Remove(key);

                Stack<Point> route = null;
                if (MapToNav != null && request.Goal.X >= 0 && request.Goal.Y >= 0 && request.Goal.X < MapToNav.MapWidth && request.Goal.Y < MapToNav.MapHeight)
                {
                    route = CalculateRouteAStar(request.Start, request.Goal, request.IgnoreThrowCollision);
                }
                if (route != null && route.Count > 0)
                {
                    route.Pop();
                }
                request.MoveComp.currentRouteToDestination = route;
                request.MoveComp.FailedRoute = route == null;
                request.MoveComp.WaitingOnRoute = false;
            }
        }

        public static void ClearQueues()
        {
            routeQueue.Clear();
            SimRequestLookup.Clear();
        }
        #endregion

        public static int ManhattanDistance(Point a, Point b)
        {
            return Math.Abs(a.X - b.X) + Math.Abs(a.Y - b.Y);
        }

        /// <summary>
        /// Linear scan for the lowest cost plus heuristic, so each pick is O(n). On a tie the
        /// earlier node in the scan wins.
        /// </summary>
        private static Node GetBestNode(Dictionary<Node, Node> openSet, HashSet<Node> alreadyEvaluatedNodes, Point goal)
        {
            Node nodeBackup = null;

            foreach (KeyValuePair<Node, Node> node in openSet)
            {
                if (nodeBackup == null)
                {
                    nodeBackup = node.Key;
                }
                else
                {
                    if (nodeBackup.FromStartToHere + nodeBackup.ManDistance > node.Key.FromStartToHere + node.Key.ManDistance)
                    {
                        nodeBackup = node.Key;
                    }
                }


            }

            return nodeBackup;
        }

        /// <summary>
        /// Follows parents from the goal back to the start. The start has no parent entry, which
        /// ends the loop.
        /// </summary>
        private static Stack<Point> reconstruct_path(Dictionary<Node, Node> cameFrom, Node current)
        {
            Stack<Point> totalPath = new Stack<Point>();
            totalPath.Push(current.location);

            while (cameFrom.ContainsKey(current))
            {
                current = cameFrom[current];
                totalPath.Push(current.location);
            }

            return totalPath;
        }
    }
}
